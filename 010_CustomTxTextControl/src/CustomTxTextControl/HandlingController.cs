/*
 * Connects one text control to a file handler, two event-handler objects and a set of feature
 * helpers, and keeps a list of known users. The constructor stores the control and builds
 * everything at once, so every property is set when construction returns. DeinitializeHandlers
 * removes the same handlers InitializeHandlers added and reads them from the same properties.
 * Because those properties are only assigned in InitializeHandlers, calling that method again
 * without deinitializing first would leave the earlier subscriptions attached. AddUsers sends each
 * user through AddUser, which rejects a user whose name and password hash both match an existing
 * one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using TX_Text_Control_Words;
using TX_Text_Control_Words.FileHandling;
using TXTextControl.WPF;

namespace CustomTxTextControl
{
    public class HandlingController
    {
        /// <summary>
        /// The control that every handler and helper is built on; it is set only in the
        /// constructor.
        /// </summary>
        public TextControl TextControl { get; private set; }
        
        public FileHandler FileHandler { get; private set; }
        internal FileHandlerEvents FileHandlerEvents { get; private set; }
        public TextControlEvents TextControlEvents { get; private set; }

        /// <summary>
        /// Of the helpers only Mailings is public; the others are internal to this assembly, and
        /// each one receives the same TextControl.
        /// </summary>
        internal CommonHelpers CommonHelpers { get; private set; }
        internal UserAccessControl UserAccessControl { get; private set; }
        internal Shapes Shapes { get; private set; }
        public Mailings Mailings { get; private set; }
        internal Lists Lists { get; private set; }
        internal Tables Tables { get; private set; }

        /// <summary>
        /// Initialization runs inside the constructor and subscribes to the control's events, so a
        /// null control makes construction fail.
        /// </summary>
        public HandlingController(TextControl textControl)
        {
            TextControl = textControl;
            InitializeHandlers();
        }

        /// <summary>
        /// Removes the five file-handler subscriptions and the thirteen control subscriptions added
        /// in InitializeHandlers, pair for pair. The helper objects and the properties keep their
        /// values.
        /// </summary>
        internal void DeinitializeHandlers()
        {
            FileHandler.ShowMessageBox -= FileHandlerEvents.FileHandler_ShowMessageBox;
            FileHandler.DocumentDirtyChanged -= FileHandlerEvents.FileHandler_DocumentDirtyChanged;
            FileHandler.DocumentFileNameChanged -= FileHandlerEvents.FileHandler_DocumentFileNameChanged;
            FileHandler.RecentFileListChanged -= FileHandlerEvents.FileHandler_RecentFileListChanged;
            FileHandler.UserInputRequested -= FileHandlerEvents.FileHandler_UserInputRequested;

            TextControl.Loaded -= TextControlEvents.TextControl_Loaded;
            TextControl.Changed -= TextControlEvents.TextControl_Changed;
            TextControl.DocumentLinkClicked -= TextControlEvents.TextControl_DocumentLinkClicked;
            TextControl.HypertextLinkClicked -= TextControlEvents.TextControl_HypertextLinkClicked;
            TextControl.Drop -= TextControlEvents.TextControl_Drop;
            TextControl.DragEnter -= TextControlEvents.TextControl_DragEnter;
            TextControl.DragOver -= TextControlEvents.TextControl_DragOver;
            TextControl.InputPositionChanged -= TextControlEvents.TextControl_InputPositionChanged;
            TextControl.GotFocus -= TextControlEvents.TextControl_GotFocus;
            TextControl.DocumentLoaded -= TextControlEvents.TextControl_DocumentLoaded;
            TextControl.ContentsReset -= TextControlEvents.TextControl_ContentsReset;
            TextControl.TextContextMenuOpening -= TextControlEvents.TextControl_TextContextMenuOpening;
            TextControl.KeyDown -= TextControlEvents.TextControl_KeyDown;
        }


        /// <summary>
        /// The order matters: FileHandler must exist before either events object, because both are
        /// constructed from it, and each events object must exist before its methods are attached.
        /// </summary>
        private void InitializeHandlers()
        {
            FileHandler = new FileHandler(TextControl);
            FileHandlerEvents = new FileHandlerEvents(FileHandler);
            // Limits the recent-file list to five entries.
            FileHandler.MaxRecentFiles = 5;

            FileHandlerEvents = new FileHandlerEvents(FileHandler);

            FileHandler.ShowMessageBox += FileHandlerEvents.FileHandler_ShowMessageBox;
            FileHandler.DocumentDirtyChanged += FileHandlerEvents.FileHandler_DocumentDirtyChanged;
            FileHandler.DocumentFileNameChanged += FileHandlerEvents.FileHandler_DocumentFileNameChanged;
            FileHandler.RecentFileListChanged += FileHandlerEvents.FileHandler_RecentFileListChanged;
            FileHandler.UserInputRequested += FileHandlerEvents.FileHandler_UserInputRequested;

            // The control's events are handled by an object that is given the file handler, not
            // the control itself.
            TextControlEvents = new TextControlEvents(FileHandler);

            TextControl.Loaded += TextControlEvents.TextControl_Loaded;
            TextControl.Changed += TextControlEvents.TextControl_Changed;
            TextControl.DocumentLinkClicked += TextControlEvents.TextControl_DocumentLinkClicked;
            TextControl.HypertextLinkClicked += TextControlEvents.TextControl_HypertextLinkClicked;
            TextControl.Drop += TextControlEvents.TextControl_Drop;
            TextControl.DragEnter += TextControlEvents.TextControl_DragEnter;
            TextControl.DragOver += TextControlEvents.TextControl_DragOver;
            TextControl.InputPositionChanged += TextControlEvents.TextControl_InputPositionChanged;
            TextControl.GotFocus += TextControlEvents.TextControl_GotFocus;
            TextControl.DocumentLoaded += TextControlEvents.TextControl_DocumentLoaded;
            TextControl.ContentsReset += TextControlEvents.TextControl_ContentsReset;
            TextControl.TextContextMenuOpening += TextControlEvents.TextControl_TextContextMenuOpening;
            TextControl.KeyDown += TextControlEvents.TextControl_KeyDown;

            // The helpers are created after all subscriptions and take no part in them; each is
            // constructed from the same control.
            CommonHelpers = new CommonHelpers(TextControl);
            UserAccessControl = new UserAccessControl(TextControl);
            Mailings = new Mailings(TextControl);
            Shapes = new Shapes(TextControl);
            Lists = new Lists(TextControl);
            Tables = new Tables(TextControl);
        }

        /// <summary>
        /// Returns false without adding anything when a known user already has both the same Name
        /// and the same PasswordHash, compared with ==. A user who shares only the name is still
        /// added. For example, with ("ann", h1) already known, adding ("ann", h2) returns true and
        /// the list then holds both.
        /// </summary>
        public bool AddUser(UserInfo userInfo)
        {
            // Используем лямбда-выражение для проверки наличия пользователя
            if (UserAccessControl.KnownUsers.Any(item => item.Name == userInfo.Name && 
                                                       item.PasswordHash == userInfo.PasswordHash))
            {
                return false;
            }
            
            UserAccessControl.KnownUsers.Add(userInfo);
            return true;
        }

        /// <summary>
        /// Добавляет пользователей в UserAccessControl.KnownUsers
        /// </summary>
        /// <param name="userInfos">Пользователи</param>
        /// <returns>Количество добавленных пользователей</returns>
        public int AddUsers(IEnumerable<UserInfo> userInfos)
        {
            // Counts only the users AddUser accepted, so duplicates inside the input are skipped
            // too. Passing the same user twice to an empty list adds it once and returns 1.
            int result = 0;
            foreach (var userInfo in userInfos)
            {
                if (AddUser(userInfo))
                    result++;
            }
            return result;
        }
    }
}
