using System;
using System.Drawing;
using System.Xml;
using CustomTxTextControl;
using TXTextControl;

namespace SolnoVel;

/// <summary>
/// Define behaviors to control the text controls
/// </summary>
public interface ITextControlManager : IListsManager
{
    #region Properties

    /// <summary>
    /// Gets the current edit mode of the management
    /// </summary>
    EditMode EditMode { get; }

    /// <summary>
    /// Gets a bool value indicating whether current mode is template preview
    /// </summary>
    bool PreviewTemplate { get; }

    /// <summary>
    /// Gets a bool value indicating if shoud display the additionl tabs of the text mangement
    /// </summary>
    bool ShowAdditionalElements { get; }

    /// <summary>
    /// Gets the inner text control standard of the management
    /// </summary>
    TxTextControlStandard InnerTextControlStandart { get; }

    /// <summary>
    /// Gtes the inner text contril of this management 
    /// </summary>
    TXTextControl.WPF.TextControl InnerTextControl { get; }

    #endregion

    #region Methods

    /// <summary>
    /// Sets the client information according to the client number and case id
    /// </summary>
    /// <param name="clientId">Client number</param>
    /// <param name="caseId">Current case</param>
    /// <returns>Error or return null</returns>
    Exception? SetClientInfo(long clientId, string caseId);

    /// <summary>
    /// Generates definition from the management
    /// </summary>
    /// <returns>Definition xml document</returns>
    XmlDocument GenerateXmlDefinition();

    /// <summary>
    /// Loads a custom file.
    /// </summary>
    /// <param name="customFileName">Filename of the custom file - if null it will be loaded from the dabase.</param>
    /// <returns>Exeption - if null => no errors</returns>
    Exception? LoadCustomFile(string? customFileName = null);

    /// <summary>
    /// Saves the current custom file to the application files.
    /// </summary>
    /// <returns>Exeption - if null => no errors</returns>
    Exception? SaveCustomFile();

    /// <summary>
    /// Binds the merge fields according to the mode and the available merge fields
    /// </summary>
    /// <param name="showError">A bool value indicating whether erros should be display</param>
    /// <param name="gotoFieldWithError">A bool value indicating whether should drect the caret to the merge fields list if error</param>
    /// <returns></returns>
    Exception? BindMergeFields(bool showError = false, bool gotoFieldWithError = false);

    /// <summary>
    /// This will Gets the text fields and use its text control to insert the field
    /// </summary>
    /// <param name="textField">Text field to be added to the window</param>
    /// <returns>Exception if found, null otherwise</returns>
    Exception? AddTextField(TextField textField);

    /// <summary>
    /// Removes the specified field by deleting it in the document, and view model
    /// </summary>
    /// <param name="textField">Text field to remove</param>
    /// <returns>Exception if any</returns>
    Exception? RemoveTextField(TextField textField);

    /// <summary>
    /// Gets the application fields and use its text control to insert the field
    /// </summary>
    /// <param name="applicationField">Application field to be added to the window</param>
    /// <returns>Exception if found, null otherwise</returns>
    Exception? AddApplicationField(ApplicationField applicationField);

    /// <summary>
    /// Removes the specified field by deleting it in the document, and view model
    /// </summary>
    /// <param name="applicationField">Application field to remove</param>
    /// <returns>Exception if any</returns>
    Exception? RemoveApplicationField(ApplicationField applicationField);

    /// <summary>
    /// Gets the specified image
    /// </summary>
    /// <param name="imageId">Id of the image</param>
    /// <returns>Image if found</returns>
    TXTextControl.Image GetImage(int imageId);

    /// <summary>
    /// Adds the specified image to the text contol with the specified insertion mode
    /// </summary>
    /// <param name="image">Image to add</param>
    /// <param name="point">Position of the image</param>
    /// <param name="insertionMode">Mode of insertion</param>
    /// <returns>Exception if found, null otherwise</returns>
    Exception? AddImage(TXTextControl.Image image, Point point, ImageInsertionMode insertionMode);

    /// <summary>
    /// Removes the image from the text control
    /// </summary>
    /// <param name="image">Image to be removed</param>
    /// <returns>Exception to return if found, null otherwise</returns>
    Exception? RemoveImage(TXTextControl.Image image);

    #endregion
}
