/*
 * WCF client for the SMS gateway's SOAP Send operation: the interface is the contract, SendResult
 * is the reply, and SwiftSMSSoapClient forwards each call through its channel. One namespace
 * constant serves the contract, the operation's action and the data contract.
 */
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Veldenia.Communications
{
    /// <summary>
    /// Service reference to the SMS gateway's SOAP service: the Send operation the mailing agent calls.
    /// The endpoint comes from the host's configuration (contract "Veldenia.Communications.SwiftSMSSoap").
    /// </summary>
    [ServiceContract(Namespace = SwiftSMSSoapClient.Namespace, ConfigurationName = "Veldenia.Communications.SwiftSMSSoap")]
    public interface SwiftSMSSoap
    {
        /// <summary>
        /// ReplyAction "*" accepts a reply with any action.
        /// </summary>
        [OperationContract(Action = SwiftSMSSoapClient.Namespace + "/Send", ReplyAction = "*")]
        SendResult Send(string accountKey, string cellNumber, string messageBody);
    }

    [DataContract(Namespace = SwiftSMSSoapClient.Namespace)]
    public class SendResult
    {
        /// <summary>
        /// Order fixes the element order of the reply: QueuedSuccessfully, then ErrorMessage, then
        /// MessageID.
        /// </summary>
        [DataMember(Order = 0)]
        public bool QueuedSuccessfully { get; set; }
        [DataMember(Order = 1)]
        public string ErrorMessage { get; set; }
        [DataMember(Order = 2)]
        public int MessageID { get; set; }
    }

    public class SwiftSMSSoapClient : ClientBase<SwiftSMSSoap>, SwiftSMSSoap
    {
        public const string Namespace = "http://swiftsms.example/sendsms";

        /// <summary>
        /// Takes the binding and address from the configured endpoint that matches the contract's
        /// ConfigurationName.
        /// </summary>
        public SwiftSMSSoapClient()
        {
        }

        public SwiftSMSSoapClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        public SendResult Send(string accountKey, string cellNumber, string messageBody) => Channel.Send(accountKey, cellNumber, messageBody);
    }
}
