/*
 * Runs queries against one SQL Server, named at construction, using SQL login credentials passed
 * to each call. Every method opens its own connection and clears LastException first. On any
 * failure it stores the exception there and returns null, so callers check LastException or the
 * null result instead of catching.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace SqlExtensions.MS
{
	public class SqlServer : NotifiedEntity
	{
	    private readonly string _serverName;

		public SqlServer(string srvName)
		{
			_serverName = srvName;
		}

		public string[] GetDataBaseList(string userId, string password, string dbNameSubStr = "")
		{
			LastException = null;
            try
			{
				var tb = new List<string>();
                using (var connection = new SqlConnection($"Data Source={_serverName};Initial Catalog=master;Persist Security Info=True;User ID={userId};Password={password}"))
                {
                    connection.Open();
                    // LIKE '%' + sub + '%' matches names containing the substring, so CPR matches
                    // UniversalCPR, and an empty or null substring matches every database.
                    var command = "SELECT name FROM [master].[sys].[databases] WHERE name like '%' + @dbNameSubStr + '%'";
                    using (var sqlCommand = new SqlCommand(command, connection))
                    {
                        sqlCommand.Parameters.AddWithValue("@dbNameSubStr", dbNameSubStr ?? string.Empty);
                        var sqlDataReader = sqlCommand.ExecuteReader();
                        while (sqlDataReader.Read())
                        {
                            tb.Add(sqlDataReader["name"] as string);
                        }
                        // Returns an empty array, not null, when the query succeeds but no name
                        // matches.
                        return tb.ToArray();
                    }
                }
			}
			catch (Exception ex)
            {
                LastException = ex;
                return null;
			}
		}

        /// <summary>
        /// Connects to the database itself and returns the name of the file whose physical path
        /// contains dbName followed by .mdf. For example, dbName Sales matches a path ending in
        /// Sales.mdf. Returns null when no file matches.
        /// </summary>
        public string GetLogicalFileName(string userId, string password, string dbName)
        {
            LastException = null;
            try
            {
                using (var connection = new SqlConnection($"Data Source={_serverName};Initial Catalog={dbName};Persist Security Info=True;User ID={userId};Password={password}"))
                {
                    connection.Open();
                    var command = "SELECT name FROM [sys].[database_files] WHERE physical_name like '%' + @dbName + '.mdf%'";
                    using (var sqlCommand = new SqlCommand(command, connection))
                    {
                        sqlCommand.Parameters.AddWithValue("@dbName", dbName ?? string.Empty);
                        var result = sqlCommand.ExecuteScalar() as string;
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                LastException = ex;
                return null;
            }
        }

		/// <summary>
		/// Reads the database's state_desc from sys.databases in master. An unknown name gives null
		/// while LastException stays null.
		/// </summary>
		public string GetState(string userId, string password, string dbName)
		{
			LastException = null;
            try
			{
                using (var connection = new SqlConnection($"Data Source={_serverName};Initial Catalog=master;Persist Security Info=True;User ID={userId};Password={password}"))
                {
                    connection.Open();
                    var command = @"SELECT state_desc FROM sys.databases WHERE name=@dbName";
                    using (var sqlCommand = new SqlCommand(command, connection))
                    {
                        sqlCommand.Parameters.AddWithValue("@dbName", dbName ?? string.Empty);
                        var result = sqlCommand.ExecuteScalar() as string;
                        return result;
                    }
				}
			}
			catch (Exception ex)
            {
                LastException = ex;
                return null;
			}
		}

		/// <returns><see langword="null"/> при ошибке</returns>
        public string GetProperty(string userId, string password, string dbName, string propertyName)
		{
			// Clearing LastException here lets callers tell a failure apart from a property that
			// is null or not a string, since the as cast below also turns non-string results such
			// as numbers into null.
			LastException = null;
            try
			{
                using (var connection = new SqlConnection($"Data Source={_serverName};Initial Catalog=master;Persist Security Info=True;User ID={userId};Password={password}"))
                {
                    connection.Open();
                    var command = "SELECT DATABASEPROPERTYEX(@dbName, @propertyName)";
                    using (var sqlCommand = new SqlCommand(command, connection))
                    {
                        sqlCommand.Parameters.AddWithValue("@dbName", dbName ?? string.Empty);
                        sqlCommand.Parameters.AddWithValue("@propertyName", propertyName ?? string.Empty);
                        var result = sqlCommand.ExecuteScalar() as string;
                        return result;
                    }
				}
			}
			catch (Exception ex)
            {
                LastException = ex;
                return null;
			}
		}
	}
}
