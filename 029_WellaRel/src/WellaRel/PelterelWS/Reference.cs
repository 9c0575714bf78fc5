// Web Reference proxy "PelterelWS" for the Expirator.asmx licence service (generated code that the
// repo lacks), with the operations this library calls. The service's XML namespace is not in the
// repo; the ASMX default is used.
using System;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace WellaRel.PelterelWS
{
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "ExpiratorSoap", Namespace = "http://tempuri.org/")]
    public partial class Expirator : SoapHttpClientProtocol
    {
        /// <summary>
        /// Every new proxy takes its endpoint from the application settings, so the service address
        /// is changed there, not in code.
        /// </summary>
        public Expirator()
        {
            Url = Properties.Settings.Default.WellaRel_PelterelWS_Expirator;
        }

        [SoapDocumentMethod("http://tempuri.org/CheckExpiration", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool CheckExpiration(InfoObject info, out DateTime expiryDate, out int maxClientsCount, out int daysLeft)
        {
            // Invoke returns the response as an array: the return value at index 0, then the out
            // parameters in order, so results[3] is daysLeft. A SOAP fault or a transport failure
            // throws out of Invoke before any out parameter is set.
            var results = Invoke("CheckExpiration", new object[] { info });
            expiryDate = (DateTime)results[1];
            maxClientsCount = (int)results[2];
            daysLeft = (int)results[3];
            return (bool)results[0];
        }

        [SoapDocumentMethod("http://tempuri.org/GetAccountInfo", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string GetAccountInfo(InfoObject info, out string password)
        {
            var results = Invoke("GetAccountInfo", new object[] { info });
            // The password comes back as an out parameter at index 1, beside the account text at
            // index 0.
            password = (string)results[1];
            return (string)results[0];
        }

        /// <summary>
        /// IsNullable lets the service send a nil return, which the cast below turns into a null
        /// DateTime?. The expired and daysLeft values are still read from indexes 1 and 2.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetExpiryDate", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement(IsNullable = true)]
        public DateTime? GetExpiryDate(string webId, out bool expired, out int daysLeft)
        {
            var results = Invoke("GetExpiryDate", new object[] { webId });
            expired = (bool)results[1];
            daysLeft = (int)results[2];
            return (DateTime?)results[0];
        }

        [SoapDocumentMethod("http://tempuri.org/UpdateReleaseDate", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void UpdateReleaseDate(string webId, DateTime releaseDate)
        {
            // Nothing is returned, but Invoke still waits for the service's response and throws on
            // a fault.
            Invoke("UpdateReleaseDate", new object[] { webId, releaseDate });
        }
    }

    [Serializable]
    [XmlType(Namespace = "http://tempuri.org/")]
    public partial class InfoObject
    {
        /// <summary>
        /// XmlSerializer writes each public property as an element in the namespace given by the
        /// XmlType attribute.
        /// </summary>
        public bool IsActive { get; set; }
        public string AccountNumber { get; set; }
        public string BusinessName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Address { get; set; }
        public string Cell { get; set; }
        public string City { get; set; }
        public string Province { get; set; }
        public string Telephone { get; set; }
        public string Telephone2 { get; set; }
        public string Pager { get; set; }
        public string OtherPhone { get; set; }
        public string Fax { get; set; }
        public string PostalCode { get; set; }
        /// <summary>
        /// ReleaseDate travels as text here, while UpdateReleaseDate sends a DateTime.
        /// </summary>
        public string ReleaseDate { get; set; }
        public string ServerVersion { get; set; }
        /// <summary>
        /// These DateTime properties are not nullable, so they are always sent; when left unset
        /// they carry DateTime.MinValue.
        /// </summary>
        public DateTime StartDate { get; set; }
        public DateTime ExpiryDate { get; set; }
        public DateTime LastUpdateDate { get; set; }
        public int MaxConnStatus { get; set; }
        public int ConnectionLimit { get; set; }
        public string WebID { get; set; }
    }
}
