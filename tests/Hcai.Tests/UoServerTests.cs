/*
 * Runs HCAI document jobs against a live UoServer process that is started once for the whole
 * collection: facilities, submit, exists check, sync, adjuster response, status and lock changes,
 * overwrite reply, archive and a client message. All tests share the fixture's service and the
 * static CommonData selection, so WithoutHcaiLogin puts the chosen database back after each swap.
 * Batches go through SendBatch, which fails the test on a transport or batch-level error and
 * returns the per-command replies for each test to check. Document ids come from NewId, so they
 * are distinct within a run.
 */
using System;
using System.Linq;
using System.Threading;
using BaseCommunications.TCP.AbstractLayer;
using Hcai.Resources;
using Pelterel.HcaiPms.Client.Enums;
using Pelterel.HcaiPms.Client.Models;
using Tests.Shared;
using UniversalInfrastructure.AbstractLayer;
using UniversalInfrastructure.Communication.UoServerProcess;
using Xunit;

namespace Hcai.Tests
{
    /// <summary>
    /// The service started as its Program does, with its shipped config (the UoServer process, and an HCAI login for
    /// the database UniversalCPR only); the user signed in (his login needs SQL Server, so it is set here), the
    /// database chosen from SrvDataBases.txt beside the program.
    /// </summary>
    public sealed class UoServerFixture : IDisposable
    {
        /// <summary>
        /// xUnit creates one fixture for the "UoServer" collection, so every test class in it talks
        /// to this one running service, and Dispose stops it after the last test.
        /// </summary>
        public readonly RunningService Service = new RunningService();

        public UoServerFixture()
        {
            Service.WaitForRunning("UoServer");
            // The property named by nameof is looked up on Client.Base.Resources.CommonData and
            // set with a null target, as a static property, to a user named "tester".
            typeof(Client.Base.Resources.CommonData).GetProperty(nameof(CommonData.User))
                .SetValue(null, new Veldenia.Models.User { UserName = "tester" });
        }

        public void Dispose() => Service.Dispose();
    }

    [CollectionDefinition("UoServer")]
    public class UoServerCollection : ICollectionFixture<UoServerFixture> { }

    /// <summary>
    /// 018's HCAI jobs against the service: UoServerClient as the view models call it; the batches are WPF dialogs that
    /// Mono can't show, so their commands are built and sent exactly as the dialogs build and send them.
    /// </summary>
    [Collection("UoServer")]
    public class UoServerTests
    {
        /// <summary>
        /// Seeded from the clock as a millisecond count reduced modulo 10^9, so ids fit the nine
        /// zero-padded digits of the D9 HCAI numbers built below.
        /// </summary>
        private static long _nextId = DateTime.UtcNow.Ticks / 10000 % 1000000000;
        /// <summary>
        /// Interlocked.Increment returns the incremented value, so concurrent callers never receive
        /// the same id. For example, if the seed is 500, the first call returns 501.
        /// </summary>
        private static long NewId() => Interlocked.Increment(ref _nextId);

