// Stands in for the data-access library Rsdn.Framework.Data (no registry serves it): its DbManager,
// with the members the code calls, over System.Data.SqlClient.
using System;
using System.Data;
using System.Data.SqlClient;

namespace Rsdn.Framework.Data
{
    public class DbManager : IDisposable
    {
        private static string _connectionString;
        private readonly SqlConnection _connection;
        private SqlCommand _command;

        public DbManager()
        {
            _connection = new SqlConnection(_connectionString);
        }

        /// <summary>
        /// The connection string every DbManager created afterwards uses.
        /// </summary>
        public static void AddConnectionString(string connectionString)
        {
            _connectionString = connectionString;
        }

        public DbManager SetCommand(string commandText)
        {
            return SetCommand(CommandType.Text, commandText);
        }

        public DbManager SetCommand(CommandType commandType, string commandText, params IDbDataParameter[] parameters)
        {
            _command?.Dispose();
            _command = new SqlCommand(commandText, _connection) { CommandType = commandType };
            foreach (var parameter in parameters)
                _command.Parameters.Add(parameter);
            return this;
        }

        public IDbDataParameter Parameter(string parameterName, object value)
        {
            return new SqlParameter(parameterName, value ?? DBNull.Value);
        }

        public DataTable ExecuteDataTable(DataTable dataTable)
        {
            Open();
            using (var reader = _command.ExecuteReader())
                dataTable.Load(reader);
            return dataTable;
        }

        public int ExecuteNonQuery()
        {
            Open();
            return _command.ExecuteNonQuery();
        }

        private void Open()
        {
            if (_connection.State != ConnectionState.Open)
                _connection.Open();
        }

        public void Dispose()
        {
            _command?.Dispose();
            _connection.Dispose();
        }
    }
}
