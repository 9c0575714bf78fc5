// Data and message contracts of the TxTemplateLib SOAP service reference (the generated part that
// Reference.cs leaves out), written from the client methods in Reference.cs.
namespace TxTemplateLibrary.ServiceReference.TxLibrary {
    using System.Runtime.Serialization;
    using System.ServiceModel;


    [MessageContract(IsWrapped=false)]
    public partial class GetLabelsRequest {
        /// <summary>
        /// With IsWrapped false, no extra element is added around the body. This member's Name
        /// becomes the body's root element, named after the operation, and the data members of
        /// GetLabelsRequestBody become its children, one per service parameter.
        /// </summary>
        [MessageBodyMember(Name="GetLabels", Namespace="http://203.0.113.10/", Order=0)]
        public GetLabelsRequestBody Body;
    }

    [DataContract(Namespace="http://203.0.113.10/")]
    public partial class GetLabelsRequestBody {
        /// <summary>
        /// Order fixes where each parameter element is written inside the root element: login at 0,
        /// then password at 1. Renumbering these changes the request the service receives.
        /// </summary>
        [DataMember(EmitDefaultValue=false, Order=0)]
        public string login;
        /// <summary>
        /// With EmitDefaultValue false, a null string is left out of the message entirely instead
        /// of being written as an empty nil element.
        /// </summary>
        [DataMember(EmitDefaultValue=false, Order=1)]
        public string password;
    }

    [MessageContract(IsWrapped=false)]
    public partial class GetLabelsResponse {
        /// <summary>
        /// The response is matched by this element name and namespace. The request's root element
        /// is written the same way.
        /// </summary>
        [MessageBodyMember(Name="GetLabelsResponse", Namespace="http://203.0.113.10/", Order=0)]
        public GetLabelsResponseBody Body;
    }

    [DataContract(Namespace="http://203.0.113.10/")]
    public partial class GetLabelsResponseBody {
        /// <summary>
        /// No Name is given, so the field name GetLabelsResult is itself the element name inside
        /// the response. If that element is absent, the field stays null, so callers can get null
        /// as well as an empty array.
        /// </summary>
        [DataMember(EmitDefaultValue=false, Order=0)]
        public LabelModel[] GetLabelsResult;
    }

    [MessageContract(IsWrapped=false)]
    public partial class GetLabelCountsRequest {
        /// <summary>
        /// This has the same two-credential body as GetLabels. Only the root element's name
        /// differs.
        /// </summary>
        [MessageBodyMember(Name="GetLabelCounts", Namespace="http://203.0.113.10/", Order=0)]
        public GetLabelCountsRequestBody Body;
    }

    [DataContract(Namespace="http://203.0.113.10/")]
    public partial class GetLabelCountsRequestBody {
        /// <summary>
        /// login and password always lead every request body in this file, at Orders 0 and 1.
        /// </summary>
        [DataMember(EmitDefaultValue=false, Order=0)]
        public string login;
        [DataMember(EmitDefaultValue=false, Order=1)]
        public string password;
    }

    [MessageContract(IsWrapped=false)]
    public partial class GetLabelCountsResponse {
        /// <summary>
        /// The response root is named after the operation with "Response" appended, as in every
        /// response contract here.
        /// </summary>
        [MessageBodyMember(Name="GetLabelCountsResponse", Namespace="http://203.0.113.10/", Order=0)]
        public GetLabelCountsResponseBody Body;
    }

    [DataContract(Namespace="http://203.0.113.10/")]
    public partial class GetLabelCountsResponseBody {
        /// <summary>
        /// Each LabelCountModel carries a label's Id and Name plus its Count. The array keeps
        /// whatever order the service sends.
        /// </summary>
        [DataMember(EmitDefaultValue=false, Order=0)]
        public LabelCountModel[] GetLabelCountsResult;
    }

    [MessageContract(IsWrapped=false)]
    public partial class AddLabelRequest {
        /// <summary>
        /// AddLabel is the first body here that adds machineName and user after the credentials.
        /// Every body that carries them places them at Orders 2 and 3, before the operation's own
        /// arguments.
        /// </summary>
        [MessageBodyMember(Name="AddLabel", Namespace="http://203.0.113.10/", Order=0)]
        public AddLabelRequestBody Body;
    }

