/*
 * Persists and maintains an email/SMS message queue, broadcast records and MailChimp sync state
 * through an Entity Framework context (UniversalCPR), and wraps MailChimp and PostMark lookups
 * into result objects whose payload is serialized with AbstractCommunicator.ObjectToByteArray.
 * Attachments share one storage rule across the enqueue, load and cleanup methods: the row keeps a
 * zero-length FileContent when the bytes were written to a file through FileDocument, and keeps
 * the real bytes when that file save failed. Enqueue methods save the queue row before writing
 * attachments, because the new row's ID is part of the file location. Most methods catch
 * exceptions and log them through BroadcastServiceAgent.Log, but some let them reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.SqlServer;
using System.Data.SqlClient;
using System.Linq;
using BaseCommunications.TCP.AbstractLayer;
using BroadcastServiceLib;
using BroadcastServiceLib.Agents;
using BroadcastServiceLib.POCO;
using MailerSmtp.Model;
using System.Data.Entity.Core.Objects;
using BroadcastServiceLib.FileWork;
using BroadcastServiceLib.Model;
using MailerSmtp;
using MailerSmtp.TokenReplascement;
using UniversalCommunications.Notifications;
using UniversalInfrastructure;
using Veldenia.Models;

namespace BroadcastServiceLib
{
    /// <summary>
    /// Stateless helpers; each method works only on the context it is given or on a context or
    /// connection it opens and disposes itself.
    /// </summary>
    public static class EmailQueueHelper
    {
        /// <summary>
        /// Syncs broadcast recipients with their queue rows and closes finished broadcasts: a
        /// processed queue row sets its recipient's IsSuccess, and a Processing broadcast turns
        /// Done once every recipient has a non-null IsSuccess. Errors are logged and not rethrown,
        /// so a failure in the first save leaves every broadcast status unchanged.
        /// </summary>
        public static void UpdateCompletionProgress(UniversalCPR dbContext)
        {
            try
            {
                // Materialized so the loaded broadcasts stay tracked and their Status changes are
                // written by the final SaveChanges.
                var broadcasts = dbContext.EM_Broadcast.Where(broadcast => broadcast.Status == (byte)BroadcastStatus.Processing).ToList();
                
                var queueItems = new List<EM_EmailQueue>();                
                foreach (var broadcast in broadcasts)
                {
                    // Runs one query per Processing broadcast and gathers the queue rows of all
                    // broadcasts into a single list.
                    queueItems.AddRange(dbContext.EM_EmailQueue.Where(queue =>
                        queue.RefObject == AbstractEmailTokens.REF_BROADCAST_NAME &&
                        queue.RefID != null &&
                        queue.RefID == broadcast.ID).ToList());
                }

                foreach (var queue in queueItems)
                {
                    // A recipient with a positive PatientID is matched by the queue row's
                    // ClientID; otherwise it is matched by address. Example: a recipient with
                    // PatientID 0 and SendTo "a@b" matches a queue row with SendTo "a@b" whatever
                    // its ClientID. Only the first matching recipient is updated.
                    var broadCastRecipient = dbContext.EM_BroadcastRecipients.FirstOrDefault(item =>
                        item.BroadcastID == queue.RefID && (item.PatientID > (long?)0 && item.PatientID == queue.ClientID ||
                                                            (item.PatientID == null || item.PatientID <= (long?)0) && item.SendTo == queue.SendTo));

                    // Rows not yet processed leave IsSuccess null, which keeps the broadcast from
                    // counting as complete below.
                    if (broadCastRecipient != null && queue.ProcessedOn.HasValue)
                    {
                        // A null ProcessingError means success; any error text marks the recipient
                        // failed, and both outcomes count as finished.
                        broadCastRecipient.IsSuccess = queue.ProcessingError == null;
                    }
                }
                // Saved before the check below because that Count is a database query and would
                // not see IsSuccess values still pending in the context.
                dbContext.SaveChanges();

                foreach (var broadcast in broadcasts)
                {
                    // Compares the stored count of recipients that have a result with the size of
                    // the broadcast's recipient collection. Example: 3 recipients, 2 with
                    // IsSuccess set gives 2 != 3, so the broadcast stays Processing.
                    if (dbContext.EM_BroadcastRecipients.Count(email => email.BroadcastID == broadcast.ID && email.IsSuccess != null) == broadcast.EM_BroadcastRecipients.Count)
                    {
                        broadcast.Status = (byte)BroadcastStatus.Done; 
                    }
                }
                dbContext.SaveChanges();
            }
            catch (Exception e)
            {
                BroadcastServiceAgent.Log?.Error("UpdateCompletionProgress error: " + e.ExtendedEfMessage());
            }            
        }

        /// <summary>
        /// Copies the editable fields of a broadcast onto the tracked row with the same ID and
        /// saves. An unknown ID returns without any change or log entry.
        /// </summary>
        public static void SaveBroadcastMaster(UniversalCPR dbContext, EM_Broadcast broadcast)
        {
            try
            {
                var dbBroadcast = dbContext.EM_Broadcast.FirstOrDefault(br => br.ID == broadcast.ID);
                if (dbBroadcast == null)
                {
                    return;
                }

                dbBroadcast.Created = broadcast.Created;
                dbBroadcast.CreatedBy = broadcast.CreatedBy;
                dbBroadcast.Description = broadcast.Description;
                dbBroadcast.EmailBodyHtml = broadcast.EmailBodyHtml;
                dbBroadcast.EmailFrom = broadcast.EmailFrom;
                dbBroadcast.Status = broadcast.Status;
                dbBroadcast.EmailSubjectPlainText = broadcast.EmailSubjectPlainText;
                // The recipient and file collections are replaced by the instances passed in, not
                // merged item by item.
                dbBroadcast.EM_BroadcastRecipients = broadcast.EM_BroadcastRecipients;
                dbBroadcast.EM_BroadcastFiles = broadcast.EM_BroadcastFiles;
                dbContext.SaveChanges();
            }
            catch (Exception e)
            {
                BroadcastServiceAgent.Log?.Error("SaveBroadcastMaster error: " + e.ExtendedEfMessage());
            }                
        }

        public static int CheckMailServerSettings(UniversalCPR dbContext)
        {
            // Returns the first settings row's own check result, or NotConfigured when the
            // settings table is empty.
            return dbContext.EM_Settings.FirstOrDefault()?.CheckMailServerSettings() ?? (int)EMSettingsCheckResult.NotConfigured;
        }

        public static bool CheckSmsServerSettings(UniversalCPR dbContext)
        {
            var sms = dbContext.EM_SmsSettings.FirstOrDefault();
            // SMS counts as configured only when a settings row exists and its AccountKey is
            // non-empty.
            return !string.IsNullOrEmpty(sms?.AccountKey);
        }

        #region MailChimp
        /// <summary>
        /// MailChimp settings are treated as a single row: insert when the table is empty,
        /// otherwise attach the given entity and mark every property modified, so the caller must
        /// pass the existing row's key.
        /// </summary>
        public static void SaveSettings(UniversalCPR dbContext, EM_SettingsMailChimp settings)
        {
            try
            {
                if (!dbContext.EM_SettingsMailChimp.Any())
                {
                    dbContext.EM_SettingsMailChimp.Add(settings);
                }
                else
                {
                    dbContext.EM_SettingsMailChimp.Attach(settings);
                    dbContext.Entry(settings).State = EntityState.Modified;
                }
                dbContext.SaveChanges();
            }
            catch (Exception e)
            {
                BroadcastServiceAgent.Log?.Error("Mailchimp SaveSettings error: " + e.ExtendedEfMessage());
            }                
        }

        public static void UpdateMailChimpQueueItem(UniversalCPR dbContext, MailChimpSyncItem item)
        {
            try
            {
                // Looked up by primary key; a missing item is ignored, and only CompletedOn is
                // copied from the sync item.
                var qItem = dbContext.EM_MailChimpSyncStatus.Find(item.ID);
                if (qItem == null)
                {
                    return;
                }
                qItem.CompletedOn = item.CompletedOn;
                dbContext.SaveChanges();
            }
            catch (Exception e)
            {
                BroadcastServiceAgent.Log?.Error("UpdateMailChimpQueueItem error: " + e.ExtendedEfMessage());
            }                
        }

        /// <summary>
        /// Upserts an invalid-address record keyed on email, compared case-insensitively; an
        /// existing record gets the new reason and a fresh local timestamp.
        /// </summary>
        public static void UpdateMailChimpInvalidItem(UniversalCPR dbContext, string email, string rejectReason)
        {
            try
            {
                // A null address is stored and matched as an empty string.
                email = email ?? string.Empty;
                var item = dbContext.EM_MailChimpInvalidItems.FirstOrDefault(item1 => item1.Email.ToLower() == email.ToLower());
                if (item != null)
                {
                    item.RejectReason = rejectReason;
                    item.TimeStamp = DateTime.Now;
                }
                else
                {
                    dbContext.EM_MailChimpInvalidItems.Add(new EM_MailChimpInvalidItems
                    {
                        Email = email,
                        RejectReason = rejectReason,
                        TimeStamp = DateTime.Now
                    });
                }
                dbContext.SaveChanges();
            }
            catch (Exception e)
            {
                BroadcastServiceAgent.Log?.Error("UpdateMailChimpInvalidItem error: " + e.ExtendedEfMessage());
            }                
        }

        /// <summary>
        /// Rebuilds the MailChimp sync queue with raw SQL and returns the contents of the
        /// v_MailChimpSyncStatus view. The statements run separately, without a transaction or
        /// try/catch, so a SQL error reaches the caller after the earlier statements have already
        /// run.
        /// </summary>
        public static IList<v_MailChimpSyncStatus> CreateMailChimpQueue(UniversalCPR dbContext, bool recreate = true)
        {
            // delete emails completed successfully or without emails or deleted records in the Client
            dbContext.Database.ExecuteSqlCommand("DELETE dbo.EM_MailChimpSyncStatus  WHERE [CompletedOn] IS NOT NULL     or PatientID not in (select client_id from dbo.Client WHERE ISNULL(email,'')!='')");
            // With recreate false only the pruning above runs; the invalid-items table and the
            // queue's membership are kept.
            if (recreate)
            {
                dbContext.Database.ExecuteSqlCommand("DELETE dbo.EM_MailChimpInvalidItems");
                // recreate it
                var query = @"insert dbo.EM_MailChimpSyncStatus(PatientID)
                            SELECT c.client_id
                            FROM dbo.Client c LEFT OUTER JOIN
                                 dbo.EM_MailChimpSyncStatus m ON m.PatientID = c.client_id
                            WHERE c.[active_client]=1 and ISNULL(c.email,'')!='' and m.PatientID is NULL";
                dbContext.Database.ExecuteSqlCommand(query);
            }
            return dbContext.v_MailChimpSyncStatus.ToList();
        }

        public static void ClearMailChimpQueue(UniversalCPR dbContext)
        {
            // Empties the whole sync queue, completed or not.
            dbContext.Database.ExecuteSqlCommand("DELETE dbo.EM_MailChimpSyncStatus");
        }

        /// <summary>
        /// Asks MailChimp for the account's mailing lists; success needs at least one list, and the
        /// list items are returned serialized. Any exception becomes ErrorDescription with
        /// IsSuccess false, so the method itself does not throw.
        /// </summary>
        public static GetMailChimpListResult GetMailChimpLists(string apiKey)
        {
            var result = new GetMailChimpListResult();
            try
            {
                var service = new MailChimpService(null);
                var mailingLists = service.GetMailingLists(apiKey);
                result.IsSuccess = mailingLists != null && mailingLists.Items.Any();
                if (!result.IsSuccess)
                {
                    result.ErrorDescription = "no fields!";
                }
                else
                {
                    result.Result = AbstractCommunicator.ObjectToByteArray(mailingLists.Items.ToList());
                }

                return result;
            }
            catch (Exception e)
            {
                result.ErrorDescription = e.Message;
                result.IsSuccess = false;
                return result;
            }
        }

        /// <summary>
        /// Opens its own context to read the MailChimp settings (First throws on an empty table,
        /// and that lands in ErrorDescription), then fetches the list's merge fields. On success,
        /// fields the service reports as not sent are joined one per line into ErrorDescription, so
        /// IsSuccess true can arrive with a non-empty description.
        /// </summary>
        public static GetMailChimpListResult GetMailChimpMergeFields(string serverName, string dbName, string apiKey, string listId, bool withAdding)
        {
            var result = new GetMailChimpListResult();
            try
            {
                using (var dbContext = UniversalCPR.Open(serverName, dbName))
                {
                    var mcSettings = dbContext.EM_SettingsMailChimp.First();
                    List<string> notSendingFields = null;
                    var service = new MailChimpService(null);
                    var fields = service.GetMailChimpFields(apiKey, listId, withAdding, mcSettings, out notSendingFields);
                    result.IsSuccess = fields != null && fields.Any();
                    if (!result.IsSuccess)
                    {
                        result.ErrorDescription = "no fields!";
                    }
                    else
                    {
                        result.Result = AbstractCommunicator.ObjectToByteArray(fields);
                        if (notSendingFields.Any())
                        {
                            result.ErrorDescription = string.Join(Environment.NewLine, notSendingFields);
                        }
                    }

                    return result;
                }
            }
            catch (Exception e)
            {
                result.ErrorDescription = e.Message;
                result.IsSuccess = false;
                return result;
            }            
        }
        #endregion MailChimp

        #region DbHousekeeping
        /// <summary>
        /// Removes queue entries older than 14 days: first it deletes the external attachment
        /// files, then it runs one SQL batch that archives the rows and deletes the attachment and
        /// queue rows. The command timeout is raised to 600 seconds for the batch and restored in
        /// finally even on error.
        /// </summary>
        public static void QueryCleanUp(UniversalCPR dbContext)
        {
            BroadcastServiceAgent.Log?.Trace("QueryCleanUp " + dbContext.GetDatabaseName() + " start");
            // One retention value drives both the C# date filter and all six SQL placeholders.
            const int days = 14;
            // Archiving runs only when the archive table exists, skips UniqueKeys already archived
            // and blanks EmailBody. Attachments are deleted before queue rows because they
            // reference EmailID, and all of it runs in one transaction. A row qualifies when
            // processed before the cutoff or created before it.
            const string cleanQueueTpl = @"
        BEGIN TRAN
           IF EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[EM_EmailQueue_Archive]') AND type in (N'U'))
           BEGIN
             INSERT [dbo].[EM_EmailQueue_Archive] (SendTo, EmailBody, EmailSubject, UniqueKey, RefObject, RefID,
                                       Created, TTL, ClientID, ProcessedOn, ProcessingError, EventType, DeliveryType,
                                       MessageIdSms)
               SELECT SendTo, ''/*EmailBody*/, EmailSubject, UniqueKey, RefObject, RefID,
                      Created, TTL, ClientID, ProcessedOn, ProcessingError, EventType, DeliveryType,
                      MessageIdSms
                 FROM [dbo].[EM_EmailQueue]
	             WHERE UniqueKey not in (select UniqueKey from [dbo].[EM_EmailQueue_Archive])
                   and ((ProcessedOn is not null and (ProcessedOn < DATEADD(d, -{0}, GETDATE()))) or Created < DATEADD(d, -{1}, GETDATE()))
           END;

           DELETE [dbo].[EM_EmailAttachments] where EmailID in (select [ID] from [dbo].[EM_EmailQueue]
             WHERE (ProcessedOn is not null and ProcessedOn < DATEADD(d, -{2}, GETDATE())) or Created < DATEADD(d, -{3}, GETDATE()))
           DELETE [dbo].[EM_EmailQueue]
             WHERE (ProcessedOn is not null and ProcessedOn < DATEADD(d, -{4}, GETDATE())) or Created < DATEADD(d, -{5}, GETDATE())
        COMMIT TRAN";
            // Every placeholder receives the same value; days = 14 yields DATEADD(d, -14,
            // GETDATE()) in all six places.
            var commandQueue = string.Format(cleanQueueTpl, days, days, days, days, days, days);

            var timeout = dbContext.Database.CommandTimeout;
            dbContext.Database.CommandTimeout = 600;
            try
            {
                var checkDate = DateTime.Now.AddDays(-days);
                // The database query keeps old queue rows that have any attachment with non-null
                // content. After ToList, the filter runs in memory and keeps only zero-length
                // attachments, which are the ones whose bytes live in an external file.
                var childItems = dbContext.EM_EmailQueue.Where(q =>
                    ((q.ProcessedOn != null && q.ProcessedOn.Value < checkDate) ||
                     q.Created < checkDate) &&
                    q.EM_EmailAttachments.Any(f => f.FileContent != null)).ToList().Where(q =>
                    q.EM_EmailAttachments.Any(f => (f.FileContent != null && f.FileContent.Length == 0))).SelectMany(q =>
                    q.EM_EmailAttachments.Where(f =>
                        (f.FileContent != null && f.FileContent.Length == 0))).ToArray();
                foreach (var item in childItems)
                {
                    var fileDocument = new FileDocument(dbContext, FileTypeEnum.EMail, (int)item.EmailID, item.FileName);
                    // A failed file delete is logged and the loop continues; the rows are still
                    // removed by the batch below.
                    if (!fileDocument.FileHandler.FileDelete(out var error))
                    {
                        BroadcastServiceAgent.Log?.Error("Failed on delete file " + fileDocument.SvnPathTemplate + ": " + error);
                    }
                }
                dbContext.Database.ExecuteSqlCommand(commandQueue);

                BroadcastServiceAgent.Log?.Trace("QueryCleanUp " + dbContext.GetDatabaseName() + " end");
            }
            catch (Exception exception)
            {
                // Logs only exception.Message, unlike the EF save paths that use
                // ExtendedEfMessage.
                BroadcastServiceAgent.Log?.Error("QueryCleanUp error: " + exception.Message);
            }
            finally
            {
                dbContext.Database.CommandTimeout = timeout;
            }
        }

        /// <summary>
        /// Deletes archive rows created more than 30 days ago, with the same raised and restored
        /// timeout; getdate()-30 subtracts 30 days in T-SQL datetime arithmetic.
        /// </summary>
        public static void QueryArchiveCleanUp(UniversalCPR dbContext)
        {
            BroadcastServiceAgent.Log?.Trace("QueryArchiveCleanUp " + dbContext.GetDatabaseName() + " start");
            var timeout = dbContext.Database.CommandTimeout;
            dbContext.Database.CommandTimeout = 600;
            try
            {
                var query = "delete dbo.EM_EmailQueue_Archive where Created < (getdate()-30)";
                dbContext.Database.ExecuteSqlCommand(query);
                BroadcastServiceAgent.Log?.Trace("QueryArchiveCleanUp " + dbContext.GetDatabaseName() + " end");
            }
            catch (Exception exception)
            {
                BroadcastServiceAgent.Log?.Error("QueryArchiveCleanUp error: " + exception.Message);
            }
            finally
            {
                dbContext.Database.CommandTimeout = timeout;
            }
        }

        /// <summary>
        /// Deletes broadcasts that are Done or past their age limit, and deletes the external files
        /// of their attachments first.
        /// </summary>
        public static void BroadcastCleanUp(UniversalCPR dbContext)
        {
            BroadcastServiceAgent.Log?.Trace("BroadcastCleanUp " + dbContext.GetDatabaseName() + " start");
            try
            {
                var checkDate = DateTime.Now.AddDays(-14);
                var checkDateWithoutReference = DateTime.Now.AddDays(-30);

                // A broadcast with InvoiceID > 0 or a ReportId is removed when Done or older than
                // 14 days; one with InvoiceID 0 and no ReportId is removed when Done or older than
                // 30 days. A broadcast with a negative InvoiceID and no ReportId satisfies neither
                // branch and is never selected.
                var broadcastsForRemove = dbContext.EM_Broadcast
                        .Where(b => b.InvoiceID > 0 || b.ReportId != null ? 
                                (b.Status == (byte)BroadcastStatus.Done || b.Created < checkDate) : 
                                b.InvoiceID == 0 && b.ReportId == null && (b.Status == (byte)BroadcastStatus.Done || b.Created < checkDateWithoutReference))
                    .ToArray();
                if (broadcastsForRemove.Any())
                {
                    // Zero-length FileContent marks a file stored outside the row, located by
                    // BroadcastID and FileName.
                    var childItems = broadcastsForRemove.SelectMany(b => b.EM_BroadcastFiles).Where(f => f.FileContent != null && f.FileContent.Length == 0).ToArray();
                    if (childItems.Any())
                    {
                        foreach (var item in childItems)
                        {
                            var fileDocument = new FileDocument(dbContext, FileTypeEnum.Broadcast, item.BroadcastID, item.FileName);
                            if (!fileDocument.FileHandler.FileDelete(out var error))
                            {
                                BroadcastServiceAgent.Log?.Error("Failed on delete broadcast file " + fileDocument.SvnPathTemplate + ": " + error);
                            }
                        }
                        // File rows are removed explicitly, and a single SaveChanges below commits
                        // them together with the broadcasts.
                        dbContext.EM_BroadcastFiles.RemoveRange(childItems);
                    }

                    dbContext.EM_Broadcast.RemoveRange(broadcastsForRemove);
                    dbContext.SaveChanges();
                }

                BroadcastServiceAgent.Log?.Trace("BroadcastCleanUp " + dbContext.GetDatabaseName() + " end");
            }
            catch (Exception exception)
            {
                BroadcastServiceAgent.Log?.Error("BroadcastCleanUp error: " + exception.Message);
            }
        }

        /// <summary>
        /// Deletes processed events whose EventDateTime is more than 30 days old; unprocessed
        /// events are kept at any age.
        /// </summary>
        public static void EmEventsCleanUp(UniversalCPR dbContext)
        {
            BroadcastServiceAgent.Log?.Trace("EmEventsCleanUp " + dbContext.GetDatabaseName() + " start");
            var timeout = dbContext.Database.CommandTimeout;
            dbContext.Database.CommandTimeout = 600;
            try
            {
                var query = "delete dbo.EM_Events where [EventDateTime] < (getdate()-30) and [IsProcessed]=1";
                dbContext.Database.ExecuteSqlCommand(query);
                BroadcastServiceAgent.Log?.Trace("EmEventsCleanUp " + dbContext.GetDatabaseName() + " end");
            }
            catch (Exception exception)
            {
                BroadcastServiceAgent.Log?.Error("EmEventsCleanUp error: " + exception.Message);
            }
            finally
            {
                dbContext.Database.CommandTimeout = timeout;
            }
        }

        /// <summary>
        /// Shrinks the database over a separate SqlConnection built from the server and database
        /// names, with 10 percent target free space. Open and command errors are logged, and the
        /// connection is disposed either way.
        /// </summary>
        public static void ShrinkDb(string serverName, string dbName)
        {
            var connectionString = new SqlConnectionStringBuilder
            {
                InitialCatalog = dbName ?? string.Empty,
                UserID = "<DB_USER>",
                Password = "<DB_PASSWORD>",
                DataSource = serverName ?? string.Empty
            }.ConnectionString;
            using (var sqlConn = new SqlConnection(connectionString))
            {
                try
                {
                    sqlConn.Open();
                    BroadcastServiceAgent.Log?.Trace("ShrinkDb " + dbName + " start");
                    // The name is bracket-quoted with each ] doubled, so a name containing ]
                    // remains a single identifier.
                    using (var command = new SqlCommand("DBCC SHRINKDATABASE ([" + (dbName ?? string.Empty).Replace("]", "]]") + "], 10)", sqlConn))
                    {
                        command.CommandTimeout = 300;
                        command.ExecuteNonQuery();
                    }
                    BroadcastServiceAgent.Log?.Trace("ShrinkDb " + dbName + " end");
                }
                catch (Exception e)
                {
                    BroadcastServiceAgent.Log?.Error("ShrinkDb " + dbName + " error: " + e.Message);
                }
            }
        }
        #endregion DbHousekeeping

        /// <summary>
        /// Queues one outgoing message and returns true, or returns false when the unique key
        /// already exists or a reminder is suppressed. There is no try/catch, so database and file
        /// errors reach the caller.
        /// </summary>
        public static bool AddToEmailQueue(UniversalCPR dbContext, string sendTo, DeliveryType deliveryType, string body, string subject, string uniqueKey, string refName, int? refId, string eventType, long? patientId = null, IEnumerable<EM_EmailAttachments> attachments = null, DateTime? startDateTime = null, string appIds = null)
        {
            dbContext.RefreshEntites<EM_EmailQueue>(RefreshMode.StoreWins);
            // Duplicate check by UniqueKey, made after the queue entities are refreshed with
            // StoreWins.
            if (dbContext.EM_EmailQueue.FirstOrDefault(item => item.UniqueKey == uniqueKey) != null)
            {
                return false;
            }

            // An "Appointment Reminder" is skipped when a "New Appointment" for the same RefID and
            // delivery type was queued less than one day boundary ago. DateDiff("day") counts
            // midnights, so a New Appointment at 23:00 yesterday gives 1 at 01:00 today and the
            // reminder is queued.
            if (eventType == "Appointment Reminder" && refId.HasValue && refId.Value > 0)
            {
                var newAppointment = dbContext.EM_EmailQueue.FirstOrDefault(existNew =>
                    existNew.RefID == refId &&
                    existNew.EventType == "New Appointment" &&
                    existNew.DeliveryType.ToString() == deliveryType.ToString() &&
                    SqlFunctions.DateDiff("day", (DateTime?)existNew.Created, (DateTime?)DateTime.Now) < 1);
                if (newAppointment != null)
                {
                    return false;
                }
            }

            // Email gets TTL 3 and other delivery types 0. Created can be a caller-supplied start
            // time instead of now, and null text arguments are stored as empty strings.
            var queueItem = new EM_EmailQueue
            {
                SendTo = sendTo ?? string.Empty,
                DeliveryType = deliveryType.ToString(),
                Created = startDateTime ?? DateTime.Now,
                TTL = (byte)(deliveryType == DeliveryType.Email ? 3 : 0),
                EmailBody = body ?? string.Empty,
                EmailSubject = subject ?? string.Empty,
                UniqueKey = uniqueKey,
                RefObject = refName ?? string.Empty,
                RefID = refId,
                ClientID = patientId,
                EventType = eventType ?? string.Empty,
                AppIds = appIds
            };
            dbContext.EM_EmailQueue.Add(queueItem);
            // The first save assigns the queue ID, which the attachment file location needs.
            dbContext.SaveChanges();

            if (attachments != null)
            {
                foreach (var attachment in attachments)
                {
                    // The row gets empty content when the file save succeeds. If the save fails,
                    // the bytes are kept in the row instead, matching the zero-length rule used by
                    // cleanup and loading.
                    var newAttachment = new EM_EmailAttachments
                    {
                        FileName = attachment.FileName,
                        FileContent = Array.Empty<byte>()
                    };
                    var fileDocument = new FileDocument(dbContext, FileTypeEnum.EMail, (int)queueItem.ID, attachment.FileName);
                    if (!fileDocument.FileHandler.FileSave(attachment.FileContent, true, out var error))
                    {
                        newAttachment.FileContent = attachment.FileContent;
                    }
                    queueItem.EM_EmailAttachments.Add(newAttachment);
                }
            }
            // The second save writes the attachment rows.
            dbContext.SaveChanges();
            return true;
        }

        /// <summary>
        /// Records a message that was already sent: ProcessedOn is now, ProcessingError is the
        /// given error, and TTL is 0. Any exception returns false, possibly after the queue row was
        /// already saved.
        /// </summary>
        public static bool AddSentToEmailQueue(UniversalCPR dbContext, string sendTo, DeliveryType deliveryType, string body, string subject, string refName, int? refId, string eventType, long? patientId = null, IEnumerable<EM_EmailAttachments> attachments = null, string error = null, int messageId = 0)
        {
            try
            {
                var queueItem = new EM_EmailQueue
                {
                    SendTo = sendTo ?? string.Empty,
                    DeliveryType = deliveryType.ToString(),
                    Created = DateTime.Now,
                    TTL = 0,
                    EmailBody = body,
                    EmailSubject = subject ?? string.Empty,
                    UniqueKey = string.Empty,
                    RefObject = refName ?? string.Empty,
                    RefID = refId,
                    ClientID = patientId,
                    EventType = eventType,
                    ProcessedOn = DateTime.Now,
                    ProcessingError = error,
                    MessageIdSms = messageId
                };
                dbContext.EM_EmailQueue.Add(queueItem);
                dbContext.SaveChanges();

                if (attachments != null)
                {
                    foreach (var attachment in attachments)
                    {
                        var newAttachment = new EM_EmailAttachments
                        {
                            FileName = attachment.FileName,
                            FileContent = Array.Empty<byte>()
                        };
                        var fileDocument = new FileDocument(dbContext, FileTypeEnum.EMail, (int)queueItem.ID, attachment.FileName);
                        // The out argument reuses the error parameter; its value was already
                        // copied into ProcessingError above, so the stored row is not affected.
                        if (!fileDocument.FileHandler.FileSave(attachment.FileContent, true, out error))
                        {
                            newAttachment.FileContent = attachment.FileContent;
                        }
                        queueItem.EM_EmailAttachments.Add(newAttachment);
                    }
                }
                dbContext.SaveChanges();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Copies a queue row for a new recipient with Created set to now and the same UniqueKey;
        /// ProcessedOn and ProcessingError start empty. Returns the new row, or null on any
        /// exception.
        /// </summary>
        public static EM_EmailQueue CloneEmailQueue(UniversalCPR dbContext, EM_EmailQueue source, string sendTo, ModificationListener modificationListener, NotificationCommand modifyCommand)
        {
            try
            {
                var queueItem = new EM_EmailQueue
                {
                    SendTo = sendTo,
                    DeliveryType = source.DeliveryType,
                    Created = DateTime.Now,
                    TTL = source.TTL,
                    EmailBody = source.EmailBody,
                    EmailSubject = source.EmailSubject,
                    UniqueKey = source.UniqueKey,
                    RefObject = source.RefObject,
                    RefID = source.RefID,
                    ClientID = source.ClientID,
                    EventType = source.EventType,
                    AppIds = source.AppIds
                };
                dbContext.EM_EmailQueue.Add(queueItem);
                // Saved first so the new ID is available for the attachment file location.
                dbContext.SaveChanges();

                // Attachments are copied only for email delivery, using the same file-or-row rule
                // as the enqueue methods.
                if (source.EnumDeliveryType == DeliveryType.Email && source.EM_EmailAttachments.Any())
                {
                    foreach (var attachment in source.EM_EmailAttachments)
                    {
                        var newAttachment = new EM_EmailAttachments
                        {
                            FileName = attachment.FileName,
                            FileContent = new byte[0]
                        };
                        var fileDocument = new FileDocument(dbContext, FileTypeEnum.EMail, (int)queueItem.ID, attachment.FileName);
                        if (!fileDocument.FileHandler.FileSave(attachment.FileContent, true, out var error))
                        {
                            newAttachment.FileContent = attachment.FileContent;
                        }
                        // No save follows in this method, so the cloned attachment rows are
                        // written only when the caller next saves the context.
                        queueItem.EM_EmailAttachments.Add(newAttachment);
                    }
                }

                // A non-null result from Notify is passed to RaiseVerificationErrorFound; with no
                // listener, both steps are skipped.
                var notifyError = modificationListener?.Notify(modifyCommand);
                if (notifyError != null)
                {
                    modificationListener?.RaiseVerificationErrorFound(notifyError);
                }
                return queueItem;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds email attachments from a notification's files and loads the bytes from external
        /// storage when the row holds zero-length content.
        /// </summary>
        public static List<EM_EmailAttachments> GetEmailAttachmentsForNotification(UniversalCPR dbContext, int idNotification)
        {
            var result = new List<EM_EmailAttachments>();
            var notificationFiles = dbContext.EM_NotificationFiles.Where(f => f.NotificationID == idNotification).ToArray();
            foreach (var notificationFile in notificationFiles)
            {
                var attachment = new EM_EmailAttachments
                {
                    FileName = notificationFile.FileName,
                    FileContent = notificationFile.FileContent
                };
                if (attachment.FileContent != null && attachment.FileContent.Length == 0)
                {
                    var fileDocument = new FileDocument(dbContext, FileTypeEnum.Notification, idNotification, attachment.FileName);
                    attachment.FileContent = fileDocument.FileHandler.FileLoad(out var error);
                    // The error is logged only when the load returned null together with a
                    // message.
                    if (attachment.FileContent == null && !string.IsNullOrEmpty(error))
                    {
                        BroadcastServiceAgent.Log?.Error("Failed on load file " + fileDocument.SvnPathTemplate + ": " + error);
                    }
                }
                // Files whose content is null, either stored so or after a failed load, are left
                // out; three files with one failed load give two attachments.
                if (attachment.FileContent != null)
                {
                    result.Add(attachment);
                }
            }
            return result;
        }

        /// <summary>
        /// Fetches a page of PostMark events for the broadcast or transactional stream configured
        /// in the first settings row, and returns the total count and the serialized items.
        /// </summary>
        public static GetPostMarkResult GetPostMarkLog(string serverName, string dbName, bool isBroadcast, int offset, int count, string recipient, string subject)
        {
            var result = new GetPostMarkResult();
            try
            {
                using (var dbContext = UniversalCPR.Open(serverName, dbName))
                {
                    var settings = dbContext.EM_Settings.First();
                    var serverToken = settings.PostMarkServerTokenDecrypt;
                    // An empty token or stream id sets ErrorDescription but does not return;
                    // IsSuccess is then reassigned from the helper's error result below.
                    if (string.IsNullOrWhiteSpace(serverToken))
                    {
                        result.ErrorDescription = "PostMarkServerToken is empty!";
                        result.IsSuccess = false;
                    }
                    var streamId = isBroadcast ? settings.PostMarkStreamBroadcastId : settings.PostMarkStreamTransactionalId;
                    if (string.IsNullOrWhiteSpace(streamId))
                    {
                        result.ErrorDescription = "PostMarkStreamId is empty!";
                        result.IsSuccess = false;
                    }

                    var logItems = PostMarkHelper.GetEventLog4Stream(serverToken, streamId, offset, count, recipient, subject, out var totalCount, out var error);
                    result.IsSuccess = string.IsNullOrEmpty(error);
                    if (!result.IsSuccess)
                    {
                        result.ErrorDescription = error;
                    }
                    else
                    {
                        result.TotalCount = totalCount;
                        result.Result = AbstractCommunicator.ObjectToByteArray(logItems);
                    }
                }
            }
            catch (Exception e)
            {
                result.ErrorDescription = e.Message;
                result.IsSuccess = false;
            }
            return result;
        }

        /// <summary>
        /// Unlike the log query, the server token is supplied by the caller rather than read from
        /// settings; the message details are returned serialized, or the helper's error is returned
        /// in ErrorDescription.
        /// </summary>
        public static GetPostMarkResult GetPostMarkMessage(string serverToken, string messageId)
        {
            var result = new GetPostMarkResult();
            try
            {
                var details = PostMarkHelper.GetMessageDetails(serverToken, messageId, out var error);
                result.IsSuccess = string.IsNullOrEmpty(error);
                if (!result.IsSuccess)
                {
                    result.ErrorDescription = error;
                }
                else
                {
                    result.Result = AbstractCommunicator.ObjectToByteArray(details);
                }
            }
            catch (Exception e)
            {
                result.ErrorDescription = e.Message;
                result.IsSuccess = false;
            }
            return result;
        }
    }
}
