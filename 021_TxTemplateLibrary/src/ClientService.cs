/*
 * Wraps each call to the template-library SOAP service in a static method that opens a new client,
 * calls one operation with the fixed service credentials and disposes the client. No exception
 * leaves these methods: each is caught, its message goes to errorMessage and a fallback is
 * returned. That fallback is an empty array, null, 0 or false depending on the method. Write and
 * download calls also send the selected server machine name and user name from CommonData, so they
 * need a completed login first. DownloadTemplate2Category combines a download with saving the
 * template as a preset in a local database through an open SQL connection.
 */
using System;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using TxTemplateLibrary.FileWork.Presets;
using TxTemplateLibrary.ServiceReference.TxLibrary;
using TxTemplateLibrary.Utils;
using Veldenia.Models;

namespace TxTemplateLibrary
{
  public static class ClientService
  {
    /// <summary>
    /// Fixed service credentials sent as the first two arguments of every service call.
    /// </summary>
    private static string _login = "<service-login>";    
    private static string _password = "<service-password>";

    /// <summary>
    /// Returns an empty array both when the service returns null and when the call throws; only a
    /// non-empty errorMessage tells the two apart.
    /// </summary>
    public static LabelModel[] GetLabels(out string errorMessage)
    {
      errorMessage = string.Empty;

      try
      {
        using (TxTemplateLibSoapClient client = new TxTemplateLibSoapClient())
        {
          LabelModel[] result = client.GetLabels(_login, _password);
          return result ?? Array.Empty<LabelModel>();
        }
      }
      catch (Exception ex)
      {
        errorMessage = ex.Message;
      }

      return Array.Empty<LabelModel>();
    }

    public static LabelCountModel[] GetLabelCounts(out string errorMessage)
    {
      errorMessage = string.Empty;

      try
      {
        using (TxTemplateLibSoapClient client = new TxTemplateLibSoapClient())
        {
          LabelCountModel[] result = client.GetLabelCounts(_login, _password);
          return result ?? Array.Empty<LabelCountModel>();
        }
      }
      catch (Exception ex)
      {
        errorMessage = ex.Message;
      }

      return Array.Empty<LabelCountModel>();
    }

    /// <summary>
    /// Unlike the label methods, a failed call returns null while a null service result becomes an
    /// empty array, so callers must handle both.
    /// </summary>
    public static TxTemplateModel[] GetTemplates(int? idLabel, out string errorMessage)
    {
      errorMessage = string.Empty;

      try
      {
        using (TxTemplateLibSoapClient client = new TxTemplateLibSoapClient())
        {
          // A null label id is sent as 0.
          TxTemplateModel[] result = client.GetTextTemplates(_login, _password, idLabel ?? 0);

          if (result != null && result.Any())
          {
            foreach (var tx in result)
            {
              // Each template's Modified value is replaced by the result of the GetDateTime
              // extension before the array is returned.
              tx.Modified = tx.Modified.GetDateTime();
            }
          }

          return result ?? Array.Empty<TxTemplateModel>();
        }
      }
      catch (Exception ex)
      {
        errorMessage = ex.Message;
      }

      return null;
    }

    /// <summary>
    /// Returns null on failure and an empty array when the service returns null.
    /// </summary>
    public static AuditModel[] GetAuditLogs(out string errorMessage)
    {
      errorMessage = string.Empty;

      try
      {
        using (TxTemplateLibSoapClient client = new TxTemplateLibSoapClient())
        {
          AuditModel[] result = client.GetAuditLog(_login, _password);
          return result ?? Array.Empty<AuditModel>();
        }
      }
      catch (Exception ex)
      {
        errorMessage = ex.Message;
      }

      return null;
    }

    /// <summary>
    /// Returns the service's integer result, or 0 when the call throws.
    /// </summary>
    public static int AddLabel(string labelName, out string errorMessage)
    {
      errorMessage = string.Empty;

      try
      {
        using (TxTemplateLibSoapClient client = new TxTemplateLibSoapClient())
        {
          // If no login has set SelectedDbDescription or User, this line throws and the method
          // returns 0 with that exception's message.
          int result = client.AddLabel(_login, _password, Resources.CommonData.SelectedDbDescription.ServerMachineName, Resources.CommonData.User.UserName, labelName);
          return result;
        }
      }
      catch (Exception ex)
      {
        errorMessage = ex.Message;
      }

      return 0;
    }