    [DataContract(Namespace="http://203.0.113.10/")]
    public partial class AddLabelRequestBody {
        [DataMember(EmitDefaultValue=false, Order=0)]
        public string login;
        [DataMember(EmitDefaultValue=false, Order=1)]
        public string password;
        /// <summary>
        /// machineName is sent as a string like the credentials, so a null value is left out of the
        /// request.
        /// </summary>
        [DataMember(EmitDefaultValue=false, Order=2)]
        public string machineName;
        [DataMember(EmitDefaultValue=false, Order=3)]
        public string user;
        /// <summary>
        /// The new label's name goes last, at Order 4, and is omitted when null.
        /// </summary>
        [DataMember(EmitDefaultValue=false, Order=4)]
        public string label;
    }

    [MessageContract(IsWrapped=false)]
    public partial class AddLabelResponse {
        /// <summary>
        /// The AddLabel response carries a single int element, read into AddLabelResponseBody.
        /// </summary>
        [MessageBodyMember(Name="AddLabelResponse", Namespace="http://203.0.113.10/", Order=0)]
        public AddLabelResponseBody Body;
    }

    [DataContract(Namespace="http://203.0.113.10/")]
    public partial class AddLabelResponseBody {
        /// <summary>
        /// No EmitDefaultValue flag is set, so this int is written even when it is zero. A result
        /// of 0 travels like any other number.
        /// </summary>
        [DataMember(Order=0)]
        public int AddLabelResult;
    }

    [MessageContract(IsWrapped=false)]
    public partial class RenameLabelRequest {
        /// <summary>
        /// RenameLabel reuses the write-call prefix, then adds the label's id and new name.
        /// </summary>
        [MessageBodyMember(Name="RenameLabel", Namespace="http://203.0.113.10/", Order=0)]
        public RenameLabelRequestBody Body;
    }

    [DataContract(Namespace="http://203.0.113.10/")]
    public partial class RenameLabelRequestBody {
        [DataMember(EmitDefaultValue=false, Order=0)]
        public string login;
        [DataMember(EmitDefaultValue=false, Order=1)]
        public string password;
        [DataMember(EmitDefaultValue=false, Order=2)]
        public string machineName;
        [DataMember(EmitDefaultValue=false, Order=3)]
        public string user;
        /// <summary>
        /// id has no EmitDefaultValue flag, so an id of 0 is still sent, unlike the null strings
        /// around it.
        /// </summary>
        [DataMember(Order=4)]
        public int id;
        /// <summary>
        /// The new name follows the id at Order 5 and is omitted when null.
        /// </summary>
        [DataMember(EmitDefaultValue=false, Order=5)]
        public string name;
    }

    [MessageContract(IsWrapped=false)]
    public partial class RenameLabelResponse {
        [MessageBodyMember(Name="RenameLabelResponse", Namespace="http://203.0.113.10/", Order=0)]
        public RenameLabelResponseBody Body;
    }

    [DataContract(Namespace="http://203.0.113.10/")]
    public partial class RenameLabelResponseBody {
        /// <summary>
        /// The result is a bool. Members are not marked IsRequired, so a missing result element
        /// reads as false, the same as a reported false.
        /// </summary>
        [DataMember(Order=0)]
        public bool RenameLabelResult;
    }

    [MessageContract(IsWrapped=false)]
    public partial class RemoveLabelRequest {
        /// <summary>
        /// RemoveLabel sends only the write-call prefix plus the id of the label.
        /// </summary>
        [MessageBodyMember(Name="RemoveLabel", Namespace="http://203.0.113.10/", Order=0)]
        public RemoveLabelRequestBody Body;
    }

    [DataContract(Namespace="http://203.0.113.10/")]
    public partial class RemoveLabelRequestBody {
        [DataMember(EmitDefaultValue=false, Order=0)]
        public string login;
        [DataMember(EmitDefaultValue=false, Order=1)]
        public string password;
        [DataMember(EmitDefaultValue=false, Order=2)]
        public string machineName;
        [DataMember(EmitDefaultValue=false, Order=3)]
        public string user;
        /// <summary>
        /// The id of the label to remove is always written, even when it is zero.
        /// </summary>
        [DataMember(Order=4)]
        public int id;
    }

