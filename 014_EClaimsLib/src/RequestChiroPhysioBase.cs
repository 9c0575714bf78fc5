/*
 * Builds a claim request through an eClaimsAPI `_Api` object, writing values taken from the
 * DispatchData instance held in TD. A derived class first assigns TD, often through
 * CreateDispatchData. CreateDocument then sets credentials, creates a request for
 * TD.INTERACTION_TYPE_EXT, checks the api status and fills the request. Filling is a fixed
 * sequence of virtual methods, each opening a named section with addSection, writing keyed values
 * with setValue and closing sections innermost first with endSection. The derived class's
 * AddCustomFieldsToTelusApi runs last, and api failures surface as ApplicationException carrying
 * the api's own error and status text.
 */
using System;
using EClaimsLib.Model;
using static eClaimsAPI.Api;

namespace EClaimsLib
{
	[Serializable]
	public abstract class RequestChiroPhysioBase
	{
		/// <summary>
		/// Called at the very end of PopulateEClaimApiWithData, after every common section has been
		/// closed, so whatever a derived class writes here lands at the top level after the shared
		/// fields.
		/// </summary>
		protected abstract void AddCustomFieldsToTelusApi(_Api telusApi);
		/// <summary>
		/// Every populate method reads from this object. It must be assigned before CreateDocument
		/// runs, because the first use is TD.INTERACTION_TYPE_EXT and a null TD would throw there.
		/// </summary>
		public DispatchData TD { get; protected set; }

		/// <summary>
		/// Only the two time fields are stamped; every other field keeps T's defaults. Each line
		/// reads DateTime.Now separately, so the two stamps can differ slightly.
		/// </summary>
		protected T CreateDispatchData<T>() where T : DispatchData, new()
		{
			var dd = new T();
			
			dd.EVENT_EFFECTIVE_PERIOD_LOW = DispatchData.FormatDateTimeShort(DateTime.Now);
			// The "zzz" offset is written with a colon, such as "-05:00", and removing it gives
			// "-0500", so the value is fourteen digits of local time followed by a signed
			// four-digit offset.
			dd.TIME_OF_CREATION_VALUE = DateTime.Now.ToString("yyyyMMddHHmmsszzz").Replace(":", string.Empty);
			return dd;
		}

		/// <summary>
		/// The order is required: credentials first, then createRequest, whose nonzero result
		/// throws before anything else runs, then the status check, then population. An exception
		/// at any step leaves the request partly built.
		/// </summary>
		internal virtual void CreateDocument(_Api telusApi, string userName, string password, string licenseNumber)
		{
			telusApi.setUserCredentials(userName, password, licenseNumber);
            CheckErrorCode(telusApi.createRequest(TD.INTERACTION_TYPE_EXT), telusApi);
            ValidateClient(telusApi);
            PopulateEClaimApiWithData(telusApi);
        }

		/// <summary>
		/// Zero passes silently and any other value throws. The code is cast to int for
		/// getErrorDesc, which takes it by ref, so values outside the int range are truncated
		/// before lookup.
		/// </summary>
		static void CheckErrorCode(long error, _Api telusApi)
		{
			if (error != 0)
			{
				var errorDesc = (int)error;
				throw new ApplicationException("Error = " + telusApi.getLastError() + ", Desc = " + telusApi.getErrorDesc(ref errorDesc) + ", Status = " + telusApi.getStatusDesc());
			}
		}

		void ValidateClient(_Api telusApi)
		{
			// Any status other than 15 counts as failure. It is raised by passing -1 to
			// CheckErrorCode, so the message comes from the api's last error, its description for
			// -1 and its status text.
			if (telusApi.getStatus() != 15)
			{
				CheckErrorCode(-1, telusApi);
			}
		}

