/*
 * Holds one SQL Server database's server, version, name, size, connection string and backup file.
 * FullName joins server and database with a backslash, so PC\SQLEXPRESS and Sales give
 * PC\SQLEXPRESS\Sales.
 */
using System;
using System.Data.SqlClient;

namespace ElteBex.Api.Model
{
    public class DatabaseInfo
    {
        // =============================================================
        public string ServerName { get; set; }
        public Version SqlVersion { get; set; }

        public string DbName { get; set; }
        public string Description { get; set; }
        public int DbSize { get; set; }

        public string ConnectionString { get; set; }
        public string BackupFileName { get; set; }

        public bool InWork { get; set; }

        // =============================================================
        public string FullName => ServerName + "\\" + DbName;
    }
}
