/*
 * Holds one action entry for a bound view: a caption, an image source path, the server action it
 * triggers and the access modes it is offered to. Each setter stores the value and then raises a
 * change notification under the property's name, so the view refreshes. No setter compares the old
 * and new values, so assigning the same value still notifies.
 */
using System.Windows;
using BackupManagerApp.Models.AbstractLayer;
using BackupManagerApp.Resources;

namespace BackupManagerApp.Models
{
    public class ActionPresenter : NotifiedEntity
    {
        private string _caption;
        public string Caption
        {
            get { return _caption; }
            set
            {
                _caption = value;
                RaisePropertyChanged("Caption");
            }
        }

        private string _imageSource;
        public string ImageSource
        {
            get { return _imageSource; }
            set
            {
                _imageSource = value;
                RaisePropertyChanged("ImageSource");
            }
        }

        private ActionOnServer _action;
        public ActionOnServer Action
        {
            get { return _action; }
            set
            {
                _action = value;
                RaisePropertyChanged("Action");
            }
        }

        /// <summary>
        /// Values come from CommonData.AccessMode. Only assigning a new array notifies; changing an
        /// element of the current array in place does not.
        /// </summary>
        private CommonData.AccessMode[] _accessModes;
        public CommonData.AccessMode[] AccessModes
        {
            get { return _accessModes; }
            set
            {
                _accessModes = value;
                RaisePropertyChanged("AccessModes");
            }
        }
    }
}
