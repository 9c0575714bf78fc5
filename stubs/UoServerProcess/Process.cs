// Stands in for the UoServer service process, the clinic's gateway to the HCAI PMS web service (an outside server
// whose web client is not in the repo). It answers the commands that the HCAI module (018) and the online booking
// (019) send, computed from what they carry and kept between calls in HcaiDocuments.txt beside the service: a
// submitted document gets an HCAI number and the status SuccessfullyDelivered; manual status changes, locks and the
// archive flag are kept; status syncs and adjuster responses answer the kept status. The HCAI login that the real
// process reads from the clinic's database is here the setting HcaiAccountDatabases (the databases that have one);
// the facilities come from the setting HcaiFacilities; a message to the clients is logged.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using BaseCommunications.TCP.AbstractLayer;
using NLog;
using Pelterel.HcaiPms.Client.Enums;
using Pelterel.HcaiPms.Client.Models;
using Pelterel.HcaiPms.Client.Models.Uo;
using UniversalCommunications.UniversalTransport;
using UniversalInfrastructure.AbstractLayer;
using UniversalInfrastructure.Communication;
using UniversalInfrastructure.Communication.UoServerProcess;
using UniversalInfrastructure.ConfigurationManagment;

namespace UoServerProcess
{
    public class Process : AbstractServiceProcess
    {
        private readonly Distributor _distributor;

        public Process(string name, ServiceManager serviceManager) : base(name, serviceManager)
        {
            _distributor = new Distributor(serviceManager.UniversalTransportManager, $"The Service Process \"{name}\" is stopped");
            _distributor.Stop();
        }

        public override void Start(Checkpoint checkpoint, int checkpointTimerInterval)
        {
            base.Start(checkpoint, checkpointTimerInterval);
            _distributor.Start();
        }

        public override void Stop()
        {
            base.Stop();
            _distributor.Stop();
        }
    }

    internal class Settings : ConfigurationBase
    {
        public Settings(string exePath) : base(exePath) { }

        [ConfigurationProperty, DefaultValue("")]
        public string HcaiAccountDatabases => GetPropertyValue(() => HcaiAccountDatabases);

        [ConfigurationProperty, DefaultValue("")]
        public string HcaiFacilities => GetPropertyValue(() => HcaiFacilities);

        public static string[] List(string value) => value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray();
    }

    internal class Document
    {
        public string Number;
        public int Status;
        public bool Locked, Archived;
    }

    internal class Distributor : AbstractDataDistributor
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private static readonly string Folder = Path.GetDirectoryName(typeof(Distributor).Assembly.Location);
        private readonly string _file = Path.Combine(Folder, "HcaiDocuments.txt");
        private readonly Settings _settings = new Settings(Path.Combine(Folder, "UniversalService.exe"));
        private readonly Dictionary<(string Db, string Type, long Id), Document> _kept;

        public Distributor(IUniversalTransportManager transportManager, string stoppedErrorMessage)
            : base(transportManager, stoppedErrorMessage)
        {
            _kept = (File.Exists(_file) ? File.ReadAllLines(_file) : new string[0]).Select(line => line.Split('\t')).ToDictionary(
                f => (f[0], f[1], long.Parse(f[2])),
                f => new Document { Number = f[3], Status = int.Parse(f[4]), Locked = bool.Parse(f[5]), Archived = bool.Parse(f[6]) });
            var singles = new[] { typeof(HcaiGetFacilitiesCommand), typeof(HcaiDocumentExistOnHcaiCommand), typeof(HcaiChangeStatusCommand),
                typeof(HcaiLockStatusCommand), typeof(HcaiSendMessage2ClientsCommand) }.Select(type => type.FullName).ToArray();
            var batches = new[] { Batch<HcaiSubmitCommand>(), Batch<HcaiSyncDocCommand>(), Batch<HcaiAdjusterResponseDocCommand>(),
                Batch<HcaiOverwriteReplyDocCommand>(), Batch<HcaiArchiveDocumentCommand>() };
            AliveDataDistributorItems = singles.Select(descriptor => new DataDistributorItem(descriptor, AnswerOne)).Concat(batches).ToArray();
            UnaliveDataDistributorItems = singles.Select(descriptor => new DataDistributorItem(descriptor, UnAliveCommonHandler))
                .Concat(batches.Select(item => new DataDistributorItem(item.Descriptor, Refuse))).ToArray();
        }

        private DataDistributorItem Batch<T>() where T : AbstractUoServerCommand =>
            new DataDistributorItem(typeof(BatchCommand<T>).FullName, AnswerNext<T>);

        private TransferResponseCommand AnswerOne(TransferCommand command)
        {
            var item = AbstractProcessCommunicator.CommandFromByteArray<AbstractUoServerCommand>(command.Data);
            Run(item);
            return Reply(command, item, ChannelBehavior.transmitAndClose);
        }

        // The host asks again for each next item while the answer says transmitAndWait; "close" ends the batch.
        private TransferResponseCommand AnswerNext<T>(TransferCommand command) where T : AbstractUoServerCommand
        {
            var manager = GetCommandBatchManager<T>(command, out _) ?? throw new InvalidOperationException(NotValidBatch);
            if (!(manager.GetNextCommand() is T item))
                return new TransferResponseCommand(command.ChannelId, command.Descriptor, ChannelBehavior.close, null);
            Run(item);
            return Reply(command, item, ChannelBehavior.transmitAndWait);
        }