    /// <summary>
    /// Returns the service's boolean result; false can mean either a refusal or an exception, told
    /// apart by errorMessage.
    /// </summary>
    public static bool DeleteLabel(int idLabel, out string errorMessage)
    {
      errorMessage = string.Empty;

      try
      {
        using (TxTemplateLibSoapClient client = new TxTemplateLibSoapClient())
        {
          bool result = client.RemoveLabel(_login, _password, Resources.CommonData.SelectedDbDescription.ServerMachineName, Resources.CommonData.User.UserName, idLabel);
          return result;
        }
      }
      catch (Exception ex)
      {
        errorMessage = ex.Message;
      }

      return false;
    }

    public static bool RenameLabel(int idLabel, string labelName, out string errorMessage)
    {
      errorMessage = string.Empty;

      try
      {
        using (TxTemplateLibSoapClient client = new TxTemplateLibSoapClient())
        {
          bool result = client.RenameLabel(_login, _password, Resources.CommonData.SelectedDbDescription.ServerMachineName, Resources.CommonData.User.UserName, idLabel, labelName);
          return result;
        }
      }
      catch (Exception ex)
      {
        errorMessage = ex.Message;
      }

      return false;
    }

    /// <summary>
    /// The bytes are sent as given; returns 0 when the call throws.
    /// </summary>
    public static int UploadTemplate(string name, byte[] fileBytes, out string errorMessage)
    {
      errorMessage = string.Empty;

      try
      {
        using (TxTemplateLibSoapClient client = new TxTemplateLibSoapClient())
        {
          int result = client.AddTextTemplate(_login, _password, Resources.CommonData.SelectedDbDescription.ServerMachineName, Resources.CommonData.User.UserName, name, fileBytes);
          return result;
        }
      }
      catch (Exception ex)
      {
        errorMessage = ex.Message;
      }

      return 0;
    }

    public static bool DeleteTemplate(int idTemplate, out string errorMessage)
    {
      errorMessage = string.Empty;

      try
      {
        using (TxTemplateLibSoapClient client = new TxTemplateLibSoapClient())
        {
          bool result = client.RemoveTextTemplate(_login, _password, Resources.CommonData.SelectedDbDescription.ServerMachineName, Resources.CommonData.User.UserName, idTemplate);
          return result;
        }
      }
      catch (Exception ex)
      {
        errorMessage = ex.Message;
      }

      return false;
    }

    /// <summary>
    /// Sends the template id with a new description, returns false on any exception.
    /// </summary>
    public static bool UpdateTemplate(int idTemplate, string description, out string errorMessage)
    {
      errorMessage = string.Empty;

      try
      {
        using (TxTemplateLibSoapClient client = new TxTemplateLibSoapClient())
        {
        
          bool result = client.UpdateTextTemplate(_login, _password, Resources.CommonData.SelectedDbDescription.ServerMachineName, Resources.CommonData.User.UserName, idTemplate, description);

          return result;
        }
      }
      catch (Exception ex)
      {
        errorMessage = ex.Message;
      }

      return false;
    }

    /// <summary>
    /// Sends name, description and file bytes together in one call for the given template.
    /// </summary>
    public static bool RenameTemplate(int idTemplate, string name, string description, byte[] fileBytes, out string errorMessage)
    {
      errorMessage = string.Empty;

      try
      {
        using (TxTemplateLibSoapClient client = new TxTemplateLibSoapClient())
        {
          bool result = client.RenameTextTemplate(_login, _password, Resources.CommonData.SelectedDbDescription.ServerMachineName, Resources.CommonData.User.UserName, idTemplate, name, description, fileBytes);
          return result;
        }
      }
      catch (Exception ex)
      {
        errorMessage = ex.Message;
      }

      return false;
    }