		/// <summary>
		/// The call order here fixes the order of sections in the request. An override that skips
		/// or reorders a call changes the document, while AddCustomFieldsToTelusApi stays last.
		/// </summary>
		protected virtual void PopulateEClaimApiWithData(_Api telusApi)
		{
			TopLevelCommonFields(telusApi);
			ConformanceProfileIdentifiers(telusApi);
			SendingSoftwareVersionNumber(telusApi);
			SendingApplicationSoftwareNameField(telusApi);
			RoutingInstructionLines(telusApi);
			EventEffectivePeriod(telusApi);
			PatientFields(telusApi);
			SupervisedBy(telusApi);
			CreatedBy(telusApi);
			EnteredBy(telusApi);
			RecordedAt(telusApi);
			CreatedAt(telusApi);

			AddCustomFieldsToTelusApi(telusApi);
		}

		protected virtual void TopLevelCommonFields(_Api telusApi)
		{
			telusApi.setValue("MESSAGE_IDENTIFIER_ROOT", TD.MESSAGE_IDENTIFIER_ROOT);
			telusApi.setValue("MESSAGE_TIMESTAMP_VALUE", TD.MESSAGE_TIMESTAMP_VALUE);
			telusApi.setValue("RESPONSE_TYPE_VALUE", TD.RESPONSE_TYPE_VALUE);
			telusApi.setValue("INTERACTION_TYPE_ROOT", TD.INTERACTION_TYPE_ROOT);
			telusApi.setValue("INTERACTION_TYPE_EXT", TD.INTERACTION_TYPE_EXT);
			telusApi.setValue("PROCESSING_CODE_VALUE", TD.PROCESSING_CODE_VALUE);
			telusApi.setValue("DESIRED_ACKNOWLEDGMENT_TYPE_VALUE", TD.DESIRED_ACKNOWLEDGMENT_TYPE_VALUE);
			telusApi.setValue("RECEIVER_NETWORK_ADDRESS_VALUE", TD.RECEIVER_NETWORK_ADDRESS_VALUE);
			telusApi.setValue("RECEIVER_APPLICATION_IDENTIFIER_ROOT", TD.RECEIVER_APPLICATION_IDENTIFIER_ROOT);
			telusApi.setValue("RECEIVER_APPLICATION_IDENTIFIER_EXT", TD.RECEIVER_APPLICATION_IDENTIFIER_EXT);
			telusApi.setValue("SENDING_NETWORK_ADDRESS_VALUE", TD.SENDING_NETWORK_ADDRESS_VALUE);
			telusApi.setValue("SENDING_APPLICATION_IDENTIFIER_ROOT", TD.SENDING_APPLICATION_IDENTIFIER_ROOT);
			// When ISTEST is true only the sender identifier extension is left out; the other
			// sender values are still written.
			if(!TD.ISTEST) telusApi.setValue("SENDING_APPLICATION_IDENTIFIER_EXT", TD.SENDING_APPLICATION_IDENTIFIER_EXT);
			telusApi.setValue("EVENT_IDENTIFIER_ROOT", TD.EVENT_IDENTIFIER_ROOT);
			telusApi.setValue("EVENT_IDENTIFIER_EXT", TD.EVENT_IDENTIFIER_EXT);
			telusApi.setValue("EVENT_TYPE_CD", TD.EVENT_TYPE_CD);
			telusApi.setValue("EVENT_TYPE_CD_SYS", TD.EVENT_TYPE_CD_SYS);
			telusApi.setValue("CASCADE_RESPONSIBILITY_INDICATOR", TD.CASCADE_RESPONSIBILITY_INDICATOR);
		}

		protected virtual void ConformanceProfileIdentifiers(_Api telusApi)
		{
			// Section names come from TD rather than literals, so the DispatchData type decides
			// them, and the same property is passed to addSection and endSection so each pair
			// matches.
			telusApi.addSection(TD.CONFORMANCE_PROFILE_IDENTIFIERS__Section);
			telusApi.setValue("CONFORMANCE_PROFILE_IDENTIFIERS_ROOT", TD.CONFORMANCE_PROFILE_IDENTIFIERS_ROOT);
			telusApi.setValue("CONFORMANCE_PROFILE_IDENTIFIERS_EXT", TD.CONFORMANCE_PROFILE_IDENTIFIERS_EXT);
			telusApi.endSection(TD.CONFORMANCE_PROFILE_IDENTIFIERS__Section);
		}

