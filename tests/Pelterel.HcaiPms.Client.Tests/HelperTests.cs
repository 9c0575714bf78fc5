/*
 * Checks the enum helpers of the HCAI client: status and queue display names, the status-to-queue
 * mapping, the work-status sets, document-type names, the adjuster-response factory with a
 * serialization round trip, and the login checks on ErrorResult. Every test is a pure call on
 * static helpers or new objects, with no shared state.
 */
using System;
using System.Linq;
using BaseCommunications.TCP.AbstractLayer;
using Pelterel.HcaiPms.Client.Enums;
using Pelterel.HcaiPms.Client.Models;
using Pelterel.HcaiPms.Client.Models.AR;
using Xunit;

namespace Pelterel.HcaiPms.Client.Tests
{
    public class HelperTests
    {
        [Fact]
        public void Status_names_are_spaced_or_fall_back_to_the_enum_name()
        {
            // A status gets a spaced display name where one is defined. ForResponse shows the enum
            // name is used as it is otherwise.
            Assert.Equal("HCAI Compliant", HcaiStatus.HcaiCompliant.ToName());
            Assert.Equal("Approved", HcaiStatus.Approved.ToName());
            Assert.Equal("ForResponse", HcaiStatus.ForResponse.ToName());
        }

        [Fact]
        public void Every_queued_status_maps_back_to_its_one_queue()
        {
            // Enum.GetValues repeats a value for each name that shares it, so Distinct leaves each
            // queue once.
            var queues = ((HcaiQueue[])Enum.GetValues(typeof(HcaiQueue))).Distinct().ToArray();
            foreach (var q in queues)
                foreach (var s in q.GetStatuses())
                {
                    Assert.Equal(q, s.GetQueue());
                    // Each status listed for a queue maps back to that queue and appears in
                    // exactly one queue's list.
                    Assert.Single(queues, other => other.GetStatuses().Contains(s));
                }
            Assert.Equal(HcaiQueue.AdjusterResponse, HcaiStatus.DeemedApproved.GetQueue());
            Assert.Equal(HcaiQueue.None, HcaiStatus.WithdrawGranted.GetQueue());
            // Statuses that are in no queue's list map to None.
            Assert.Equal(HcaiQueue.None, HcaiStatus.Urgent.GetQueue());
        }

        [Fact]
        public void Queue_names_and_the_module_spellings_of_the_queues()
        {
            Assert.Equal("Adjudicated", HcaiQueue.AdjusterResponse.ToName());
            Assert.Equal("Ready To Submit", HcaiQueue.ReadyToSend.ToName());
            // A value with no defined queue gets an empty name.
            Assert.Equal(string.Empty, ((HcaiQueue)99).ToName());
            Assert.Equal(HcaiQueue.Draft, HcaiStatus.Created.GetQueue());
            Assert.Equal(HcaiQueue.Sf, HcaiStatus.InformationError.GetQueue());
            Assert.Equal(HcaiQueue.Delivered, HcaiStatus.Pending.GetQueue());
        }

        [Fact]
        public void Each_status_falls_in_the_queues_the_module_acts_on()
        {
            // ChangeStatusDialog: the HCAI number for delivered and adjudicated forms, the lock for adjudicated ones.
            Assert.Equal(HcaiQueue.AdjudicationStart, HcaiStatus.Pending.GetQueue());
            Assert.Equal(HcaiQueue.Submitted, HcaiStatus.PartiallyApproved.GetQueue());
            // HcaiTableLineVm: archive, overwrite reply and sync for adjudicated forms, sync for
            // delivered ones, submit for compliant ones.
            Assert.Equal(HcaiQueue.InvoicesToSubmit, HcaiStatus.NotApproved.GetQueue());
            Assert.Equal(HcaiQueue.PendingInvoices, HcaiStatus.SuccessfullyDelivered.GetQueue());
            Assert.Equal(HcaiQueue.InvoicesToSend, HcaiStatus.HcaiCompliant.GetQueue());
            // Drafts: no forced status change, printed with the Rs templates; the module opens on Adjudicated.
            Assert.Equal(HcaiQueue.Processing, HcaiStatus.Created.GetQueue());
            Assert.Equal(HcaiQueue.Review, HcaiStatus.Draft.GetQueue());
            Assert.Equal(HcaiQueue.Rp, HcaiStatus.DeemedApproved.GetQueue());
        }

