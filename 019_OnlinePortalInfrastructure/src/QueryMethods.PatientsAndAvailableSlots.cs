/*
 * Reads and registers patients, and computes bookable time slots from the practice database,
 * opening a fresh UniversalCPR context per call on _serverName and _dbName. GetPatients is the
 * shared reader: GetPatientsByIds and GetPatientById filter its output, and RegisterPatient calls
 * GetPatientById after saving to return the stored record. The slot methods clamp the requested
 * window to the present and align its start to the business center's MinTimeInterval. They then
 * pick online, enabled providers with a shift in that window and ask AvailableProviderSlots for
 * each provider's free slots. Slots with equal times from different providers are merged into one
 * entry listing every provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Entity;
using Veldenia.Models;
using OnlinePortalInfrastructure.Models;

namespace OnlinePortalInfrastructure
{
    public partial class QueryMethods
    {
        #region Patient
        /// <summary>
        /// Builds PatientInfo records for the given client ids, or for all clients when ids is
        /// null; an empty ids array yields no clients. The optional search is a case-insensitive
        /// substring match on ClientName. Only cases with CaseStatus 1 are attached to each
        /// patient.
        /// </summary>
        private ResultWrapper<PatientInfo[]> GetPatients(int[] ids, string search = null)
        {
            using (UniversalCPR cpr = UniversalCPR.Open(_serverName, _dbName))
            {
                // ToArray loads the matching clients into memory here, so the search filter and
                // the projection below run locally rather than in the database.
                var allClients = ids != null ? cpr.Clients.Where(c => ids.Any(id => id == (int)c.client_id)).ToArray() : cpr.Clients.ToArray();
                if (!string.IsNullOrEmpty(search))
                {
                    // Local filter is required because LINQ to Entities does not recognize the method 'System.String ToLower()' method, and this method cannot be translated into a store expression.
                    allClients = allClients.Where(p => p.ClientName.ToLower().Contains(search.ToLower())).ToArray();
                }

                // Active status comes from active_client being exactly 1, and any other value maps
                // to InActive. Email is trimmed and null becomes an empty string. HomeState is
                // taken from ProvinceCode.
                var patients = allClients.Select(c => new PatientInfo()
                {
                    ClientId = (int)c.client_id,
                    Status = c.active_client == 1 ? (int)Enums.PatientStatus.Active : (int)Enums.PatientStatus.InActive,
                    Gender = c.gender,
                    FirstName = c.first_name,
                    LastName = c.last_name,
                    dtDOB = c.DOB,
                    Email = c.Email?.Trim() ?? string.Empty,
                    Fax = c.Fax,
                    MobilePhone = c.MobilePhone,
                    HomePhone = c.HomePhone,
                    WorkPhone = c.WorkPhone,
                    WorkExt = c.WorkExt,
                    OtherPhone = c.OtherPhone,
                    Pager = c.Pager,

                    WorkCountry = c.WorkCountry,
                    WorkCity = c.WorkCity,
                    WorkState = c.WorkState,
                    WorkStreet = c.WorkStreet,
                    WorkZip = c.WorkZip,

                    HomeCountry = c.HomeCountry,
                    HomeCity = c.HomeCity,
                    HomeStreet = c.HomeStreet,
                    HomeState = c.ProvinceCode,
                    HomeZip = c.HomeZip,

                    Cases = c.Client_Case.Where(cs => cs.CaseStatus == 1).Select(cs => {
                        // Stored case ids may carry the owning client id as a suffix. For client
                        // 42, "A12_42" becomes "A12", while "A12_7" or "A12" are returned
                        // unchanged.
                        var suffix = $"_{c.client_id}";
                        var caseID = cs.CaseID.EndsWith(suffix) ? cs.CaseID.Substring(0, cs.CaseID.Length - suffix.Length) : cs.CaseID;
                        return new PatientCase()
                        {
                            CaseID = caseID,
                            CaseType = cs.CaseType,
                            dtOpenDate = cs.OpenDate,
                            dtDOL = cs.DOL,
                            FDRName = cs.FDRName,
                            FDRTel = cs.FDRTel,
                            RName = cs.RName
                        };
                    }).ToArray()
                }).ToArray();

                // Only Result is set on this wrapper; callers test its ResponseCode against 200
                // before using Result.
                return new ResultWrapper<PatientInfo[]>() { Result = patients };
            }
        }
        /// <summary>
        /// Passes through any non-200 code and message from GetPatients, then keeps only the
        /// patients whose ClientId appears in ids.
        /// </summary>
        public ResultWrapper<PatientInfo[]> GetPatientsByIds(int[] ids)
        {
            var result = GetPatients(ids);
            if (result.ResponseCode != 200)
            {
                return new ResultWrapper<PatientInfo[]>() { ResponseCode = result.ResponseCode, Message = result.Message };
            }

            var data = result.Result.Where(c => ids.Any(p => p == c.ClientId)).ToArray();
            return new ResultWrapper<PatientInfo[]>() { Result = data };
        }

        /// <summary>
        /// Returns 404 with a message when no client has this id; otherwise returns the single
        /// matching patient.
        /// </summary>
        public ResultWrapper<PatientInfo> GetPatientById(int id)
        {
            var result = GetPatients(new int[] { id });
            if (result.ResponseCode != 200)
            {
                return new ResultWrapper<PatientInfo>() { ResponseCode = result.ResponseCode, Message = result.Message };
            }

            var patient = result.Result.FirstOrDefault(c => id == c.ClientId);
            if (patient == null)
            {
                return new ResultWrapper<PatientInfo>() { Message = $"Patient with Id={id} is not found.", ResponseCode = 404 };
            }

            return new ResultWrapper<PatientInfo>() { Result = patient };
        }

        /// <summary>
        /// Finds an existing client matching the registration, or creates one, then saves and
        /// reloads it through GetPatientById. A match needs the same first and last name ignoring
        /// case and the same DOB. On top of that, the email must be blank on either side or equal
        /// ignoring case. For example, "ann smith" born on the same day with no stored email
        /// matches a request from "Ann Smith" with any email.
        /// </summary>
        public ResultWrapper<PatientInfo> RegisterPatient(NewPatientParameter patientParameter)
        {
            // The email is trimmed before matching and before it is stored on a new client.
            var searchEmail = patientParameter.Email?.Trim() ?? string.Empty;
            var dob = patientParameter.dtDOB;
            using (UniversalCPR cpr = UniversalCPR.Open(_serverName, _dbName))
            {
                var client = cpr.Clients.FirstOrDefault(c => c.first_name.ToUpper() == patientParameter.FirstName.ToUpper() && c.last_name.ToUpper() == patientParameter.LastName.ToUpper()
                    && c.DOB == dob && (string.IsNullOrEmpty(searchEmail) || string.IsNullOrEmpty(c.Email) || c.Email.ToUpper() == searchEmail.ToUpper()));
                if (client == null)
                {
                    // The new id is one more than the current highest client_id, or 1 when the
                    // table is empty.
                    var maxClientId = cpr.Clients.Any() ? cpr.Clients.Max(c => c.client_id) + 1 : 1;
                    // Single-letter gender codes M, F, U, O and N are expanded to words, and any
                    // other value is stored as given. The salutation instead looks at the first
                    // letter ignoring case, so "male" gives "Mr" and "F" gives "Mrs". New clients
                    // default to Ontario, Canada, are active, and have SMS notices off.
                    client = new Client()
                    {
                        client_id = maxClientId,
                        Email = searchEmail,
                        first_name = patientParameter.FirstName,
                        last_name = patientParameter.LastName,
                        gender = patientParameter.Gender == "M" ? "Male" : (patientParameter.Gender == "F" ? "Female" :
                            (patientParameter.Gender == "U" ? "Unknown" : (patientParameter.Gender == "O" ? "Other" :
                            (patientParameter.Gender == "N" ? "Not applicable" : patientParameter.Gender)))),
                        DOB = patientParameter.dtDOB,
                        HomePhone = patientParameter.HomePhone,
                        WorkPhone = patientParameter.WorkPhone,
                        MobilePhone = patientParameter.MobilePhone,
                        OtherPhone = patientParameter.OtherPhone,

                        active_client = (int)Enums.PatientStatus.Active,
                        salutation = patientParameter.Gender.ToLower().StartsWith("m") ? "Mr" :
                                    patientParameter.Gender.ToLower().StartsWith("f") ? "Mrs" : "",
                        HomeState = "ON",
                        HomeCountry = "Canada",
                        TranslationReq = (byte)0,
                        TransportReq = (short)0,
                        NotifyApptByEmail = patientParameter.NewsByEmail,
                        NotifyApptBySMS = false,
                        isOnlineRegistration = true,
                        RegistrationDate = DateTime.Now,
                        HowDidYouHearAboutUs = patientParameter.AboutUs,
                        WhoWereYouReferredTo = patientParameter.Referral,
                    };
                    cpr.Clients.Add(client);
                }
                else
                {
                    // An existing client keeps its name, DOB, phones and address. Only the
                    // online-registration fields and the email notice preference are overwritten.
                    client.isOnlineRegistration = true;
                    client.RegistrationDate = DateTime.Now;
                    client.NotifyApptByEmail = patientParameter.NewsByEmail;
                    client.HowDidYouHearAboutUs = patientParameter.AboutUs;
                    client.WhoWereYouReferredTo = patientParameter.Referral;
                    // The stored email is filled in only when the client has none, so a different
                    // existing address is never replaced.
                    if (!string.IsNullOrEmpty(patientParameter.Email) && string.IsNullOrEmpty(client.Email)) {
                        client.Email = patientParameter.Email;
                    }
                }
                // Saving before the lookup matters, because GetPatientById opens its own context
                // and reads from the database, so an unsaved new client would come back as 404.
                cpr.SaveChanges();

                var clientId = (int)client.client_id;
                return GetPatientById(clientId);
            }
        }

        /// <summary>
        /// Returns the active cases (CaseStatus 1) of one client, with the "_patientId" suffix
        /// stripped from each CaseID. The result is 404 both when the client has no active cases
        /// and when the client does not exist.
        /// </summary>
        public ResultWrapper<PatientCase[]> GetPatientCases(int patientId)
        {
            using (UniversalCPR cpr = UniversalCPR.Open(_serverName, _dbName))
            {
                // ToArray ends the database query before the Select, so the suffix handling runs
                // in memory.
                var cases = cpr.Client_Case.Where(c => c.client_id == patientId && c.CaseStatus == 1).ToArray().Select(c =>
                {
                    var suffix = $"_{patientId}";
                    var caseID = c.CaseID.EndsWith(suffix) ? c.CaseID.Substring(0, c.CaseID.Length - suffix.Length) : c.CaseID;
                    var pCase = new PatientCase()
                    {
                        CaseID = caseID,
                        CaseType = c.CaseType,
                        dtOpenDate = c.OpenDate,
                        dtDOL = c.DOL,
                        FDRName = c.FDRName,
                        FDRTel = c.FDRTel,
                        RName = c.RName
                    };
                    return pCase;
                }).ToArray();

                if (!cases.Any()) {
                    return new ResultWrapper<PatientCase[]>() { Message = $"Client Cases with patientId={patientId} is not found.", ResponseCode = 404 };
                }

                return new ResultWrapper<PatientCase[]>() { Result = cases };
            }
        }
        #endregion

        #region Avaliable time slots
        /// <summary>
        /// Returns every free slot of the requested length across all online providers between
        /// lFrom and lTo. Each slot lists the providers free at that time together with their
        /// activities.
        /// </summary>
        public ResultWrapper<AvailableSlot[]> GetAvailableProviderSlots(long lFrom, long lTo, long lDuration)
        {
            var dtFrom = UnixConvert.FromUnixDateTime(lFrom);
            var dtTo = UnixConvert.FromUnixDateTime(lTo);
            TimeSpan duration = UnixConvert.FromMinute2TimeSpan(lDuration);

            var slots = new List<AvailableSlot>();
            // Slots in the past are not offered, so the window start is moved up to the current
            // time. A window that is then empty returns an empty array rather than an error.
            if (dtFrom < DateTime.Now)
            {
                dtFrom = DateTime.Now;
            }

            if (dtFrom >= dtTo)
            {
                return new ResultWrapper<AvailableSlot[]>() { Result = slots.ToArray() };
            }

            using (UniversalCPR cpr = UniversalCPR.Open(_serverName, _dbName))
            {
                // Needs at least one Business_Center row, because First throws
                // InvalidOperationException on an empty set. Requested durations shorter than its
                // MinTimeInterval are raised to that interval.
                var businessCenter = cpr.Business_Center.First();
                var minInterval = businessCenter.MinTimeInterval;
                if (duration.TotalSeconds < minInterval.TotalSeconds) {
                    duration = minInterval;
                }

                // [dtStart, dtEnd]
                var secondsDuration = (int)dtFrom.TimeOfDay.TotalSeconds / (int)minInterval.TotalSeconds;
                // Rounds the start up to the next multiple of MinTimeInterval counted from
                // midnight. With a 15-minute interval (900 s) and dtFrom 09:07:30, 32850 / 900 =
                // 36 gives 09:00. That is earlier than dtFrom, so one interval is added and the
                // start becomes 09:15.
                var dtStart = dtFrom.Date.AddSeconds(secondsDuration * minInterval.TotalSeconds);
                if (dtStart < dtFrom) {
                    dtStart = dtStart.AddSeconds(minInterval.TotalSeconds);
                }
                var startDate = dtStart.Date;
                // dtEnd is the day after dtTo's date, so the date filter below takes in every
                // schedule on dtTo's own day.
                var dtEnd = dtTo.Date.AddDays(1);
                var allRange = new TimeSlot() { dtStart = dtStart, dtEnd = dtTo };

                // The database query keeps schedules of enabled, online-allowed resources within
                // the date range that have at least one related activity. After loading, only
                // schedules whose shift start and end on sch_date intersect allRange remain.
                // Distinct then leaves one id per resource even if it has several shifts.
                var resources = cpr.Resource_Schedule.Where(rs => rs.Resource.AllowToOnline == 1 && rs.Resource.status == (int)Enums.ClndStatus.Enabled
                                    && rs.sch_date != null && rs.sch_date >= startDate && rs.sch_date <= dtEnd && rs.Resource.Resource_Activity_Relation.Any(ra => ra.Activity != null))
                                .ToList().Where(rs => {
                                    if ((rs.sch_date != null) && (rs.shift_start_time != null) && (rs.shift_end_time != null)) {
                                        var schedeTime = new TimeSlot(rs.sch_date.Value.Add(rs.shift_start_time.Value.TimeOfDay), rs.sch_date.Value.Add(rs.shift_end_time.Value.TimeOfDay));
                                        return schedeTime.Intersects(allRange);
                                    } else {
                                        return false;
                                    }
                                })
                                .Select(rs => rs.resource_id).Distinct().ToArray();
                foreach (var resource in cpr.Resources.Where(r => resources.Contains(r.resource_id)).ToArray())
                {
                    // AvailableProviderSlots receives the original lFrom and lTo rather than the
                    // clamped start, and the duration is converted back to minutes.
                    var providerSlots = AvailableProviderSlots(cpr, lFrom, lTo, UnixConvert.ToMinuteTimeSpan(duration), resource.Id);
                    foreach (var slot in providerSlots)
                    {
                        // Equels pairs slots with the same times, so each distinct time appears
                        // once in the output. The lookup scans the whole list for every slot.
                        var sameSlot = slots.FirstOrDefault(r => r.Equels(slot));
                        if (sameSlot == null)
                        {
                            // The first provider found for a time creates the slot. Each provider
                            // carries its name, the business minimum duration and the activities
                            // from GetProviderActivities.
                            var calendars = new List<ProviderInfoWithActivities>()
                            {
                                new ProviderInfoWithActivities()
                                {
                                    CalendarId = resource.Id,
                                    CalendarName = resource.resource_name,
                                    MinDuration = minInterval,
                                    Activities = GetProviderActivities(resource, minInterval)
                                }
                            };
                            slots.Add(new AvailableSlot()
                            {
                                Start = slot.Start,
                                End = slot.End,
                                CalendarsWithActivities = calendars.ToArray()
                            });
                        }
                        else
                        {
                            // CalendarsWithActivities is an array, so the provider is added by
                            // copying it to a list and assigning the longer array back.
                            var calendars = sameSlot.CalendarsWithActivities.ToList();
                            calendars.Add(new ProviderInfoWithActivities()
                            {
                                CalendarId = resource.Id,
                                CalendarName = resource.resource_name,
                                MinDuration = minInterval,
                                Activities = GetProviderActivities(resource, minInterval)
                            });
                            sameSlot.CalendarsWithActivities = calendars.ToArray();
                        }
                    }
                }

                return new ResultWrapper<AvailableSlot[]>() { Result = slots.ToArray() };
            }
        }

        /// <summary>
        /// Any exception from the detailed overload is turned into a 404 response carrying the
        /// exception message instead of being thrown to the caller.
        /// </summary>
        public ResultWrapper<AvailableSlotByProvider> GetAvailableProviderSlotsByProvider(long lFrom, long lTo, long lDuration, int calendarId)
        {
            try
            {
                ResultWrapper<AvailableSlotByProvider> ret = new ResultWrapper<AvailableSlotByProvider>();
                ret.Result = GetAvailableProviderSlotsByProvider(lFrom, lTo, lDuration, calendarId, false, false, null);
                return ret;
            }
            catch (Exception ex)
            {
                return new ResultWrapper<AvailableSlotByProvider>() { Message = ex.Message, ResponseCode = 404 };
            }
        }

        /// <summary>
        /// Gets the available provider slots by activity.
        /// </summary>
        /// <param name="lFrom">From Unix datetime value</param>
        /// <param name="lTo">To Unix datetime value</param>
        /// <param name="activityId">Activity Id to fetch.</param>
        /// <returns></returns>
        public ResultWrapper<AvailableSlotsByActivity> GetAvailableProviderSlotsByActivity(long lFrom, long lTo, int activityId)
        {
            // Duration starts at zero, so for a positive activityId the activity's own
            // activity_duration decides the slot length.
            var dtFrom = UnixConvert.FromUnixDateTime(lFrom);
            var dtTo = UnixConvert.FromUnixDateTime(lTo);
            TimeSpan duration = TimeSpan.FromSeconds(0);

            using (UniversalCPR cpr = UniversalCPR.Open(_serverName, _dbName))
            {
                // An unknown activity id is reported as 404 before any slot work is done.
                Activity activity = cpr.Activities.FirstOrDefault(a => a.Id == activityId);
                if (activity == null)
                {
                    return new ResultWrapper<AvailableSlotsByActivity>() { Message = $"Activity with Id={activityId} is not found.", ResponseCode = 404 };
                }

                var businessCenter = cpr.Business_Center.First();
                var minInterval = businessCenter.MinTimeInterval;

                var activityInfo = ParseActivityInfo(activity, minInterval);
                // Starts from an empty TimeSlots array, so a window that is past or empty still
                // returns the activity details with no slots.
                var result = new AvailableSlotsByActivity() { Activity = activityInfo, TimeSlots = Array.Empty<TimeSlot4ActivityWithProviders>() };

                if (dtFrom < DateTime.Now)
                {
                    dtFrom = DateTime.Now;
                }

                if (dtFrom >= dtTo)
                {
                    return new ResultWrapper<AvailableSlotsByActivity>() { Result = result };
                }

                // activity_duration is read with TimeSpan.Parse, so "00:30:00" gives 30 minutes
                // and text that does not parse throws FormatException. A missing value leaves the
                // duration at zero, which the next step raises to MinTimeInterval.
                if (duration.TotalSeconds <= 1 && activityId > 0)
                {
                    var strDuration = activity.activity_duration;
                    if (!string.IsNullOrEmpty(strDuration))
                    {
                        duration = TimeSpan.Parse(strDuration);
                    }
                }

                if (duration.TotalSeconds < minInterval.TotalSeconds)
                {
                    duration = minInterval;
                }

                // [dtStart, dtEnd]
                var secondsDuration = (int)dtFrom.TimeOfDay.TotalSeconds / (int)minInterval.TotalSeconds;
                var dtStart = dtFrom.Date.AddSeconds(secondsDuration * minInterval.TotalSeconds);
                if (dtStart < dtFrom)
                {
                    dtStart = dtStart.AddSeconds(minInterval.TotalSeconds);
                }
                var allRange = new TimeSlot() { dtStart = dtStart, dtEnd = dtTo };

                var startDate = dtStart.Date;
                var dtEnd = dtTo.Date.AddDays(1);

                // Same provider selection as GetAvailableProviderSlots, but limited to resources
                // linked to this activity. The shift-overlap test is done in memory after ToList.
                var resources = cpr.Resource_Schedule.Where(rs => rs.Resource.status == (int)Enums.ClndStatus.Enabled && rs.Resource.AllowToOnline == 1
                                    && rs.sch_date != null && rs.sch_date >= startDate && rs.sch_date <= dtEnd && rs.Resource.Resource_Activity_Relation.Any(ra => ra.Activity != null && ra.Activity.Id == activityId))
                                .ToList().Where(rs => rs.shift_start_time != null && rs.shift_end_time != null
                                    && new TimeSlot(rs.sch_date.Value.Add(rs.shift_start_time.Value.TimeOfDay), rs.sch_date.Value.Add(rs.shift_end_time.Value.TimeOfDay)).Intersects(allRange))
                                .Select(rs => rs.resource_id).Distinct().ToArray();

                foreach (var resource in cpr.Resources.Where(r => resources.Contains(r.resource_id)).ToArray())
                {
                    var providerSlots = AvailableProviderSlots(cpr, lFrom, lTo, UnixConvert.ToMinuteTimeSpan(duration), resource.Id);
                    foreach (var slot in providerSlots)
                    {
                        var sameSlot = result.TimeSlots.FirstOrDefault(r => r.Equels(slot));
                        if (sameSlot == null)
                        {
                            // TimeSlots is an array, so adding a new time copies the existing
                            // entries into a list, appends the slot, and stores the result back.
                            var calendars = new List<TimeSlot4ActivityWithProviders>(result.TimeSlots);
                            var calendar = new TimeSlot4ActivityWithProviders(slot.dtStart, slot.dtEnd);
                            // Providers here carry no activity list, since every slot is already
                            // for the one requested activity.
                            calendar.Calendars = new ProviderInfo[]
                            {
                                new ProviderInfo()
                                {
                                    CalendarId = resource.Id,
                                    CalendarName = resource.resource_name,
                                    MinDuration = minInterval,
                                }
                            };
                            calendars.Add(calendar);
                            result.TimeSlots = calendars.ToArray();
                        }
                        else
                        {
                            // A provider free at an already listed time is appended to that slot's
                            // Calendars array through a list copy.
                            var items = sameSlot.Calendars.ToList<ProviderInfo>();
                            items.Add(new ProviderInfo()
                            {
                                CalendarId = resource.Id,
                                CalendarName = resource.resource_name,
                                MinDuration = minInterval,
                            });
                            sameSlot.Calendars = items.ToArray();
                        }
                    }
                }
                return new ResultWrapper<AvailableSlotsByActivity>() { Result = result };
            }
        }

        /// <summary>
        /// Gets the available provider slots by provider activity.
        /// </summary>
        /// <param name="lFrom">From Unix datetime value</param>
        /// <param name="lTo">To Unix datetime value</param>
        /// <param name="calendarId">The calendar Id of the provider to fetch.</param>
        /// <param name="activityId">Activity Id to fetch.</param>
        /// <param name="lDuration">The minute duration</param>
        /// <returns></returns>
        public ResultWrapper<AvailableSlotByProviderActivity> GetAvailableProviderSlotsByProviderActivity(long lFrom, long lTo, int calendarId, int activityId, long lDuration)
        {
            // Delegates to the shared routine; the flag tells it whether a positive minute
            // duration was supplied.
            return GetAvailableProviderSlotsByProviderActivityCmn(lFrom, lTo, calendarId, activityId, lDuration, lDuration > 0);
        }
        #endregion
    }
}
