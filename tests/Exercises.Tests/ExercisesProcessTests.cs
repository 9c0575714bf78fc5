/*
 * Drives the exercise-programme commands through a running service over the local transport and
 * checks the answers each command returns. ServiceFixture starts the service once for every test
 * in the Service collection and stops it after the last one. Each test builds commands with
 * Command, which fills the constructor arguments from _connData, sends them with Send and decodes
 * byte-array results with Read. The tests add a user before its clients and a client before its
 * programmes.
 */
using System;
using System.Linq;
using BaseCommunications.TCP.AbstractLayer;
using Exercises.Uo.Models;
using Exercises.Uo.Resources;
using PhysioTec.Lib.Model;
using Tests.Shared;
using UniversalInfrastructure.AbstractLayer;
using UniversalInfrastructure.Communication.ExercisesProcess;
using Veldenia.Models;
using Xunit;

namespace Exercises.Tests
{
    public sealed class ServiceFixture : IDisposable
    {
        private readonly RunningService _service = new RunningService();

        /// <summary>
        /// The constructor blocks until the service named Exercises is reported running, so the
        /// tests don't start sending before it runs.
        /// </summary>
        public ServiceFixture() => _service.WaitForRunning("Exercises");

        public void Dispose() => _service.Dispose();
    }

    [CollectionDefinition("Service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture> { }

    /// <summary>
    /// 016's exercise jobs against the service started as its Program does. CommonData.PhysioTecGET/PUT need WPF
    /// (MainWindow's wait indicator, the application dispatcher), which doesn't load under Mono: the commands are
    /// built here as 016's helpers and view models build them (its PhysiotecSettings, its Language2Locale) and go
    /// through the same call those helpers make; the results are read as they read them.
    /// </summary>
    [Collection("Service")]
    public class ExercisesProcessTests
    {
        private const string UserName = "admin", ConnectionString = "Data Source=localhost;Initial Catalog=UniversalCPR";

        // A clinic of its own per test, so the kept records of other tests and runs don't count.
        private readonly PhysiotecSettings _connData = new PhysiotecSettings
        {
            EntityId = CommonData.DefaultEntityId, ClmId = Guid.NewGuid().ToString("N"), PhysiotecApiType = (int)PhysiotecApiTypeEnum.HEP_API_Type
        };

        /// <summary>
        /// The answer comes back as the same command type, with IsSuccess, ExceptionMessage and
        /// Result filled in by the service.
        /// </summary>
        private static T Send<T>(T command) where T : AbstractExerciseCommand =>
            (T)AbstractProcessCommunicator.SendCommandToUniversalTransport<AbstractExerciseCommand>(command, "127.0.0.1", 48655, 300000);

        /// <summary>
        /// The as cast turns a result of another type into null instead of an exception.
        /// </summary>
        private static T Read<T>(byte[] result) where T : class => AbstractCommunicator.ObjectFromByteArray(result) as T;

        /// <summary>
        /// The arguments go in the constructor's order: entity, clinic, API type, user, connection
        /// string and action; an entityId of "" replaces the default entity, which the failure test
        /// uses to be refused.
        /// </summary>
        private T Command<T>(string entityId = null) where T : AbstractExerciseCommand =>
            (T)Activator.CreateInstance(typeof(T), entityId ?? _connData.EntityId, _connData.ClmId, _connData.PhysiotecApiType, UserName, ConnectionString, AbstractProcessCommand.Actions.none);

        private void AddUser(string userId)
        {
            var add = Command<ExerciseAddUserCommand>();
            (add.UserId, add.FirstName, add.LastName, add.Locale, add.Email) = (userId, "Ann", "Lee", CommonData.Language2Locale("English"), "ann@clinic.example");
            Assert.True(Send(add).IsSuccess);
        }

        private void AddClient(string userId, string clientId)
        {
            var add = Command<ExerciseAddClientCommand>();
            (add.UserId, add.ClientId, add.FirstName, add.LastName, add.Locale, add.Email) = (userId, clientId, "Bob", "Ray", CommonData.Language2Locale(""), "bob@mail.example");
            Assert.True(Send(add).IsSuccess);
        }

        private ExerciseAddProgramCommand AddProgram(string userId, string clientId, string programId)
        {
            var add = Command<ExerciseAddProgramCommand>();
            (add.UserId, add.ClientId, add.ProgramName, add.ProgramId) = (userId, clientId, "Knee rehab", programId);
            return Send(add);
        }

        [Fact]
        public void ClinicianAccountsAreAddedChangedAndListed()
        {
            AddUser("u1");
            var modify = Command<ExerciseModifyUserCommand>();
            (modify.UserId, modify.FirstName, modify.LastName, modify.Locale, modify.Email) = ("u1", "Ann", "Park", CommonData.Language2Locale("French"), "ann@clinic.example");
            Assert.True(Send(modify).IsSuccess);

            var users = Read<PhPerson[]>(Send(Command<ExerciseGetUsersCommand>()).Result);

            var user = Assert.Single(users);
            // The locale set from French is read back as fr-CA, and with a fresh clinic per test,
            // u1 is the only user.
            Assert.Equal(("u1", "Park", "fr-CA"), (user.Id, user.Lastname, user.Locale));
        }

        [Fact]
        public void ClientsAreAddedOnceUnknownAndThenChangedAndListed()
        {
            AddUser("u1");
            var get = Command<ExerciseGetClientCommand>();
            get.ClientId = "17";
            var unknown = Send(get);
            // Asking for a client not yet added is not an error: the answer has no exception text
            // and no result.
            Assert.Null(unknown.ExceptionMessage);
            Assert.Null(unknown.Result);

            AddClient("u1", "17");
            var modify = Command<ExerciseModifyClientCommand>();
            (modify.UserId, modify.ClientId, modify.FirstName, modify.LastName, modify.Locale, modify.Email) = ("u1", "17", "Robert", "Ray", "es-US", "bob@mail.example");
            Assert.True(Send(modify).IsSuccess);

            Assert.Equal("Robert", Read<PhPerson>(Send(get).Result).Firstname);
            Assert.Equal(new[] { "17" }, Read<PhPerson[]>(Send(Command<ExerciseGetClientsAllCommand>()).Result).Select(c => c.Id));
        }

        [Fact]
        public void ProgramIsCreatedForAClientAndItsDetailsRead()
        {
            AddUser("u1");
            AddClient("u1", "17");

            // Two programmes for one client are added in turn, each with its own ProgramId.
            Assert.True(AddProgram("u1", "17", "42-1").IsSuccess);
            Assert.True(AddProgram("u1", "17", "42-2").IsSuccess);
            var details = Command<ExerciseGetProgramDetailsCommand>();
            details.ProgramId = "42-2";
            var answer = Send(details);
            var programs = Command<ExerciseGetProgramsCommand>();
            // This command carries a DbName besides the connection data, and only its success is
            // checked.
            programs.DbName = "UniversalCPR";

            Assert.True(answer.IsSuccess);
            var program = Read<PhProgram>(answer.Result);
            // The details read back are those of the second programme added, 42-2.
            Assert.Equal((2L, "Knee rehab"), (program.IdProgram, program.Title));
            Assert.True(Send(programs).IsSuccess);
        }

        [Fact]
        public void FailuresAreAnsweredWithTheTextsTheProgramReads()
        {
            AddUser("u1");
            AddClient("u1", "17");
            var details = Command<ExerciseGetProgramDetailsCommand>();
            details.ProgramId = "42-9";
            var deactivate = Command<ExerciseChangeActivityUserCommand>();
            (deactivate.UserId, deactivate.ActivityNew) = ("u1", false);

            // Each failure comes back as ExceptionMessage in the answer rather than as an
            // exception thrown here.
            Assert.StartsWith("Unauthorized access", Send(Command<ExerciseGetUsersCommand>("")).ExceptionMessage);
            Assert.Contains("Unknown program id", Send(details).ExceptionMessage);
            var unknownClient = AddProgram("u1", "99", "99-1");
            Assert.False(unknownClient.IsSuccess);
            Assert.Contains("Unknown client id", unknownClient.ExceptionMessage);
            Assert.True(Send(deactivate).IsSuccess);
            // After u1 is deactivated, even its known client 17 can get no new programme.
            Assert.False(AddProgram("u1", "17", "42-1").IsSuccess);
        }
    }
}