        private TransferResponseCommand Refuse(TransferCommand command) =>
            new TransferResponseCommand(command.ChannelId, command.Descriptor, ChannelBehavior.close, null, StoppedErrorMessage);

        private static TransferResponseCommand Reply(TransferCommand command, AbstractProcessCommand answer, ChannelBehavior behavior) =>
            new TransferResponseCommand(command.ChannelId, command.Descriptor, behavior, AbstractProcessCommunicator.CommandToByteArray(answer));

        private void Run(AbstractUoServerCommand command)
        {
            var db = new SqlConnectionStringBuilder(command.ConnectionString).InitialCatalog;
            if (command.IsNeedHcaiClient && !Settings.List(_settings.HcaiAccountDatabases).Contains(db, StringComparer.OrdinalIgnoreCase))
            {
                // No HCAI session: each caller finds the login error where it reads its answer; a sync, an adjuster
                // response and an overwrite reply get no answer at all.
                var login = new ErrorResult { Error_CompleteErrorDesc = $"108:?:No HCAI PMS login for the database \"{db}\"" };
                if (command is HcaiSubmitCommand)
                    command.Result = AbstractCommunicator.ObjectToByteArray(new SubmitResponseOCF { Error = login });
                else if (command is HcaiGetFacilitiesCommand)
                    command.Result = AbstractCommunicator.ObjectToByteArray(new FacilitiesResultModel { Error = login });
                else if (command is HcaiDocumentExistOnHcaiCommand)
                    command.ExceptionMessage = login.ToString();
                return;
            }
            lock (_kept)
            {
                command.IsSuccess = true;
                var answer = Answer(command, db);
                if (answer != null)
                    command.Result = AbstractCommunicator.ObjectToByteArray(answer);
                File.WriteAllLines(_file, _kept.Select(p => string.Join("\t", p.Key.Db, p.Key.Type, p.Key.Id, p.Value.Number, p.Value.Status, p.Value.Locked, p.Value.Archived)));
            }
        }

        private object Answer(AbstractUoServerCommand command, string db)
        {
            switch (command)
            {
                case HcaiGetFacilitiesCommand _:
                    return new FacilitiesResultModel
                    {
                        Facilities = Settings.List(_settings.HcaiFacilities)
                            .Select((name, i) => new FacilityLineModel { HCAI_Facility_Registry_ID = i + 1, Facility_Name = name, MakeChequePayableText = name })
                            .ToList()
                    };
                case HcaiSubmitCommand c:
                    var submitted = Keep(db, c.OcfType, c.OcfId);
                    submitted.Number = $"{c.OcfType}-{c.OcfId:D9}";
                    submitted.Status = (int)HcaiStatus.SuccessfullyDelivered;
                    return new SubmitResponseOCF();
                case HcaiChangeStatusCommand c:
                    var changed = Keep(db, c.OcfType, c.OcfId);
                    changed.Status = c.NewStatus;
                    changed.Locked = c.LockStatus;
                    changed.Number = string.IsNullOrEmpty(c.HcaiNumber) ? changed.Number : c.HcaiNumber;
                    return new StatusResponceOcf();
                case HcaiDocumentExistOnHcaiCommand c:
                    c.Exists = _kept.Any(p => p.Key.Db == db && p.Key.Type == c.OcfType && string.Equals(p.Value.Number, c.HcaiNumber, StringComparison.OrdinalIgnoreCase));
                    return null;
                case HcaiSendMessage2ClientsCommand c:
                    Log.Info($"Message to the clients from {c.ComputerName}: {c.Message}");
                    return null;
                case HcaiLockStatusCommand c:
                    return OnKept(c, db, c.OcfType, c.OcfId, d => d.Locked = c.LockStatus, e => new StatusResponceOcf { Error = e });
                case HcaiSyncDocCommand c:
                    return OnKept(c, db, c.OcfType, c.OcfId, d =>
                    {
                        c.NewStatus = d.Locked ? c.OldStatus : d.Status;
                        c.IsChanged = c.NewStatus != c.OldStatus;
                    }, e => new SynchronizeResponceOcf { Error = e });
                case HcaiAdjusterResponseDocCommand c:
                    return OnKept(c, db, c.OcfType, c.OcfId, d => c.NewStatus = d.Locked ? c.OldStatus : d.Status, e => new SynchronizeResponceOcf { Error = e });
                case HcaiOverwriteReplyDocCommand c:
                    return OnKept(c, db, c.OcfType, c.OcfId, d => { }, e => new SynchronizeResponceOcf { Error = e });
                case HcaiArchiveDocumentCommand c:
                    return OnKept(c, db, c.OcfType, c.OcfId, d => d.Archived = c.Archive, e => new SubmitResponseOCF { Error = e });
                default:
                    throw new NotSupportedException(command.GetType().Name);
            }
        }

        private Document Keep(string db, string type, long id) =>
            _kept.TryGetValue((db, type, id), out var document) ? document : _kept[(db, type, id)] = new Document();

        /// <summary>A command on a document that HCAI holds: the change, else the caller's answer with the unknown-document error.</summary>
        private object OnKept(AbstractUoServerCommand command, string db, string type, long id, Action<Document> change, Func<ErrorResult, object> answer)
        {
            if (!_kept.TryGetValue((db, type, id), out var document))
            {
                command.IsSuccess = false;
                return answer(new ErrorResult { Error_CompleteErrorDesc = $"{type} {id} is not a document on HCAI" });
            }
            change(document);
            return answer(null);
        }
    }
}
