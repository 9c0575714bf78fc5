/*
 * Holds a named SQL text used as a data source, optionally with a RecordSelector for picking a
 * record from its results. CreatePredefinedQuery maps a name from PredefinedQueryNames to built-in
 * SQL by its position in that list. AddXmlElement writes the query, and its selector if present,
 * under a given parent element.
 */
using Veldenia.Models.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace TextEditorPlus
{
    public class CustomQuery
    {
        public string Name { get; set; }
        public string QueryText { get; set; }

        public RecordSelector RecordSelector { get; set; }

        public CustomQuery(string queryText)
        {
            QueryText = queryText;
        }

        static public CustomQuery CreatePredefinedQuery(string predefinedQueryName)
        {
            CustomQuery query = null;
            var constantQueriesArray = PredefinedQueryNames.ToList();
            // Unknown names (index -1) and "Custom Query" (index 0) match no case, so the method
            // returns null. "Resources" is index 1 and "ClientCaseEHCCoverage" is index 2.
            switch (constantQueriesArray.IndexOf(predefinedQueryName))
            {
                case 1:
                query = new CustomQuery(@"SELECT [resource_id]
,[resource_name]
,[ColRegType1]
,[ColRegRegulated1]
,[ColRegNo1]
,[ColRegHrRate1]
,[ColRegServiceType1]
,[ColRegSignature1]
FROM [Resource]");
                // Attaches a RecordSelector built over this query with the resource id and name
                // columns and a selector title.
                query.RecordSelector = new RecordSelector(query, @"resource_id", @"resource_name", @"Resources Selector");
                break;

                case 2:
                // Expects @Inshurance, @case and @EHC parameters. When the coverage row marks the
                // client as policy holder, address, name and birth date come from the Client row
                // with blank relationship columns; otherwise they come from the coverage row's own
                // EHC columns. Both branches return the same column names.
                query = new CustomQuery(@"if(select EHCPolicyHolder from ClientCaseEHCCoverage
where EHCCompanyName = @Inshurance and CaseID = @case and [ClientCaseEHCCoverage].Status=1 and WhichEHC=@EHC)=1
select Client.HomeStreet as EHCAddress, Client.HomeCity as EHCCity, Client.HomeState as EHCProvince,
Client.HomeZip as EHCPostalCode, Client.HomeCountry as EHCCountry,
Client.HomePhone as EHCTel,
[ClientCaseEHCCoverage].EHCIDCertNo, [ClientCaseEHCCoverage].EHCPGroupNo,
Client.first_name as EHCFirstName, Client.last_name as EHCLastName,
DAY(Client.DOB) AS DayOfb, MONTH(Client.DOB) AS MonthOfb, Year(Client.DOB) AS YearOfb,
Client.DOB as EHCDOB , ' ' as [cmbRelationshipToPH], ' ' as [cmbPHDependant] from ClientCaseEHCCoverage
inner join Client_Case on Client_Case.CaseID=[ClientCaseEHCCoverage].CaseID
inner join Client on Client.client_id=Client_Case.client_id
where [ClientCaseEHCCoverage].EHCCompanyName = @Inshurance and [ClientCaseEHCCoverage].CaseID = @case and [ClientCaseEHCCoverage].Status=1 and [ClientCaseEHCCoverage].WhichEHC=@EHC
else
select EHCAddress, EHCCity, EHCProvince, EHCPostalCode, EHCCountry, EHCTel, EHCIDCertNo, EHCPGroupNo, EHCFirstName, EHCLastName,
DAY(EHCDOB) AS DayOfb, MONTH(EHCDOB) AS MonthOfb, Year(EHCDOB) AS YearOfb,
EHCDOB, [cmbRelationshipToPH], [cmbPHDependant] from ClientCaseEHCCoverage
where EHCCompanyName = @Inshurance and CaseID = @case and [ClientCaseEHCCoverage].Status=1 and WhichEHC=@EHC");
                break;
            }
            if(query != null)
            {
                query.Name = predefinedQueryName;
            }
            return query;
        }

        
        /// <summary>
        /// Nothing is appended when the document has no root element. Otherwise the Query element,
        /// with its text, is added to parent, and the selector then writes itself inside that
        /// element.
        /// </summary>
        public void AddXmlElement(XmlDocument doc, XmlElement parent)
        {
            var returnValue = doc.CreateElement(@"Query");
            returnValue.SetAttribute("Name", this.Name);

            var xmlElement = doc.CreateElement(@"QueryText");
            xmlElement.InnerText = QueryText;
            returnValue.AppendChild(xmlElement);
            if (doc.DocumentElement != null)
            {
                parent.AppendChild(returnValue);
                if(this.RecordSelector != null)
                {
                    this.RecordSelector.AddXmlElement(doc, returnValue);
                }
            }
        }

        /// <summary>
        /// List order matters because CreatePredefinedQuery selects by index.
        /// </summary>
        public static IEnumerable<string> PredefinedQueryNames
        {
            get;
        } = new List<string> { "Custom Query", "Resources", "ClientCaseEHCCoverage" };
    }
}
