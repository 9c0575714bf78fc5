using System;
using System.Data.SqlClient;
using UniversalCommunications.Notifications;

namespace GeneralLogInfrastructure
{
    /// <summary>
    /// Writes the general (audit) log rows of one user into the eGeneralLog table, and tells the
    /// audit-trail listeners over the notification channel that the log changed.
    /// </summary>
    public class GeneralLogManager : IDisposable
    {
        public enum LogCategories
        {
            None, Add, Edit, Delete, ReActivate, Restore, Review, PollRequest,
            AddNew, Administration, Change, Create, Modified, SIGN, Success, TableOfContent, UserAction, Warning, eClaim, eClaimInfo, SIGN_IN_OUT
        }

        public const string LogObjectId = "eGeneralLog";
        private readonly string _userName;
        private readonly string _connectionString;

        /// <summary>
        /// Listener on the service's notification host (port 48661) of the given machine.
        /// </summary>
        public ModificationListener ModificationListener { get; }

        public GeneralLogManager(string userName, string connectionString, string serviceMachineName, int notificationPort = 48661)
        {
            _userName = userName;
            _connectionString = connectionString;
            ModificationListener = new ModificationListener(serviceMachineName, notificationPort, 2000, 0);
        }

        /// <summary>
        /// Adds one row; with notify the listeners of the log are told. Errors are returned, not thrown.
        /// </summary>
        public Exception AddItemToLog(string record, string recordId, LogCategories category, string module, string description, bool notify = true)
        {
            try
            {
                using (var connection = new SqlConnection(_connectionString))
                using (var command = new SqlCommand("INSERT INTO eGeneralLog (UserName, Record, RecordId, Category, EventName, Module, Description, EventDate) " +
                                                    "VALUES (@UserName, @Record, @RecordId, @Category, @EventName, @Module, @Description, @EventDate)", connection))
                {
                    command.Parameters.AddWithValue("@UserName", (object)_userName ?? DBNull.Value);
                    command.Parameters.AddWithValue("@Record", (object)record ?? DBNull.Value);
                    command.Parameters.AddWithValue("@RecordId", (object)recordId ?? DBNull.Value);
                    command.Parameters.AddWithValue("@Category", (int)category);
                    command.Parameters.AddWithValue("@EventName", category.ToString());
                    command.Parameters.AddWithValue("@Module", (object)module ?? DBNull.Value);
                    command.Parameters.AddWithValue("@Description", (object)description ?? DBNull.Value);
                    command.Parameters.AddWithValue("@EventDate", DateTime.Now);
                    connection.Open();
                    command.ExecuteNonQuery();
                }
                return notify ? ModificationListener.Notify(LogObjectId, LogObjectId, Environment.MachineName, _userName, LogObjectId) : null;
            }
            catch (Exception ex)
            {
                return ex;
            }
        }

        public void Dispose() => ModificationListener.StopListening();
    }
}
