/*
 * Runs one sample flow against SQLite: it creates each database from its script if the file is
 * absent, registers the user named by the first argument, auto-logs in the third-party account
 * named by the second, then asks whether that login's UserId is signed in to the app system. The
 * last step needs the login's UserId, so the order must stay, and with fewer than two arguments
 * indexing args throws IndexOutOfRangeException.
 */
using Lanrafen.SSO.Business;
using Lanrafen.SSO.Business.Helper;
using Lanrafen.SSO.Contract.DataContracts;
using Microsoft.Data.Sqlite;
using MyBasicLib;
using System;
using System.Configuration;
using System.IO;

namespace Lanrafen.SSO.Example
{
    /// <summary>
    /// 示例：注册用户，第三方账号登录网站，再查询是否已登录校务平台
    /// 用法：dotnet run --project example -- 用户名 第三方账号
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            // Both databases must exist before any service call; an existing file is left as is,
            // so a rerun does not reset its data.
            CreateIfMissing(ConfigurationManager.ConnectionStrings["DefaultConnectionString"].ConnectionString, "SSO.sql");
            CreateIfMissing(ConstantsHelper.OEPConnectionString, "OEP.sql");

            bool registered = new RegisterService().Post(new RegisterData { UserName = args[0], FirstPassword = "password" });
            Console.WriteLine("Register {0}: {1}", args[0], registered);

            LoginResultData login = new ThirdAccountService().AutoLogin(new ThirdAccountData
            {
                AppId = ConstantsHelper.DefaultStageWebSystemId.ObjectToGuid(),
                ThirdAccountUniqueIdentifier = args[1],
                ThirdAccountType = "tenant.qq",
                UserName = args[1],
                Password = "password"
            });
            Console.WriteLine("AutoLogin {0}: {1}, user {2}", args[1], login.LoginResult, login.UserId);

            bool signedIn = new UserService().Get(ConstantsHelper.DefaultStageAppSystemId.ObjectToGuid(), login.UserId);
            Console.WriteLine("Signed in to the app system: {0}", signedIn);
        }

        /// <summary>
        /// Existence is judged by the connection string's DataSource path; opening the connection
        /// creates the file, and the whole script, read from the executable's folder, runs as one
        /// command.
        /// </summary>
        private static void CreateIfMissing(string connectionString, string script)
        {
            if (!File.Exists(new SqliteConnectionStringBuilder(connectionString).DataSource))
            {
                using (var connection = new SqliteConnection(connectionString))
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, script));
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
