using System.Xml;
using SolnoVel;
using System.Data.SqlClient;
using System.Linq;
using TXTextControl.DocumentServer.Fields;
using System;
using System.Globalization;
using Veldenia.Models;

namespace TextEditorPlus
{
    /// <summary>
    /// Read-only text field filled from a client view, a case view, the business-centre view or a
    /// named custom query.
    /// </summary>
    public class TxDbText : CustomField
    {
        #region Variables

        private object innerValue;

        #endregion

        #region Constructors

        /// <summary>
        /// Loads from template
        /// </summary>
        /// <param name="textControlManager"></param>
        /// <param name="TextField"></param>
        /// <param name="node"></param>
        public TxDbText(ITextControlManager textControlManager, MergeField TextField, XmlElement node) : base(textControlManager)
        {
            this.DatabaseField = TextField;
            // Editable is off because the text is always replaced by DataBind.
            this.DatabaseField.ApplicationField.DoubledInputPosition = true;
            this.DatabaseField.ApplicationField.Editable = false;
            this.PopulateParameters(node);
        }

        /// <summary>
        /// Creates new field loading database properties
        /// </summary>
        /// <param name="textControlManager"></param>
        /// <param name="text"></param>
        /// <param name="dataSourceName"></param>
        /// <param name="fieldItemName"></param>
        public TxDbText(ITextControlManager textControlManager, string text, string dataSourceName, string fieldItemName) : base(textControlManager)
        {
            string fieldName;

            // For the three built-in views the display name is mapped to a real column name; other
            // sources use the item name as given.
            if (dataSourceName == "v_Client_Summary" || dataSourceName == "v_Client_Case_Summary" || dataSourceName == "v_Business_Center_Summary")
            {
                try
                {
                    using (UniversalCPR dbContext = UniversalCPR.Open(Common.SelectedDbDescription.ServerName, Common.SelectedDbDescription.DatabaseName))
                    {
                        fieldName = dbContext.GetRM_FieldName(dataSourceName, fieldItemName);
                    }
                }
                catch (Exception exception)
                {
                    Common.ShowError(exception.ExtendedEfMessage(), "RM_Fields error");
                    // On a mapping failure the constructor returns early, leaving no merge field
                    // and DatabaseField unset.
                    return;
                }
            }
            else fieldName = fieldItemName;

            this.DataSourceName = dataSourceName;
            this.FieldName = fieldName;

            MergeField mergeField = this.TextControlManager.InnerTextControlStandart.HandlingController.Mailings.CreateMergeField(text);
            mergeField.ApplicationField.ID = base.ID;

            this.DatabaseField = mergeField;

            // The field's ID is then taken from the merge field.
            this.ID = mergeField.ID;

            this.TextControlManager.AddApplicationField(mergeField.ApplicationField);

            this.TextControlManager.InnerTextControl.Focus();
        }

        #endregion

        #region Methods

        public override string FormattedText
        {
            get
            {
                if (innerValue == null) return string.Empty;

                // A custom format is applied with en-CA; without one, dates use the current
                // culture's short date.
                if (!string.IsNullOrEmpty(TextFormat))
                    return string.Format(new CultureInfo("en-CA"), "{0:" + TextFormat + "}", this.innerValue);

                if (innerValue is DateTime) return string.Format("{0:d}", innerValue);

                return innerValue.ToString();
            }
        }

        /// <summary>
        /// Binds database field to textfield
        /// </summary>
        public void DataBind(UniversalCPR dbContext)
        {
            switch (this.DataSourceName)
            {
                case "v_Client_Summary":

                    // The column name is bracket-quoted because it cannot be a parameter; the key
                    // values go in as SQL parameters.
                    string simpleQueryText = $"SELECT {QuoteColumnName(FieldName)} FROM v_Client_Summary WHERE client_id=@clientId";

                    innerValue = dbContext.GetFieldValue(simpleQueryText,
                        new System.Data.SqlClient.SqlParameter("@clientId", this.TextControlManager.SelectedClient.client_id));

                    break;

                case "v_Client_Case_Summary":

                    string queryText = $"SELECT {QuoteColumnName(FieldName)} FROM v_Client_Case_Summary" +
                                       " WHERE client_id=@clientId" +
                                       " AND CaseID=@caseId";

                    innerValue = dbContext.GetFieldValue(queryText,
                        new System.Data.SqlClient.SqlParameter("@clientId", this.TextControlManager.SelectedClient.client_id),
                        new System.Data.SqlClient.SqlParameter("@caseId", (object)this.TextControlManager.SelectedCase.CaseID ?? string.Empty));

                    break;

                case "v_Business_Center_Summary":

                    string bcQuery = "SELECT " + QuoteColumnName(FieldName) + " FROM v_Business_Center_Summary";

                    // No filter, so GetFieldValue gets the whole view.
                    innerValue = dbContext.GetFieldValue(bcQuery);

                    break;

                default:

                    // A DataSourceName matching no custom query leaves selectedQuery null and the
                    // next line throws, which DataBind() reports.
                    CustomQuery selectedQuery = this.TextControlManager.CustomQueries.FirstOrDefault(item => item.Name == this.DataSourceName);

                    object[] sqlParameters = Common.GetSqlParameters(this.TextControlManager, Common.LoadSqlParametersFromQueryText(this.TextControlManager, selectedQuery.QueryText), true);

                    TxRecordSelector recordSelector = this.TextControlManager.GetTxRecordSelector(this.DataSourceName);

                    if (selectedQuery.RecordSelector == null || recordSelector == null)
                        innerValue = dbContext.GetFieldValue(selectedQuery.QueryText, this.FieldName, sqlParameters);
                    else if(string.IsNullOrEmpty(recordSelector.SelectedKey))
                        innerValue = null;
                    else
                        innerValue = dbContext.GetFieldValue(selectedQuery.QueryText, this.FieldName, selectedQuery.RecordSelector.DataValueField,
                            recordSelector.SelectedKey, sqlParameters);

                    break;
            }

            // Only int and DateTime values take their format from the merge field; other types
            // keep the current TextFormat.
            if (innerValue is int)
                this.TextFormat = this.DatabaseField.NumericFormat;

            if (innerValue is DateTime)
                this.TextFormat = this.DatabaseField.DateTimeFormat;

            this.DatabaseField.Text = this.FormattedText;
        }

        private static string QuoteColumnName(string name)
        {
            // Closing brackets are doubled, e.g. a]b becomes [a]]b], so a name cannot end the
            // quoted identifier early.
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        public void DataBind()
        {
            try
            {
                using (UniversalCPR dbContext = UniversalCPR.Open(Common.SelectedDbDescription.ServerName, Common.SelectedDbDescription.DatabaseName))
                {
                    this.DataBind(dbContext);
                }
            }
            catch (Exception exception)
            {
                Common.ShowError(exception.ExtendedEfMessage(), "{" + this.DatabaseField.Name + "} binding error");
                // On failure the error is shown, innerValue is cleared, and the field text keeps
                // its previous value.
                this.innerValue = null;
            }
        }

        /// <summary>
        /// Writes textfield to XmlDocument
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public override bool AddXmlElement(XmlDocument doc, XmlElement parent)
        {
            XmlElement node = SaveToXml(doc, parent);

            if (doc.DocumentElement != null)
            {
                parent.AppendChild(node);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Loads parameters from XmlDocument
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        protected override bool PopulateParameters(XmlElement node)
        {
            base.LoadFromXml(node);

            return true;
        }

        #endregion
    }
}