    [MessageContract(IsWrapped=false)]
    public partial class RemoveLabelResponse {
        [MessageBodyMember(Name="RemoveLabelResponse", Namespace="http://203.0.113.10/", Order=0)]
        public RemoveLabelResponseBody Body;
    }

    [DataContract(Namespace="http://203.0.113.10/")]
    public partial class RemoveLabelResponseBody {
        /// <summary>
        /// As with RenameLabel, the outcome comes back as a single bool.
        /// </summary>
        [DataMember(Order=0)]
        public bool RemoveLabelResult;
    }

    [MessageContract(IsWrapped=false)]
    public partial class GetTextTemplatesRequest {
        /// <summary>
        /// GetTextTemplates is a read call. Its body has no machineName or user.
        /// </summary>
        [MessageBodyMember(Name="GetTextTemplates", Namespace="http://203.0.113.10/", Order=0)]
        public GetTextTemplatesRequestBody Body;
    }

    [DataContract(Namespace="http://203.0.113.10/")]
    public partial class GetTextTemplatesRequestBody {
        [DataMember(EmitDefaultValue=false, Order=0)]
        public string login;
        [DataMember(EmitDefaultValue=false, Order=1)]
        public string password;
        /// <summary>
        /// The label id follows the credentials at Order 2. Being an int, it is always written,
        /// including 0.
        /// </summary>
        [DataMember(Order=2)]
        public int idLabel;
    }

    [MessageContract(IsWrapped=false)]
    public partial class GetTextTemplatesResponse {
        [MessageBodyMember(Name="GetTextTemplatesResponse", Namespace="http://203.0.113.10/", Order=0)]
        public GetTextTemplatesResponseBody Body;
    }

    [DataContract(Namespace="http://203.0.113.10/")]
    public partial class GetTextTemplatesResponseBody {
        /// <summary>
        /// The templates of the requested label come back as an array of TxTemplateModel, and stay
        /// null when the element is absent.
        /// </summary>
        [DataMember(EmitDefaultValue=false, Order=0)]
        public TxTemplateModel[] GetTextTemplatesResult;
    }

    [MessageContract(IsWrapped=false)]
    public partial class AddTextTemplateRequest {
        /// <summary>
        /// AddTextTemplate carries the write-call prefix, then the template's name and its file
        /// bytes.
        /// </summary>
        [MessageBodyMember(Name="AddTextTemplate", Namespace="http://203.0.113.10/", Order=0)]
        public AddTextTemplateRequestBody Body;
    }

    [DataContract(Namespace="http://203.0.113.10/")]
    public partial class AddTextTemplateRequestBody {
        [DataMember(EmitDefaultValue=false, Order=0)]
        public string login;
        [DataMember(EmitDefaultValue=false, Order=1)]
        public string password;
        [DataMember(EmitDefaultValue=false, Order=2)]
        public string machineName;
        [DataMember(EmitDefaultValue=false, Order=3)]
        public string user;
        [DataMember(EmitDefaultValue=false, Order=4)]
        public string name;
        /// <summary>
        /// A byte[] is written as one base64 string element, so the whole file content travels
        /// inline in the SOAP message.
        /// </summary>
        [DataMember(EmitDefaultValue=false, Order=5)]
        public byte[] fileBytes;
    }

    [MessageContract(IsWrapped=false)]
    public partial class AddTextTemplateResponse {
        [MessageBodyMember(Name="AddTextTemplateResponse", Namespace="http://203.0.113.10/", Order=0)]
        public AddTextTemplateResponseBody Body;
    }

    [DataContract(Namespace="http://203.0.113.10/")]
    public partial class AddTextTemplateResponseBody {
        /// <summary>
        /// AddTextTemplate answers with an int, always present in the response under this contract.
        /// </summary>
        [DataMember(Order=0)]
        public int AddTextTemplateResult;
    }

    [MessageContract(IsWrapped=false)]
    public partial class RemoveTextTemplateRequest {
        [MessageBodyMember(Name="RemoveTextTemplate", Namespace="http://203.0.113.10/", Order=0)]
        public RemoveTextTemplateRequestBody Body;
    }

