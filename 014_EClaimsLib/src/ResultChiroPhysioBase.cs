/*
 * Reads an eClaims response from an _Api instance into the RD response object, and can save the
 * result as XML. ReadDocument runs fixed readers in order: top-level fields, conformance profile,
 * errors or warnings, effective period, patient, caused issues, and then the subclass hook
 * ReadCustomFieldsToTelusApi. Each reader loops on hasNextSection for its section name.
 * Single-valued sections overwrite RD fields on every pass, so the last occurrence wins, while
 * error and issue sections append a new object for each occurrence. Repeats past the expected
 * count are noted in _multipleSections through WriteMultipleSectionsLog.
 */
using System;
using System.Collections.Generic;
using static eClaimsAPI.Api;
using EClaimsLib.Model;
using UniversalInfrastructure.Communication.EClaimsProcess;

namespace EClaimsLib
{
    [Serializable]
    public abstract class ResultChiroPhysioBase
    {
        /// <summary>
        /// Holds the names of sections seen more often than the readers expect, with one entry per
        /// extra occurrence, so duplicates are kept; with four PATIENT sections, c reaches 2 and
        /// then 3, adding "PATIENT" twice.
        /// </summary>
        protected readonly List<string> _multipleSections = new List<string>();
        public readonly List<ErrorOrWarning> ErrorsOrWarnings = new List<ErrorOrWarning>();

        protected ResultChiroPhysioBase()
        {
        }

        /// <summary>
        /// Only subclasses can set this, and it stays null until they do; ReadDocument dereferences
        /// it on its first SetValue call, so it must be assigned before then.
        /// </summary>
        public AbstractResponseData RD { get; protected set; }

        public Exception LastException { get; set; }

        public bool RepeatRequest { get; set; }

        public string MessageIdentifier { get; set; }
        public string EventIdentifierRoot { get; set; }
        public string AcknowledgmentCodeValue { get; set; }

        /// <summary>
        /// Serializes the runtime subclass (GetType, not the base type) to filename, creating or
        /// overwriting the file; the using block closes the writer even if Serialize throws.
        /// XmlSerializer needs a public parameterless constructor on that subclass, because the
        /// base constructor is protected.
        /// </summary>
        public void SaveDocument(string filename)
        {
            using (var sw = new System.IO.StreamWriter(filename))
            {
                var xs = new System.Xml.Serialization.XmlSerializer(this.GetType());
                xs.Serialize(sw, this);
            }
        }

        /// <summary>
        /// The subclass hook runs last, after the common readers have filled RD. An override that
        /// does not call the base leaves those fields unread, and ReadCousedIssue cannot be called
        /// from a subclass on its own.
        /// </summary>
        public virtual void ReadDocument(_Api telusApi)
        {
            ReadTopLevelCommonFields(telusApi);
            ReadConformanceProfileIdentifiers(telusApi);
            ReadErrorAndWarnings(telusApi);
            ReadEventEffectivePeriod(telusApi);
            ReadPatient(telusApi);
            ReadCousedIssue(telusApi);
            ReadCustomFieldsToTelusApi(telusApi);
        }

        protected abstract void ReadCustomFieldsToTelusApi(_Api telusApi);

        protected void ReadTopLevelCommonFields(_Api telusApi)
        {
            // Each name is handed to RD.SetValue, which decides how the value from telusApi is
            // stored; this method only fixes which top-level names are read.
            RD.SetValue(telusApi, "MESSAGE_IDENTIFIER_ROOT");
            RD.SetValue(telusApi, "MESSAGE_TIMESTAMP_VALUE");
            RD.SetValue(telusApi, "RESPONSE_TYPE_VALUE");
            RD.SetValue(telusApi, "INTERACTION_TYPE_ROOT");
            RD.SetValue(telusApi, "INTERACTION_TYPE_EXT");
            RD.SetValue(telusApi, "PROCESSING_CODE_VALUE");
            RD.SetValue(telusApi, "DESIRED_ACKNOWLEDGMENT_TYPE_VALUE");
            RD.SetValue(telusApi, "RECEIVER_NETWORK_ADDRESS_VALUE");
            RD.SetValue(telusApi, "RECEIVER_APPLICATION_IDENTIFIER_ROOT");
            RD.SetValue(telusApi, "RECEIVER_APPLICATION_IDENTIFIER_EXT");
            RD.SetValue(telusApi, "SENDING_NETWORK_ADDRESS_VALUE");
            RD.SetValue(telusApi, "SENDING_APPLICATION_IDENTIFIER_ROOT");
            RD.SetValue(telusApi, "SENDING_APPLICATION_IDENTIFIER_EXT");
            RD.SetValue(telusApi, "ACKNOWLEDGMENT_CODE_VALUE");
            RD.SetValue(telusApi, "ACKNOWLEDGED_MESSAGE_ID_ROOT");
            RD.SetValue(telusApi, "EVENT_IDENTIFIER_ROOT");
            RD.SetValue(telusApi, "EVENT_IDENTIFIER_EXT");
            RD.SetValue(telusApi, "EVENT_TYPE_CD");
            RD.SetValue(telusApi, "EVENT_TYPE_CD_SYS");
            RD.SetValue(telusApi, "EVENT_TYPE_ORIG");
            RD.SetValue(telusApi, "CASCADE_RESPONSIBILITY_INDICATOR");
        }

