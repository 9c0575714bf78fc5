/*
 * Lists the matching databases on a server together with their data-file sizes, sets up a server
 * login with broad server rights that owns a chosen database, and disconnects every session from a
 * database by taking it offline and back online. Each method opens its own SqlConnection in a
 * using block, so the calls share no state. GetDbList fills DatabaseInfo objects whose
 * ConnectionString uses the uouser login, and DropAllConnections later redirects that string to
 * master. CreateUser and the per-database size lookup send failures only to the optional log
 * callback. DropAllConnections reports failure through the errors list and its bool result, while
 * GetDbList lets connection and query failures propagate to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using ElteBex.Api.Model;
using ElteBex.Api.Utils;
using static ElteBex.Api.Visual.Delegates;

namespace ElteBex.Api.DbWork
{
    // все что имеет отношение к впринципе DB
    public static class Common
    {
        /// <summary>
        /// Connects to master with integrated security when user is null or empty, otherwise with
        /// that SQL login. It then runs one batch in order: create the login if absent, grant
        /// server permissions, switch to the target database, drop any existing SQL user named
        /// uouser, and make the login the database owner. Schemas owned by that user are first
        /// moved to dbo, because a user that owns a schema cannot be dropped. The ownership change
        /// is skipped when a principal in the database is already mapped to the login's sid, for
        /// example when it already owns the database as dbo.
        /// </summary>
        public static void CreateUser(string user, string pass, string srvName, DatabaseInfo database, Add2Log cbAdd2Log = null)
        {
            var masterConnectionString = string.IsNullOrEmpty(user) ? 
                "SERVER=" + srvName + ";Database=Master;Integrated Security=SSPI" :
                "SERVER=" + srvName + ";Database=Master;User ID=" + user + ";Password=" + pass;

            // Doubling "]" keeps the name valid inside the [ ] delimiters used by USE and ALTER
            // AUTHORIZATION, so a]b becomes [a]]b]. A null DbName becomes an empty name.
            var dbName = (database.DbName ?? "").Replace("]", "]]");

            // GRANT UNSAFE ASSEMBLY runs only when the @@VERSION text contains 2017. All other
            // grants run on every server version.
            var sqlScript = 
                                @" IF NOT EXISTS (SELECT * FROM sys.server_principals WHERE name = N'uouser')
        CREATE LOGIN [uouser] WITH PASSWORD=N'<password>', DEFAULT_DATABASE=[master], DEFAULT_LANGUAGE=[us_english], CHECK_EXPIRATION=OFF, CHECK_POLICY=OFF

    GRANT ADMINISTER BULK OPERATIONS TO [uouser]
    GRANT ALTER ANY CONNECTION TO [uouser]
    GRANT ALTER ANY CREDENTIAL TO [uouser]
    GRANT ALTER ANY DATABASE TO [uouser]
    GRANT ALTER ANY ENDPOINT TO [uouser]
    GRANT ALTER ANY EVENT NOTIFICATION TO [uouser]
    GRANT ALTER ANY LOGIN TO [uouser]
    GRANT ALTER RESOURCES TO [uouser]
    GRANT ALTER SERVER STATE TO [uouser]
    GRANT ALTER SETTINGS TO [uouser]
    GRANT ALTER TRACE TO [uouser]
    GRANT AUTHENTICATE SERVER TO [uouser]
    GRANT CONNECT SQL TO [uouser]
    GRANT CONTROL SERVER TO [uouser]
    GRANT CREATE ANY DATABASE TO [uouser]
    GRANT CREATE DDL EVENT NOTIFICATION TO [uouser]
    GRANT CREATE ENDPOINT TO [uouser]
    GRANT CREATE TRACE EVENT NOTIFICATION TO [uouser]
    GRANT EXTERNAL ACCESS ASSEMBLY TO [uouser]
    IF @@VERSION like '%2017%'
      GRANT UNSAFE ASSEMBLY TO [uouser]
    GRANT VIEW ANY DATABASE TO [uouser]
    GRANT VIEW SERVER STATE TO [uouser]

    USE [" + dbName + @"]

    -- remove database_principal
    if exists(select * from sys.database_principals where [type]='S' and name = N'uouser')
    begin
      declare @tbl table(name sysname);
      insert @tbl (name)
      select T1.name
        from sys.schemas T1 join
             sys.database_principals T2 on T2.principal_id = T1.principal_id
        where T2.type = 'S' and T2.name = 'uouser'

      declare @name sysname;
      declare curTemp cursor local for select name from @tbl;
      open curTemp;
      --circle
      fetch next from curTemp into @name;
      while @@FETCH_STATUS = 0 begin
        EXEC('ALTER AUTHORIZATION ON SCHEMA::' + @name + ' TO dbo');
        fetch next from curTemp into @name;
      end;
      close curTemp; deallocate curTemp;

      DROP USER uouser;
    end;

    -- set owner
    IF NOT EXISTS (SELECT T1.principal_id FROM sys.database_principals T1 join sys.server_principals T2 on T2.sid = T1.sid WHERE T2.name = N'uouser')
       ALTER AUTHORIZATION ON DATABASE::[" + dbName + @"] TO [uouser];";

            using (var con = new SqlConnection(masterConnectionString))
            {
                try
                {
                    con.Open();
                    using (var sqlcom = con.CreateCommand())
                    {
                        sqlcom.CommandText = sqlScript;
                        // Raises the timeout from the default 30 seconds to 300, so the whole
                        // batch, including the schema loop, can finish.
                        sqlcom.CommandTimeout = 300;
                        sqlcom.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    // The method returns normally whether or not the batch failed, so this log
                    // line, written only when a callback was given, is the only trace of a
                    // failure.
                    if (cbAdd2Log != null) cbAdd2Log(string.Format("CreateUser. srvName={0}, DbName={1}. Error: {2}", srvName, database.DbName, UpdateUtils.InnerMessage(ex)), false);
                }
            }
        }

        /// <summary>
        /// Builds the master connection string by replacing the database name in the stored string
        /// with Master. For example, "Server=s;Database=UniversalX;..." becomes
        /// "Server=s;Database=Master;...". The connection has to be outside the target database,
        /// because that database is taken offline.
        /// </summary>
        public static bool DropAllConnections(DatabaseInfo databaseInfo, List<string> errors)
        {
            string masterConnectionString = databaseInfo.ConnectionString.Replace(databaseInfo.DbName ?? "", "Master");

            // https://www.mssqltips.com/sqlservertip/1864/how-to-restore-sql-server-database-when-there-are-active-connections/

            var dbName = (databaseInfo.DbName ?? "").Replace("]", "]]");

            // SET OFFLINE WITH ROLLBACK IMMEDIATE rolls back open transactions and ends every
            // other session. SET ONLINE then makes the database usable again, now with no
            // connections.
            var sqlScript = @"ALTER DATABASE [" + dbName + @"] 
                SET OFFLINE WITH ROLLBACK IMMEDIATE
                ALTER DATABASE [" + dbName + @"]
                SET ONLINE";

            using (var con = new SqlConnection(masterConnectionString))
            {
                try
                {
                    con.Open();
                    using (var sqlcom = con.CreateCommand())
                    {
                        sqlcom.CommandText = sqlScript;
                        sqlcom.CommandTimeout = 300;
                        sqlcom.ExecuteNonQuery();
                    }
                    // True is returned only after both ALTER statements have completed.
                    return true;
                }
                catch (Exception ex)
                {
                    // Any failure, including a failed Open, is turned into one message naming
                    // server and database, and the method returns false instead of throwing.
                    errors.Add("SQL users failed to disconnect [" + databaseInfo.ServerName + "]\\[" + databaseInfo.DbName + "]: " + UpdateUtils.InnerMessage(ex));
                    return false;
                }
            }
        }

        /// <summary>
        /// The LIKE prefix depends on allLike: "Universal%" with allLike set, otherwise
        /// "UniversalCPR%", so the wider pattern also covers the narrower one. The left join and
        /// the data_space_id filter keep files in the primary filegroup, and isnull keeps databases
        /// that have no file rows. Each resulting row becomes its own entry. Size is in 8 KB pages
        /// converted with integer division: 25600 pages gives 25600*8/1024 = 200 MB, while anything
        /// under 128 pages gives 0.
        /// </summary>
        public static List<DatabaseInfo> GetDbList(string serverName, string user, string pass, bool allLike, Add2Log cbAdd2Log = null)
        {
            var dbList = new List<DatabaseInfo>();

            var masterConnectionString = string.IsNullOrEmpty(user) ? string.Format("Server={0};Database=Master;Integrated Security=SSPI", serverName) : 
                string.Format("Server={0};Database=Master;User ID={1};Password={2}", serverName, user, pass);

            using (var masterConnection = new SqlConnection(masterConnectionString))
            {
                masterConnection.Open();

                var versionCommand = masterConnection.CreateCommand();
                versionCommand.CommandText = "SELECT SERVERPROPERTY('productversion')";
                // The productversion text, such as "12.0.5223.6", becomes a Version. CheckDbServer
                // later compares its Major part.
                var sqlVersion = Version.Parse((string)versionCommand.ExecuteScalar());

                string comm = @"SELECT d.name as dbname, isnull(mf.name, d.name) as logicalname, isnull((mf.size*8)/1024, 0) as SizeMB
                          FROM sys.databases d left join
                               sys.master_files mf on mf.database_id=d.database_id
                          where (d.name like '" + (allLike ? "Universal" : "UniversalCPR") + @"%')
                            and isnull(mf.data_space_id,1)=1";

                var command = masterConnection.CreateCommand();
                command.CommandText = comm;
                command.CommandTimeout = 60;
                var dataTable = new DataTable("DBS");
                using (var d = new SqlDataAdapter(command))
                {
                    d.Fill(dataTable);
                    foreach (var row in dataTable.Rows.OfType<DataRow>())
                    {
                        var dbInfo = new DatabaseInfo
                                        {
                                            DbName = row["dbname"].ToString(),
                                            Description = row["logicalname"].ToString(),
                                            DbSize = int.Parse(row["SizeMB"].ToString()),
                                            ServerName = serverName,
                                            SqlVersion = sqlVersion
                                        };

                        // Every entry gets a connection string for the fixed uouser login, so the
                        // size fallback below and later callers depend on that login existing on
                        // the server.
                        dbInfo.ConnectionString = string.Format("Server={0};Database={1};User ID=uouser;Password=<password>", serverName, dbInfo.DbName);

                        // A size of 0 means either that there was no master_files row or that the
                        // file is under 1 MB. The real size is then read from inside the database
                        // itself.
                        if (dbInfo.DbSize == 0)
                        {
                            // необходимо подсчитать фактический размер БД потому, что нулевой выдалась
                            using (var con = new SqlConnection(dbInfo.ConnectionString))
                            {
                                try
                                {
                                    con.Open();
                                    var filesCommand = con.CreateCommand();
                                    filesCommand.CommandText = "select name, isnull((size*8)/1024, 0) as SizeMB from sys.database_files where type=0";
                                    var filesTable = new DataTable("DbInfo");
                                    var da = new SqlDataAdapter(filesCommand);
                                    da.Fill(filesTable);
                                    // Only the first row-data file (type 0) is used for the size
                                    // and description.
                                    var fileRow = filesTable.Rows.OfType<DataRow>().FirstOrDefault();
                                    if (fileRow != null)
                                    {
                                        dbInfo.DbSize = int.Parse(fileRow["SizeMB"].ToString());
                                        dbInfo.Description = fileRow["name"].ToString();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failed lookup is only logged. The entry is still added
                                    // below with size 0 and its original description.
                                    if (cbAdd2Log != null) cbAdd2Log(UpdateUtils.InnerMessage(ex), false);
                                }
                            }
                        }
                        dbList.Add(dbInfo);
                    }
                }
            }
            return dbList;
        }
    }
}
