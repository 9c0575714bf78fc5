/*
 * Base class for client modules that tracks module instances, their open windows and property
 * change notifications. Each constructor adds the new module to the static Instances list.
 * Initialize stores the view model manager and empties the window list. RegisterWindow adds a
 * window and subscribes to its Closed event, so closing the window removes it again and raises
 * PropertyChanged for Windows. Deinitialize disposes the current view model and closes the
 * registered windows in reverse order of registration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using UserControl = System.Windows.Controls.UserControl;
using Client.Base.Models.AbstractLayer;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using Window = System.Windows.Window;
using System.Windows.Media.Imaging;

namespace Client.Base.Modules.AbstractLayer
{
    public abstract class AbstractModule : INotifyPropertyChanged
    {
        public abstract AbstractServiceModel ServiceCommandModel { get; }

        public abstract AbstractViewModel CurrentViewModel { get; protected set; }

        public abstract Type StartMethodsType { get; }

        public abstract String ViewTemplateAddress { get; }

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Fields

        /// <summary>
        /// Static, so one value is shared by every module; nothing in this class sets it.
        /// </summary>
        public static AbstractModule CurrentModule { get; set; }

        #endregion

        #region Properties

        public String Name { get; }

        public String Description { get; private set; }

        public BitmapImage WindowIcon { get; protected set; }

        public BitmapImage TitleImage { get; protected set; }

        public BitmapImage ToolbarImage { get; protected set; }

        public BitmapImage ToolbarSelectedImage { get; protected set; }

        /// <summary>
        /// Exposed as IEnumerable but backed by a List that the methods here cast to change it;
        /// callers should not assume another collection type.
        /// </summary>
        public IEnumerable<Window> Windows { get; private set; } = new List<Window>();

        protected ITableOfContentViewModelManager ViewModelManager { get; private set; }

        /// <summary>
        /// Every module that is constructed is added here, and no member of this class removes it.
        /// </summary>
        public static IEnumerable<AbstractModule> Instances { get; } = new List<AbstractModule>();

        #endregion

        #region Constructors

        protected AbstractModule(String name)
        {
            Name = name;

            ((List<AbstractModule>)Instances).Add(this);
        }

        #region Public methods
        
        public void SetDescription(String description)
        {
            Description = description;
        }

        #endregion

        #endregion

        #region Public methods
        
        /// <summary>
        /// Clearing the list does not close those windows, detach their Closed handlers or raise
        /// PropertyChanged for Windows.
        /// </summary>
        public virtual void Initialize(ITableOfContentViewModelManager tableOfContentViewModelManager)
        {
            ViewModelManager = tableOfContentViewModelManager;

            ((List<Window>)Windows).Clear();
        }

        public virtual void Deinitialize()
        {
            // A module with no current view model skips disposal; the property is not reset
            // afterwards.
            CurrentViewModel?.Dispose();

            // Close fires Closed, whose handler removes the window from the list, so the loop
            // runs over a copy. A window that cancels its closing stays in the list.
            foreach (Window window in Windows.Reverse().ToList())
                window.Close();
        }

        public Boolean RegisterWindow(Window window)
        {
            // Returns false for null or for a window already in the list, so each window gets at
            // most one Closed handler.
            if (window == null || Windows.Any(item => item == window))
                return false;

            ((List<Window>)Windows).Add(window);

            // The lambda keeps a reference to this module until the window closes.
            window.Closed += (sender, args) => UnregisterWindow(window);

            RaisePropertyChanged(nameof(Windows));

            return true;
        }

        private Boolean UnregisterWindow(Window window)
        {
            // Returns false without notifying when the window is already gone, for example after
            // Initialize cleared the list.
            Boolean result = ((List<Window>)Windows).Remove(window);

            if (result)
                RaisePropertyChanged(nameof(Windows));

            return result;
        }
        
        protected void RaisePropertyChanged(String propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The compiler fills in the caller's member name; called from a property setter named
        /// Description, it raises PropertyChanged for "Description".
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName] String propertyName = null)
        {
            RaisePropertyChanged(propertyName);
        }
        
        #endregion
    }
}
