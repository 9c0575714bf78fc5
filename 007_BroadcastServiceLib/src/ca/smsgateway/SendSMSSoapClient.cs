namespace BroadcastServiceLib.ca.smsgateway {
    using System.Diagnostics;


    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class SendSMSSoapClient : System.ServiceModel.ClientBase<BroadcastServiceLib.ca.smsgateway.SendSMSSoap>, BroadcastServiceLib.ca.smsgateway.SendSMSSoap {
        public SendSMSSoapClient() {
        }
        
        public SendSMSSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public SendSMSSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SendSMSSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SendSMSSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.SendMessageResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendMessage(BroadcastServiceLib.ca.smsgateway.SendMessageRequest request) {
            return base.Channel.SendMessage(request);
        }
        
        public string SendMessage(string CellNumber, string MessageBody, string AccountKey) {
            BroadcastServiceLib.ca.smsgateway.SendMessageRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendMessageRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendMessageRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.AccountKey = AccountKey;
            BroadcastServiceLib.ca.smsgateway.SendMessageResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendMessage(inValue);
            return retVal.Body.SendMessageResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMessageResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendMessageAsync(BroadcastServiceLib.ca.smsgateway.SendMessageRequest request) {
            return base.Channel.SendMessageAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMessageResponse> SendMessageAsync(string CellNumber, string MessageBody, string AccountKey) {
            BroadcastServiceLib.ca.smsgateway.SendMessageRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendMessageRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendMessageRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.AccountKey = AccountKey;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendMessageAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.SendMultimediaMessageResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendMultimediaMessage(BroadcastServiceLib.ca.smsgateway.SendMultimediaMessageRequest request) {
            return base.Channel.SendMultimediaMessage(request);
        }
        
        public string SendMultimediaMessage(string CellNumber, string ContentURL, string AccountKey) {
            BroadcastServiceLib.ca.smsgateway.SendMultimediaMessageRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendMultimediaMessageRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendMultimediaMessageRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.ContentURL = ContentURL;
            inValue.Body.AccountKey = AccountKey;
            BroadcastServiceLib.ca.smsgateway.SendMultimediaMessageResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendMultimediaMessage(inValue);
            return retVal.Body.SendMultimediaMessageResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMultimediaMessageResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendMultimediaMessageAsync(BroadcastServiceLib.ca.smsgateway.SendMultimediaMessageRequest request) {
            return base.Channel.SendMultimediaMessageAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMultimediaMessageResponse> SendMultimediaMessageAsync(string CellNumber, string ContentURL, string AccountKey) {
            BroadcastServiceLib.ca.smsgateway.SendMultimediaMessageRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendMultimediaMessageRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendMultimediaMessageRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.ContentURL = ContentURL;
            inValue.Body.AccountKey = AccountKey;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendMultimediaMessageAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.SendMessageMultiRouteResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendMessageMultiRoute(BroadcastServiceLib.ca.smsgateway.SendMessageMultiRouteRequest request) {
            return base.Channel.SendMessageMultiRoute(request);
        }
        
        public string SendMessageMultiRoute(string CellNumber, string MessageBody, string AccountKey) {
            BroadcastServiceLib.ca.smsgateway.SendMessageMultiRouteRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendMessageMultiRouteRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendMessageMultiRouteRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.AccountKey = AccountKey;
            BroadcastServiceLib.ca.smsgateway.SendMessageMultiRouteResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendMessageMultiRoute(inValue);
            return retVal.Body.SendMessageMultiRouteResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMessageMultiRouteResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendMessageMultiRouteAsync(BroadcastServiceLib.ca.smsgateway.SendMessageMultiRouteRequest request) {
            return base.Channel.SendMessageMultiRouteAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMessageMultiRouteResponse> SendMessageMultiRouteAsync(string CellNumber, string MessageBody, string AccountKey) {
            BroadcastServiceLib.ca.smsgateway.SendMessageMultiRouteRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendMessageMultiRouteRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendMessageMultiRouteRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.AccountKey = AccountKey;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendMessageMultiRouteAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.SendMultiMessageWithReferenceResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendMultiMessageWithReference(BroadcastServiceLib.ca.smsgateway.SendMultiMessageWithReferenceRequest request) {
            return base.Channel.SendMultiMessageWithReference(request);
        }
        
        public string SendMultiMessageWithReference(string CellNumber, string MessageBody, string AccountKey, string Reference) {
            BroadcastServiceLib.ca.smsgateway.SendMultiMessageWithReferenceRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendMultiMessageWithReferenceRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendMultiMessageWithReferenceRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            BroadcastServiceLib.ca.smsgateway.SendMultiMessageWithReferenceResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendMultiMessageWithReference(inValue);
            return retVal.Body.SendMultiMessageWithReferenceResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMultiMessageWithReferenceResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendMultiMessageWithReferenceAsync(BroadcastServiceLib.ca.smsgateway.SendMultiMessageWithReferenceRequest request) {
            return base.Channel.SendMultiMessageWithReferenceAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMultiMessageWithReferenceResponse> SendMultiMessageWithReferenceAsync(string CellNumber, string MessageBody, string AccountKey, string Reference) {
            BroadcastServiceLib.ca.smsgateway.SendMultiMessageWithReferenceRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendMultiMessageWithReferenceRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendMultiMessageWithReferenceRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendMultiMessageWithReferenceAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendMessageWithReference(BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceRequest request) {
            return base.Channel.SendMessageWithReference(request);
        }
        
        public string SendMessageWithReference(string CellNumber, string MessageBody, string AccountKey, string Reference) {
            BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendMessageWithReference(inValue);
            return retVal.Body.SendMessageWithReferenceResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendMessageWithReferenceAsync(BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceRequest request) {
            return base.Channel.SendMessageWithReferenceAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceResponse> SendMessageWithReferenceAsync(string CellNumber, string MessageBody, string AccountKey, string Reference) {
            BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendMessageWithReferenceAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendUnicodeMessage(BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageRequest request) {
            return base.Channel.SendUnicodeMessage(request);
        }
        
        public string SendUnicodeMessage(string CellNumber, string MessageBody, string AccountKey, string Reference) {
            BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendUnicodeMessage(inValue);
            return retVal.Body.SendUnicodeMessageResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendUnicodeMessageAsync(BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageRequest request) {
            return base.Channel.SendUnicodeMessageAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageResponse> SendUnicodeMessageAsync(string CellNumber, string MessageBody, string AccountKey, string Reference) {
            BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendUnicodeMessageAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageMultiResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendUnicodeMessageMulti(BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageMultiRequest request) {
            return base.Channel.SendUnicodeMessageMulti(request);
        }
        
        public string SendUnicodeMessageMulti(string CellNumber, string MessageBody, string AccountKey, string Reference) {
            BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageMultiRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageMultiRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageMultiRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageMultiResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendUnicodeMessageMulti(inValue);
            return retVal.Body.SendUnicodeMessageMultiResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageMultiResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendUnicodeMessageMultiAsync(BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageMultiRequest request) {
            return base.Channel.SendUnicodeMessageMultiAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageMultiResponse> SendUnicodeMessageMultiAsync(string CellNumber, string MessageBody, string AccountKey, string Reference) {
            BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageMultiRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageMultiRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageMultiRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendUnicodeMessageMultiAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendMessageWithPriority(BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityRequest request) {
            return base.Channel.SendMessageWithPriority(request);
        }
        
        public string SendMessageWithPriority(
                    string CellNumber, 
                    string MessageBody, 
                    string AccountKey, 
                    string Reference, 
                    int Priority) {
            BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            inValue.Body.Priority = Priority;
            BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendMessageWithPriority(inValue);
            return retVal.Body.SendMessageWithPriorityResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendMessageWithPriorityAsync(BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityRequest request) {
            return base.Channel.SendMessageWithPriorityAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityResponse> SendMessageWithPriorityAsync(string CellNumber, string MessageBody, string AccountKey, string Reference, int Priority) {
            BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            inValue.Body.Priority = Priority;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendMessageWithPriorityAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageExtendedResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendUnicodeMessageExtended(BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageExtendedRequest request) {
            return base.Channel.SendUnicodeMessageExtended(request);
        }
        
        public BroadcastServiceLib.ca.smsgateway.SMSSendMessageResponse SendUnicodeMessageExtended(string CellNumber, string MessageBody, string AccountKey, string Reference) {
            BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageExtendedRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageExtendedRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageExtendedRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageExtendedResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendUnicodeMessageExtended(inValue);
            return retVal.Body.SendUnicodeMessageExtendedResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageExtendedResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendUnicodeMessageExtendedAsync(BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageExtendedRequest request) {
            return base.Channel.SendUnicodeMessageExtendedAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageExtendedResponse> SendUnicodeMessageExtendedAsync(string CellNumber, string MessageBody, string AccountKey, string Reference) {
            BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageExtendedRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageExtendedRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageExtendedRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendUnicodeMessageExtendedAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceExtendedResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendMessageWithReferenceExtended(BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceExtendedRequest request) {
            return base.Channel.SendMessageWithReferenceExtended(request);
        }
        
        public BroadcastServiceLib.ca.smsgateway.SMSSendMessageResponse SendMessageWithReferenceExtended(string CellNumber, string MessageBody, string AccountKey, string Reference) {
            BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceExtendedRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceExtendedRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceExtendedRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceExtendedResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendMessageWithReferenceExtended(inValue);
            return retVal.Body.SendMessageWithReferenceExtendedResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceExtendedResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendMessageWithReferenceExtendedAsync(BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceExtendedRequest request) {
            return base.Channel.SendMessageWithReferenceExtendedAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceExtendedResponse> SendMessageWithReferenceExtendedAsync(string CellNumber, string MessageBody, string AccountKey, string Reference) {
            BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceExtendedRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceExtendedRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceExtendedRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendMessageWithReferenceExtendedAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityExtendedResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendMessageWithPriorityExtended(BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityExtendedRequest request) {
            return base.Channel.SendMessageWithPriorityExtended(request);
        }
        
        public BroadcastServiceLib.ca.smsgateway.SMSSendMessageResponse SendMessageWithPriorityExtended(
                    string CellNumber, 
                    string MessageBody, 
                    string AccountKey, 
                    string Reference, 
                    int Priority) {
            BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityExtendedRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityExtendedRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityExtendedRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            inValue.Body.Priority = Priority;
            BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityExtendedResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendMessageWithPriorityExtended(inValue);
            return retVal.Body.SendMessageWithPriorityExtendedResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityExtendedResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendMessageWithPriorityExtendedAsync(BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityExtendedRequest request) {
            return base.Channel.SendMessageWithPriorityExtendedAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityExtendedResponse> SendMessageWithPriorityExtendedAsync(string CellNumber, string MessageBody, string AccountKey, string Reference, int Priority) {
            BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityExtendedRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityExtendedRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityExtendedRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            inValue.Body.Priority = Priority;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendMessageWithPriorityExtendedAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.SendMessageExtendedResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendMessageExtended(BroadcastServiceLib.ca.smsgateway.SendMessageExtendedRequest request) {
            return base.Channel.SendMessageExtended(request);
        }
        
        public BroadcastServiceLib.ca.smsgateway.SMSSendMessageResponse SendMessageExtended(string CellNumber, string MessageBody, string AccountKey) {
            BroadcastServiceLib.ca.smsgateway.SendMessageExtendedRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendMessageExtendedRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendMessageExtendedRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.AccountKey = AccountKey;
            BroadcastServiceLib.ca.smsgateway.SendMessageExtendedResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendMessageExtended(inValue);
            return retVal.Body.SendMessageExtendedResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMessageExtendedResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendMessageExtendedAsync(BroadcastServiceLib.ca.smsgateway.SendMessageExtendedRequest request) {
            return base.Channel.SendMessageExtendedAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMessageExtendedResponse> SendMessageExtendedAsync(string CellNumber, string MessageBody, string AccountKey) {
            BroadcastServiceLib.ca.smsgateway.SendMessageExtendedRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendMessageExtendedRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendMessageExtendedRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.AccountKey = AccountKey;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendMessageExtendedAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.SendInternationalMessageResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendInternationalMessage(BroadcastServiceLib.ca.smsgateway.SendInternationalMessageRequest request) {
            return base.Channel.SendInternationalMessage(request);
        }
        
        public string SendInternationalMessage(string CellNumber, string MessageBody, string AccountKey, string Reference, string SenderID) {
            BroadcastServiceLib.ca.smsgateway.SendInternationalMessageRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendInternationalMessageRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendInternationalMessageRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            inValue.Body.SenderID = SenderID;
            BroadcastServiceLib.ca.smsgateway.SendInternationalMessageResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendInternationalMessage(inValue);
            return retVal.Body.SendInternationalMessageResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendInternationalMessageResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendInternationalMessageAsync(BroadcastServiceLib.ca.smsgateway.SendInternationalMessageRequest request) {
            return base.Channel.SendInternationalMessageAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendInternationalMessageResponse> SendInternationalMessageAsync(string CellNumber, string MessageBody, string AccountKey, string Reference, string SenderID) {
            BroadcastServiceLib.ca.smsgateway.SendInternationalMessageRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendInternationalMessageRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendInternationalMessageRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            inValue.Body.SenderID = SenderID;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendInternationalMessageAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendMessageViaDedicatedNumber(BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberRequest request) {
            return base.Channel.SendMessageViaDedicatedNumber(request);
        }
        
        public string SendMessageViaDedicatedNumber(string CellNumber, string MessageBody, string AccountKey, string Reference, string SenderNumber) {
            BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            inValue.Body.SenderNumber = SenderNumber;
            BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendMessageViaDedicatedNumber(inValue);
            return retVal.Body.SendMessageViaDedicatedNumberResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendMessageViaDedicatedNumberAsync(BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberRequest request) {
            return base.Channel.SendMessageViaDedicatedNumberAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberResponse> SendMessageViaDedicatedNumberAsync(string CellNumber, string MessageBody, string AccountKey, string Reference, string SenderNumber) {
            BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            inValue.Body.SenderNumber = SenderNumber;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendMessageViaDedicatedNumberAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberExtendedResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendMessageViaDedicatedNumberExtended(BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberExtendedRequest request) {
            return base.Channel.SendMessageViaDedicatedNumberExtended(request);
        }
        
        public BroadcastServiceLib.ca.smsgateway.SMSSendMessageResponse SendMessageViaDedicatedNumberExtended(string CellNumber, string MessageBody, string AccountKey, string Reference, string SenderNumber) {
            BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberExtendedRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberExtendedRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberExtendedRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            inValue.Body.SenderNumber = SenderNumber;
            BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberExtendedResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendMessageViaDedicatedNumberExtended(inValue);
            return retVal.Body.SendMessageViaDedicatedNumberExtendedResult;
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberExtendedResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendMessageViaDedicatedNumberExtendedAsync(BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberExtendedRequest request) {
            return base.Channel.SendMessageViaDedicatedNumberExtendedAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberExtendedResponse> SendMessageViaDedicatedNumberExtendedAsync(string CellNumber, string MessageBody, string AccountKey, string Reference, string SenderNumber) {
            BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberExtendedRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberExtendedRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberExtendedRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            inValue.Body.SenderNumber = SenderNumber;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendMessageViaDedicatedNumberExtendedAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.GetSentMessagesResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetSentMessages(BroadcastServiceLib.ca.smsgateway.GetSentMessagesRequest request) {
            return base.Channel.GetSentMessages(request);
        }
        
        public BroadcastServiceLib.ca.smsgateway.SMSOutgoingMessage[] GetSentMessages(string AccountKey, int MessageCount) {
            BroadcastServiceLib.ca.smsgateway.GetSentMessagesRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetSentMessagesRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetSentMessagesRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.MessageCount = MessageCount;
            BroadcastServiceLib.ca.smsgateway.GetSentMessagesResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetSentMessages(inValue);
            return retVal.Body.GetSentMessagesResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetSentMessagesResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetSentMessagesAsync(BroadcastServiceLib.ca.smsgateway.GetSentMessagesRequest request) {
            return base.Channel.GetSentMessagesAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetSentMessagesResponse> GetSentMessagesAsync(string AccountKey, int MessageCount) {
            BroadcastServiceLib.ca.smsgateway.GetSentMessagesRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetSentMessagesRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetSentMessagesRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.MessageCount = MessageCount;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetSentMessagesAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.GetUnsentMessagesResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetUnsentMessages(BroadcastServiceLib.ca.smsgateway.GetUnsentMessagesRequest request) {
            return base.Channel.GetUnsentMessages(request);
        }
        
        public BroadcastServiceLib.ca.smsgateway.SMSOutgoingMessage[] GetUnsentMessages(string AccountKey, System.DateTime DateFrom, System.DateTime DateTo, int MessageStatus) {
            BroadcastServiceLib.ca.smsgateway.GetUnsentMessagesRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetUnsentMessagesRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetUnsentMessagesRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.DateFrom = DateFrom;
            inValue.Body.DateTo = DateTo;
            inValue.Body.MessageStatus = MessageStatus;
            BroadcastServiceLib.ca.smsgateway.GetUnsentMessagesResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetUnsentMessages(inValue);
            return retVal.Body.GetUnsentMessagesResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetUnsentMessagesResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetUnsentMessagesAsync(BroadcastServiceLib.ca.smsgateway.GetUnsentMessagesRequest request) {
            return base.Channel.GetUnsentMessagesAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetUnsentMessagesResponse> GetUnsentMessagesAsync(string AccountKey, System.DateTime DateFrom, System.DateTime DateTo, int MessageStatus) {
            BroadcastServiceLib.ca.smsgateway.GetUnsentMessagesRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetUnsentMessagesRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetUnsentMessagesRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.DateFrom = DateFrom;
            inValue.Body.DateTo = DateTo;
            inValue.Body.MessageStatus = MessageStatus;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetUnsentMessagesAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetSentMessagesAfterID(BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDRequest request) {
            return base.Channel.GetSentMessagesAfterID(request);
        }
        
        public BroadcastServiceLib.ca.smsgateway.SMSOutgoingMessage[] GetSentMessagesAfterID(string AccountKey, int MessageNumber) {
            BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.MessageNumber = MessageNumber;
            BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetSentMessagesAfterID(inValue);
            return retVal.Body.GetSentMessagesAfterIDResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetSentMessagesAfterIDAsync(BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDRequest request) {
            return base.Channel.GetSentMessagesAfterIDAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDResponse> GetSentMessagesAfterIDAsync(string AccountKey, int MessageNumber) {
            BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.MessageNumber = MessageNumber;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetSentMessagesAfterIDAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetSentMessagesByReference(BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceRequest request) {
            return base.Channel.GetSentMessagesByReference(request);
        }
        
        public BroadcastServiceLib.ca.smsgateway.SMSOutgoingMessage[] GetSentMessagesByReference(string AccountKey, string Reference) {
            BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetSentMessagesByReference(inValue);
            return retVal.Body.GetSentMessagesByReferenceResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetSentMessagesByReferenceAsync(BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceRequest request) {
            return base.Channel.GetSentMessagesByReferenceAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceResponse> GetSentMessagesByReferenceAsync(string AccountKey, string Reference) {
            BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetSentMessagesByReferenceAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceAfterIDResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetSentMessagesByReferenceAfterID(BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceAfterIDRequest request) {
            return base.Channel.GetSentMessagesByReferenceAfterID(request);
        }
        
        public BroadcastServiceLib.ca.smsgateway.SMSOutgoingMessage[] GetSentMessagesByReferenceAfterID(string AccountKey, string Reference, int MessageNumber) {
            BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceAfterIDRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceAfterIDRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceAfterIDRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            inValue.Body.MessageNumber = MessageNumber;
            BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceAfterIDResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetSentMessagesByReferenceAfterID(inValue);
            return retVal.Body.GetSentMessagesByReferenceAfterIDResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceAfterIDResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetSentMessagesByReferenceAfterIDAsync(BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceAfterIDRequest request) {
            return base.Channel.GetSentMessagesByReferenceAfterIDAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceAfterIDResponse> GetSentMessagesByReferenceAfterIDAsync(string AccountKey, string Reference, int MessageNumber) {
            BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceAfterIDRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceAfterIDRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceAfterIDRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            inValue.Body.MessageNumber = MessageNumber;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetSentMessagesByReferenceAfterIDAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDSimpleResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetSentMessagesAfterIDSimple(BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDSimpleRequest request) {
            return base.Channel.GetSentMessagesAfterIDSimple(request);
        }
        
        public BroadcastServiceLib.ca.smsgateway.ArrayOfString GetSentMessagesAfterIDSimple(string AccountKey, int MessageNumber) {
            BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDSimpleRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDSimpleRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDSimpleRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.MessageNumber = MessageNumber;
            BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDSimpleResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetSentMessagesAfterIDSimple(inValue);
            return retVal.Body.GetSentMessagesAfterIDSimpleResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDSimpleResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetSentMessagesAfterIDSimpleAsync(BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDSimpleRequest request) {
            return base.Channel.GetSentMessagesAfterIDSimpleAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDSimpleResponse> GetSentMessagesAfterIDSimpleAsync(string AccountKey, int MessageNumber) {
            BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDSimpleRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDSimpleRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDSimpleRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.MessageNumber = MessageNumber;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetSentMessagesAfterIDSimpleAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetIncomingMessagesByReference(BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceRequest request) {
            return base.Channel.GetIncomingMessagesByReference(request);
        }
        
        public BroadcastServiceLib.ca.smsgateway.SMSIncomingMessage[] GetIncomingMessagesByReference(string AccountKey, int MessageCount, string Reference) {
            BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.MessageCount = MessageCount;
            inValue.Body.Reference = Reference;
            BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetIncomingMessagesByReference(inValue);
            return retVal.Body.GetIncomingMessagesByReferenceResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetIncomingMessagesByReferenceAsync(BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceRequest request) {
            return base.Channel.GetIncomingMessagesByReferenceAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceResponse> GetIncomingMessagesByReferenceAsync(string AccountKey, int MessageCount, string Reference) {
            BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.MessageCount = MessageCount;
            inValue.Body.Reference = Reference;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetIncomingMessagesByReferenceAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.GetRepliesToMessageResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetRepliesToMessage(BroadcastServiceLib.ca.smsgateway.GetRepliesToMessageRequest request) {
            return base.Channel.GetRepliesToMessage(request);
        }
        
        public BroadcastServiceLib.ca.smsgateway.SMSIncomingMessage[] GetRepliesToMessage(string AccountKey, int MessageID) {
            BroadcastServiceLib.ca.smsgateway.GetRepliesToMessageRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetRepliesToMessageRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetRepliesToMessageRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.MessageID = MessageID;
            BroadcastServiceLib.ca.smsgateway.GetRepliesToMessageResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetRepliesToMessage(inValue);
            return retVal.Body.GetRepliesToMessageResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetRepliesToMessageResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetRepliesToMessageAsync(BroadcastServiceLib.ca.smsgateway.GetRepliesToMessageRequest request) {
            return base.Channel.GetRepliesToMessageAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetRepliesToMessageResponse> GetRepliesToMessageAsync(string AccountKey, int MessageID) {
            BroadcastServiceLib.ca.smsgateway.GetRepliesToMessageRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetRepliesToMessageRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetRepliesToMessageRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.MessageID = MessageID;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetRepliesToMessageAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetIncomingMessages(BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesRequest request) {
            return base.Channel.GetIncomingMessages(request);
        }
        
        public BroadcastServiceLib.ca.smsgateway.SMSIncomingMessage[] GetIncomingMessages(string AccountKey, int MessageCount) {
            BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.MessageCount = MessageCount;
            BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetIncomingMessages(inValue);
            return retVal.Body.GetIncomingMessagesResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetIncomingMessagesAsync(BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesRequest request) {
            return base.Channel.GetIncomingMessagesAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesResponse> GetIncomingMessagesAsync(string AccountKey, int MessageCount) {
            BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.MessageCount = MessageCount;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetIncomingMessagesAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceAfterIDResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetIncomingMessagesByReferenceAfterID(BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceAfterIDRequest request) {
            return base.Channel.GetIncomingMessagesByReferenceAfterID(request);
        }
        
        public BroadcastServiceLib.ca.smsgateway.SMSIncomingMessage[] GetIncomingMessagesByReferenceAfterID(string AccountKey, int MessageNumber, string Reference) {
            BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceAfterIDRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceAfterIDRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceAfterIDRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.MessageNumber = MessageNumber;
            inValue.Body.Reference = Reference;
            BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceAfterIDResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetIncomingMessagesByReferenceAfterID(inValue);
            return retVal.Body.GetIncomingMessagesByReferenceAfterIDResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceAfterIDResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetIncomingMessagesByReferenceAfterIDAsync(BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceAfterIDRequest request) {
            return base.Channel.GetIncomingMessagesByReferenceAfterIDAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceAfterIDResponse> GetIncomingMessagesByReferenceAfterIDAsync(string AccountKey, int MessageNumber, string Reference) {
            BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceAfterIDRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceAfterIDRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceAfterIDRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.MessageNumber = MessageNumber;
            inValue.Body.Reference = Reference;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetIncomingMessagesByReferenceAfterIDAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetIncomingMessagesAfterID(BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDRequest request) {
            return base.Channel.GetIncomingMessagesAfterID(request);
        }
        
        public BroadcastServiceLib.ca.smsgateway.SMSIncomingMessage[] GetIncomingMessagesAfterID(string AccountKey, int MessageNumber) {
            BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.MessageNumber = MessageNumber;
            BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetIncomingMessagesAfterID(inValue);
            return retVal.Body.GetIncomingMessagesAfterIDResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetIncomingMessagesAfterIDAsync(BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDRequest request) {
            return base.Channel.GetIncomingMessagesAfterIDAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDResponse> GetIncomingMessagesAfterIDAsync(string AccountKey, int MessageNumber) {
            BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.MessageNumber = MessageNumber;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetIncomingMessagesAfterIDAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDExtendedResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetIncomingMessagesAfterIDExtended(BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDExtendedRequest request) {
            return base.Channel.GetIncomingMessagesAfterIDExtended(request);
        }
        
        public BroadcastServiceLib.ca.smsgateway.SMSIncomingMessageFull[] GetIncomingMessagesAfterIDExtended(string AccountKey, int MessageNumber) {
            BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDExtendedRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDExtendedRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDExtendedRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.MessageNumber = MessageNumber;
            BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDExtendedResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetIncomingMessagesAfterIDExtended(inValue);
            return retVal.Body.GetIncomingMessagesAfterIDExtendedResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDExtendedResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetIncomingMessagesAfterIDExtendedAsync(BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDExtendedRequest request) {
            return base.Channel.GetIncomingMessagesAfterIDExtendedAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDExtendedResponse> GetIncomingMessagesAfterIDExtendedAsync(string AccountKey, int MessageNumber) {
            BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDExtendedRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDExtendedRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDExtendedRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.MessageNumber = MessageNumber;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetIncomingMessagesAfterIDExtendedAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.SendBulkUnicodeMessageResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendBulkUnicodeMessage(BroadcastServiceLib.ca.smsgateway.SendBulkUnicodeMessageRequest request) {
            return base.Channel.SendBulkUnicodeMessage(request);
        }
        
        public string SendBulkUnicodeMessage(string AccountKey, string MessageBody, string Reference, BroadcastServiceLib.ca.smsgateway.ArrayOfString CellNumbers) {
            BroadcastServiceLib.ca.smsgateway.SendBulkUnicodeMessageRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendBulkUnicodeMessageRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendBulkUnicodeMessageRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.Reference = Reference;
            inValue.Body.CellNumbers = CellNumbers;
            BroadcastServiceLib.ca.smsgateway.SendBulkUnicodeMessageResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendBulkUnicodeMessage(inValue);
            return retVal.Body.SendBulkUnicodeMessageResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendBulkUnicodeMessageResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendBulkUnicodeMessageAsync(BroadcastServiceLib.ca.smsgateway.SendBulkUnicodeMessageRequest request) {
            return base.Channel.SendBulkUnicodeMessageAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendBulkUnicodeMessageResponse> SendBulkUnicodeMessageAsync(string AccountKey, string MessageBody, string Reference, BroadcastServiceLib.ca.smsgateway.ArrayOfString CellNumbers) {
            BroadcastServiceLib.ca.smsgateway.SendBulkUnicodeMessageRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendBulkUnicodeMessageRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendBulkUnicodeMessageRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.Reference = Reference;
            inValue.Body.CellNumbers = CellNumbers;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendBulkUnicodeMessageAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.SendBulkMessageResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendBulkMessage(BroadcastServiceLib.ca.smsgateway.SendBulkMessageRequest request) {
            return base.Channel.SendBulkMessage(request);
        }
        
        public string SendBulkMessage(string AccountKey, string MessageBody, string Reference, BroadcastServiceLib.ca.smsgateway.ArrayOfString CellNumbers) {
            BroadcastServiceLib.ca.smsgateway.SendBulkMessageRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendBulkMessageRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendBulkMessageRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.Reference = Reference;
            inValue.Body.CellNumbers = CellNumbers;
            BroadcastServiceLib.ca.smsgateway.SendBulkMessageResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendBulkMessage(inValue);
            return retVal.Body.SendBulkMessageResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendBulkMessageResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendBulkMessageAsync(BroadcastServiceLib.ca.smsgateway.SendBulkMessageRequest request) {
            return base.Channel.SendBulkMessageAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendBulkMessageResponse> SendBulkMessageAsync(string AccountKey, string MessageBody, string Reference, BroadcastServiceLib.ca.smsgateway.ArrayOfString CellNumbers) {
            BroadcastServiceLib.ca.smsgateway.SendBulkMessageRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendBulkMessageRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendBulkMessageRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.Reference = Reference;
            inValue.Body.CellNumbers = CellNumbers;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendBulkMessageAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.GetGrextIncomingMessagesAfterIDResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetGrextIncomingMessagesAfterID(BroadcastServiceLib.ca.smsgateway.GetGrextIncomingMessagesAfterIDRequest request) {
            return base.Channel.GetGrextIncomingMessagesAfterID(request);
        }
        
        public BroadcastServiceLib.ca.smsgateway.SMSIncomingMessage[] GetGrextIncomingMessagesAfterID(string AccountKey, int MessageNumber) {
            BroadcastServiceLib.ca.smsgateway.GetGrextIncomingMessagesAfterIDRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetGrextIncomingMessagesAfterIDRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetGrextIncomingMessagesAfterIDRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.MessageNumber = MessageNumber;
            BroadcastServiceLib.ca.smsgateway.GetGrextIncomingMessagesAfterIDResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetGrextIncomingMessagesAfterID(inValue);
            return retVal.Body.GetGrextIncomingMessagesAfterIDResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetGrextIncomingMessagesAfterIDResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetGrextIncomingMessagesAfterIDAsync(BroadcastServiceLib.ca.smsgateway.GetGrextIncomingMessagesAfterIDRequest request) {
            return base.Channel.GetGrextIncomingMessagesAfterIDAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetGrextIncomingMessagesAfterIDResponse> GetGrextIncomingMessagesAfterIDAsync(string AccountKey, int MessageNumber) {
            BroadcastServiceLib.ca.smsgateway.GetGrextIncomingMessagesAfterIDRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetGrextIncomingMessagesAfterIDRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetGrextIncomingMessagesAfterIDRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.MessageNumber = MessageNumber;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetGrextIncomingMessagesAfterIDAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.GetRemainingMessageCountResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetRemainingMessageCount(BroadcastServiceLib.ca.smsgateway.GetRemainingMessageCountRequest request) {
            return base.Channel.GetRemainingMessageCount(request);
        }
        
        public string GetRemainingMessageCount(string AccountKey) {
            BroadcastServiceLib.ca.smsgateway.GetRemainingMessageCountRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetRemainingMessageCountRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetRemainingMessageCountRequestBody();
            inValue.Body.AccountKey = AccountKey;
            BroadcastServiceLib.ca.smsgateway.GetRemainingMessageCountResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetRemainingMessageCount(inValue);
            return retVal.Body.GetRemainingMessageCountResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetRemainingMessageCountResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetRemainingMessageCountAsync(BroadcastServiceLib.ca.smsgateway.GetRemainingMessageCountRequest request) {
            return base.Channel.GetRemainingMessageCountAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetRemainingMessageCountResponse> GetRemainingMessageCountAsync(string AccountKey) {
            BroadcastServiceLib.ca.smsgateway.GetRemainingMessageCountRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetRemainingMessageCountRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetRemainingMessageCountRequestBody();
            inValue.Body.AccountKey = AccountKey;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetRemainingMessageCountAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.GetCreditsUsedInDateRangeResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetCreditsUsedInDateRange(BroadcastServiceLib.ca.smsgateway.GetCreditsUsedInDateRangeRequest request) {
            return base.Channel.GetCreditsUsedInDateRange(request);
        }
        
        public int GetCreditsUsedInDateRange(string AccountKey, System.DateTime DateFrom, System.DateTime DateTo) {
            BroadcastServiceLib.ca.smsgateway.GetCreditsUsedInDateRangeRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetCreditsUsedInDateRangeRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetCreditsUsedInDateRangeRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.DateFrom = DateFrom;
            inValue.Body.DateTo = DateTo;
            BroadcastServiceLib.ca.smsgateway.GetCreditsUsedInDateRangeResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetCreditsUsedInDateRange(inValue);
            return retVal.Body.GetCreditsUsedInDateRangeResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetCreditsUsedInDateRangeResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetCreditsUsedInDateRangeAsync(BroadcastServiceLib.ca.smsgateway.GetCreditsUsedInDateRangeRequest request) {
            return base.Channel.GetCreditsUsedInDateRangeAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetCreditsUsedInDateRangeResponse> GetCreditsUsedInDateRangeAsync(string AccountKey, System.DateTime DateFrom, System.DateTime DateTo) {
            BroadcastServiceLib.ca.smsgateway.GetCreditsUsedInDateRangeRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetCreditsUsedInDateRangeRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetCreditsUsedInDateRangeRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.DateFrom = DateFrom;
            inValue.Body.DateTo = DateTo;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetCreditsUsedInDateRangeAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.MoveCreditsToClientResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.MoveCreditsToClient(BroadcastServiceLib.ca.smsgateway.MoveCreditsToClientRequest request) {
            return base.Channel.MoveCreditsToClient(request);
        }
        
        public int MoveCreditsToClient(string MasterAccountKey, string ClientAccountKey, int NumberOfCredits) {
            BroadcastServiceLib.ca.smsgateway.MoveCreditsToClientRequest inValue = new BroadcastServiceLib.ca.smsgateway.MoveCreditsToClientRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.MoveCreditsToClientRequestBody();
            inValue.Body.MasterAccountKey = MasterAccountKey;
            inValue.Body.ClientAccountKey = ClientAccountKey;
            inValue.Body.NumberOfCredits = NumberOfCredits;
            BroadcastServiceLib.ca.smsgateway.MoveCreditsToClientResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).MoveCreditsToClient(inValue);
            return retVal.Body.MoveCreditsToClientResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.MoveCreditsToClientResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.MoveCreditsToClientAsync(BroadcastServiceLib.ca.smsgateway.MoveCreditsToClientRequest request) {
            return base.Channel.MoveCreditsToClientAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.MoveCreditsToClientResponse> MoveCreditsToClientAsync(string MasterAccountKey, string ClientAccountKey, int NumberOfCredits) {
            BroadcastServiceLib.ca.smsgateway.MoveCreditsToClientRequest inValue = new BroadcastServiceLib.ca.smsgateway.MoveCreditsToClientRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.MoveCreditsToClientRequestBody();
            inValue.Body.MasterAccountKey = MasterAccountKey;
            inValue.Body.ClientAccountKey = ClientAccountKey;
            inValue.Body.NumberOfCredits = NumberOfCredits;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).MoveCreditsToClientAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetOutgoingMessage(BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageRequest request) {
            return base.Channel.GetOutgoingMessage(request);
        }
        
        public BroadcastServiceLib.ca.smsgateway.SMSOutgoingMessage GetOutgoingMessage(int messageID, string accountKey) {
            BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageRequestBody();
            inValue.Body.messageID = messageID;
            inValue.Body.accountKey = accountKey;
            BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetOutgoingMessage(inValue);
            return retVal.Body.GetOutgoingMessageResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetOutgoingMessageAsync(BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageRequest request) {
            return base.Channel.GetOutgoingMessageAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageResponse> GetOutgoingMessageAsync(int messageID, string accountKey) {
            BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageRequestBody();
            inValue.Body.messageID = messageID;
            inValue.Body.accountKey = accountKey;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetOutgoingMessageAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.GetIncomingMessageResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetIncomingMessage(BroadcastServiceLib.ca.smsgateway.GetIncomingMessageRequest request) {
            return base.Channel.GetIncomingMessage(request);
        }
        
        public BroadcastServiceLib.ca.smsgateway.SMSIncomingMessage GetIncomingMessage(int messageID, string accountKey) {
            BroadcastServiceLib.ca.smsgateway.GetIncomingMessageRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetIncomingMessageRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetIncomingMessageRequestBody();
            inValue.Body.messageID = messageID;
            inValue.Body.accountKey = accountKey;
            BroadcastServiceLib.ca.smsgateway.GetIncomingMessageResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetIncomingMessage(inValue);
            return retVal.Body.GetIncomingMessageResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetIncomingMessageResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetIncomingMessageAsync(BroadcastServiceLib.ca.smsgateway.GetIncomingMessageRequest request) {
            return base.Channel.GetIncomingMessageAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetIncomingMessageResponse> GetIncomingMessageAsync(int messageID, string accountKey) {
            BroadcastServiceLib.ca.smsgateway.GetIncomingMessageRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetIncomingMessageRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetIncomingMessageRequestBody();
            inValue.Body.messageID = messageID;
            inValue.Body.accountKey = accountKey;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetIncomingMessageAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.SendTemplatedBulkMessageWithOptionsResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendTemplatedBulkMessageWithOptions(BroadcastServiceLib.ca.smsgateway.SendTemplatedBulkMessageWithOptionsRequest request) {
            return base.Channel.SendTemplatedBulkMessageWithOptions(request);
        }
        
        public string SendTemplatedBulkMessageWithOptions(
                    string AccountKey, 
                    string TemplateBody, 
                    string Reference, 
                    BroadcastServiceLib.ca.smsgateway.ArrayOfString CellNumbers, 
                    BroadcastServiceLib.ca.smsgateway.ArrayOfString[] Args, 
                    BroadcastServiceLib.ca.smsgateway.ArrayOfString Options) {
            BroadcastServiceLib.ca.smsgateway.SendTemplatedBulkMessageWithOptionsRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendTemplatedBulkMessageWithOptionsRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendTemplatedBulkMessageWithOptionsRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.TemplateBody = TemplateBody;
            inValue.Body.Reference = Reference;
            inValue.Body.CellNumbers = CellNumbers;
            inValue.Body.Args = Args;
            inValue.Body.Options = Options;
            BroadcastServiceLib.ca.smsgateway.SendTemplatedBulkMessageWithOptionsResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendTemplatedBulkMessageWithOptions(inValue);
            return retVal.Body.SendTemplatedBulkMessageWithOptionsResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendTemplatedBulkMessageWithOptionsResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendTemplatedBulkMessageWithOptionsAsync(BroadcastServiceLib.ca.smsgateway.SendTemplatedBulkMessageWithOptionsRequest request) {
            return base.Channel.SendTemplatedBulkMessageWithOptionsAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendTemplatedBulkMessageWithOptionsResponse> SendTemplatedBulkMessageWithOptionsAsync(string AccountKey, string TemplateBody, string Reference, BroadcastServiceLib.ca.smsgateway.ArrayOfString CellNumbers, BroadcastServiceLib.ca.smsgateway.ArrayOfString[] Args, BroadcastServiceLib.ca.smsgateway.ArrayOfString Options) {
            BroadcastServiceLib.ca.smsgateway.SendTemplatedBulkMessageWithOptionsRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendTemplatedBulkMessageWithOptionsRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendTemplatedBulkMessageWithOptionsRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.TemplateBody = TemplateBody;
            inValue.Body.Reference = Reference;
            inValue.Body.CellNumbers = CellNumbers;
            inValue.Body.Args = Args;
            inValue.Body.Options = Options;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendTemplatedBulkMessageWithOptionsAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.SendBulkMessageWithOptionsResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendBulkMessageWithOptions(BroadcastServiceLib.ca.smsgateway.SendBulkMessageWithOptionsRequest request) {
            return base.Channel.SendBulkMessageWithOptions(request);
        }
        
        public string SendBulkMessageWithOptions(
                    string AccountKey, 
                    string MessageBody, 
                    string Reference, 
                    BroadcastServiceLib.ca.smsgateway.ArrayOfString CellNumbers, 
                    BroadcastServiceLib.ca.smsgateway.ArrayOfString Options) {
            BroadcastServiceLib.ca.smsgateway.SendBulkMessageWithOptionsRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendBulkMessageWithOptionsRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendBulkMessageWithOptionsRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.Reference = Reference;
            inValue.Body.CellNumbers = CellNumbers;
            inValue.Body.Options = Options;
            BroadcastServiceLib.ca.smsgateway.SendBulkMessageWithOptionsResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendBulkMessageWithOptions(inValue);
            return retVal.Body.SendBulkMessageWithOptionsResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendBulkMessageWithOptionsResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendBulkMessageWithOptionsAsync(BroadcastServiceLib.ca.smsgateway.SendBulkMessageWithOptionsRequest request) {
            return base.Channel.SendBulkMessageWithOptionsAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendBulkMessageWithOptionsResponse> SendBulkMessageWithOptionsAsync(string AccountKey, string MessageBody, string Reference, BroadcastServiceLib.ca.smsgateway.ArrayOfString CellNumbers, BroadcastServiceLib.ca.smsgateway.ArrayOfString Options) {
            BroadcastServiceLib.ca.smsgateway.SendBulkMessageWithOptionsRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendBulkMessageWithOptionsRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendBulkMessageWithOptionsRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.Reference = Reference;
            inValue.Body.CellNumbers = CellNumbers;
            inValue.Body.Options = Options;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendBulkMessageWithOptionsAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendDistinctBulkMessages(BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesRequest request) {
            return base.Channel.SendDistinctBulkMessages(request);
        }
        
        public string SendDistinctBulkMessages(
                    string AccountKey, 
                    string Reference, 
                    BroadcastServiceLib.ca.smsgateway.ArrayOfString CellNumbers, 
                    BroadcastServiceLib.ca.smsgateway.ArrayOfString MessageBodies) {
            BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            inValue.Body.CellNumbers = CellNumbers;
            inValue.Body.MessageBodies = MessageBodies;
            BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendDistinctBulkMessages(inValue);
            return retVal.Body.SendDistinctBulkMessagesResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendDistinctBulkMessagesAsync(BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesRequest request) {
            return base.Channel.SendDistinctBulkMessagesAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesResponse> SendDistinctBulkMessagesAsync(string AccountKey, string Reference, BroadcastServiceLib.ca.smsgateway.ArrayOfString CellNumbers, BroadcastServiceLib.ca.smsgateway.ArrayOfString MessageBodies) {
            BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            inValue.Body.CellNumbers = CellNumbers;
            inValue.Body.MessageBodies = MessageBodies;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendDistinctBulkMessagesAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesViaDedicatedNumberResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendDistinctBulkMessagesViaDedicatedNumber(BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesViaDedicatedNumberRequest request) {
            return base.Channel.SendDistinctBulkMessagesViaDedicatedNumber(request);
        }
        
        public string SendDistinctBulkMessagesViaDedicatedNumber(
                    string AccountKey, 
                    string Reference, 
                    string SenderNumber, 
                    BroadcastServiceLib.ca.smsgateway.ArrayOfString CellNumbers, 
                    BroadcastServiceLib.ca.smsgateway.ArrayOfString MessageBodies) {
            BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesViaDedicatedNumberRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesViaDedicatedNumberRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesViaDedicatedNumberRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            inValue.Body.SenderNumber = SenderNumber;
            inValue.Body.CellNumbers = CellNumbers;
            inValue.Body.MessageBodies = MessageBodies;
            BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesViaDedicatedNumberResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendDistinctBulkMessagesViaDedicatedNumber(inValue);
            return retVal.Body.SendDistinctBulkMessagesViaDedicatedNumberResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesViaDedicatedNumberResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.SendDistinctBulkMessagesViaDedicatedNumberAsync(BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesViaDedicatedNumberRequest request) {
            return base.Channel.SendDistinctBulkMessagesViaDedicatedNumberAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesViaDedicatedNumberResponse> SendDistinctBulkMessagesViaDedicatedNumberAsync(string AccountKey, string Reference, string SenderNumber, BroadcastServiceLib.ca.smsgateway.ArrayOfString CellNumbers, BroadcastServiceLib.ca.smsgateway.ArrayOfString MessageBodies) {
            BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesViaDedicatedNumberRequest inValue = new BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesViaDedicatedNumberRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesViaDedicatedNumberRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            inValue.Body.SenderNumber = SenderNumber;
            inValue.Body.CellNumbers = CellNumbers;
            inValue.Body.MessageBodies = MessageBodies;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).SendDistinctBulkMessagesViaDedicatedNumberAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.LookupNumberResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.LookupNumber(BroadcastServiceLib.ca.smsgateway.LookupNumberRequest request) {
            return base.Channel.LookupNumber(request);
        }
        
        public BroadcastServiceLib.ca.smsgateway.NumberInfo LookupNumber(string AccountKey, string PhoneNumber) {
            BroadcastServiceLib.ca.smsgateway.LookupNumberRequest inValue = new BroadcastServiceLib.ca.smsgateway.LookupNumberRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.LookupNumberRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.PhoneNumber = PhoneNumber;
            BroadcastServiceLib.ca.smsgateway.LookupNumberResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).LookupNumber(inValue);
            return retVal.Body.LookupNumberResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.LookupNumberResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.LookupNumberAsync(BroadcastServiceLib.ca.smsgateway.LookupNumberRequest request) {
            return base.Channel.LookupNumberAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.LookupNumberResponse> LookupNumberAsync(string AccountKey, string PhoneNumber) {
            BroadcastServiceLib.ca.smsgateway.LookupNumberRequest inValue = new BroadcastServiceLib.ca.smsgateway.LookupNumberRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.LookupNumberRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.PhoneNumber = PhoneNumber;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).LookupNumberAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.HLRLookupResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.HLRLookup(BroadcastServiceLib.ca.smsgateway.HLRLookupRequest request) {
            return base.Channel.HLRLookup(request);
        }
        
        public BroadcastServiceLib.ca.smsgateway.HLRNumberInfo HLRLookup(string AccountKey, string PhoneNumber) {
            BroadcastServiceLib.ca.smsgateway.HLRLookupRequest inValue = new BroadcastServiceLib.ca.smsgateway.HLRLookupRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.HLRLookupRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.PhoneNumber = PhoneNumber;
            BroadcastServiceLib.ca.smsgateway.HLRLookupResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).HLRLookup(inValue);
            return retVal.Body.HLRLookupResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.HLRLookupResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.HLRLookupAsync(BroadcastServiceLib.ca.smsgateway.HLRLookupRequest request) {
            return base.Channel.HLRLookupAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.HLRLookupResponse> HLRLookupAsync(string AccountKey, string PhoneNumber) {
            BroadcastServiceLib.ca.smsgateway.HLRLookupRequest inValue = new BroadcastServiceLib.ca.smsgateway.HLRLookupRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.HLRLookupRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.PhoneNumber = PhoneNumber;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).HLRLookupAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.LRNLookupResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.LRNLookup(BroadcastServiceLib.ca.smsgateway.LRNLookupRequest request) {
            return base.Channel.LRNLookup(request);
        }
        
        public BroadcastServiceLib.ca.smsgateway.LRNNumberInfo LRNLookup(string AccountKey, string PhoneNumber) {
            BroadcastServiceLib.ca.smsgateway.LRNLookupRequest inValue = new BroadcastServiceLib.ca.smsgateway.LRNLookupRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.LRNLookupRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.PhoneNumber = PhoneNumber;
            BroadcastServiceLib.ca.smsgateway.LRNLookupResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).LRNLookup(inValue);
            return retVal.Body.LRNLookupResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.LRNLookupResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.LRNLookupAsync(BroadcastServiceLib.ca.smsgateway.LRNLookupRequest request) {
            return base.Channel.LRNLookupAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.LRNLookupResponse> LRNLookupAsync(string AccountKey, string PhoneNumber) {
            BroadcastServiceLib.ca.smsgateway.LRNLookupRequest inValue = new BroadcastServiceLib.ca.smsgateway.LRNLookupRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.LRNLookupRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.PhoneNumber = PhoneNumber;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).LRNLookupAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.LRNLookupBulkResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.LRNLookupBulk(BroadcastServiceLib.ca.smsgateway.LRNLookupBulkRequest request) {
            return base.Channel.LRNLookupBulk(request);
        }
        
        public BroadcastServiceLib.ca.smsgateway.LRNNumberInfo[] LRNLookupBulk(string AccountKey, BroadcastServiceLib.ca.smsgateway.ArrayOfString PhoneNumbers) {
            BroadcastServiceLib.ca.smsgateway.LRNLookupBulkRequest inValue = new BroadcastServiceLib.ca.smsgateway.LRNLookupBulkRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.LRNLookupBulkRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.PhoneNumbers = PhoneNumbers;
            BroadcastServiceLib.ca.smsgateway.LRNLookupBulkResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).LRNLookupBulk(inValue);
            return retVal.Body.LRNLookupBulkResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.LRNLookupBulkResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.LRNLookupBulkAsync(BroadcastServiceLib.ca.smsgateway.LRNLookupBulkRequest request) {
            return base.Channel.LRNLookupBulkAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.LRNLookupBulkResponse> LRNLookupBulkAsync(string AccountKey, BroadcastServiceLib.ca.smsgateway.ArrayOfString PhoneNumbers) {
            BroadcastServiceLib.ca.smsgateway.LRNLookupBulkRequest inValue = new BroadcastServiceLib.ca.smsgateway.LRNLookupBulkRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.LRNLookupBulkRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.PhoneNumbers = PhoneNumbers;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).LRNLookupBulkAsync(inValue);
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.HLRLookupBulkResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.HLRLookupBulk(BroadcastServiceLib.ca.smsgateway.HLRLookupBulkRequest request) {
            return base.Channel.HLRLookupBulk(request);
        }
        
        public BroadcastServiceLib.ca.smsgateway.HLRNumberInfo[] HLRLookupBulk(string AccountKey, BroadcastServiceLib.ca.smsgateway.ArrayOfString PhoneNumbers) {
            BroadcastServiceLib.ca.smsgateway.HLRLookupBulkRequest inValue = new BroadcastServiceLib.ca.smsgateway.HLRLookupBulkRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.HLRLookupBulkRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.PhoneNumbers = PhoneNumbers;
            BroadcastServiceLib.ca.smsgateway.HLRLookupBulkResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).HLRLookupBulk(inValue);
            return retVal.Body.HLRLookupBulkResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.HLRLookupBulkResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.HLRLookupBulkAsync(BroadcastServiceLib.ca.smsgateway.HLRLookupBulkRequest request) {
            return base.Channel.HLRLookupBulkAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.HLRLookupBulkResponse> HLRLookupBulkAsync(string AccountKey, BroadcastServiceLib.ca.smsgateway.ArrayOfString PhoneNumbers) {
            BroadcastServiceLib.ca.smsgateway.HLRLookupBulkRequest inValue = new BroadcastServiceLib.ca.smsgateway.HLRLookupBulkRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.HLRLookupBulkRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.PhoneNumbers = PhoneNumbers;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).HLRLookupBulkAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.LookupNumberThenSendResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.LookupNumberThenSend(BroadcastServiceLib.ca.smsgateway.LookupNumberThenSendRequest request) {
            return base.Channel.LookupNumberThenSend(request);
        }
        
        public string LookupNumberThenSend(string AccountKey, string PhoneNumber, string MessageBody, string Reference) {
            BroadcastServiceLib.ca.smsgateway.LookupNumberThenSendRequest inValue = new BroadcastServiceLib.ca.smsgateway.LookupNumberThenSendRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.LookupNumberThenSendRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.PhoneNumber = PhoneNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.Reference = Reference;
            BroadcastServiceLib.ca.smsgateway.LookupNumberThenSendResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).LookupNumberThenSend(inValue);
            return retVal.Body.LookupNumberThenSendResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.LookupNumberThenSendResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.LookupNumberThenSendAsync(BroadcastServiceLib.ca.smsgateway.LookupNumberThenSendRequest request) {
            return base.Channel.LookupNumberThenSendAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.LookupNumberThenSendResponse> LookupNumberThenSendAsync(string AccountKey, string PhoneNumber, string MessageBody, string Reference) {
            BroadcastServiceLib.ca.smsgateway.LookupNumberThenSendRequest inValue = new BroadcastServiceLib.ca.smsgateway.LookupNumberThenSendRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.LookupNumberThenSendRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.PhoneNumber = PhoneNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.Reference = Reference;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).LookupNumberThenSendAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.GetPendingMessageCountResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetPendingMessageCount(BroadcastServiceLib.ca.smsgateway.GetPendingMessageCountRequest request) {
            return base.Channel.GetPendingMessageCount(request);
        }
        
        public int GetPendingMessageCount(string AccountKey) {
            BroadcastServiceLib.ca.smsgateway.GetPendingMessageCountRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetPendingMessageCountRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetPendingMessageCountRequestBody();
            inValue.Body.AccountKey = AccountKey;
            BroadcastServiceLib.ca.smsgateway.GetPendingMessageCountResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetPendingMessageCount(inValue);
            return retVal.Body.GetPendingMessageCountResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetPendingMessageCountResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetPendingMessageCountAsync(BroadcastServiceLib.ca.smsgateway.GetPendingMessageCountRequest request) {
            return base.Channel.GetPendingMessageCountAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetPendingMessageCountResponse> GetPendingMessageCountAsync(string AccountKey) {
            BroadcastServiceLib.ca.smsgateway.GetPendingMessageCountRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetPendingMessageCountRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetPendingMessageCountRequestBody();
            inValue.Body.AccountKey = AccountKey;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetPendingMessageCountAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.TestSendMessageWithReferenceResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.TestSendMessageWithReference(BroadcastServiceLib.ca.smsgateway.TestSendMessageWithReferenceRequest request) {
            return base.Channel.TestSendMessageWithReference(request);
        }
        
        public string TestSendMessageWithReference(string CellNumber, string MessageBody, string AccountKey, string Reference) {
            BroadcastServiceLib.ca.smsgateway.TestSendMessageWithReferenceRequest inValue = new BroadcastServiceLib.ca.smsgateway.TestSendMessageWithReferenceRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.TestSendMessageWithReferenceRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            BroadcastServiceLib.ca.smsgateway.TestSendMessageWithReferenceResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).TestSendMessageWithReference(inValue);
            return retVal.Body.TestSendMessageWithReferenceResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.TestSendMessageWithReferenceResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.TestSendMessageWithReferenceAsync(BroadcastServiceLib.ca.smsgateway.TestSendMessageWithReferenceRequest request) {
            return base.Channel.TestSendMessageWithReferenceAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.TestSendMessageWithReferenceResponse> TestSendMessageWithReferenceAsync(string CellNumber, string MessageBody, string AccountKey, string Reference) {
            BroadcastServiceLib.ca.smsgateway.TestSendMessageWithReferenceRequest inValue = new BroadcastServiceLib.ca.smsgateway.TestSendMessageWithReferenceRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.TestSendMessageWithReferenceRequestBody();
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Reference = Reference;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).TestSendMessageWithReferenceAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.TestSendBulkMessageResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.TestSendBulkMessage(BroadcastServiceLib.ca.smsgateway.TestSendBulkMessageRequest request) {
            return base.Channel.TestSendBulkMessage(request);
        }
        
        public string TestSendBulkMessage(string AccountKey, string MessageBody, string Reference, BroadcastServiceLib.ca.smsgateway.ArrayOfString CellNumbers) {
            BroadcastServiceLib.ca.smsgateway.TestSendBulkMessageRequest inValue = new BroadcastServiceLib.ca.smsgateway.TestSendBulkMessageRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.TestSendBulkMessageRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.Reference = Reference;
            inValue.Body.CellNumbers = CellNumbers;
            BroadcastServiceLib.ca.smsgateway.TestSendBulkMessageResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).TestSendBulkMessage(inValue);
            return retVal.Body.TestSendBulkMessageResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.TestSendBulkMessageResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.TestSendBulkMessageAsync(BroadcastServiceLib.ca.smsgateway.TestSendBulkMessageRequest request) {
            return base.Channel.TestSendBulkMessageAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.TestSendBulkMessageResponse> TestSendBulkMessageAsync(string AccountKey, string MessageBody, string Reference, BroadcastServiceLib.ca.smsgateway.ArrayOfString CellNumbers) {
            BroadcastServiceLib.ca.smsgateway.TestSendBulkMessageRequest inValue = new BroadcastServiceLib.ca.smsgateway.TestSendBulkMessageRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.TestSendBulkMessageRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.MessageBody = MessageBody;
            inValue.Body.Reference = Reference;
            inValue.Body.CellNumbers = CellNumbers;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).TestSendBulkMessageAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.CreateSubAccountResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.CreateSubAccount(BroadcastServiceLib.ca.smsgateway.CreateSubAccountRequest request) {
            return base.Channel.CreateSubAccount(request);
        }
        
        public string CreateSubAccount(
                    string MasterAccountKey, 
                    string CompanyName, 
                    string ContactFirstName, 
                    string ContactLastName, 
                    string EmailAddress, 
                    string CellNumber, 
                    string Password) {
            BroadcastServiceLib.ca.smsgateway.CreateSubAccountRequest inValue = new BroadcastServiceLib.ca.smsgateway.CreateSubAccountRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.CreateSubAccountRequestBody();
            inValue.Body.MasterAccountKey = MasterAccountKey;
            inValue.Body.CompanyName = CompanyName;
            inValue.Body.ContactFirstName = ContactFirstName;
            inValue.Body.ContactLastName = ContactLastName;
            inValue.Body.EmailAddress = EmailAddress;
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.Password = Password;
            BroadcastServiceLib.ca.smsgateway.CreateSubAccountResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).CreateSubAccount(inValue);
            return retVal.Body.CreateSubAccountResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.CreateSubAccountResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.CreateSubAccountAsync(BroadcastServiceLib.ca.smsgateway.CreateSubAccountRequest request) {
            return base.Channel.CreateSubAccountAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.CreateSubAccountResponse> CreateSubAccountAsync(string MasterAccountKey, string CompanyName, string ContactFirstName, string ContactLastName, string EmailAddress, string CellNumber, string Password) {
            BroadcastServiceLib.ca.smsgateway.CreateSubAccountRequest inValue = new BroadcastServiceLib.ca.smsgateway.CreateSubAccountRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.CreateSubAccountRequestBody();
            inValue.Body.MasterAccountKey = MasterAccountKey;
            inValue.Body.CompanyName = CompanyName;
            inValue.Body.ContactFirstName = ContactFirstName;
            inValue.Body.ContactLastName = ContactLastName;
            inValue.Body.EmailAddress = EmailAddress;
            inValue.Body.CellNumber = CellNumber;
            inValue.Body.Password = Password;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).CreateSubAccountAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.ChangeForwardUrlResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.ChangeForwardUrl(BroadcastServiceLib.ca.smsgateway.ChangeForwardUrlRequest request) {
            return base.Channel.ChangeForwardUrl(request);
        }
        
        public string ChangeForwardUrl(string AccountKey, string DedicatedNumber, string Url, string Method) {
            BroadcastServiceLib.ca.smsgateway.ChangeForwardUrlRequest inValue = new BroadcastServiceLib.ca.smsgateway.ChangeForwardUrlRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.ChangeForwardUrlRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.DedicatedNumber = DedicatedNumber;
            inValue.Body.Url = Url;
            inValue.Body.Method = Method;
            BroadcastServiceLib.ca.smsgateway.ChangeForwardUrlResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).ChangeForwardUrl(inValue);
            return retVal.Body.ChangeForwardUrlResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.ChangeForwardUrlResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.ChangeForwardUrlAsync(BroadcastServiceLib.ca.smsgateway.ChangeForwardUrlRequest request) {
            return base.Channel.ChangeForwardUrlAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.ChangeForwardUrlResponse> ChangeForwardUrlAsync(string AccountKey, string DedicatedNumber, string Url, string Method) {
            BroadcastServiceLib.ca.smsgateway.ChangeForwardUrlRequest inValue = new BroadcastServiceLib.ca.smsgateway.ChangeForwardUrlRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.ChangeForwardUrlRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.DedicatedNumber = DedicatedNumber;
            inValue.Body.Url = Url;
            inValue.Body.Method = Method;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).ChangeForwardUrlAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.ApplyCreditVoucherResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.ApplyCreditVoucher(BroadcastServiceLib.ca.smsgateway.ApplyCreditVoucherRequest request) {
            return base.Channel.ApplyCreditVoucher(request);
        }
        
        public string ApplyCreditVoucher(string AccountKey, string VoucherCode) {
            BroadcastServiceLib.ca.smsgateway.ApplyCreditVoucherRequest inValue = new BroadcastServiceLib.ca.smsgateway.ApplyCreditVoucherRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.ApplyCreditVoucherRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.VoucherCode = VoucherCode;
            BroadcastServiceLib.ca.smsgateway.ApplyCreditVoucherResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).ApplyCreditVoucher(inValue);
            return retVal.Body.ApplyCreditVoucherResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.ApplyCreditVoucherResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.ApplyCreditVoucherAsync(BroadcastServiceLib.ca.smsgateway.ApplyCreditVoucherRequest request) {
            return base.Channel.ApplyCreditVoucherAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.ApplyCreditVoucherResponse> ApplyCreditVoucherAsync(string AccountKey, string VoucherCode) {
            BroadcastServiceLib.ca.smsgateway.ApplyCreditVoucherRequest inValue = new BroadcastServiceLib.ca.smsgateway.ApplyCreditVoucherRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.ApplyCreditVoucherRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.VoucherCode = VoucherCode;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).ApplyCreditVoucherAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.GetIncomingMessageReportResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetIncomingMessageReport(BroadcastServiceLib.ca.smsgateway.GetIncomingMessageReportRequest request) {
            return base.Channel.GetIncomingMessageReport(request);
        }
        
        public BroadcastServiceLib.ca.smsgateway.MessageDateRangeReportItem GetIncomingMessageReport(string AccountKey, System.DateTime StartDate, System.DateTime EndDate) {
            BroadcastServiceLib.ca.smsgateway.GetIncomingMessageReportRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetIncomingMessageReportRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetIncomingMessageReportRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.StartDate = StartDate;
            inValue.Body.EndDate = EndDate;
            BroadcastServiceLib.ca.smsgateway.GetIncomingMessageReportResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetIncomingMessageReport(inValue);
            return retVal.Body.GetIncomingMessageReportResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetIncomingMessageReportResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetIncomingMessageReportAsync(BroadcastServiceLib.ca.smsgateway.GetIncomingMessageReportRequest request) {
            return base.Channel.GetIncomingMessageReportAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetIncomingMessageReportResponse> GetIncomingMessageReportAsync(string AccountKey, System.DateTime StartDate, System.DateTime EndDate) {
            BroadcastServiceLib.ca.smsgateway.GetIncomingMessageReportRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetIncomingMessageReportRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetIncomingMessageReportRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.StartDate = StartDate;
            inValue.Body.EndDate = EndDate;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetIncomingMessageReportAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageReportResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetOutgoingMessageReport(BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageReportRequest request) {
            return base.Channel.GetOutgoingMessageReport(request);
        }
        
        public BroadcastServiceLib.ca.smsgateway.MessageDateRangeReportItem GetOutgoingMessageReport(string AccountKey, System.DateTime StartDate, System.DateTime EndDate) {
            BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageReportRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageReportRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageReportRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.StartDate = StartDate;
            inValue.Body.EndDate = EndDate;
            BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageReportResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetOutgoingMessageReport(inValue);
            return retVal.Body.GetOutgoingMessageReportResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageReportResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetOutgoingMessageReportAsync(BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageReportRequest request) {
            return base.Channel.GetOutgoingMessageReportAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageReportResponse> GetOutgoingMessageReportAsync(string AccountKey, System.DateTime StartDate, System.DateTime EndDate) {
            BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageReportRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageReportRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageReportRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.StartDate = StartDate;
            inValue.Body.EndDate = EndDate;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetOutgoingMessageReportAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.GetAvailableNumbersResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetAvailableNumbers(BroadcastServiceLib.ca.smsgateway.GetAvailableNumbersRequest request) {
            return base.Channel.GetAvailableNumbers(request);
        }
        
        public string GetAvailableNumbers(string AccountKey, string Country, string State) {
            BroadcastServiceLib.ca.smsgateway.GetAvailableNumbersRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetAvailableNumbersRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetAvailableNumbersRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Country = Country;
            inValue.Body.State = State;
            BroadcastServiceLib.ca.smsgateway.GetAvailableNumbersResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetAvailableNumbers(inValue);
            return retVal.Body.GetAvailableNumbersResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetAvailableNumbersResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.GetAvailableNumbersAsync(BroadcastServiceLib.ca.smsgateway.GetAvailableNumbersRequest request) {
            return base.Channel.GetAvailableNumbersAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetAvailableNumbersResponse> GetAvailableNumbersAsync(string AccountKey, string Country, string State) {
            BroadcastServiceLib.ca.smsgateway.GetAvailableNumbersRequest inValue = new BroadcastServiceLib.ca.smsgateway.GetAvailableNumbersRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.GetAvailableNumbersRequestBody();
            inValue.Body.AccountKey = AccountKey;
            inValue.Body.Country = Country;
            inValue.Body.State = State;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).GetAvailableNumbersAsync(inValue);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BroadcastServiceLib.ca.smsgateway.AssignAvailableNumberResponse BroadcastServiceLib.ca.smsgateway.SendSMSSoap.AssignAvailableNumber(BroadcastServiceLib.ca.smsgateway.AssignAvailableNumberRequest request) {
            return base.Channel.AssignAvailableNumber(request);
        }
        
        public string AssignAvailableNumber(
                    string PayeeAccountKey, 
                    string AssignedAccountKey, 
                    string AssignedNumber, 
                    BroadcastServiceLib.ca.smsgateway.ArrayOfString AdditionalAttributes) {
            BroadcastServiceLib.ca.smsgateway.AssignAvailableNumberRequest inValue = new BroadcastServiceLib.ca.smsgateway.AssignAvailableNumberRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.AssignAvailableNumberRequestBody();
            inValue.Body.PayeeAccountKey = PayeeAccountKey;
            inValue.Body.AssignedAccountKey = AssignedAccountKey;
            inValue.Body.AssignedNumber = AssignedNumber;
            inValue.Body.AdditionalAttributes = AdditionalAttributes;
            BroadcastServiceLib.ca.smsgateway.AssignAvailableNumberResponse retVal = ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).AssignAvailableNumber(inValue);
            return retVal.Body.AssignAvailableNumberResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.AssignAvailableNumberResponse> BroadcastServiceLib.ca.smsgateway.SendSMSSoap.AssignAvailableNumberAsync(BroadcastServiceLib.ca.smsgateway.AssignAvailableNumberRequest request) {
            return base.Channel.AssignAvailableNumberAsync(request);
        }
        
        public System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.AssignAvailableNumberResponse> AssignAvailableNumberAsync(string PayeeAccountKey, string AssignedAccountKey, string AssignedNumber, BroadcastServiceLib.ca.smsgateway.ArrayOfString AdditionalAttributes) {
            BroadcastServiceLib.ca.smsgateway.AssignAvailableNumberRequest inValue = new BroadcastServiceLib.ca.smsgateway.AssignAvailableNumberRequest();
            inValue.Body = new BroadcastServiceLib.ca.smsgateway.AssignAvailableNumberRequestBody();
            inValue.Body.PayeeAccountKey = PayeeAccountKey;
            inValue.Body.AssignedAccountKey = AssignedAccountKey;
            inValue.Body.AssignedNumber = AssignedNumber;
            inValue.Body.AdditionalAttributes = AdditionalAttributes;
            return ((BroadcastServiceLib.ca.smsgateway.SendSMSSoap)(this)).AssignAvailableNumberAsync(inValue);
        }
    }
}