        /// <summary>
        /// Wraps the commands in one BatchCommand that carries the current user name, the selected
        /// database's connection string and the batch-level action. Only transport and batch-level
        /// failures fail the test here. Failures on single commands come back inside the returned
        /// commands for the caller to assert.
        /// </summary>
        private static T[] SendBatch<T>(T[] commands, AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
            where T : AbstractProcessCommand
        {
            var batch = new BatchCommand<T>(commands, CommonData.User.UserName, CommonData.SelectedDbDescription.SqlConnectionString, action);
            // The reply replaces the sent batch. Its Commands hold each command's outcome, in the
            // order the tests index them.
            batch = new Communicator().SendBatchToUniversalTransport(batch, CommonData.SelectedDbDescription.ServerMachineName, 48655, 120000);
            Assert.Null(batch.ChannelError);
            Assert.True(string.IsNullOrEmpty(batch.ExceptionMessage));
            return batch.Commands;
        }

        /// <summary>
        /// One submit command per id, each with type "OCF18" and the Submit action on both the
        /// commands and the batch.
        /// </summary>
        private static HcaiSubmitCommand[] Submit(params long[] ids) => SendBatch(ids.Select(id => new HcaiSubmitCommand(id, "OCF18",
            Environment.MachineName, CommonData.User.UserName, CommonData.SelectedDbDescription.SqlConnectionString,
            AbstractProcessCommand.Actions.Submit)).ToArray(), AbstractProcessCommand.Actions.Submit);

        /// <summary>
        /// The old status is sent as its int value. The sync replies tested below report whether
        /// the status changed against it.
        /// </summary>
        private static HcaiSyncDocCommand[] Sync(long id, HcaiStatus oldStatus) => SendBatch(new[] { new HcaiSyncDocCommand(id, "OCF18",
            (int)oldStatus, Environment.MachineName, CommonData.User.UserName, CommonData.SelectedDbDescription.SqlConnectionString) });

        /// <summary>
        /// The `as` cast gives null if the bytes decode to some other type, so a wrong type only
        /// shows up later when the caller reads its Error.
        /// </summary>
        private static T Decode<T>(byte[] result) where T : class => AbstractCommunicator.ObjectFromByteArray(result) as T;

        private static void WithoutHcaiLogin(Action job)
        {
            var selected = CommonData.SelectedDbDescription;
            // Single throws unless exactly one database description is named "NoHcaiLogin".
            CommonData.SelectedDbDescription = CommonData.DbDescriptions.Single(d => d.DatabaseName == "NoHcaiLogin");
            // The finally block puts the original database back even when an assertion inside the
            // job fails, so later tests in the shared collection still use it.
            try { job(); }
            finally { CommonData.SelectedDbDescription = selected; }
        }

        [Fact]
        public void Hcai_account_check_gets_the_facilities_or_the_login_error()
        {
            var facilities = UoServerClient.GetFacilities();
            Assert.Null(facilities.Error);
            // Reads the first facility returned for the selected database.
            Assert.Equal("Clinic Facility", facilities.Facilities.First().MakeChequePayableText);

            WithoutHcaiLogin(() => Assert.True(UoServerClient.GetFacilities().Error.IsHcaiLoginError));
        }

        [Fact]
        public void Submitted_documents_get_an_hcai_number_that_the_exists_check_finds()
        {
            var id = NewId();
            // Submits two documents in one batch. Only the first id is looked up on HCAI
            // afterwards.
            var submitted = Submit(id, NewId());
            Assert.All(submitted, c => Assert.True(c.IsSuccess && string.IsNullOrEmpty(c.ExceptionMessage)));

            // The HCAI number is "OCF18-" plus the id padded to nine digits, so id 42 becomes
            // "OCF18-000000042".
            Assert.True(UoServerClient.DocumentExistOnHcai($"OCF18-{id:D9}", "OCF18", out var error));
            Assert.Equal(string.Empty, error);
            // A fresh id that was never submitted must not be found.
            Assert.False(UoServerClient.DocumentExistOnHcai($"OCF18-{NewId():D9}", "OCF18", out error));
        }

        [Fact]
        public void Without_an_hcai_login_submit_and_sync_report_the_login_error_the_dialogs_recognise()
        {
            WithoutHcaiLogin(() =>
            {
                var submit = Submit(NewId()).Single();
                Assert.False(submit.IsSuccess);
                // A failed submit still carries a reply, which decodes to a SubmitResponseOCF
                // whose error counts as a login error.
                Assert.True(Decode<SubmitResponseOCF>(submit.Result).Error.IsHcaiLoginError);

                var sync = Sync(NewId(), HcaiStatus.SuccessfullyDelivered).Single();
                // Without a login, sync reports no fault and returns no result, unlike submit.
                Assert.True(!sync.IsFault && sync.Result == null);

                UoServerClient.DocumentExistOnHcai("OCF18-000000001", "OCF18", out var error);
                // The exists check gives the login failure as an error text containing the code
                // form "108:?:".
                Assert.Contains("108:?:", error);
            });
        }

        [Fact]
        public void Sync_answers_the_kept_status_and_an_unknown_document_fails()
        {
            var id = NewId();
            Submit(id);

            // Sent with an old status of HcaiCompliant, the submitted document reports a change to
            // SuccessfullyDelivered. Sending that status next reports no change.
            var changed = Sync(id, HcaiStatus.HcaiCompliant).Single();
            Assert.True(changed.IsSuccess && changed.IsChanged);
            Assert.Equal((int)HcaiStatus.SuccessfullyDelivered, changed.NewStatus);
            Assert.False(Sync(id, HcaiStatus.SuccessfullyDelivered).Single().IsChanged);

            var unknown = Sync(NewId(), HcaiStatus.SuccessfullyDelivered).Single();
            Assert.False(unknown.IsSuccess);
            // An id that was never submitted fails, and its decoded error names it as not a
            // document on HCAI.
            Assert.Contains("is not a document on HCAI", Decode<SynchronizeResponceOcf>(unknown.Result).Error.ToString());
        }

        [Fact]
        public void Manual_status_change_reaches_the_adjuster_response_and_a_lock_stops_the_sync()
        {
            var id = NewId();
            Submit(id);
            // The status is set by hand to Approved, and the adjuster-response command then
            // returns that same Approved status.
            Assert.Null(UoServerClient.SetStatus(id, "OCF18", (int)HcaiStatus.Approved, false, DateTime.Now, $"OCF18-{id:D9}").Error);

            var response = SendBatch(new[] { new HcaiAdjusterResponseDocCommand(id, "OCF18", (int)HcaiStatus.SuccessfullyDelivered,
                Environment.MachineName, CommonData.User.UserName, CommonData.SelectedDbDescription.SqlConnectionString) }).Single();
            Assert.True(response.IsSuccess && response.IsResult);
            Assert.Equal((int)HcaiStatus.Approved, response.NewStatus);

            Assert.Null(UoServerClient.SetLockStatus(id, "OCF18", true).Error);
            // With the lock set, the status is moved to NotApproved. A following sync then
            // succeeds but reports no change.
            Assert.Null(UoServerClient.SetStatus(id, "OCF18", (int)HcaiStatus.NotApproved, true, DateTime.Now, $"OCF18-{id:D9}").Error);
            var locked = Sync(id, HcaiStatus.Approved).Single();
            Assert.True(locked.IsSuccess && !locked.IsChanged);

            // Locking an id that was never submitted returns an error.
            Assert.NotNull(UoServerClient.SetLockStatus(NewId(), "OCF18", true).Error);
        }

        [Fact]
        public void Overwrite_reply_and_archive_act_on_kept_documents_only()
        {
            var id = NewId();
            Submit(id);

            // A batch holds the submitted id first and a fresh id second, and the asserts below
            // rely on that order.
            var overwrite = SendBatch(new[] { id, NewId() }.Select(doc => new HcaiOverwriteReplyDocCommand(doc, "OCF18", Environment.MachineName,
                CommonData.User.UserName, CommonData.SelectedDbDescription.SqlConnectionString, AbstractProcessCommand.Actions.HcaiOverwriteReply)).ToArray(),
                AbstractProcessCommand.Actions.HcaiOverwriteReply);
            Assert.True(overwrite[0].IsSuccess);
            // The unknown document fails, but not with a login exception, so the dialog's login
            // check keeps the two cases apart.
            Assert.False(overwrite[1].IsSuccess || HcaiOverwriteReplyDocCommand.IsLoginException(overwrite[1]));

            // Archive commands carry the none action, and the batch uses SendBatch's default
            // action, which is also none.
            var archive = SendBatch(new[] { id, NewId() }.Select(doc => new HcaiArchiveDocumentCommand(doc, "OCF18", true, Environment.MachineName,
                CommonData.User.UserName, CommonData.SelectedDbDescription.SqlConnectionString, AbstractUoServerCommand.Actions.none)).ToArray());
            Assert.True(archive[0].IsSuccess);
            // The archive reply for the unknown id decodes to a SubmitResponseOCF that carries an
            // error.
            Assert.NotNull(Decode<SubmitResponseOCF>(archive[1].Result).Error);

            // Without a login, the same overwrite reply on a submitted id is recognised as a login
            // exception.
            WithoutHcaiLogin(() => Assert.True(HcaiOverwriteReplyDocCommand.IsLoginException(SendBatch(new[] { new HcaiOverwriteReplyDocCommand(id, "OCF18",
                Environment.MachineName, CommonData.User.UserName, CommonData.SelectedDbDescription.SqlConnectionString,
                AbstractProcessCommand.Actions.HcaiOverwriteReply) }, AbstractProcessCommand.Actions.HcaiOverwriteReply).Single())));
        }

        [Fact]
        public void Online_booking_message_to_the_clients_is_taken()
        {
            // As 019's QueryMethods.SendMessage2Uo builds and sends it.
            var command = new HcaiSendMessage2ClientsCommand("OnlineBooking", ":?:APPT_STRING:?:booked:?:", "", CommonData.SelectedDbDescription.SqlConnectionString);
            // This single command goes through SendCommandToUniversalTransport instead of a batch,
            // with a smaller final argument than the batches use.
            command = AbstractProcessCommunicator.SendCommandToUniversalTransport(command, CommonData.SelectedDbDescription.ServerMachineName, 48655, 5000);
            Assert.Null(command.ChannelError);
            Assert.True(command.IsSuccess);
        }
    }
}
