// Stand-in for the service's exercises process, which relays the Exercise* commands of 016 (Exercises) to the
// outside Physiotec HEP web API (CommonData.PhysioTecBaseUrl), whose wire format is not in the repo. It keeps the
// users, clients and programs it is sent in Physiotec.xml beside the service (one account per entity id and
// clm_id) and answers each command from them, with the failure texts 016 reads.
using System;
using System.Linq;
using BaseCommunications.TCP.AbstractLayer;
using PhysioTec.Lib.Model;
using UniversalCommunications.UniversalTransport;
using UniversalInfrastructure;
using UniversalInfrastructure.AbstractLayer;
using UniversalInfrastructure.Communication;
using UniversalInfrastructure.Communication.ExercisesProcess;

namespace ExercisesProcess
{
    public class Process : AbstractServiceProcess
    {
        private readonly CommandDistributor _distributor;

        public Process(string name, ServiceManager serviceManager) : base(name, serviceManager)
        {
            _distributor = new CommandDistributor(serviceManager.UniversalTransportManager, $"The Service Process \"{Name}\" is stopped");
            _distributor.Stop();
        }

        public override void Start(Checkpoint checkpoint, int checkpointInterval)
        {
            base.Start(checkpoint, checkpointInterval);
            _distributor.Start();
        }

        public override void Stop()
        {
            base.Stop();
            _distributor.Stop();
        }

        /// <summary>
        /// One handler per command type; the answer is the command itself with IsSuccess and its result set,
        /// or with ExceptionMessage when it failed.
        /// </summary>
        internal class CommandDistributor : AbstractDataDistributor
        {
            private static readonly object StoreLock = new object();

            public CommandDistributor(IUniversalTransportManager transportManager, string stoppedErrorMessage)
                : base(transportManager, stoppedErrorMessage)
            {
                var handlers = new (Type type, Action<AbstractExerciseCommand, Account> run)[]
                {
                    (typeof(ExerciseGetUsersCommand), (c, a) => ((ExerciseGetUsersCommand)c).Result = Bytes(a.Users.ToArray())),
                    (typeof(ExerciseGetClientsAllCommand), (c, a) => ((ExerciseGetClientsAllCommand)c).Result = Bytes(a.Clients.ToArray())),
                    (typeof(ExerciseGetClientCommand), (c, a) => GetClient((ExerciseGetClientCommand)c, a)),
                    (typeof(ExerciseAddClientCommand), (c, a) => AddClient((ExerciseAddClientCommand)c, a)),
                    (typeof(ExerciseModifyClientCommand), (c, a) => ModifyClient((ExerciseModifyClientCommand)c, a)),
                    (typeof(ExerciseAddUserCommand), (c, a) => AddUser((ExerciseAddUserCommand)c, a)),
                    (typeof(ExerciseModifyUserCommand), (c, a) => ModifyUser((ExerciseModifyUserCommand)c, a)),
                    (typeof(ExerciseChangeActivityUserCommand), (c, a) => ChangeActivityUser((ExerciseChangeActivityUserCommand)c, a)),
                    (typeof(ExerciseAddProgramCommand), (c, a) => AddProgram((ExerciseAddProgramCommand)c, a)),
                    (typeof(ExerciseGetProgramDetailsCommand), (c, a) => GetProgramDetails((ExerciseGetProgramDetailsCommand)c, a)),
                    // The real process refreshes the clinic's program list from the web API; here every program is current.
                    (typeof(ExerciseGetProgramsCommand), (c, a) => { })
                };
                AliveDataDistributorItems = Array.ConvertAll(handlers, h => new DataDistributorItem(h.type.FullName, command => Answer(command, h.run)));
                UnaliveDataDistributorItems = Array.ConvertAll(handlers, h => new DataDistributorItem(h.type.FullName, UnAliveCommonHandler));
            }

