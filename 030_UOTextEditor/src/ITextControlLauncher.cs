using CrossDomainCommunication;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace UOTextEditor
{
    /// <summary>
    /// An interface representing the launcher's methodes.
    /// </summary>
    [Guid("AACD7547-456A-46BE-8568-702743976A91")]
    public interface ITextControlLauncher
    {
        /// <summary>
        /// Initialises the launcher.
        /// </summary>
        /// <param name="launcherPath">The full path to the launcher application </param>
        /// <param name="serverName">The name of the application server</param>
        /// <param name="dbName">Name of the database</param>
        /// <returns>True, if the initialisation has happened sucessfully</returns>
        [DispId(0)]
        bool Initialise(string launcherPath, string serverName, string dbName);

        /// <summary>
        /// Gets data of a TextControl document and sends it to the application that handles TextControl documents.
        /// The application must do the following to open a TeX file correctly:
        /// 1. establish a connection to the ZENREVIA database specified in the control data; 
        /// 2. get content of TeX file from the database and display it.
        /// </summary>
        /// <param name="data">TextControl document data</param> 
        /// <returns>Result: zero - succeeded, non-zero - failed.</returns> 
        [DispId(1)]
        int OpenTxControlDoc(TextControlData data);

        /// <summary>
        /// Gets data of a TextControl document and sends it to the application that handles TextControl documents.
        /// The application must do the following to open a TeX file correctly:
        /// 1. establish a connection to the ZENREVIA database specified in the control data; 
        /// 2. get content of TeX file from the database and display it.
        /// </summary>
        /// <param name="data">TextControl document data</param> 
        /// <returns>Result: zero - succeeded, non-zero - failed.</returns>
        [DispId(2)]
        int NewTxControlDoc(TextControlData data);

        /// <summary>
        /// Gets data of a TextControl document and sends it to the TextControl application the text editor 
        /// that is linked to the launcher to check whether the specified document is already open.
        /// </summary>
        /// <param name="data">TextControl document data</param> 
        /// <returns>True - the opened documnt is the specified one, false - otherwise</returns> 
        [DispId(3)]
        bool IsDocumentOpen(TextControlData data);

        /// <summary>
        /// Gets data of a TextControl document and sends it to the TextControl application the text editor 
        /// that is linked to the launcher to bring an open specified document to front.
        /// </summary>
        /// <param name="data">TextControl document data</param> 
        /// <returns>True - the action has succeeded, false - otherwise</returns> 
        [DispId(4)]
        bool BringDocumentToFront(TextControlData data);

        /// <summary>
        /// Gets data of a TextControl document and sends it to the TextControl application the text editor 
        /// that is linked to the launcher to print out the specified document.
        /// </summary>
        /// <param name="data">TextControl document data</param> 
        /// <returns>True - the action has succeeded, false - otherwise</returns> 
        [DispId(5)]
        bool PrintTxFile(TextControlData data);

        /// <summary>
        /// Gets data of a TextControl document to print out and sends it to the TextControl application 
        /// the text editor that is linked to the launcher to print out the specified document.
        /// </summary>
        /// <param name="data">TextControl document data</param> 
        /// <param name="printFileName">The name of the print file</param>
        /// <returns>True - the action has succeeded, false - otherwise</returns> 
        [DispId(6)]
        bool DefaultPrint(TextControlData data, string printFileName);

        /// <summary>
        /// Gets TextControl documents data from the Pelterel TextCotrol application.
        /// </summary>
        /// <returns>TextControl documents data</returns>
        [DispId(7)]
        TextControlData[] GetListOfOpenDocuments();

        /// <summary>
        /// Gets TextControl documents data from the Pelterel TextCotrol application.
        /// </summary>
        /// <returns>TextControl documents data</returns>
        [DispId(8)]
        TextControlData[] GetListOfDirtyDocuments();

        /// <summary>
        /// Gets data of a TextControl document  and sends it to the TextControl application the text editor 
        /// that is linked to the launcher to convert the specified TX file to the PDF format.
        /// </summary>
        /// <param name="data">TextControl document data</param>
        /// <param name="destinationPath">The destination path of the PDF file</param>
        /// <param name="destinationFileName">The name of the PDF file without extension</param>
        /// <returns>True - the action has succeeded, false - otherwise</returns> 
        [DispId(9)]
        bool ConvertToPdf(TextControlData data, string destinationPath, string destinationFileName);
    }
}