        [Fact]
        public void Work_statuses_hold_every_sync_status()
        {
            // xUnit's Subset takes the superset first, so this asserts that every WorkSyncStatuses
            // entry is also in WorkStatuses.
            Assert.Subset(HcaiStatusHelper.WorkStatuses.ToHashSet(), HcaiStatusHelper.WorkSyncStatuses.ToHashSet());
            Assert.DoesNotContain(HcaiStatus.Submitted, HcaiStatusHelper.WorkStatuses);
        }

        [Fact]
        public void Document_types_round_trip_through_their_local_names()
        {
            Assert.Equal("FORM1", DocumentType.AACN.ToLocalString());
            // Parsing ignores case, so "form1" and "Aacn" both give AACN, and AACN's local name is
            // "FORM1".
            Assert.Equal(DocumentType.AACN, "form1".FromString());
            Assert.Equal(DocumentType.AACN, DocumentTypeHelper.FromString("Aacn"));
            // Every type except Form1 must parse back from its own local name.
            foreach (DocumentType t in Enum.GetValues(typeof(DocumentType)))
                if (t != DocumentType.Form1)
                    Assert.Equal(t, t.ToLocalString().FromString());
            Assert.Throws<ArgumentException>(() => "OCF99".FromString());
            // Unknown text throws ArgumentException, and null throws NullReferenceException.
            Assert.Throws<NullReferenceException>(() => ((string)null).FromString());
        }

        [Fact]
        public void Adjuster_response_factory_and_wire_round_trip()
        {
            // The factory also ignores case in the type text, and an unknown type throws a plain
            // Exception that quotes it.
            Assert.IsType<ArOCF21c>(ArBase.MakeAdjusterResponse("ocf21c"));
            Assert.IsType<ArForm1>(ArBase.MakeAdjusterResponse("FORM1"));
            Assert.Equal("Unknown document type 'OCF9'!", Assert.Throws<Exception>(() => ArBase.MakeAdjusterResponse("OCF9")).Message);

            var reply = (ArOCF23)ArBase.MakeAdjusterResponse("OCF23");
            reply.Claimant = new PersonModel { Last_Name = "Lee", Gender = GenderEnum.Male };
            reply.OCF23_OtherGS_LineItem.Add(new OtherGSLineItemAR { PMSGSKey = "2", LineCost = 30.5m });
            // Serializes and deserializes with AbstractCommunicator, checking that the nested
            // claimant and the line-item list survive the trip.
            var back = (ArOCF23)AbstractCommunicator.ObjectFromByteArray(AbstractCommunicator.ObjectToByteArray(reply));
            Assert.Equal("Lee", back.Claimant.Last_Name);
            Assert.Equal(30.5m, back.OCF23_OtherGS_LineItem.Single().LineCost);
        }

        [Fact]
        public void Error_result_finds_login_and_authorization_codes()
        {
            var error = new SubmitResponseOCF { Error = new ErrorResult { Error_HCAI_ErrorType = "Login", Error_ErrorList = { "108:?: bad password" } } };
            Assert.True(error.Error.HasErrors);
            Assert.True(error.Error.IsHcaiLoginError);
            Assert.False(error.Error.IsHcaiAuthorizationError);
            // ToString writes "ErrorType='...'", a newline, then "ErrorList:" followed by each
            // entry after ", ".
            Assert.Equal("ErrorType='Login'" + Environment.NewLine + "ErrorList:, 108:?: bad password", error.Error.ToString());
            // A new ErrorResult with an empty list has no errors.
            Assert.False(new ErrorResult().HasErrors);
        }
    }
}
