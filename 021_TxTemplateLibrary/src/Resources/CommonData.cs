/*
 * Gives this module a static facade over the shared client CommonData. Database selection, user
 * and login information, and the message dialogs pass straight through to it. Permission flags are
 * derived here from the shared IsSa and IsExpired values. It also holds the main view model
 * reference and fixed lists of document types and cases.
 */
using Client.Base.Resources;
using System.Collections.ObjectModel;
using TxTemplateLibrary.ViewModels;

namespace TxTemplateLibrary.Resources
{
    public static class CommonData
    {
        public static MainViewModel MainViewModel { get; set; }

        /// <summary>
        /// Same text as ModuleCommandsModel.AppName.
        /// </summary>
        public static string AppId => "TX Forms Library";
        public static DbDescription SelectedDbDescription { get => global::Client.Base.Resources.CommonData.SelectedDbDescription;
            set => global::Client.Base.Resources.CommonData.SelectedDbDescription = value; }
        public static System.Collections.Generic.IEnumerable<DbDescription> DbDescriptions => global::Client.Base.Resources.CommonData.DbDescriptions;
        public static string LoggedInInformation => global::Client.Base.Resources.CommonData.LoggedInInformation;
        public static global::Veldenia.Models.User User => global::Client.Base.Resources.CommonData.User;

        /// <summary>
        /// Admin rights count only while IsExpired is false; upload, delete and every label
        /// permission below follow IsSa, so expiry switches all of them off.
        /// </summary>
        public static bool IsSa => global::Client.Base.Resources.CommonData.IsSa && !global::Client.Base.Resources.CommonData.IsExpired;
        /// <summary>
        /// Download needs no admin rights, only a state that is not expired.
        /// </summary>
        public static bool DownloadTemplateEnabled => !global::Client.Base.Resources.CommonData.IsExpired;
        public static bool UploadTemplateEnabled => IsSa;
        public static bool DeleteTemplateEnabled => IsSa;
        public static bool CreateLabelEnabled => IsSa;
        public static bool ModifyLabelEnabled => IsSa;
        public static bool DeleteLabelEnabled => IsSa;
        /// <summary>
        /// Because both parts equal IsSa, this is simply IsSa.
        /// </summary>
        public static bool ManageLabelEnabled => ModifyLabelEnabled && DeleteLabelEnabled;
        
        public static void ErrorMessage(string message, string caption = "Error") => global::Client.Base.Resources.CommonData.ErrorMessage(message, caption);
        public static void ErrorMessage(System.Exception ex, int deep = 0) => global::Client.Base.Resources.CommonData.ErrorMessage(ex, deep);
        public static void WarningMessage(string message, string caption = "Warning") => global::Client.Base.Resources.CommonData.WarningMessage(message, caption);
        public static bool Confirm(string message, string caption = "") => global::Client.Base.Resources.CommonData.Confirm(message, caption);
        public static void PromptMessage(string message, string caption = "Prompt") => global::Client.Base.Resources.CommonData.PromptMessage(message, caption);

        public static ObservableCollection<string> DocumentTypes { get; } = new ObservableCollection<string>
        {
            "Medical Document",
            "SOAP Document",
            "Correspondence Document"
        };

        public static ObservableCollection<string> DocumentCases { get; } = new ObservableCollection<string>
        {
            "All",
            "EHC",
            "MVA",
            "Private",
            "Slip & Fall",
            "WSIB"
        };
    }
}