		protected virtual void SendingSoftwareVersionNumber(_Api telusApi)
		{
			telusApi.addSection(TD.SENDING_SOFTWARE_VERSION_NUMBER__Section);
			telusApi.setValue("SENDING_SOFTWARE_VERSION_NUMBER_CONTENT", TD.SENDING_SOFTWARE_VERSION_NUMBER_CONTENT);
			telusApi.endSection(TD.SENDING_SOFTWARE_VERSION_NUMBER__Section);
		}

		protected virtual void SendingApplicationSoftwareNameField(_Api telusApi)
		{
			telusApi.addSection(TD.SENDING_APPLICATION_SOFTWARE_NAME__Section);
			telusApi.setValue("SENDING_APPLICATION_SOFTWARE_NAME_CONTENT", TD.SENDING_APPLICATION_SOFTWARE_NAME_CONTENT);
			telusApi.endSection(TD.SENDING_APPLICATION_SOFTWARE_NAME__Section);
		}

		protected virtual void RoutingInstructionLines(_Api telusApi)
		{
			telusApi.addSection(TD.ROUTING_INSTRUCTION_LINES__Section);
			telusApi.setValue("ROUTING_TYPE_CONTENT", TD.ROUTING_TYPE_CONTENT);
			// ROUTING_NAME is nested inside ROUTING_INSTRUCTION_LINES and is closed before its
			// parent.
			telusApi.addSection(TD.ROUTING_NAME__Section);
			telusApi.setValue("ROUTING_NAME_CONTENT", TD.ROUTING_NAME_CONTENT);
			telusApi.endSection(TD.ROUTING_NAME__Section);
			telusApi.endSection(TD.ROUTING_INSTRUCTION_LINES__Section);
		}

		protected virtual void EventEffectivePeriod(_Api telusApi)
		{
			telusApi.addSection(TD.EVENT_EFFECTIVE_PERIOD__Section);
			telusApi.setValue("EVENT_EFFECTIVE_PERIOD_HIGH", TD.EVENT_EFFECTIVE_PERIOD_HIGH);
			telusApi.setValue("EVENT_EFFECTIVE_PERIOD_HIGH_NULL_FLAVOR", TD.EVENT_EFFECTIVE_PERIOD_HIGH_NULL_FLAVOR);
			telusApi.setValue("EVENT_EFFECTIVE_PERIOD_LOW", TD.EVENT_EFFECTIVE_PERIOD_LOW);
			telusApi.endSection(TD.EVENT_EFFECTIVE_PERIOD__Section);
		}

