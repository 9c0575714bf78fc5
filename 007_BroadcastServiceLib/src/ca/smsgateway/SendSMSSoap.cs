namespace BroadcastServiceLib.ca.smsgateway {
    using System;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.smsgateway.ca/sendsms.asmx", ConfigurationName="ca.smsgateway.SendSMSSoap")]
    public interface SendSMSSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendMessage", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.SendMessageResponse SendMessage(BroadcastServiceLib.ca.smsgateway.SendMessageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendMessage", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMessageResponse> SendMessageAsync(BroadcastServiceLib.ca.smsgateway.SendMessageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendMultimediaMessage", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.SendMultimediaMessageResponse SendMultimediaMessage(BroadcastServiceLib.ca.smsgateway.SendMultimediaMessageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendMultimediaMessage", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMultimediaMessageResponse> SendMultimediaMessageAsync(BroadcastServiceLib.ca.smsgateway.SendMultimediaMessageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendMessageMultiRoute", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.SendMessageMultiRouteResponse SendMessageMultiRoute(BroadcastServiceLib.ca.smsgateway.SendMessageMultiRouteRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendMessageMultiRoute", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMessageMultiRouteResponse> SendMessageMultiRouteAsync(BroadcastServiceLib.ca.smsgateway.SendMessageMultiRouteRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendMultiMessageWithReference", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.SendMultiMessageWithReferenceResponse SendMultiMessageWithReference(BroadcastServiceLib.ca.smsgateway.SendMultiMessageWithReferenceRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendMultiMessageWithReference", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMultiMessageWithReferenceResponse> SendMultiMessageWithReferenceAsync(BroadcastServiceLib.ca.smsgateway.SendMultiMessageWithReferenceRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendMessageWithReference", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceResponse SendMessageWithReference(BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendMessageWithReference", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceResponse> SendMessageWithReferenceAsync(BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendUnicodeMessage", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageResponse SendUnicodeMessage(BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendUnicodeMessage", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageResponse> SendUnicodeMessageAsync(BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendUnicodeMessageMulti", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageMultiResponse SendUnicodeMessageMulti(BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageMultiRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendUnicodeMessageMulti", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageMultiResponse> SendUnicodeMessageMultiAsync(BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageMultiRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendMessageWithPriority", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityResponse SendMessageWithPriority(BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendMessageWithPriority", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityResponse> SendMessageWithPriorityAsync(BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendUnicodeMessageExtended", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageExtendedResponse SendUnicodeMessageExtended(BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageExtendedRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendUnicodeMessageExtended", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageExtendedResponse> SendUnicodeMessageExtendedAsync(BroadcastServiceLib.ca.smsgateway.SendUnicodeMessageExtendedRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendMessageWithReferenceExtended", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceExtendedResponse SendMessageWithReferenceExtended(BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceExtendedRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendMessageWithReferenceExtended", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceExtendedResponse> SendMessageWithReferenceExtendedAsync(BroadcastServiceLib.ca.smsgateway.SendMessageWithReferenceExtendedRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendMessageWithPriorityExtended", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityExtendedResponse SendMessageWithPriorityExtended(BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityExtendedRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendMessageWithPriorityExtended", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityExtendedResponse> SendMessageWithPriorityExtendedAsync(BroadcastServiceLib.ca.smsgateway.SendMessageWithPriorityExtendedRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendMessageExtended", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.SendMessageExtendedResponse SendMessageExtended(BroadcastServiceLib.ca.smsgateway.SendMessageExtendedRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendMessageExtended", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMessageExtendedResponse> SendMessageExtendedAsync(BroadcastServiceLib.ca.smsgateway.SendMessageExtendedRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendInternationalMessage", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.SendInternationalMessageResponse SendInternationalMessage(BroadcastServiceLib.ca.smsgateway.SendInternationalMessageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendInternationalMessage", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendInternationalMessageResponse> SendInternationalMessageAsync(BroadcastServiceLib.ca.smsgateway.SendInternationalMessageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendMessageViaDedicatedNumber", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberResponse SendMessageViaDedicatedNumber(BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendMessageViaDedicatedNumber", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberResponse> SendMessageViaDedicatedNumberAsync(BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendMessageViaDedicatedNumberExtended", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberExtendedResponse SendMessageViaDedicatedNumberExtended(BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberExtendedRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendMessageViaDedicatedNumberExtended", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberExtendedResponse> SendMessageViaDedicatedNumberExtendedAsync(BroadcastServiceLib.ca.smsgateway.SendMessageViaDedicatedNumberExtendedRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetSentMessages", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.GetSentMessagesResponse GetSentMessages(BroadcastServiceLib.ca.smsgateway.GetSentMessagesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetSentMessages", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetSentMessagesResponse> GetSentMessagesAsync(BroadcastServiceLib.ca.smsgateway.GetSentMessagesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetUnsentMessages", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.GetUnsentMessagesResponse GetUnsentMessages(BroadcastServiceLib.ca.smsgateway.GetUnsentMessagesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetUnsentMessages", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetUnsentMessagesResponse> GetUnsentMessagesAsync(BroadcastServiceLib.ca.smsgateway.GetUnsentMessagesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetSentMessagesAfterID", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDResponse GetSentMessagesAfterID(BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetSentMessagesAfterID", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDResponse> GetSentMessagesAfterIDAsync(BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetSentMessagesByReference", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceResponse GetSentMessagesByReference(BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetSentMessagesByReference", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceResponse> GetSentMessagesByReferenceAsync(BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetSentMessagesByReferenceAfterID", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceAfterIDResponse GetSentMessagesByReferenceAfterID(BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceAfterIDRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetSentMessagesByReferenceAfterID", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceAfterIDResponse> GetSentMessagesByReferenceAfterIDAsync(BroadcastServiceLib.ca.smsgateway.GetSentMessagesByReferenceAfterIDRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetSentMessagesAfterIDSimple", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDSimpleResponse GetSentMessagesAfterIDSimple(BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDSimpleRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetSentMessagesAfterIDSimple", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDSimpleResponse> GetSentMessagesAfterIDSimpleAsync(BroadcastServiceLib.ca.smsgateway.GetSentMessagesAfterIDSimpleRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetIncomingMessagesByReference", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceResponse GetIncomingMessagesByReference(BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetIncomingMessagesByReference", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceResponse> GetIncomingMessagesByReferenceAsync(BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetRepliesToMessage", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.GetRepliesToMessageResponse GetRepliesToMessage(BroadcastServiceLib.ca.smsgateway.GetRepliesToMessageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetRepliesToMessage", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetRepliesToMessageResponse> GetRepliesToMessageAsync(BroadcastServiceLib.ca.smsgateway.GetRepliesToMessageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetIncomingMessages", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesResponse GetIncomingMessages(BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetIncomingMessages", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesResponse> GetIncomingMessagesAsync(BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetIncomingMessagesByReferenceAfterID", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceAfterIDResponse GetIncomingMessagesByReferenceAfterID(BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceAfterIDRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetIncomingMessagesByReferenceAfterID", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceAfterIDResponse> GetIncomingMessagesByReferenceAfterIDAsync(BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesByReferenceAfterIDRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetIncomingMessagesAfterID", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDResponse GetIncomingMessagesAfterID(BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetIncomingMessagesAfterID", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDResponse> GetIncomingMessagesAfterIDAsync(BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetIncomingMessagesAfterIDExtended", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDExtendedResponse GetIncomingMessagesAfterIDExtended(BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDExtendedRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetIncomingMessagesAfterIDExtended", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDExtendedResponse> GetIncomingMessagesAfterIDExtendedAsync(BroadcastServiceLib.ca.smsgateway.GetIncomingMessagesAfterIDExtendedRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendBulkUnicodeMessage", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.SendBulkUnicodeMessageResponse SendBulkUnicodeMessage(BroadcastServiceLib.ca.smsgateway.SendBulkUnicodeMessageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendBulkUnicodeMessage", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendBulkUnicodeMessageResponse> SendBulkUnicodeMessageAsync(BroadcastServiceLib.ca.smsgateway.SendBulkUnicodeMessageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendBulkMessage", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.SendBulkMessageResponse SendBulkMessage(BroadcastServiceLib.ca.smsgateway.SendBulkMessageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendBulkMessage", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendBulkMessageResponse> SendBulkMessageAsync(BroadcastServiceLib.ca.smsgateway.SendBulkMessageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetGrextIncomingMessagesAfterID", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.GetGrextIncomingMessagesAfterIDResponse GetGrextIncomingMessagesAfterID(BroadcastServiceLib.ca.smsgateway.GetGrextIncomingMessagesAfterIDRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetGrextIncomingMessagesAfterID", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetGrextIncomingMessagesAfterIDResponse> GetGrextIncomingMessagesAfterIDAsync(BroadcastServiceLib.ca.smsgateway.GetGrextIncomingMessagesAfterIDRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetRemainingMessageCount", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.GetRemainingMessageCountResponse GetRemainingMessageCount(BroadcastServiceLib.ca.smsgateway.GetRemainingMessageCountRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetRemainingMessageCount", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetRemainingMessageCountResponse> GetRemainingMessageCountAsync(BroadcastServiceLib.ca.smsgateway.GetRemainingMessageCountRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetCreditsUsedInDateRange", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.GetCreditsUsedInDateRangeResponse GetCreditsUsedInDateRange(BroadcastServiceLib.ca.smsgateway.GetCreditsUsedInDateRangeRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetCreditsUsedInDateRange", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetCreditsUsedInDateRangeResponse> GetCreditsUsedInDateRangeAsync(BroadcastServiceLib.ca.smsgateway.GetCreditsUsedInDateRangeRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/MoveCreditsToClient", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.MoveCreditsToClientResponse MoveCreditsToClient(BroadcastServiceLib.ca.smsgateway.MoveCreditsToClientRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/MoveCreditsToClient", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.MoveCreditsToClientResponse> MoveCreditsToClientAsync(BroadcastServiceLib.ca.smsgateway.MoveCreditsToClientRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetOutgoingMessage", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageResponse GetOutgoingMessage(BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetOutgoingMessage", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageResponse> GetOutgoingMessageAsync(BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetIncomingMessage", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.GetIncomingMessageResponse GetIncomingMessage(BroadcastServiceLib.ca.smsgateway.GetIncomingMessageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetIncomingMessage", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetIncomingMessageResponse> GetIncomingMessageAsync(BroadcastServiceLib.ca.smsgateway.GetIncomingMessageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendTemplatedBulkMessageWithOptions", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.SendTemplatedBulkMessageWithOptionsResponse SendTemplatedBulkMessageWithOptions(BroadcastServiceLib.ca.smsgateway.SendTemplatedBulkMessageWithOptionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendTemplatedBulkMessageWithOptions", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendTemplatedBulkMessageWithOptionsResponse> SendTemplatedBulkMessageWithOptionsAsync(BroadcastServiceLib.ca.smsgateway.SendTemplatedBulkMessageWithOptionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendBulkMessageWithOptions", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.SendBulkMessageWithOptionsResponse SendBulkMessageWithOptions(BroadcastServiceLib.ca.smsgateway.SendBulkMessageWithOptionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendBulkMessageWithOptions", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendBulkMessageWithOptionsResponse> SendBulkMessageWithOptionsAsync(BroadcastServiceLib.ca.smsgateway.SendBulkMessageWithOptionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendDistinctBulkMessages", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesResponse SendDistinctBulkMessages(BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendDistinctBulkMessages", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesResponse> SendDistinctBulkMessagesAsync(BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendDistinctBulkMessagesViaDedicatedNumber", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesViaDedicatedNumberResponse SendDistinctBulkMessagesViaDedicatedNumber(BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesViaDedicatedNumberRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/SendDistinctBulkMessagesViaDedicatedNumber", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesViaDedicatedNumberResponse> SendDistinctBulkMessagesViaDedicatedNumberAsync(BroadcastServiceLib.ca.smsgateway.SendDistinctBulkMessagesViaDedicatedNumberRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/LookupNumber", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.LookupNumberResponse LookupNumber(BroadcastServiceLib.ca.smsgateway.LookupNumberRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/LookupNumber", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.LookupNumberResponse> LookupNumberAsync(BroadcastServiceLib.ca.smsgateway.LookupNumberRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/HLRLookup", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.HLRLookupResponse HLRLookup(BroadcastServiceLib.ca.smsgateway.HLRLookupRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/HLRLookup", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.HLRLookupResponse> HLRLookupAsync(BroadcastServiceLib.ca.smsgateway.HLRLookupRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/LRNLookup", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.LRNLookupResponse LRNLookup(BroadcastServiceLib.ca.smsgateway.LRNLookupRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/LRNLookup", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.LRNLookupResponse> LRNLookupAsync(BroadcastServiceLib.ca.smsgateway.LRNLookupRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/LRNLookupBulk", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.LRNLookupBulkResponse LRNLookupBulk(BroadcastServiceLib.ca.smsgateway.LRNLookupBulkRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/LRNLookupBulk", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.LRNLookupBulkResponse> LRNLookupBulkAsync(BroadcastServiceLib.ca.smsgateway.LRNLookupBulkRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/HLRLookupBulk", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.HLRLookupBulkResponse HLRLookupBulk(BroadcastServiceLib.ca.smsgateway.HLRLookupBulkRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/HLRLookupBulk", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.HLRLookupBulkResponse> HLRLookupBulkAsync(BroadcastServiceLib.ca.smsgateway.HLRLookupBulkRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/LookupNumberThenSend", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.LookupNumberThenSendResponse LookupNumberThenSend(BroadcastServiceLib.ca.smsgateway.LookupNumberThenSendRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/LookupNumberThenSend", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.LookupNumberThenSendResponse> LookupNumberThenSendAsync(BroadcastServiceLib.ca.smsgateway.LookupNumberThenSendRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetPendingMessageCount", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.GetPendingMessageCountResponse GetPendingMessageCount(BroadcastServiceLib.ca.smsgateway.GetPendingMessageCountRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetPendingMessageCount", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetPendingMessageCountResponse> GetPendingMessageCountAsync(BroadcastServiceLib.ca.smsgateway.GetPendingMessageCountRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/TestSendMessageWithReference", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.TestSendMessageWithReferenceResponse TestSendMessageWithReference(BroadcastServiceLib.ca.smsgateway.TestSendMessageWithReferenceRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/TestSendMessageWithReference", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.TestSendMessageWithReferenceResponse> TestSendMessageWithReferenceAsync(BroadcastServiceLib.ca.smsgateway.TestSendMessageWithReferenceRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/TestSendBulkMessage", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.TestSendBulkMessageResponse TestSendBulkMessage(BroadcastServiceLib.ca.smsgateway.TestSendBulkMessageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/TestSendBulkMessage", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.TestSendBulkMessageResponse> TestSendBulkMessageAsync(BroadcastServiceLib.ca.smsgateway.TestSendBulkMessageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/CreateSubAccount", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.CreateSubAccountResponse CreateSubAccount(BroadcastServiceLib.ca.smsgateway.CreateSubAccountRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/CreateSubAccount", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.CreateSubAccountResponse> CreateSubAccountAsync(BroadcastServiceLib.ca.smsgateway.CreateSubAccountRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/ChangeForwardUrl", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.ChangeForwardUrlResponse ChangeForwardUrl(BroadcastServiceLib.ca.smsgateway.ChangeForwardUrlRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/ChangeForwardUrl", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.ChangeForwardUrlResponse> ChangeForwardUrlAsync(BroadcastServiceLib.ca.smsgateway.ChangeForwardUrlRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/ApplyCreditVoucher", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.ApplyCreditVoucherResponse ApplyCreditVoucher(BroadcastServiceLib.ca.smsgateway.ApplyCreditVoucherRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/ApplyCreditVoucher", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.ApplyCreditVoucherResponse> ApplyCreditVoucherAsync(BroadcastServiceLib.ca.smsgateway.ApplyCreditVoucherRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetIncomingMessageReport", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.GetIncomingMessageReportResponse GetIncomingMessageReport(BroadcastServiceLib.ca.smsgateway.GetIncomingMessageReportRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetIncomingMessageReport", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetIncomingMessageReportResponse> GetIncomingMessageReportAsync(BroadcastServiceLib.ca.smsgateway.GetIncomingMessageReportRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetOutgoingMessageReport", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageReportResponse GetOutgoingMessageReport(BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageReportRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetOutgoingMessageReport", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageReportResponse> GetOutgoingMessageReportAsync(BroadcastServiceLib.ca.smsgateway.GetOutgoingMessageReportRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetAvailableNumbers", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.GetAvailableNumbersResponse GetAvailableNumbers(BroadcastServiceLib.ca.smsgateway.GetAvailableNumbersRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/GetAvailableNumbers", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.GetAvailableNumbersResponse> GetAvailableNumbersAsync(BroadcastServiceLib.ca.smsgateway.GetAvailableNumbersRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/AssignAvailableNumber", ReplyAction="*")]
        BroadcastServiceLib.ca.smsgateway.AssignAvailableNumberResponse AssignAvailableNumber(BroadcastServiceLib.ca.smsgateway.AssignAvailableNumberRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.smsgateway.ca/sendsms.asmx/AssignAvailableNumber", ReplyAction="*")]
        System.Threading.Tasks.Task<BroadcastServiceLib.ca.smsgateway.AssignAvailableNumberResponse> AssignAvailableNumberAsync(BroadcastServiceLib.ca.smsgateway.AssignAvailableNumberRequest request);
    }
}