        protected void ReadConformanceProfileIdentifiers(_Api telusApi)
        {
            var c = 0;
            while (telusApi.hasNextSection("CONFORMANCE_PROFILE_IDENTIFIERS"))
            {
                // Logs only from the third occurrence on (c is 0, then 1, then 2), so a second
                // section overwrites the fields without any log entry.
                if (c > 1)
                {
                    WriteMultipleSectionsLog("CONFORMANCE_PROFILE_IDENTIFIERS");
                }
                // These fields are overwritten on every pass, so after several sections RD holds
                // the values of the last one.
                RD.CONFORMANCE_PROFILE_IDENTIFIERS.CONFORMANCE_PROFILE_IDENTIFIERS_ROOT = telusApi.getValue("CONFORMANCE_PROFILE_IDENTIFIERS_ROOT");
                RD.CONFORMANCE_PROFILE_IDENTIFIERS.CONFORMANCE_PROFILE_IDENTIFIERS_EXT = telusApi.getValue("CONFORMANCE_PROFILE_IDENTIFIERS_EXT");
                c++;
            }
        }

        protected void ReadErrorAndWarnings(_Api telusApi)
        {
            var c = 0;
            while (telusApi.hasNextSection("ERRORS_OR_WARNINGS"))
            {
                // A fresh object is created for each section, so each occurrence becomes its own
                // entry in RD.ERRORS_OR_WARNINGS.
                var errorOrWarning = new ERRORS_OR_WARNINGS();
                if (c > 1)
                {
                    WriteMultipleSectionsLog("ERRORS_OR_WARNINGS");
                }
                errorOrWarning.MESSAGE_TYPE = telusApi.getValue("MESSAGE_TYPE");
                errorOrWarning.RESPONSE_CODE_CD = telusApi.getValue("RESPONSE_CODE_CD");
                errorOrWarning.RESPONSE_CODE_CD_SYS = telusApi.getValue("RESPONSE_CODE_CD_SYS");
                errorOrWarning.RESPONSE_CODE_ORIG = telusApi.getValue("RESPONSE_CODE_ORIG");

                var d = 0;
                while (telusApi.hasNextSection("MESSAGE_DESCRIPTION"))
                {
                    if (d > 1)
                    {
                        WriteMultipleSectionsLog("MESSAGE_DESCRIPTION");
                    }
                    // Repeated descriptions overwrite one another, so only the last is kept.
                    errorOrWarning.MESSAGE_DESCRIPTION.MESSAGE_DESCRIPTION_CONTENT = telusApi.getValue("MESSAGE_DESCRIPTION_CONTENT");
                    d++;
                }

                // Reset to empty so that the += below and the Trim after the loop work on a
                // non-null string, even when no location section follows.
                errorOrWarning.REFERENCED_MESSAGE_LOCATIONS.REFERENCED_MESSAGE_LOCATIONS_CONTENT = string.Empty;
                d = 0;
                while (telusApi.hasNextSection("REFERENCED_MESSAGE_LOCATIONS"))
                {
                    if (d > 1)
                    {
                        WriteMultipleSectionsLog("REFERENCED_MESSAGE_LOCATIONS");
                    }
                    // Each location is followed by Environment.NewLine, so "A" and "B" become "A",
                    // newline, "B", newline before the trim.
                    errorOrWarning.REFERENCED_MESSAGE_LOCATIONS.REFERENCED_MESSAGE_LOCATIONS_CONTENT += telusApi.getValue("REFERENCED_MESSAGE_LOCATIONS_CONTENT") + Environment.NewLine;
                    d++;
                }
                // Strips the newline left by the last append, leaving "A", newline, "B". Any
                // leading CR or LF characters are removed as well.
                errorOrWarning.REFERENCED_MESSAGE_LOCATIONS.REFERENCED_MESSAGE_LOCATIONS_CONTENT = errorOrWarning.REFERENCED_MESSAGE_LOCATIONS.REFERENCED_MESSAGE_LOCATIONS_CONTENT.Trim(new[] { '\r', '\n' });
                c++;
                // Added only after its nested sections are read, so the list entry is complete.
                RD.ERRORS_OR_WARNINGS.Add(errorOrWarning);
            }
        }