		protected virtual void PatientFields(_Api telusApi)
		{
			telusApi.addSection(TD.PATIENT__Section);
			telusApi.setValue("PATIENT_NAME_USE", TD.PATIENT_NAME_USE);
			telusApi.setValue("PATIENT_NAME_FAMILY", TD.PATIENT_NAME_FAMILY);
			telusApi.setValue("PATIENT_NAME_PREFIX", TD.PATIENT_NAME_PREFIX);
			telusApi.setValue("PATIENT_GENDER_CD", TD.PATIENT_GENDER_CD);
			telusApi.setValue("PATIENT_GENDER_CD_SYS", TD.PATIENT_GENDER_CD_SYS);
			telusApi.setValue("PATIENT_BIRTH_DATE_VALUE", TD.PATIENT_BIRTH_DATE_VALUE);
			telusApi.addSection(TD.PATIENT_IDENTIFIER__Section);
			// The null flavor is written when either the root or the extension is null or empty;
			// both real values are written only when both are present.
			if (string.IsNullOrEmpty(TD.PATIENT_IDENTIFIER_ROOT) || string.IsNullOrEmpty(TD.PATIENT_IDENTIFIER_EXT))
			{
				telusApi.setValue("PATIENT_IDENTIFIER_NULL_FLAVOR", TD.PATIENT_IDENTIFIER_NULL_FLAVOR);
			}
			else
			{
				telusApi.setValue("PATIENT_IDENTIFIER_ROOT", TD.PATIENT_IDENTIFIER_ROOT);
				telusApi.setValue("PATIENT_IDENTIFIER_EXT", TD.PATIENT_IDENTIFIER_EXT);
			}
			telusApi.endSection(TD.PATIENT_IDENTIFIER__Section);
			telusApi.addSection(TD.PATIENT_CONTACT_PHONE_AND_EMAILS__Section);
			// Unlike the identifier check, the null flavor is used only when both the value and
			// the use are empty. If just one is present, both are written, so one may be empty.
			if (string.IsNullOrEmpty(TD.PATIENT_CONTACT_PHONE_AND_EMAILS_VALUE) && string.IsNullOrEmpty(TD.PATIENT_CONTACT_PHONE_AND_EMAILS_USE))
			{
				telusApi.setValue("PATIENT_CONTACT_PHONE_AND_EMAILS_NULL_FLAVOR", TD.PATIENT_CONTACT_PHONE_AND_EMAILS_NULL_FLAVOR);
			}
			else
			{
				telusApi.setValue("PATIENT_CONTACT_PHONE_AND_EMAILS_VALUE", TD.PATIENT_CONTACT_PHONE_AND_EMAILS_VALUE);
				telusApi.setValue("PATIENT_CONTACT_PHONE_AND_EMAILS_USE", TD.PATIENT_CONTACT_PHONE_AND_EMAILS_USE);
			}
			telusApi.endSection(TD.PATIENT_CONTACT_PHONE_AND_EMAILS__Section);
			telusApi.addSection(TD.PATIENT_NAME_GIVEN__Section);
			telusApi.setValue("PATIENT_NAME_GIVEN_VALUE", TD.PATIENT_NAME_GIVEN_VALUE);
			telusApi.setValue("PATIENT_NAME_GIVEN_QUALIFIER", TD.PATIENT_NAME_GIVEN_QUALIFIER);
			telusApi.endSection(TD.PATIENT_NAME_GIVEN__Section);
			telusApi.endSection(TD.PATIENT__Section);
		}

		/// <summary>
		/// Provider fields go through SetValue with property names such as
		/// "HEALTHCARE_WORKER_NAME_FAMILY__Provider". The suffix picks the TD property, while the
		/// key written is the part before "__", so provider and user values share the same
		/// HEALTHCARE_WORKER_* keys inside different sections.
		/// </summary>
		protected virtual void SupervisedBy(_Api telusApi)
		{
			telusApi.addSection(TD.SUPERVISED_BY__Section);
			telusApi.setValue("HEALTHCARE_WORKER_NAME_USE", TD.HEALTHCARE_WORKER_NAME_USE);
			SetValue(telusApi, "HEALTHCARE_WORKER_NAME_FAMILY__Provider");
			SetValue(telusApi, "HEALTHCARE_WORKER_NAME_PREFIX__Provider");
			telusApi.addSection(TD.HEALTHCARE_WORKER_IDENTIFIER__Section);
			SetValue(telusApi, "HEALTHCARE_WORKER_IDENTIFIER_ROOT__3");
			SetValue(telusApi, "HEALTHCARE_WORKER_IDENTIFIER_EXT__Provider");
			telusApi.endSection(TD.HEALTHCARE_WORKER_IDENTIFIER__Section);
			telusApi.addSection(TD.HEALTHCARE_WORKER_NAME_GIVEN__Section);
			SetValue(telusApi, "HEALTHCARE_WORKER_NAME_GIVEN_VALUE__Provider");
            telusApi.setValue("HEALTHCARE_WORKER_NAME_GIVEN_QUALIFIER", TD.HEALTHCARE_WORKER_NAME_GIVEN_QUALIFIER);
            telusApi.endSection(TD.HEALTHCARE_WORKER_NAME_GIVEN__Section);
			telusApi.addSection(TD.LICENSED_ENTITY__Section);
			telusApi.setValue("LICENSE_NUMBER_ROOT", TD.LICENSE_NUMBER_ROOT);
			telusApi.setValue("LICENSE_NUMBER_EXT", TD.LICENSE_NUMBER_EXT);
			telusApi.endSection(TD.LICENSED_ENTITY__Section);
			telusApi.endSection(TD.SUPERVISED_BY__Section);
		}

