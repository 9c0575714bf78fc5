using System.Collections.Generic;
using TextEditorPlus;
using SolnoVel.Models;
using Veldenia.Models;

namespace SolnoVel;

/// <summary>
/// This interface defines methodes to use our text mangement and text control existing components.
/// </summary>
public interface IListsManager
{
    /// <summary>
    /// Property zur Abfrage des aktuell gewählten Klienten bzw. des Falles.
    /// </summary>
    ClientInfo? SelectedClient { get; }
    /// <summary>
    /// Currently selected case, or null when none is selected.
    /// </summary>
    Client_Case? SelectedCase { get; }
    /// <summary>
    /// Custom queries available to the template fields.
    /// </summary>
    IEnumerable<CustomQuery> CustomQueries { get; }
    /// <summary>
    /// SQL parameters available to queries and dependent lists.
    /// </summary>
    IEnumerable<SqlParameter> SqlParameters { get; }

    /// <summary>
    /// Get the record selector according to the specified datasource
    /// </summary>
    /// <param name="datasource">Datasource of the record selector</param>
    /// <returns>Record selector if found</returns>
    TxRecordSelector GetTxRecordSelector(string datasource);

    /// <summary>
    /// Gets db fields according to datasource name
    /// </summary>
    /// <param name="dataSourceName">Name of the data source</param>
    /// <returns>Db fields</returns>
    IEnumerable<TxDbText> GetDbFields(string dataSourceName);

    /// <summary>
    /// Gets combo boxes according to parameter name
    /// </summary>
    /// <param name="parameterName">Parameter name to resolve to any combobox</param>
    /// <returns>Specified list</returns>
    IEnumerable<TxComboBox> GetDependentCustomLists(string parameterName);

    /// <summary>
    /// Deletes a custom field from the management list
    /// </summary>
    /// <param name="customField">Custom field to be deleted</param>
    /// <returns>A boolen value if it succeeds</returns>
    bool DeleteField(CustomField customField);

    /// <summary>
    /// This will initialize the parameters list.
    /// </summary>
    void InitializeParametersItems();

}
