namespace TxTemplateLibrary.ServiceReference.TxLibrary {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://203.0.113.10/", ConfigurationName="ServiceReference.TxLibrary.TxTemplateLibSoap")]
    public interface TxTemplateLibSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://203.0.113.10/GetLabels", ReplyAction="*")]
        TxTemplateLibrary.ServiceReference.TxLibrary.GetLabelsResponse GetLabels(TxTemplateLibrary.ServiceReference.TxLibrary.GetLabelsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://203.0.113.10/GetLabelCounts", ReplyAction="*")]
        TxTemplateLibrary.ServiceReference.TxLibrary.GetLabelCountsResponse GetLabelCounts(TxTemplateLibrary.ServiceReference.TxLibrary.GetLabelCountsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://203.0.113.10/AddLabel", ReplyAction="*")]
        TxTemplateLibrary.ServiceReference.TxLibrary.AddLabelResponse AddLabel(TxTemplateLibrary.ServiceReference.TxLibrary.AddLabelRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://203.0.113.10/RenameLabel", ReplyAction="*")]
        TxTemplateLibrary.ServiceReference.TxLibrary.RenameLabelResponse RenameLabel(TxTemplateLibrary.ServiceReference.TxLibrary.RenameLabelRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://203.0.113.10/RemoveLabel", ReplyAction="*")]
        TxTemplateLibrary.ServiceReference.TxLibrary.RemoveLabelResponse RemoveLabel(TxTemplateLibrary.ServiceReference.TxLibrary.RemoveLabelRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://203.0.113.10/GetTextTemplates", ReplyAction="*")]
        TxTemplateLibrary.ServiceReference.TxLibrary.GetTextTemplatesResponse GetTextTemplates(TxTemplateLibrary.ServiceReference.TxLibrary.GetTextTemplatesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://203.0.113.10/AddTextTemplate", ReplyAction="*")]
        TxTemplateLibrary.ServiceReference.TxLibrary.AddTextTemplateResponse AddTextTemplate(TxTemplateLibrary.ServiceReference.TxLibrary.AddTextTemplateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://203.0.113.10/RemoveTextTemplate", ReplyAction="*")]
        TxTemplateLibrary.ServiceReference.TxLibrary.RemoveTextTemplateResponse RemoveTextTemplate(TxTemplateLibrary.ServiceReference.TxLibrary.RemoveTextTemplateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://203.0.113.10/UpdateTextTemplate", ReplyAction="*")]
        TxTemplateLibrary.ServiceReference.TxLibrary.UpdateTextTemplateResponse UpdateTextTemplate(TxTemplateLibrary.ServiceReference.TxLibrary.UpdateTextTemplateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://203.0.113.10/RenameTextTemplate", ReplyAction="*")]
        TxTemplateLibrary.ServiceReference.TxLibrary.RenameTextTemplateResponse RenameTextTemplate(TxTemplateLibrary.ServiceReference.TxLibrary.RenameTextTemplateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://203.0.113.10/SetTextTemplateLabels", ReplyAction="*")]
        TxTemplateLibrary.ServiceReference.TxLibrary.SetTextTemplateLabelsResponse SetTextTemplateLabels(TxTemplateLibrary.ServiceReference.TxLibrary.SetTextTemplateLabelsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://203.0.113.10/DownloadTextTemplate", ReplyAction="*")]
        TxTemplateLibrary.ServiceReference.TxLibrary.DownloadTextTemplateResponse DownloadTextTemplate(TxTemplateLibrary.ServiceReference.TxLibrary.DownloadTextTemplateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://203.0.113.10/GetAuditLog", ReplyAction="*")]
        TxTemplateLibrary.ServiceReference.TxLibrary.GetAuditLogResponse GetAuditLog(TxTemplateLibrary.ServiceReference.TxLibrary.GetAuditLogRequest request);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class TxTemplateLibSoapClient : System.ServiceModel.ClientBase<TxTemplateLibSoap>, TxTemplateLibSoap {
        
        public TxTemplateLibSoapClient() {
        }
        
        public TxTemplateLibSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public TxTemplateLibSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public TxTemplateLibSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public TxTemplateLibSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TxTemplateLibrary.ServiceReference.TxLibrary.GetLabelsResponse TxTemplateLibrary.ServiceReference.TxLibrary.TxTemplateLibSoap.GetLabels(TxTemplateLibrary.ServiceReference.TxLibrary.GetLabelsRequest request) {
            return base.Channel.GetLabels(request);
        }
        
        public TxTemplateLibrary.ServiceReference.TxLibrary.LabelModel[] GetLabels(string login, string password) {
            TxTemplateLibrary.ServiceReference.TxLibrary.GetLabelsRequest inValue = new TxTemplateLibrary.ServiceReference.TxLibrary.GetLabelsRequest();
            inValue.Body = new TxTemplateLibrary.ServiceReference.TxLibrary.GetLabelsRequestBody();
            inValue.Body.login = login;
            inValue.Body.password = password;
            TxTemplateLibrary.ServiceReference.TxLibrary.GetLabelsResponse retVal = ((TxTemplateLibrary.ServiceReference.TxLibrary.TxTemplateLibSoap)(this)).GetLabels(inValue);
            return retVal.Body.GetLabelsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TxTemplateLibrary.ServiceReference.TxLibrary.GetLabelCountsResponse TxTemplateLibrary.ServiceReference.TxLibrary.TxTemplateLibSoap.GetLabelCounts(TxTemplateLibrary.ServiceReference.TxLibrary.GetLabelCountsRequest request) {
            return base.Channel.GetLabelCounts(request);
        }
        
        public TxTemplateLibrary.ServiceReference.TxLibrary.LabelCountModel[] GetLabelCounts(string login, string password) {
            TxTemplateLibrary.ServiceReference.TxLibrary.GetLabelCountsRequest inValue = new TxTemplateLibrary.ServiceReference.TxLibrary.GetLabelCountsRequest();
            inValue.Body = new TxTemplateLibrary.ServiceReference.TxLibrary.GetLabelCountsRequestBody();
            inValue.Body.login = login;
            inValue.Body.password = password;
            TxTemplateLibrary.ServiceReference.TxLibrary.GetLabelCountsResponse retVal = ((TxTemplateLibrary.ServiceReference.TxLibrary.TxTemplateLibSoap)(this)).GetLabelCounts(inValue);
            return retVal.Body.GetLabelCountsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TxTemplateLibrary.ServiceReference.TxLibrary.AddLabelResponse TxTemplateLibrary.ServiceReference.TxLibrary.TxTemplateLibSoap.AddLabel(TxTemplateLibrary.ServiceReference.TxLibrary.AddLabelRequest request) {
            return base.Channel.AddLabel(request);
        }
        
        public int AddLabel(string login, string password, string machineName, string user, string label) {
            TxTemplateLibrary.ServiceReference.TxLibrary.AddLabelRequest inValue = new TxTemplateLibrary.ServiceReference.TxLibrary.AddLabelRequest();
            inValue.Body = new TxTemplateLibrary.ServiceReference.TxLibrary.AddLabelRequestBody();
            inValue.Body.login = login;
            inValue.Body.password = password;
            inValue.Body.machineName = machineName;
            inValue.Body.user = user;
            inValue.Body.label = label;
            TxTemplateLibrary.ServiceReference.TxLibrary.AddLabelResponse retVal = ((TxTemplateLibrary.ServiceReference.TxLibrary.TxTemplateLibSoap)(this)).AddLabel(inValue);
            return retVal.Body.AddLabelResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TxTemplateLibrary.ServiceReference.TxLibrary.RenameLabelResponse TxTemplateLibrary.ServiceReference.TxLibrary.TxTemplateLibSoap.RenameLabel(TxTemplateLibrary.ServiceReference.TxLibrary.RenameLabelRequest request) {
            return base.Channel.RenameLabel(request);
        }
        
        public bool RenameLabel(string login, string password, string machineName, string user, int id, string name) {
            TxTemplateLibrary.ServiceReference.TxLibrary.RenameLabelRequest inValue = new TxTemplateLibrary.ServiceReference.TxLibrary.RenameLabelRequest();
            inValue.Body = new TxTemplateLibrary.ServiceReference.TxLibrary.RenameLabelRequestBody();
            inValue.Body.login = login;
            inValue.Body.password = password;
            inValue.Body.machineName = machineName;
            inValue.Body.user = user;
            inValue.Body.id = id;
            inValue.Body.name = name;
            TxTemplateLibrary.ServiceReference.TxLibrary.RenameLabelResponse retVal = ((TxTemplateLibrary.ServiceReference.TxLibrary.TxTemplateLibSoap)(this)).RenameLabel(inValue);
            return retVal.Body.RenameLabelResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TxTemplateLibrary.ServiceReference.TxLibrary.RemoveLabelResponse TxTemplateLibrary.ServiceReference.TxLibrary.TxTemplateLibSoap.RemoveLabel(TxTemplateLibrary.ServiceReference.TxLibrary.RemoveLabelRequest request) {
            return base.Channel.RemoveLabel(request);
        }
        
        public bool RemoveLabel(string login, string password, string machineName, string user, int id) {
            TxTemplateLibrary.ServiceReference.TxLibrary.RemoveLabelRequest inValue = new TxTemplateLibrary.ServiceReference.TxLibrary.RemoveLabelRequest();
            inValue.Body = new TxTemplateLibrary.ServiceReference.TxLibrary.RemoveLabelRequestBody();
            inValue.Body.login = login;
            inValue.Body.password = password;
            inValue.Body.machineName = machineName;
            inValue.Body.user = user;
            inValue.Body.id = id;
            TxTemplateLibrary.ServiceReference.TxLibrary.RemoveLabelResponse retVal = ((TxTemplateLibrary.ServiceReference.TxLibrary.TxTemplateLibSoap)(this)).RemoveLabel(inValue);
            return retVal.Body.RemoveLabelResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TxTemplateLibrary.ServiceReference.TxLibrary.GetTextTemplatesResponse TxTemplateLibrary.ServiceReference.TxLibrary.TxTemplateLibSoap.GetTextTemplates(TxTemplateLibrary.ServiceReference.TxLibrary.GetTextTemplatesRequest request) {
            return base.Channel.GetTextTemplates(request);
        }
        
        public TxTemplateLibrary.ServiceReference.TxLibrary.TxTemplateModel[] GetTextTemplates(string login, string password, int idLabel) {
            TxTemplateLibrary.ServiceReference.TxLibrary.GetTextTemplatesRequest inValue = new TxTemplateLibrary.ServiceReference.TxLibrary.GetTextTemplatesRequest();
            inValue.Body = new TxTemplateLibrary.ServiceReference.TxLibrary.GetTextTemplatesRequestBody();
            inValue.Body.login = login;
            inValue.Body.password = password;
            inValue.Body.idLabel = idLabel;
            TxTemplateLibrary.ServiceReference.TxLibrary.GetTextTemplatesResponse retVal = ((TxTemplateLibrary.ServiceReference.TxLibrary.TxTemplateLibSoap)(this)).GetTextTemplates(inValue);
            return retVal.Body.GetTextTemplatesResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TxTemplateLibrary.ServiceReference.TxLibrary.AddTextTemplateResponse TxTemplateLibrary.ServiceReference.TxLibrary.TxTemplateLibSoap.AddTextTemplate(TxTemplateLibrary.ServiceReference.TxLibrary.AddTextTemplateRequest request) {
            return base.Channel.AddTextTemplate(request);
        }
        
        public int AddTextTemplate(string login, string password, string machineName, string user, string name, byte[] fileBytes) {
            TxTemplateLibrary.ServiceReference.TxLibrary.AddTextTemplateRequest inValue = new TxTemplateLibrary.ServiceReference.TxLibrary.AddTextTemplateRequest();
            inValue.Body = new TxTemplateLibrary.ServiceReference.TxLibrary.AddTextTemplateRequestBody();
            inValue.Body.login = login;
            inValue.Body.password = password;
            inValue.Body.machineName = machineName;
            inValue.Body.user = user;
            inValue.Body.name = name;
            inValue.Body.fileBytes = fileBytes;
            TxTemplateLibrary.ServiceReference.TxLibrary.AddTextTemplateResponse retVal = ((TxTemplateLibrary.ServiceReference.TxLibrary.TxTemplateLibSoap)(this)).AddTextTemplate(inValue);
            return retVal.Body.AddTextTemplateResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TxTemplateLibrary.ServiceReference.TxLibrary.RemoveTextTemplateResponse TxTemplateLibrary.ServiceReference.TxLibrary.TxTemplateLibSoap.RemoveTextTemplate(TxTemplateLibrary.ServiceReference.TxLibrary.RemoveTextTemplateRequest request) {
            return base.Channel.RemoveTextTemplate(request);
        }
        
        public bool RemoveTextTemplate(string login, string password, string machineName, string user, int id) {
            TxTemplateLibrary.ServiceReference.TxLibrary.RemoveTextTemplateRequest inValue = new TxTemplateLibrary.ServiceReference.TxLibrary.RemoveTextTemplateRequest();
            inValue.Body = new TxTemplateLibrary.ServiceReference.TxLibrary.RemoveTextTemplateRequestBody();
            inValue.Body.login = login;
            inValue.Body.password = password;
            inValue.Body.machineName = machineName;
            inValue.Body.user = user;
            inValue.Body.id = id;
            TxTemplateLibrary.ServiceReference.TxLibrary.RemoveTextTemplateResponse retVal = ((TxTemplateLibrary.ServiceReference.TxLibrary.TxTemplateLibSoap)(this)).RemoveTextTemplate(inValue);
            return retVal.Body.RemoveTextTemplateResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TxTemplateLibrary.ServiceReference.TxLibrary.UpdateTextTemplateResponse TxTemplateLibrary.ServiceReference.TxLibrary.TxTemplateLibSoap.UpdateTextTemplate(TxTemplateLibrary.ServiceReference.TxLibrary.UpdateTextTemplateRequest request) {
            return base.Channel.UpdateTextTemplate(request);
        }
        
        public bool UpdateTextTemplate(string login, string password, string machineName, string user, int id, string description) {
            TxTemplateLibrary.ServiceReference.TxLibrary.UpdateTextTemplateRequest inValue = new TxTemplateLibrary.ServiceReference.TxLibrary.UpdateTextTemplateRequest();
            inValue.Body = new TxTemplateLibrary.ServiceReference.TxLibrary.UpdateTextTemplateRequestBody();
            inValue.Body.login = login;
            inValue.Body.password = password;
            inValue.Body.machineName = machineName;
            inValue.Body.user = user;
            inValue.Body.id = id;
            inValue.Body.description = description;
            TxTemplateLibrary.ServiceReference.TxLibrary.UpdateTextTemplateResponse retVal = ((TxTemplateLibrary.ServiceReference.TxLibrary.TxTemplateLibSoap)(this)).UpdateTextTemplate(inValue);
            return retVal.Body.UpdateTextTemplateResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TxTemplateLibrary.ServiceReference.TxLibrary.RenameTextTemplateResponse TxTemplateLibrary.ServiceReference.TxLibrary.TxTemplateLibSoap.RenameTextTemplate(TxTemplateLibrary.ServiceReference.TxLibrary.RenameTextTemplateRequest request) {
            return base.Channel.RenameTextTemplate(request);
        }
        
        public bool RenameTextTemplate(string login, string password, string machineName, string user, int id, string name, string description, byte[] fileBytes) {
            TxTemplateLibrary.ServiceReference.TxLibrary.RenameTextTemplateRequest inValue = new TxTemplateLibrary.ServiceReference.TxLibrary.RenameTextTemplateRequest();
            inValue.Body = new TxTemplateLibrary.ServiceReference.TxLibrary.RenameTextTemplateRequestBody();
            inValue.Body.login = login;
            inValue.Body.password = password;
            inValue.Body.machineName = machineName;
            inValue.Body.user = user;
            inValue.Body.id = id;
            inValue.Body.name = name;
            inValue.Body.description = description;
            inValue.Body.fileBytes = fileBytes;
            TxTemplateLibrary.ServiceReference.TxLibrary.RenameTextTemplateResponse retVal = ((TxTemplateLibrary.ServiceReference.TxLibrary.TxTemplateLibSoap)(this)).RenameTextTemplate(inValue);
            return retVal.Body.RenameTextTemplateResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TxTemplateLibrary.ServiceReference.TxLibrary.SetTextTemplateLabelsResponse TxTemplateLibrary.ServiceReference.TxLibrary.TxTemplateLibSoap.SetTextTemplateLabels(TxTemplateLibrary.ServiceReference.TxLibrary.SetTextTemplateLabelsRequest request) {
            return base.Channel.SetTextTemplateLabels(request);
        }
        
        public bool SetTextTemplateLabels(string login, string password, string machineName, string user, int id, TxTemplateLibrary.ServiceReference.TxLibrary.ArrayOfInt labelIds) {
            TxTemplateLibrary.ServiceReference.TxLibrary.SetTextTemplateLabelsRequest inValue = new TxTemplateLibrary.ServiceReference.TxLibrary.SetTextTemplateLabelsRequest();
            inValue.Body = new TxTemplateLibrary.ServiceReference.TxLibrary.SetTextTemplateLabelsRequestBody();
            inValue.Body.login = login;
            inValue.Body.password = password;
            inValue.Body.machineName = machineName;
            inValue.Body.user = user;
            inValue.Body.id = id;
            inValue.Body.labelIds = labelIds;
            TxTemplateLibrary.ServiceReference.TxLibrary.SetTextTemplateLabelsResponse retVal = ((TxTemplateLibrary.ServiceReference.TxLibrary.TxTemplateLibSoap)(this)).SetTextTemplateLabels(inValue);
            return retVal.Body.SetTextTemplateLabelsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TxTemplateLibrary.ServiceReference.TxLibrary.DownloadTextTemplateResponse TxTemplateLibrary.ServiceReference.TxLibrary.TxTemplateLibSoap.DownloadTextTemplate(TxTemplateLibrary.ServiceReference.TxLibrary.DownloadTextTemplateRequest request) {
            return base.Channel.DownloadTextTemplate(request);
        }
        
        public byte[] DownloadTextTemplate(string login, string password, string machineName, string user, int id) {
            TxTemplateLibrary.ServiceReference.TxLibrary.DownloadTextTemplateRequest inValue = new TxTemplateLibrary.ServiceReference.TxLibrary.DownloadTextTemplateRequest();
            inValue.Body = new TxTemplateLibrary.ServiceReference.TxLibrary.DownloadTextTemplateRequestBody();
            inValue.Body.login = login;
            inValue.Body.password = password;
            inValue.Body.machineName = machineName;
            inValue.Body.user = user;
            inValue.Body.id = id;
            TxTemplateLibrary.ServiceReference.TxLibrary.DownloadTextTemplateResponse retVal = ((TxTemplateLibrary.ServiceReference.TxLibrary.TxTemplateLibSoap)(this)).DownloadTextTemplate(inValue);
            return retVal.Body.DownloadTextTemplateResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TxTemplateLibrary.ServiceReference.TxLibrary.GetAuditLogResponse TxTemplateLibrary.ServiceReference.TxLibrary.TxTemplateLibSoap.GetAuditLog(TxTemplateLibrary.ServiceReference.TxLibrary.GetAuditLogRequest request) {
            return base.Channel.GetAuditLog(request);
        }
        
        public TxTemplateLibrary.ServiceReference.TxLibrary.AuditModel[] GetAuditLog(string login, string password) {
            TxTemplateLibrary.ServiceReference.TxLibrary.GetAuditLogRequest inValue = new TxTemplateLibrary.ServiceReference.TxLibrary.GetAuditLogRequest();
            inValue.Body = new TxTemplateLibrary.ServiceReference.TxLibrary.GetAuditLogRequestBody();
            inValue.Body.login = login;
            inValue.Body.password = password;
            TxTemplateLibrary.ServiceReference.TxLibrary.GetAuditLogResponse retVal = ((TxTemplateLibrary.ServiceReference.TxLibrary.TxTemplateLibSoap)(this)).GetAuditLog(inValue);
            return retVal.Body.GetAuditLogResult;
        }
    }
}