		protected virtual void CreatedBy(_Api telusApi)
		{
			telusApi.addSection(TD.CREATED_BY__Section);
			telusApi.setValue("TIME_OF_CREATION_VALUE", TD.TIME_OF_CREATION_VALUE);
			telusApi.addSection(TD.HEALTHCARE_WORKER__Section);
			telusApi.setValue("HEALTHCARE_WORKER_NAME_USE", TD.HEALTHCARE_WORKER_NAME_USE);
			SetValue(telusApi, "HEALTHCARE_WORKER_NAME_FAMILY__Provider");
			SetValue(telusApi, "HEALTHCARE_WORKER_NAME_PREFIX__Provider");
			telusApi.addSection(TD.HEALTHCARE_WORKER_IDENTIFIER__Section);
			SetValue(telusApi, "HEALTHCARE_WORKER_IDENTIFIER_ROOT__3");
			SetValue(telusApi, "HEALTHCARE_WORKER_IDENTIFIER_EXT__Provider");
			telusApi.endSection(TD.HEALTHCARE_WORKER_IDENTIFIER__Section);
			telusApi.addSection(TD.HEALTHCARE_WORKER_NAME_GIVEN__Section);
			SetValue(telusApi, "HEALTHCARE_WORKER_NAME_GIVEN_VALUE__Provider");
            telusApi.setValue("HEALTHCARE_WORKER_NAME_GIVEN_QUALIFIER", TD.HEALTHCARE_WORKER_NAME_GIVEN_QUALIFIER);
            telusApi.endSection(TD.HEALTHCARE_WORKER_NAME_GIVEN__Section);
			telusApi.addSection(TD.LICENSED_ENTITY__Section);
			telusApi.setValue("LICENSE_NUMBER_ROOT", TD.LICENSE_NUMBER_ROOT);
			telusApi.setValue("LICENSE_NUMBER_EXT", TD.LICENSE_NUMBER_EXT);
			telusApi.endSection(TD.LICENSED_ENTITY__Section);
			// The responsible organization section is added only when ORGANIZATION_IDENTIFIER_EXT
			// is non-empty. It sits inside HEALTHCARE_WORKER, so it must stay before that
			// section's endSection.
			if (!string.IsNullOrEmpty(TD.ORGANIZATION_IDENTIFIER_EXT))
			{
				telusApi.addSection(TD.RESPONSIBLE_ORGANIZATION__Section);
				telusApi.setValue("ORGANIZATION_IDENTIFIER_ROOT", TD.ORGANIZATION_IDENTIFIER_ROOT);
				telusApi.setValue("ORGANIZATION_IDENTIFIER_EXT", TD.ORGANIZATION_IDENTIFIER_EXT);
				telusApi.setValue("ORGANIZATION_NAME_CONTENT", TD.ORGANIZATION_NAME_CONTENT);
				telusApi.endSection(TD.RESPONSIBLE_ORGANIZATION__Section);
			}
			telusApi.endSection(TD.HEALTHCARE_WORKER__Section);
			telusApi.endSection(TD.CREATED_BY__Section);
		}

