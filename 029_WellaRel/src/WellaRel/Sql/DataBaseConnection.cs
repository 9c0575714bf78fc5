/*
 * Wraps one SqlConnection that is opened in the constructor and shared by every command. Execute
 * runs statements without results, and ExecQueryData fills a DataTable. Dispose closes and
 * releases the connection, so instances belong in a using block.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace WellaRel.Sql
{
    public class DataBaseConnection: IDisposable
    {
        private readonly SqlConnection _connection;

        public SqlConnection ConnectionDb => _connection;

        public DataBaseConnection(string connectString)
        {
            _connection = new SqlConnection(connectString);
            // Opening here means a bad connection string or an unreachable server throws from the
            // constructor.
            _connection.Open();
        }

        public void Dispose()
        {
            _connection.Close();
            _connection.Dispose();
        }

        public bool Execute(string sql)
        {
            using (var command = new SqlCommand(sql, _connection))
            {
                try
                {
                    // Reopens the connection if something closed it since construction.
                    if (command.Connection.State != ConnectionState.Open)
                    {
                        command.Connection.Open();
                    }
                    command.ExecuteNonQuery();
                    return true;
                }
                catch (Exception)
                {

                    // Execute either returns true or throws; the rethrow keeps the original stack
                    // trace.
                    throw;
                }
            }
        }

        public DataTable ExecQueryData(string strSql)
        {
            using (var command = new SqlCommand(strSql, _connection))
            {
                try
                {
                    var dt = new DataTable();
                    using (var tAdapter = new SqlDataAdapter(command))
                    {
                        // Fill opens the connection itself if it is closed and then leaves it
                        // closed again.
                        tAdapter.Fill(dt);
                    }
                    return dt;
                }
                catch (Exception)
                {

                    throw;
                }
            }
        }
    }
}