    [DataContract(Namespace="http://203.0.113.10/")]
    public partial class RemoveTextTemplateRequestBody {
        [DataMember(EmitDefaultValue=false, Order=0)]
        public string login;
        [DataMember(EmitDefaultValue=false, Order=1)]
        public string password;
        [DataMember(EmitDefaultValue=false, Order=2)]
        public string machineName;
        [DataMember(EmitDefaultValue=false, Order=3)]
        public string user;
        /// <summary>
        /// RemoveTextTemplate identifies the template only by this id, which follows the write-call
        /// prefix.
        /// </summary>
        [DataMember(Order=4)]
        public int id;
    }

    [MessageContract(IsWrapped=false)]
    public partial class RemoveTextTemplateResponse {
        [MessageBodyMember(Name="RemoveTextTemplateResponse", Namespace="http://203.0.113.10/", Order=0)]
        public RemoveTextTemplateResponseBody Body;
    }

    [DataContract(Namespace="http://203.0.113.10/")]
    public partial class RemoveTextTemplateResponseBody {
        /// <summary>
        /// The removal outcome is a bool; false is also what a missing element reads as.
        /// </summary>
        [DataMember(Order=0)]
        public bool RemoveTextTemplateResult;
    }

    [MessageContract(IsWrapped=false)]
    public partial class UpdateTextTemplateRequest {
        [MessageBodyMember(Name="UpdateTextTemplate", Namespace="http://203.0.113.10/", Order=0)]
        public UpdateTextTemplateRequestBody Body;
    }

    [DataContract(Namespace="http://203.0.113.10/")]
    public partial class UpdateTextTemplateRequestBody {
        [DataMember(EmitDefaultValue=false, Order=0)]
        public string login;
        [DataMember(EmitDefaultValue=false, Order=1)]
        public string password;
        [DataMember(EmitDefaultValue=false, Order=2)]
        public string machineName;
        [DataMember(EmitDefaultValue=false, Order=3)]
        public string user;
        [DataMember(Order=4)]
        public int id;
        /// <summary>
        /// Unlike RenameTextTemplate, this body carries only the id and the description, with no
        /// name or file bytes.
        /// </summary>
        [DataMember(EmitDefaultValue=false, Order=5)]
        public string description;
    }

    [MessageContract(IsWrapped=false)]
    public partial class UpdateTextTemplateResponse {
        [MessageBodyMember(Name="UpdateTextTemplateResponse", Namespace="http://203.0.113.10/", Order=0)]
        public UpdateTextTemplateResponseBody Body;
    }

    [DataContract(Namespace="http://203.0.113.10/")]
    public partial class UpdateTextTemplateResponseBody {
        /// <summary>
        /// UpdateTextTemplate answers with a bool outcome.
        /// </summary>
        [DataMember(Order=0)]
        public bool UpdateTextTemplateResult;
    }

    [MessageContract(IsWrapped=false)]
    public partial class RenameTextTemplateRequest {
        [MessageBodyMember(Name="RenameTextTemplate", Namespace="http://203.0.113.10/", Order=0)]
        public RenameTextTemplateRequestBody Body;
    }

    [DataContract(Namespace="http://203.0.113.10/")]
    public partial class RenameTextTemplateRequestBody {
        [DataMember(EmitDefaultValue=false, Order=0)]
        public string login;
        [DataMember(EmitDefaultValue=false, Order=1)]
        public string password;
        [DataMember(EmitDefaultValue=false, Order=2)]
        public string machineName;
        [DataMember(EmitDefaultValue=false, Order=3)]
        public string user;
        /// <summary>
        /// RenameTextTemplate has the largest body: the id, name, description and file bytes travel
        /// together at Orders 4 to 7.
        /// </summary>
        [DataMember(Order=4)]
        public int id;
        [DataMember(EmitDefaultValue=false, Order=5)]
        public string name;
        [DataMember(EmitDefaultValue=false, Order=6)]
        public string description;
        /// <summary>
        /// The file bytes come last and are omitted when null, so a rename can be sent without file
        /// content.
        /// </summary>
        [DataMember(EmitDefaultValue=false, Order=7)]
        public byte[] fileBytes;
    }