		protected virtual void EnteredBy(_Api telusApi)
		{
			telusApi.addSection(TD.ENTERED_BY__Section);
			telusApi.addSection(TD.HEALTHCARE_WORKER__Section);
            telusApi.setValue("HEALTHCARE_WORKER_NAME_USE", TD.HEALTHCARE_WORKER_NAME_USE);
			// Here the "__User" properties and the "__5" identifier root are read, so this section
			// describes a different worker than the provider sections above while writing the same
			// keys.
			SetValue(telusApi, "HEALTHCARE_WORKER_NAME_FAMILY__User");
			SetValue(telusApi, "HEALTHCARE_WORKER_NAME_PREFIX__User");
			telusApi.addSection(TD.HEALTHCARE_WORKER_IDENTIFIER__Section);
            SetValue(telusApi, "HEALTHCARE_WORKER_IDENTIFIER_ROOT__5");
            SetValue(telusApi, "HEALTHCARE_WORKER_IDENTIFIER_EXT__User");
			telusApi.endSection(TD.HEALTHCARE_WORKER_IDENTIFIER__Section);
			telusApi.addSection(TD.HEALTHCARE_WORKER_NAME_GIVEN__Section);
			SetValue(telusApi, "HEALTHCARE_WORKER_NAME_GIVEN_VALUE__User");
            telusApi.setValue("HEALTHCARE_WORKER_NAME_GIVEN_QUALIFIER", TD.HEALTHCARE_WORKER_NAME_GIVEN_QUALIFIER);
            telusApi.endSection(TD.HEALTHCARE_WORKER_NAME_GIVEN__Section);
			telusApi.endSection(TD.HEALTHCARE_WORKER__Section);
			telusApi.endSection(TD.ENTERED_BY__Section);
		}

		protected virtual void RecordedAt(_Api telusApi)
		{
			telusApi.addSection(TD.RECORDED_AT__Section);
            telusApi.setValue("SERVICE_LOCATION_IDENTIFIER_ROOT", TD.SERVICE_LOCATION_IDENTIFIER_ROOT);
            telusApi.setValue("SERVICE_LOCATION_IDENTIFIER_EXT", TD.SERVICE_LOCATION_IDENTIFIER_EXT);
            telusApi.setValue("SERVICE_LOCATION_NAME_CONTENT", TD.SERVICE_LOCATION_NAME_CONTENT);
            telusApi.endSection(TD.RECORDED_AT__Section);
		}

		/// <summary>
		/// CreatedAt writes the same three service location values as RecordedAt, only under a
		/// different section.
		/// </summary>
		protected virtual void CreatedAt(_Api telusApi)
		{
			telusApi.addSection(TD.CREATED_AT__Section);
            telusApi.setValue("SERVICE_LOCATION_IDENTIFIER_ROOT", TD.SERVICE_LOCATION_IDENTIFIER_ROOT);
            telusApi.setValue("SERVICE_LOCATION_IDENTIFIER_EXT", TD.SERVICE_LOCATION_IDENTIFIER_EXT);
            telusApi.setValue("SERVICE_LOCATION_NAME_CONTENT", TD.SERVICE_LOCATION_NAME_CONTENT);
            telusApi.endSection(TD.CREATED_AT__Section);
		}

		/// <summary>
		/// Turns an empty string into null and returns any other input unchanged; for example ""
		/// gives null and "A" gives "A".
		/// </summary>
		protected static string NullOrEmpty(string str)
		{
			return !string.IsNullOrEmpty(str) ? str : null;
		}

		protected void SetValue(_Api telusApi, string propertyName)
		{
			// The key is the text before the first "__". For example,
			// "HEALTHCARE_WORKER_IDENTIFIER_ROOT__3" gives "HEALTHCARE_WORKER_IDENTIFIER_ROOT",
			// and a name without "__" is used whole.
			var name = propertyName.Split(new[] { "__" }, StringSplitOptions.RemoveEmptyEntries)[0];
			// The property is looked up by its full name, suffix included, on TD's runtime type. A
			// missing property makes GetProperty return null and the GetValue call throw, and a
			// non-string value becomes null through "as".
			var val = TD.GetType().GetProperty(propertyName).GetValue(TD, null) as string;
			telusApi.setValue(name, val);
		}

		/// <summary>
		/// Same key derivation as the overload above, but the caller supplies the value instead of
		/// having it read from TD.
		/// </summary>
		protected void SetValue(_Api telusApi, string propertyName, string value)
		{
			var name = propertyName.Split(new[] { "__" }, StringSplitOptions.RemoveEmptyEntries)[0];
			telusApi.setValue(name, value);
		}
    }
}
