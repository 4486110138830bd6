using System.Configuration;
using System.Data;
using System.Data.OracleClient;
using Xunit;

// The tests share one database, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace beltelio.Tests
{
    /// <summary>
    /// Test data straight into the database the services use, and the SOAP header of the signed-in
    /// test user (user 1, "tester", in the shop organisation CN0101).
    /// </summary>
    internal static class Db
    {
        internal const string UserName = "tester", Password = "secret", UserCode = "TESTER", Shop = "CN0101";

        internal static void Exec(params string[] sql)
        {
            using (var conn = new OracleConnection(ConfigurationManager.AppSettings["oraConnectionString"]))
            {
                conn.Open();
                foreach (string s in sql) new OracleCommand(s, conn).ExecuteNonQuery();
            }
        }

        internal static DataTable Table(string sql)
        {
            var dt = new DataTable();
            new OracleDataAdapter(sql, new OracleConnection(ConfigurationManager.AppSettings["oraConnectionString"])).Fill(dt);
            return dt;
        }

        /// <summary>The header a SOAP client sends; the test user is laid anew with the right password.</summary>
        internal static userValidate Header(string password = Password)
        {
            Exec("delete from ts_popedom.base_user where id=1",
                "delete from ts_popedom.base_organize where id=1",
                "delete from ts_popedom.base_user_organize where userid=1",
                "insert into ts_popedom.base_user values (1,'" + UserCode + "','" + UserName + "',SHA2('" + Password + "',256))",
                "insert into ts_popedom.base_organize values (1,'" + Shop + "',600,'" + Shop + "')",
                "insert into ts_popedom.base_user_organize values (1,1)");
            return new userValidate { UserName = UserName, UserPWD = password };
        }
    }
}