    public static bool SetTemplateLabels(int idTemplate, int[] labelIds, out string errorMessage)
    {
      errorMessage = string.Empty;

      try
      {
        // The label ids are copied into the service's ArrayOfInt; a null labelIds array throws
        // here and is reported through errorMessage.
        ArrayOfInt labelSet = new ArrayOfInt();
        labelSet.AddRange(labelIds);

        using (TxTemplateLibSoapClient client = new TxTemplateLibSoapClient())
        {
          bool result = client.SetTextTemplateLabels(_login, _password, Resources.CommonData.SelectedDbDescription.ServerMachineName, Resources.CommonData.User.UserName, idTemplate, labelSet);
          return result;
        }
      }
      catch (Exception ex)
      {
        errorMessage = ex.Message;
      }

      return false;
    }

    /// <summary>
    /// Returns the raw bytes from the service, or null on failure.
    /// </summary>
    public static byte[] DownloadTemplate(int idTemplate, out string errorMessage)
    {
      errorMessage = string.Empty;

      try
      {
        using (TxTemplateLibSoapClient client = new TxTemplateLibSoapClient())
        {
          byte[] result = client.DownloadTextTemplate(_login, _password, Resources.CommonData.SelectedDbDescription.ServerMachineName, Resources.CommonData.User.UserName, idTemplate);
          return result;
        }
      }
      catch (Exception ex)
      {
        errorMessage = ex.Message;
      }

      return null;
    }

    /// <summary>
    /// Download (get) a template from Central Repo and make a release
    /// that is owned by the current user (he will be its' creator)
    /// </summary>
    /// <param name="idPresetCategory">Id of category in the downloaded database</param>
    public static bool DownloadTemplate2Category(UniversalCPR dbContext, int idTemplate, int idPresetCategory, string name,
      string description, out string errorMessage)
    {
      errorMessage = string.Empty;

      try
      {
        // A server name such as "HOST\INSTANCE" yields "HOST".
        string hostName = GetHostNameFromServerName(dbContext.GetServerName());
        string databaseName = dbContext.GetDatabaseName();

        using (SqlConnection sqlConnection = new SqlConnection(dbContext.SqlConnectionString))
        {
          // The connection is opened before the download and stays open for the save at the end.
          sqlConnection.Open();

          using (TxTemplateLibSoapClient client = new TxTemplateLibSoapClient())
          {
            byte[] presetBytes = client.DownloadTextTemplate(_login, _password, Resources.CommonData.SelectedDbDescription.ServerMachineName,
              Resources.CommonData.User.UserName, idTemplate);

            // The downloaded bytes are decompressed before saving; a null download leaves temp
            // null.
            byte[] temp = presetBytes?.Decompress();

            int suffix = 1;
            string presetName = name.TrimStart().TrimEnd();
            // Keeps the preset name unique, ignoring case, within the target category: if
            // "Invoice" exists the name becomes "Invoice_1", then "Invoice_2", and so on; suffixed
            // names are built from name as passed, not from the trimmed value.
            while (dbContext.TxEditorPresets.Any(p => p.PresetListID == idPresetCategory && p.TxPresetName.ToLower() == presetName.ToLower()))
            {
              presetName = $"{name}_{suffix++}";
            }

            TxDocument newTxDocument = new TxDocument(hostName, databaseName, Resources.CommonData.User.UserName,
              idPresetCategory, presetName, description, temp);

            // The save runs on the already opened connection, and its own error text replaces
            // errorMessage even when it succeeds.
            bool ok = newTxDocument.FileHandler.FileSaveTemplate(sqlConnection, out string error);
            errorMessage = error;
            return ok;
          }
        }
      }
      catch (Exception ex)
      {
        errorMessage = ex.Message;
      }

      return false;
    }

    /// <summary>
    /// Splits on both slash kinds and drops empty parts, so "/HOST/INSTANCE" and "HOST" both give
    /// "HOST"; an empty name makes index 0 throw, which the caller catches.
    /// </summary>
    private static string GetHostNameFromServerName(string serverName)
    {
      string[] separator = { "/", "\\" };
      string[] tempArray0 = serverName.Split(separator, StringSplitOptions.RemoveEmptyEntries);

      string hostMachine = tempArray0[0];

      return hostMachine;
    }
  }
}
