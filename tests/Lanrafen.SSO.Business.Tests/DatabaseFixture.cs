/*
 * Rebuilds two SQLite databases once for the whole test assembly by deleting each file and running
 * its SQL script. The SSO database comes from the default connection string and the tenant
 * database from ConstantsHelper.OEPConnectionString. Test parallelization is turned off, so tests
 * use these files one after another.
 */
using Lanrafen.SSO.Business.Helper;
using Microsoft.Data.Sqlite;
using System.Configuration;
using System.IO;
using Xunit;

[assembly: AssemblyFixture(typeof(Lanrafen.SSO.Business.Tests.DatabaseFixture))]
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lanrafen.SSO.Business.Tests
{
    /// <summary>
    /// 用脚本新建两个数据库文件
    /// </summary>
    public class DatabaseFixture
    {
        public DatabaseFixture()
        {
            Create(ConfigurationManager.ConnectionStrings["DefaultConnectionString"].ConnectionString, "SSO.sql");
            Create(ConstantsHelper.OEPConnectionString, "OEP.sql");
        }

        private static void Create(string connectionString, string script)
        {
            // File.Delete does nothing when the file is missing, so the first run also works;
            // deleting it means each run starts from the script and not from rows left by earlier
            // runs.
            File.Delete(new SqliteConnectionStringBuilder(connectionString).DataSource);
            using (var connection = new SqliteConnection(connectionString))
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, script));
                // The whole script runs as one command, and SQLite executes its statements in
                // turn.
                command.ExecuteNonQuery();
            }
        }
    }
}
