/*
 * Describes one preset being created for a server, database and login. It wraps the preset
 * properties and builds the relative and full local storage paths from them. The paths are
 * recomputed on each read from DbName, PresetListId, TxPresetId and TxPresetName, so they follow
 * later changes to the id. Its FileHandler receives this instance and performs the save.
 */
using TxTemplateLibrary.FileWork.Model;
using Veldenia.Models;
using TxEditorPreset = TxTemplateLibrary.FileWork.Model.TxEditorPreset;

namespace TxTemplateLibrary.FileWork.Presets
{
    public class TxDocument
    {
        public const string SvnRootDir = @"C:\Program Files\Pelterel\Universal CPR\SVN_TEMP\";
        public const string SvnPort = "35357";

        public string ServerName { get; }
        private string DbName { get; }
        public string Login { get; }

        public FileHandler FileHandler { get; }

        public TxEditorPreset TemplateProperties { get; }

        public string FullSvnPathTemplate => System.IO.Path.Combine(SvnRootDir, ServerName, Login, SvnPathTemplate);
        public string FullSvnPathPresetId => System.IO.Path.Combine(SvnRootDir, ServerName, Login, SvnPathPresetId);


        /// <summary>
        /// With DbName "Db", list 3, id 12 and name "Intake", this gives
        /// "Db\PresetManager\3\12\Intake"; the full path puts SvnRootDir, server and login in
        /// front.
        /// </summary>
        public string SvnPathTemplate => SvnPathPresetId + "\\" + TemplateProperties.TxPresetName;
        private string SvnPathPresetId => $"{DbName}\\PresetManager\\" + $"{TemplateProperties.PresetListId}\\" + $"{TemplateProperties.TxPresetId}";
        

        public TxDocument(string server, string dbName, string login, int presetCategoryId, string presetName, string description, byte[] fileBytes)
        {
            ServerName = server;
            DbName = dbName;
            Login = login;
            
            // TxPresetId starts at 0 and holds the database identity only once FileHandler has
            // saved the preset.
            TemplateProperties = new TxEditorPreset()
            {
                TxPresetId = 0,
                Status = 1,
                PresetListId = presetCategoryId,
                TxPresetName = presetName,
                TxDescription = description,
                FileBytes = fileBytes
            };
            FileHandler = new FileHandler(this);
        }
    }
}