        protected void ReadEventEffectivePeriod(_Api telusApi)
        {
            var c = 0;
            while (telusApi.hasNextSection("EVENT_EFFECTIVE_PERIOD"))
            {
                if (c > 1)
                {
                    WriteMultipleSectionsLog("EVENT_EFFECTIVE_PERIOD");
                }
                RD.EVENT_EFFECTIVE_PERIOD.EVENT_EFFECTIVE_PERIOD_LOW = telusApi.getValue("EVENT_EFFECTIVE_PERIOD_LOW");
                RD.EVENT_EFFECTIVE_PERIOD.EVENT_EFFECTIVE_PERIOD_HIGH = telusApi.getValue("EVENT_EFFECTIVE_PERIOD_HIGH");
                RD.EVENT_EFFECTIVE_PERIOD.EVENT_EFFECTIVE_PERIOD_CENTER = telusApi.getValue("EVENT_EFFECTIVE_PERIOD_CENTER");
                RD.EVENT_EFFECTIVE_PERIOD.EVENT_EFFECTIVE_PERIOD_WIDTH = telusApi.getValue("EVENT_EFFECTIVE_PERIOD_WIDTH");
                RD.EVENT_EFFECTIVE_PERIOD.EVENT_EFFECTIVE_PERIOD_WIDTH_UNIT = telusApi.getValue("EVENT_EFFECTIVE_PERIOD_WIDTH_UNIT");
                c++;
            }
        }

        protected void ReadPatient(_Api telusApi)
        {
            var c = 0;
            while (telusApi.hasNextSection("PATIENT"))
            {
                if (c > 1)
                {
                    WriteMultipleSectionsLog("PATIENT");
                }
                // These single PATIENT fields are overwritten on each pass, so the last patient
                // section wins.
                RD.PATIENT.PATIENT_NAME_FAMILY = telusApi.getValue("PATIENT_NAME_FAMILY");
                RD.PATIENT.PATIENT_NAME_PREFIX = telusApi.getValue("PATIENT_NAME_PREFIX");
                RD.PATIENT.PATIENT_GENDER_CD = telusApi.getValue("PATIENT_GENDER_CD");
                RD.PATIENT.PATIENT_BIRTH_DATE_VALUE = telusApi.getValue("PATIENT_BIRTH_DATE_VALUE");
                var e = 0;
                while (telusApi.hasNextSection("PATIENT_NAME_GIVEN"))
                {
                    if (e > 1)
                    {
                        WriteMultipleSectionsLog("PATIENT_NAME_GIVEN");
                    }
                    // Only the last given name is kept, because each PATIENT_NAME_GIVEN value
                    // overwrites the one before it.
                    RD.PATIENT.PATIENT_NAME_GIVEN.PATIENT_NAME_GIVEN_VALUE = telusApi.getValue("PATIENT_NAME_GIVEN_VALUE");
                    e++;
                }
                c++;
            }
        }

        /// <summary>
        /// Private, unlike the other readers, so subclasses reach it only through ReadDocument.
        /// Each CAUSED section becomes a new entry appended to RD.CAUSED.
        /// </summary>
        private void ReadCousedIssue(_Api telusApi)
        {
            var c = 0;
            while (telusApi.hasNextSection("CAUSED"))
            {
                var tmp = new CAUSED();
                if (c > 1)
                {
                    WriteMultipleSectionsLog("CAUSED");
                }
                tmp.ISSUE_TYPE_CD = telusApi.getValue("ISSUE_TYPE_CD");
                tmp.ISSUE_TYPE_CD_SYS = telusApi.getValue("ISSUE_TYPE_CD_SYS");
                tmp.ISSUE_TYPE_ORIG = telusApi.getValue("ISSUE_TYPE_ORIG");

                tmp.ISSUE_PRIORITY_CD = telusApi.getValue("ISSUE_PRIORITY_CD");
                tmp.ISSUE_PRIORITY_CD_SYS = telusApi.getValue("ISSUE_PRIORITY_CD_SYS");
                tmp.ISSUE_PRIORITY_ORIG = telusApi.getValue("ISSUE_PRIORITY_ORIG");
                var d = 0;
                while (telusApi.hasNextSection("ISSUE_DETAILS"))
                {
                    if (d > 1)
                    {
                        WriteMultipleSectionsLog("ISSUE_DETAILS");
                    }
                    // ISSUE_DETAILS and MESSAGE_ISSUE_LOCATION keep only their last occurrence,
                    // unlike REFERENCED_MESSAGE_LOCATIONS, which joins every occurrence.
                    tmp.ISSUE_DETAILS.ISSUE_DETAILS_CONTENT = telusApi.getValue("ISSUE_DETAILS_CONTENT");
                    d++;
                }
                d = 0;
                while (telusApi.hasNextSection("MESSAGE_ISSUE_LOCATION"))
                {
                    if (d > 1)
                    {
                        WriteMultipleSectionsLog("MESSAGE_ISSUE_LOCATION");
                    }
                    tmp.MESSAGE_ISSUE_LOCATION.MESSAGE_ISSUE_LOCATION_CONTENT = telusApi.getValue("MESSAGE_ISSUE_LOCATION_CONTENT");
                    d++;
                }

                RD.CAUSED.Add(tmp);
                c++;
            }
        }

        /// <summary>
        /// Only records the section name in memory; nothing in this class writes it anywhere.
        /// </summary>
        protected void WriteMultipleSectionsLog(string msg)
        {
            _multipleSections.Add(msg);
        }
    }
}
