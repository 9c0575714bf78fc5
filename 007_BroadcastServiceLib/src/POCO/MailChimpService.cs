/*
 * Synchronises a queue of contacts with one MailChimp audience through the MailChimp 3.0 REST API,
 * and also checks API keys, lists audiences and reads or creates merge fields. Every call builds
 * its client through GetClient, which takes the data-centre suffix from the key and uses the rest
 * of the key as the basic-auth password. SyncMailChimpQueue runs in a fixed order. It first makes
 * sure the merge fields that the settings call for exist, then pages through every existing
 * member, and then sends one POST or PUT per queued item. Results come back through the ref list,
 * the ref dictionary and a summary string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using BroadcastServiceLib.Agents;
using BroadcastServiceLib.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using RestSharp.Authenticators;
using Veldenia.Models;
using UniversalCommunications;

namespace BroadcastServiceLib.POCO
{
    /// <summary>
    /// Holds no per-instance state, so any number of instances share the static base URL.
    /// </summary>
    public class MailChimpService
    {
        /// <summary>
        /// A non-null URL overwrites the static _serverUrl, which changes the base address for
        /// every instance, including ones created earlier. The URL must contain a {0} placeholder
        /// for the data-centre suffix.
        /// </summary>
        public MailChimpService(string serverUrl = null)
        {
            if (serverUrl != null)
                _serverUrl = serverUrl;
        }

        #region [====== Methods ======]

        /// <summary>
        /// Never throws: a malformed key, a transport error or an HTTP failure all end up as
        /// ErrorDescription with IsSuccess left false.
        /// </summary>
        public MailChimpRequestResult CheckApiKey(string apiKey)
        {
            var result = new MailChimpRequestResult();
            try
            {
                var request = new RestRequest("/");
                var response = GetClient(apiKey).Get<ApiMailChimpAccount>(request);

                // An HTTP success is not enough here; the key counts as valid only if the root
                // resource returns a non-empty account_id.
                result.IsSuccess = response.Data != null && !string.IsNullOrEmpty(response.Data.account_id);
                if (!result.IsSuccess)
                {
                    result.Unauthorized = response.StatusCode == HttpStatusCode.Unauthorized;
                    // A status code of 0 means RestSharp got no HTTP response at all, so its
                    // transport ErrorMessage is more useful than an enum name.
                    result.ErrorDescription = (int)response.StatusCode == 0 ? response.ErrorMessage : GetErrorMessage(response.StatusCode);
                }
            }
            catch (Exception exc)
            {
                result.ErrorDescription = exc.Message;
            }

            return result;
        }

        /// <summary>
        /// 401 gets a readable message; any other status becomes its enum name, so 404 gives
        /// "NotFound".
        /// </summary>
        private string GetErrorMessage(HttpStatusCode statusCode)
        {
            if (statusCode == HttpStatusCode.Unauthorized)
                return "Invalid Api Key.";
            return statusCode.ToString();
        }

        private RestClient GetClient(string apiKey)
        {
            var keys = apiKey.Split('-');
            if (keys.Length != 2) throw new Exception("Invalid Api Key.");
            var client = new RestClient(string.Format(_serverUrl, keys[1]));
            client.Authenticator = new HttpBasicAuthenticator("eBroadcast", keys[0]);
            return client;
        }

        /// <summary>
        /// Throws on 401, on 500, or when the body could not be deserialised. Other failure
        /// statuses with a parseable body fall through and return whatever merge_fields held.
        /// </summary>
        private List<ApiMailChimpMergeField> GetMailChimpFields(RestClient client, string listId)
        {
            var fieldsRequest = new RestRequest("/lists/{id}/merge-fields/");
            fieldsRequest.AddUrlSegment("id", listId);
            var fields = client.Execute<ApiMailChimpMergeFieldsResult>(fieldsRequest);
            if (fields.StatusCode == HttpStatusCode.Unauthorized || fields.StatusCode == HttpStatusCode.InternalServerError)
                throw new Exception("Mailchimp Api Error: " + GetErrorMessage(fields.StatusCode));

            if (fields.Data == null)
                throw new Exception("Mailchimp Api Error: fields.Data is null");

            return fields.Data.merge_fields;
        }

        /// <summary>
        /// Failures of any kind, including a thrown exception from GetClient, are reported through
        /// ErrorDescription rather than thrown.
        /// </summary>
        public MailChimpLists GetMailingLists(string apiKey)
        {
            var result = new MailChimpLists();
            try
            {
                var request = new RestRequest("/lists");
                var response = GetClient(apiKey).Execute<ApiMailChimpLists>(request);
                // A missing lists array is treated as failure, whatever the status code.
                if (response.Data?.lists == null)
                {
                    result.ErrorDescription = GetErrorMessage(response.StatusCode);
                }
                else
                {
                    result.Items = response.Data.lists.Select(list => new MailChimpList { Id = list.id, Name = list.name }).ToArray();
                    result.IsSuccess = true;
                }
            }
            catch (Exception exc)
            {
                result.ErrorDescription = exc.Message;
            }

            return result;
        }

        /// <summary>
        /// With withAdding false, returns the list's current fields as they are. Otherwise it
        /// returns the fields that the settings require, after creating the missing ones. A field
        /// that failed to be created is dropped from the result and its message is added to errors.
        /// A required field that fails makes AddMergeField throw, so nothing is returned.
        /// </summary>
        public List<ApiMailChimpMergeField> GetMailChimpFields(string apiKey, string listId, bool withAdding, EM_SettingsMailChimp settings, out List<string> errors)
        {
            errors = new List<string>();

            var client = GetClient(apiKey);
            var fields = GetMailChimpFields(client, listId);
            if (!withAdding)
                return fields;

            var requiredFields = RequiredFields(fields, settings);
            // ToList iterates a copy, so removing failed fields from requiredFields inside the
            // loop is allowed.
            foreach (var field in requiredFields.ToList())
            {
                if (!fields.Any(x => x.tag == field.tag))
                {
                    string error;
                    if (!AddMergeField(client, listId, field, out error))
                    {
                        requiredFields.Remove(field);
                        errors.Add(error);
                    }
                }
            }

            return requiredFields;
        }

        /// <summary>
        /// items is not changed. Every item processed gets an entry appended to updateMailChimps
        /// before it is checked, so items that were skipped are recorded too. invalidItems collects
        /// emails that MailChimp rejected as invalid or forgotten. Any other unexpected API error
        /// rethrows, and entries already added to updateMailChimps stay in the list.
        /// </summary>
        public string SyncMailChimpQueue(EM_SettingsMailChimp settings, v_MailChimpSyncStatus[] items,
            ref List<MailChimpSyncItem> updateMailChimps, ref Dictionary<string, string> invalidItems)
        {
            string apiKey = settings.ApiKey;
            string listId = settings.ListId;

            int updated = 0;
            int inserted = 0;
            int doubling = 0;
            int invalid = 0;
            try
            {
                var client = GetClient(apiKey);
                var fields = GetMailChimpFields(client, listId);

                // This repeats the field set-up from the public GetMailChimpFields, but failures
                // are only logged here. The sync then goes on without the fields that could not be
                // created.
                var requiredFields = RequiredFields(fields, settings);
                foreach (var field in requiredFields.ToList())
                {
                    if (!fields.Any(x => x.tag == field.tag))
                    {
                        string error;
                        if (!AddMergeField(client, listId, field, out error))
                        {
                            requiredFields.Remove(field);
                            BroadcastServiceAgent.Log?.Error("SyncMailChimpQueue: " + error);
                        }
                    }
                }

                var requestAll = new RestRequest("/lists/{id}/");
                requestAll.AddUrlSegment("id", listId);
                var responseAll = client.Execute<ApiMailChimpListInfo>(requestAll);
                var existSubscriptions = new List<ApiMailChimpMemberResponse>();

                // The expected total counts subscribed, unsubscribed and cleaned members, so that
                // each existing address can be matched whatever its status.
                var count = responseAll.Data.stats.member_count + responseAll.Data.stats.unsubscribe_count + responseAll.Data.stats.cleaned_count;
                var offset = 0;
                var total = 0;
                // Pages are read 100 at a time. For example, with count 250, the offsets are 0,
                // 100 and 200, total reaches 250 and the loop stops. An empty page also ends the
                // loop early, in case the stats overstate the real number of members.
                while (count > total)
                {
                    var requestMembers = new RestRequest("/lists/{id}/members/");
                    requestMembers.AddUrlSegment("id", listId);
                    requestMembers.AddQueryParameter("count", "100");
                    requestMembers.AddQueryParameter("offset", offset.ToString());
                    requestMembers.AddQueryParameter("exclude_fields", "list_id,_links,members._links,members.tags,members.location,members.stats,members.email_type,members.web_id,members.consents_to_one_to_one_messaging,members.ip_signup,members.timestamp_signup,members.timestamp_opt,members.member_rating,members.language,members.vip,members.tags_count,members.list_id,members.ip_opt,members.source,members.email_client");
                    var responseMembers = client.Execute<ApiMailChimpMembersResponse>(requestMembers);
                    if (responseMembers.Data == null)
                        throw new Exception("Unable to retrieve existing subscribers from mailChimp!" + Environment.NewLine + responseMembers.Content);
                    if (responseMembers.Data.members.Count == 0)
                        break;

                    total += responseMembers.Data.members.Count;
                    existSubscriptions.AddRange(responseMembers.Data.members);
                    offset += 100;
                }

                foreach (var item in items)
                {
                    var email = item.EmailAddress.Trim();
                    // Action "U" means unsubscribe; any other action value is sent as subscribed.
                    var status = item.Action == "U" ? "unsubscribed" : "subscribed";

                    var processed = new MailChimpSyncItem { ID = item.ID, EmailAddress = email, CompletedOn = DateTime.Now };
                    updateMailChimps.Add(processed);

                    var online = existSubscriptions.FirstOrDefault(x => x.email_address.Equals(email, StringComparison.InvariantCultureIgnoreCase));

                    // The current item was already added to updateMailChimps above, so the ID
                    // check leaves it out. An address counts as a double if another item with the
                    // same email was handled earlier in this run or is already marked completed in
                    // the queue. Only the first occurrence is sent.
                    if (updateMailChimps.Any(t => t.ID != item.ID && t.EmailAddress.Equals(email, StringComparison.InvariantCultureIgnoreCase)) ||
                        items.Any(x => x.ID != item.ID && x.EmailAddress.Equals(email, StringComparison.InvariantCultureIgnoreCase) && x.CompletedOn.HasValue))
                    {
                        doubling += 1;
                        continue;
                    }

                    var mergeFields = MakeMergeFields(requiredFields, item, settings);

                    // A cleaned member is skipped without touching any counter. When the status
                    // already matches, the member's merge fields are filtered down to the required
                    // tags and compared with the new JSON. An exact match means nothing needs
                    // sending.
                    if (online != null)
                    {
                        if (online.status == "cleaned")
                            continue;
                        if (online.status == status)
                        {
                            var subscriptionFromMailChimp = JObject.Parse(mergeFields);
                            var subscriptionFromDb = PrepareJObject(JObject.Parse(online.merge_fields), requiredFields);
                            if (JToken.DeepEquals(subscriptionFromMailChimp, subscriptionFromDb))
                                continue;
                        }
                    }
                    else
                    {
                        // An unsubscribe for an address that MailChimp does not have is dropped,
                        // because creating a member just to unsubscribe it would serve no purpose.
                        // The email format is checked only for new members.
                        if (item.Action == "U")
                            continue;
                        if (string.IsNullOrEmpty(email) || !email.ValidateEmail())
                        {
                            invalid += 1;
                            continue;
                        }
                    }

                    bool withUpdate = false;
                    RestRequest subscriptionRequest;
                    // Existing members are updated by PUT on their member id, and new ones are
                    // created by POST on the list's member collection.
                    if (online != null)
                    {
                        subscriptionRequest = new RestRequest("/lists/{id}/members/{itemid}", Method.PUT);
                        subscriptionRequest.AddUrlSegment("id", listId);
                        subscriptionRequest.AddUrlSegment("itemid", online.id);
                        withUpdate = true;
                    }
                    else
                    {
                        subscriptionRequest = new RestRequest("/lists/{id}/members/", Method.POST);
                        subscriptionRequest.AddUrlSegment("id", listId);
                    }

                    subscriptionRequest.RequestFormat = DataFormat.Json;

                    var body = MakeRequestBody(email, status, mergeFields);
                    subscriptionRequest.AddParameter(subscriptionRequest.JsonSerializer.ContentType, body, ParameterType.RequestBody);
                    var subscriptionRequestResult = client.Execute<ApiMailChimpSubscriptionResponse>(subscriptionRequest);

                    // Every non-OK response counts as invalid. Invalid-resource and
                    // forgotten-email rejections are logged and recorded once per email, keeping
                    // the first title. Member-exists and compliance-state rejections are only
                    // logged. Any other error throws and ends the whole sync.
                    if (subscriptionRequestResult.StatusCode != HttpStatusCode.OK)
                    {
                        invalid += 1;
                        if (subscriptionRequestResult.Data?.title == "Invalid Resource" ||
                            subscriptionRequestResult.Data?.title?.Contains("Forgotten Email") == true)
                        {
                            BroadcastServiceAgent.Log?.Debug("SyncMailChimpQueue: invalid item " + email + " " + subscriptionRequestResult.Data?.title + Environment.NewLine + subscriptionRequestResult.Content);
                            if (!invalidItems.ContainsKey(email))
                                invalidItems.Add(email, subscriptionRequestResult.Data?.title);
                        }
                        else if (subscriptionRequestResult.Data?.title == "Member Exists" ||
                                 subscriptionRequestResult.Data?.title == "Member In Compliance State")
                        {
                            BroadcastServiceAgent.Log?.Debug("SyncMailChimpQueue: invalid item " + email + " " + subscriptionRequestResult.Data?.title + Environment.NewLine + subscriptionRequestResult.Content);
                        }
                        else
                            throw new Exception("Mailchimp Api Error: " + GetErrorMessage(subscriptionRequestResult.StatusCode) + Environment.NewLine + subscriptionRequestResult.Content);
                    }
                    else if (withUpdate)
                        updated += 1;
                    else
                        inserted += 1;
                }
                // The summary leaves out items skipped as unchanged, cleaned or unsubscribe-only,
                // so the four counts can add up to fewer than items.Length.
                var message = string.Format("added={0}, updated={1}, doubles={2}, invalid={3}.", inserted, updated, doubling, invalid);
                BroadcastServiceAgent.Log?.Debug("SyncMailChimpQueue: " + message + ".");
                return message;
            }
            catch (Exception e)
            {
                BroadcastServiceAgent.Log?.Error("SyncMailChimpQueue: " + e.Message);
                throw;
            }
        }

        /// <summary>
        /// FNAME and LNAME always come first and are marked required, so AddMergeField throws if
        /// either cannot be created. Optional fields reuse the list's existing definition when the
        /// tag exists and otherwise get a new definition to create. ADDRESS is added only when it
        /// already exists on the list.
        /// </summary>
        private List<ApiMailChimpMergeField> RequiredFields(List<ApiMailChimpMergeField> existFields, EM_SettingsMailChimp settings)
        {
            var requiredFields = new List<ApiMailChimpMergeField>
            {
                new ApiMailChimpMergeField
                {
                    tag = "FNAME",
                    name = "First Name",
                    required = true
                },
                new ApiMailChimpMergeField
                {
                    tag = "LNAME",
                    name = "Last Name",
                    required = true
                }
            };

            if (settings.FAddress)
            {
                if (existFields.Any(f => f.tag == "ADDRESS"))
                    requiredFields.Add(existFields.First(f => f.tag == "ADDRESS"));
            }

            if (settings.FMobile)
                requiredFields.Add(!existFields.Any(f => f.tag == "PHONE") ?
                    new ApiMailChimpMergeField { tag = "PHONE", name = "Mobile phone", type = "phone" } :
                    existFields.First(f => f.tag == "PHONE"));

            if (settings.FBirthday)
                requiredFields.Add(!existFields.Any(f => f.tag == "BIRTHDAY") ?
                    new ApiMailChimpMergeField { tag = "BIRTHDAY", name = "Birthday", type = "birthday" } :
                    existFields.First(f => f.tag == "BIRTHDAY"));

            // The gender tag is configurable, so it is used only when it is enabled and also
            // non-empty.
            if (settings.FGender && !string.IsNullOrEmpty(settings.FTagGender))
                requiredFields.Add(!existFields.Any(f => f.tag == settings.FTagGender) ?
                    new ApiMailChimpMergeField { tag = settings.FTagGender, name = "Gender", type = "text" } :
                    existFields.First(f => f.tag == settings.FTagGender));

            return requiredFields;
        }

        private bool AddMergeField(RestClient client, string listId, ApiMailChimpMergeField field, out string error)
        {
            // ADDRESS is never created here, so it is reported as a plain failure without calling
            // the API.
            if (field.tag == "ADDRESS")
            {
                error = "No field 'ADDRESS'!";
                return false;
            }

            error = string.Empty;
            var fieldsRequest = new RestRequest("/lists/{id}/merge-fields/", Method.POST);
            fieldsRequest.AddUrlSegment("id", listId);
            fieldsRequest.AddJsonBody(field);
            // Renames the serialised "_public" key to "public" in the JSON body. This assumes the
            // JSON body is the second parameter, after the "id" URL segment that was added first.
            fieldsRequest.Parameters[1].Value = fieldsRequest.Parameters[1].Value.ToString().Replace("_public", "public");
            var response = client.Execute(fieldsRequest);
            if (response.StatusCode == HttpStatusCode.OK)
                return true;

            var message = string.Concat("Mailchimp Api Error (on add field ", field.tag, "): ", GetErrorMessage(response.StatusCode), " ", response.Content);
            // A required field that fails aborts the caller by throwing. An optional field that
            // fails is logged and returns false, so the caller can drop it.
            if (field.required)
                throw new Exception(message);
            BroadcastServiceAgent.Log?.Error("SyncMailChimpQueue: " + message);
            return false;
        }

        /// <summary>
        /// mergeFields is inserted as raw JSON, while the email and status are placed inside
        /// quotes.
        /// </summary>
        private string MakeRequestBody(string emailAddress, string status, string mergeFields)
        {
            return string.Concat("{\"email_address\":\"", emailAddress, "\",\"status\":\"", status, "\",\"merge_fields\":", mergeFields, "}");
        }

        /// <summary>
        /// Builds the merge-fields JSON by hand. For example, first name "Ann", last name "Lee" and
        /// a PHONE field with no mobile number give {"FNAME":"Ann","LNAME":"Lee","PHONE":""}. The
        /// result is both the request payload and the value compared against MailChimp's current
        /// fields.
        /// </summary>
        private string MakeMergeFields(List<ApiMailChimpMergeField> fields, v_MailChimpSyncStatus item, EM_SettingsMailChimp settings)
        {
            var mergeFields = string.Concat("{\"FNAME\":\"", item.PatientFirstName ?? string.Empty, "\",\"LNAME\":\"", item.PatientLastName ?? string.Empty, "\"");
            foreach (var field in fields.Where(f => f.tag != "FNAME" && f.tag != "LNAME"))
            {
                var fieldData = string.Empty;
                switch (field.tag)
                {
                    case "ADDRESS":
                        // State and country are passed through SafetySubstring(2) and upper-cased.
                        // An empty country falls back to "CA". addr2 is always sent as an empty
                        // string.
                        var address = new MailChimpAddress
                        {
                            addr1 = item.HomeStreet,
                            city = item.HomeCity,
                            state = item.HomeState?.SafetySubstring(2).ToUpper(),
                            zip = item.HomeZip,
                            country = !string.IsNullOrEmpty(item.HomeCountry) ? item.HomeCountry.SafetySubstring(2).ToUpper() : "CA"
                        };
                        fieldData = JsonConvert.SerializeObject(address);
                        break;
                    case "PHONE":
                        fieldData = string.IsNullOrEmpty(item.MobilePhone) ? "\"\"" : "\"" + item.MobilePhone + "\"";
                        break;
                    case "BIRTHDAY":
                        // Only month and day are sent. For example, a DOB of 7 March 1990 becomes
                        // "03/07".
                        fieldData = !item.DOB.HasValue ? "\"\"" : string.Format("\"{0:D2}/{1:D2}\"", item.DOB.Value.Month, item.DOB.Value.Day);
                        break;
                    default:
                        // A field whose tag matches no case and is not the configured gender tag
                        // leaves fieldData empty, so it is left out of the JSON.
                        if (settings.FGender && settings.FTagGender == field.tag)
                            fieldData = string.IsNullOrEmpty(item.gender) ? "\"\"" : "\"" + item.gender + "\"";
                        break;
                }
                if (!string.IsNullOrEmpty(fieldData))
                    mergeFields += ",\"" + field.tag + "\":" + fieldData;
            }

            mergeFields += "}";
            return mergeFields;
        }

        /// <summary>
        /// Removes from the member's merge fields every property whose name is not a required tag,
        /// so that DeepEquals compares only the fields this sync writes. For a value on the
        /// top-level object, Path is just the property name, such as "FNAME". The source object is
        /// changed in place.
        /// </summary>
        private JObject PrepareJObject(JObject source, List<ApiMailChimpMergeField> fields)
        {
            // The values are copied into a list first, because removing properties while
            // enumerating the live object would break the enumeration.
            var tokens = source.PropertyValues().ToList();
            foreach (var token in tokens)
            {
                var name = token.Path;
                if (fields.All(f => f.tag != name))
                    source.Remove(name);
            }
            return source;
        }
        #endregion

        #region [====== Variables ======]

        /// <summary>
        /// The {0} placeholder receives the data-centre suffix taken from the API key.
        /// </summary>
        private static string _serverUrl = "https://{0}.api.mailchimp.com/3.0/";

        #endregion
    }

    #region [====== Api - Entities ======]

    /// <summary>
    /// These are deserialisation targets for MailChimp responses; the lower-case property names
    /// match the API's JSON keys.
    /// </summary>
    public class ApiMailChimpLists
    {
        public List<ApiMailChimpMailingList> lists { get; set; }
        public int total_items { get; set; }
    }

    public class ApiMailChimpMailingList
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class ApiMailChimpAccount
    {
        public string account_id { get; set; }

        public string account_name { get; set; }
    }

    public class ApiMailChimpMembersResponse
    {
        /// <summary>
        /// An empty members list is what ends paging in SyncMailChimpQueue.
        /// </summary>
        public List<ApiMailChimpMemberResponse> members { get; set; }
    }

    public class ApiMailChimpMemberResponse
    {
        public string id { get; set; }
        public string email_address { get; set; }
        public string unique_email_id { get; set; }
        public string contact_id { get; set; }
        public string full_name { get; set; }
        public string status { get; set; }
        /// <summary>
        /// This is read as a string and parsed with JObject.Parse before the comparison in
        /// SyncMailChimpQueue.
        /// </summary>
        public string merge_fields { get; set; }
        public DateTime last_changed { get; set; }
    }

    public class ApiMailChimpListInfo
    {
        public string id { get; set; }
        public string name { get; set; }
        public ApiListStats stats { get; set; }
    }

    /// <summary>
    /// The three counts are added together to set how many members SyncMailChimpQueue tries to page
    /// through.
    /// </summary>
    public class ApiListStats
    {
        public int member_count { get; set; }
        public int unsubscribe_count { get; set; }
        public int cleaned_count { get; set; }
    }

    public class ApiMailChimpSubscriptionResponse
    {
        public string id { get; set; }
        public string email_address { get; set; }
        public string unique_email_id { get; set; }
        public string status { get; set; }
        public string merge_fields { get; set; }
        /// <summary>
        /// title carries the error name on failed requests, and SyncMailChimpQueue uses it to sort
        /// rejections into recorded, logged-only or fatal.
        /// </summary>
        public string title { get; set; }
    }

    public class ApiMailChimpMergeFieldsResult
    {
        public List<ApiMailChimpMergeField> merge_fields { get; set; }
    }

    [Serializable]
    public class ApiMailChimpMergeField
    {
        /// <summary>
        /// New definitions default to public, optional, text fields with an empty default value.
        /// RequiredFields overrides the type or the required flag where it needs to.
        /// </summary>
        public ApiMailChimpMergeField()
        {
            _public = true;
            required = false;
            type = "text";
            default_value = "";
        }

        public int merge_id { get; set; }
        public string tag { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public bool required { get; set; }
        public string default_value { get; set; }
        /// <summary>
        /// Serialised as "_public", then renamed to "public" in AddMergeField before the request is
        /// sent.
        /// </summary>
        public bool _public { get; set; }
    }

    #endregion

    #region [====== Poco ======]

    /// <summary>
    /// Adds the retrieved audiences to the shared success and error fields. Items stays null when
    /// retrieval fails.
    /// </summary>
    public class MailChimpLists : MailChimpRequestResult
    {
        public MailChimpList[] Items { get; set; }
    }

    [Serializable]
    public class MailChimpList
    {
        public string Name { get; set; }

        public string Id { get; set; }
    }

    /// <summary>
    /// IsSuccess is false by default, so a result is successful only when a method sets it
    /// explicitly.
    /// </summary>
    public class MailChimpRequestResult
    {
        public bool IsSuccess { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorDescription { get; set; }
        public bool Unauthorized { get; set; }
    }

    /// <summary>
    /// Serialised into the ADDRESS merge field. The property names match the JSON keys of
    /// MailChimp's address type.
    /// </summary>
    public class MailChimpAddress
    {
        public string addr1 { get; set; }
        public string addr2 { get; set; } = string.Empty;
        public string city { get; set; }
        public string state { get; set; }
        public string zip { get; set; }
        public string country { get; set; }
    }

    #endregion
}