    [MessageContract(IsWrapped=false)]
    public partial class RenameTextTemplateResponse {
        [MessageBodyMember(Name="RenameTextTemplateResponse", Namespace="http://203.0.113.10/", Order=0)]
        public RenameTextTemplateResponseBody Body;
    }

    [DataContract(Namespace="http://203.0.113.10/")]
    public partial class RenameTextTemplateResponseBody {
        /// <summary>
        /// The rename outcome is a bool.
        /// </summary>
        [DataMember(Order=0)]
        public bool RenameTextTemplateResult;
    }

    [MessageContract(IsWrapped=false)]
    public partial class SetTextTemplateLabelsRequest {
        [MessageBodyMember(Name="SetTextTemplateLabels", Namespace="http://203.0.113.10/", Order=0)]
        public SetTextTemplateLabelsRequestBody Body;
    }

    [DataContract(Namespace="http://203.0.113.10/")]
    public partial class SetTextTemplateLabelsRequestBody {
        [DataMember(EmitDefaultValue=false, Order=0)]
        public string login;
        [DataMember(EmitDefaultValue=false, Order=1)]
        public string password;
        [DataMember(EmitDefaultValue=false, Order=2)]
        public string machineName;
        [DataMember(EmitDefaultValue=false, Order=3)]
        public string user;
        [DataMember(Order=4)]
        public int id;
        /// <summary>
        /// labelIds is typed as ArrayOfInt, so it serializes under the collection contract declared
        /// at the end of this file rather than as a plain int array.
        /// </summary>
        [DataMember(EmitDefaultValue=false, Order=5)]
        public ArrayOfInt labelIds;
    }

    [MessageContract(IsWrapped=false)]
    public partial class SetTextTemplateLabelsResponse {
        [MessageBodyMember(Name="SetTextTemplateLabelsResponse", Namespace="http://203.0.113.10/", Order=0)]
        public SetTextTemplateLabelsResponseBody Body;
    }

    [DataContract(Namespace="http://203.0.113.10/")]
    public partial class SetTextTemplateLabelsResponseBody {
        /// <summary>
        /// One bool reports the outcome for the single template named by id.
        /// </summary>
        [DataMember(Order=0)]
        public bool SetTextTemplateLabelsResult;
    }

    [MessageContract(IsWrapped=false)]
    public partial class DownloadTextTemplateRequest {
        [MessageBodyMember(Name="DownloadTextTemplate", Namespace="http://203.0.113.10/", Order=0)]
        public DownloadTextTemplateRequestBody Body;
    }

    [DataContract(Namespace="http://203.0.113.10/")]
    public partial class DownloadTextTemplateRequestBody {
        [DataMember(EmitDefaultValue=false, Order=0)]
        public string login;
        [DataMember(EmitDefaultValue=false, Order=1)]
        public string password;
        [DataMember(EmitDefaultValue=false, Order=2)]
        public string machineName;
        [DataMember(EmitDefaultValue=false, Order=3)]
        public string user;
        /// <summary>
        /// Download is a read, but it carries machineName and user like the calls that change data.
        /// The template id follows at Order 4.
        /// </summary>
        [DataMember(Order=4)]
        public int id;
    }

    [MessageContract(IsWrapped=false)]
    public partial class DownloadTextTemplateResponse {
        [MessageBodyMember(Name="DownloadTextTemplateResponse", Namespace="http://203.0.113.10/", Order=0)]
        public DownloadTextTemplateResponseBody Body;
    }

    [DataContract(Namespace="http://203.0.113.10/")]
    public partial class DownloadTextTemplateResponseBody {
        /// <summary>
        /// The template's content returns as one base64 byte array. It is null when the element is
        /// absent.
        /// </summary>
        [DataMember(EmitDefaultValue=false, Order=0)]
        public byte[] DownloadTextTemplateResult;
    }

    [MessageContract(IsWrapped=false)]
    public partial class GetAuditLogRequest {
        [MessageBodyMember(Name="GetAuditLog", Namespace="http://203.0.113.10/", Order=0)]
        public GetAuditLogRequestBody Body;
    }