            private static TransferResponseCommand Answer(TransferCommand transfer, Action<AbstractExerciseCommand, Account> run)
            {
                var command = AbstractProcessCommunicator.CommandFromByteArray<AbstractExerciseCommand>(transfer.Data);
                try
                {
                    if (string.IsNullOrEmpty(command.EntityId) || string.IsNullOrEmpty(command.ClmId))
                        throw new UnauthorizedAccessException("Unauthorized access");
                    lock (StoreLock)
                    {
                        var store = Store.Load();
                        run(command, store.For(command.EntityId, command.ClmId));
                        store.Save();
                    }
                    command.IsSuccess = true;
                }
                catch (Exception ex)
                {
                    command.ExceptionMessage = ex.Message;
                }
                return new TransferResponseCommand(transfer.ChannelId, transfer.Descriptor, ChannelBehavior.transmitAndClose,
                    AbstractCommunicator.ObjectToByteArray(command));
            }

            private static byte[] Bytes(object value) => AbstractCommunicator.ObjectToByteArray(value);

            private static PhPerson Find(System.Collections.Generic.List<PhPerson> people, string id, string kind) =>
                people.FirstOrDefault(p => p.Id == id) ?? throw new InvalidOperationException($"Unknown {kind} id {id}");

            private static void Add(System.Collections.Generic.List<PhPerson> people, string id, string kind, string first, string last, string email, string locale)
            {
                if (string.IsNullOrEmpty(id) || people.Any(p => p.Id == id))
                    throw new InvalidOperationException($"The {kind} id '{id}' is empty or taken");
                people.Add(new PhPerson { Id = id, Firstname = first, Lastname = last, Email = email, Locale = locale });
            }

            private static void Set(PhPerson person, string first, string last, string email, string locale)
            {
                person.Firstname = first;
                person.Lastname = last;
                person.Email = email;
                person.Locale = locale;
            }

            private static void GetClient(ExerciseGetClientCommand command, Account account)
            {
                // A client not yet registered is no error: 016 then adds it.
                var client = account.Clients.FirstOrDefault(p => p.Id == command.ClientId);
                command.Result = client == null ? null : Bytes(client);
            }

            private static void AddClient(ExerciseAddClientCommand c, Account account) =>
                Add(account.Clients, c.ClientId, "client", c.FirstName, c.LastName, c.Email, c.Locale);

            private static void ModifyClient(ExerciseModifyClientCommand c, Account account) =>
                Set(Find(account.Clients, c.ClientId, "client"), c.FirstName, c.LastName, c.Email, c.Locale);

            private static void AddUser(ExerciseAddUserCommand c, Account account) =>
                Add(account.Users, c.UserId, "user", c.FirstName, c.LastName, c.Email, c.Locale);

            private static void ModifyUser(ExerciseModifyUserCommand c, Account account) =>
                Set(Find(account.Users, c.UserId, "user"), c.FirstName, c.LastName, c.Email, c.Locale);

            private static void ChangeActivityUser(ExerciseChangeActivityUserCommand c, Account account)
            {
                Find(account.Users, c.UserId, "user");
                account.InactiveUsers.Remove(c.UserId);
                if (!c.ActivityNew)
                    account.InactiveUsers.Add(c.UserId);
            }

            private static void AddProgram(ExerciseAddProgramCommand c, Account account)
            {
                Find(account.Clients, c.ClientId, "client");
                if (account.InactiveUsers.Contains(Find(account.Users, c.UserId, "user").Id))
                    throw new InvalidOperationException($"The user {c.UserId} is not active");
                if (string.IsNullOrWhiteSpace(c.ProgramName) || string.IsNullOrEmpty(c.ProgramId) || account.Programs.Any(p => p.ProgramId == c.ProgramId))
                    throw new InvalidOperationException($"The program '{c.ProgramId}' has no name or exists");
                account.Programs.Add(new ProgramRecord
                {
                    ProgramId = c.ProgramId,
                    ClientId = c.ClientId,
                    UserId = c.UserId,
                    Details = new PhProgram { IdProgram = account.Programs.Select(p => p.Details.IdProgram).DefaultIfEmpty().Max() + 1, CreationDate = DateTime.Now, Title = c.ProgramName }
                });
            }

            private static void GetProgramDetails(ExerciseGetProgramDetailsCommand c, Account account) =>
                c.Result = Bytes((account.Programs.FirstOrDefault(p => p.ProgramId == c.ProgramId)
                    ?? throw new InvalidOperationException("Unknown program id " + c.ProgramId)).Details);
        }
    }
}
