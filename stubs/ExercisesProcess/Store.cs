// Stand-in for the Physiotec HEP web API's records (see Process.cs): the accounts kept in Physiotec.xml beside
// the service.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using PhysioTec.Lib.Model;

namespace ExercisesProcess
{
    public class Store
    {
        private static string FilePath => Path.Combine(Path.GetDirectoryName(typeof(Store).Assembly.Location), "Physiotec.xml");
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(Store));

        public List<Account> Accounts { get; set; } = new List<Account>();

        public static Store Load()
        {
            if (!File.Exists(FilePath))
                return new Store();
            using (var stream = File.OpenRead(FilePath))
                return (Store)Serializer.Deserialize(stream);
        }

        public void Save()
        {
            using (var stream = File.Create(FilePath))
                Serializer.Serialize(stream, this);
        }

        public Account For(string entityId, string clmId)
        {
            var account = Accounts.FirstOrDefault(a => a.EntityId == entityId && a.ClmId == clmId);
            if (account == null)
                Accounts.Add(account = new Account { EntityId = entityId, ClmId = clmId });
            return account;
        }
    }

    public class Account
    {
        [XmlAttribute] public string EntityId { get; set; }
        [XmlAttribute] public string ClmId { get; set; }
        public List<PhPerson> Users { get; set; } = new List<PhPerson>();
        public List<string> InactiveUsers { get; set; } = new List<string>();
        public List<PhPerson> Clients { get; set; } = new List<PhPerson>();
        public List<ProgramRecord> Programs { get; set; } = new List<ProgramRecord>();
    }

    public class ProgramRecord
    {
        [XmlAttribute] public string ProgramId { get; set; }
        [XmlAttribute] public string ClientId { get; set; }
        [XmlAttribute] public string UserId { get; set; }
        public PhProgram Details { get; set; }
    }
}