    [DataContract(Namespace="http://203.0.113.10/")]
    public partial class GetAuditLogRequestBody {
        /// <summary>
        /// GetAuditLog takes only the credentials, with no filter parameters.
        /// </summary>
        [DataMember(EmitDefaultValue=false, Order=0)]
        public string login;
        [DataMember(EmitDefaultValue=false, Order=1)]
        public string password;
    }

    [MessageContract(IsWrapped=false)]
    public partial class GetAuditLogResponse {
        [MessageBodyMember(Name="GetAuditLogResponse", Namespace="http://203.0.113.10/", Order=0)]
        public GetAuditLogResponseBody Body;
    }

    [DataContract(Namespace="http://203.0.113.10/")]
    public partial class GetAuditLogResponseBody {
        /// <summary>
        /// Each AuditModel entry is one logged operation. The array stays null when the element is
        /// absent.
        /// </summary>
        [DataMember(EmitDefaultValue=false, Order=0)]
        public AuditModel[] GetAuditLogResult;
    }

    [DataContract(Namespace="http://203.0.113.10/")]
    public partial class LabelModel {
        /// <summary>
        /// Id has no EmitDefaultValue flag and is always written.
        /// </summary>
        [DataMember(Order=0)] public int Id { get; set; }
        /// <summary>
        /// Name is left out when null, so a label without a name arrives with Name null.
        /// </summary>
        [DataMember(EmitDefaultValue=false, Order=1)] public string Name { get; set; }
    }

    [DataContract(Namespace="http://203.0.113.10/")]
    public partial class LabelCountModel {
        [DataMember(Order=0)] public int Id { get; set; }
        [DataMember(EmitDefaultValue=false, Order=1)] public string Name { get; set; }
        /// <summary>
        /// Count, like Id, is a value type and is always written. A label with no templates
        /// therefore reports 0 rather than omitting the element.
        /// </summary>
        [DataMember(Order=2)] public int Count { get; set; }
    }

    [DataContract(Namespace="http://203.0.113.10/")]
    public partial class TxTemplateModel {
        [DataMember(Order=0)] public int Id { get; set; }
        [DataMember(EmitDefaultValue=false, Order=1)] public string Name { get; set; }
        /// <summary>
        /// Modified is a value type, so an unset value goes out as DateTime.MinValue rather than
        /// being omitted.
        /// </summary>
        [DataMember(Order=2)] public System.DateTime Modified { get; set; }
        [DataMember(EmitDefaultValue=false, Order=3)] public string Description { get; set; }
        /// <summary>
        /// A template's labels arrive nested as LabelModel elements. A null Labels means no element
        /// was sent.
        /// </summary>
        [DataMember(EmitDefaultValue=false, Order=4)] public LabelModel[] Labels { get; set; }
    }

    [DataContract(Namespace="http://203.0.113.10/")]
    public partial class AuditModel {
        /// <summary>
        /// Date is always written, like the other value-type members.
        /// </summary>
        [DataMember(Order=0)] public System.DateTime Date { get; set; }
        [DataMember(EmitDefaultValue=false, Order=1)] public string Table { get; set; }
        [DataMember(EmitDefaultValue=false, Order=2)] public string Operation { get; set; }
        [DataMember(EmitDefaultValue=false, Order=3)] public string Description { get; set; }
        [DataMember(EmitDefaultValue=false, Order=4)] public string User { get; set; }
        /// <summary>
        /// Host follows User at Order 5. Each string field of an entry may be null when the service
        /// leaves it out.
        /// </summary>
        [DataMember(EmitDefaultValue=false, Order=5)] public string Host { get; set; }
    }

    /// <summary>
    /// Name and ItemName fix the wire form. For example, a list holding 1 and 5 goes out as an
    /// ArrayOfInt element with two int children, 1 then 5, in the service namespace. Deriving from
    /// List&lt;int&gt; lets callers fill it with Add or a collection initializer.
    /// </summary>
    [CollectionDataContract(Name="ArrayOfInt", Namespace="http://203.0.113.10/", ItemName="int")]
    public class ArrayOfInt : System.Collections.Generic.List<int> {
    }
}
