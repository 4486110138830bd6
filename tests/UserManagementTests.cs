/*
 * Integration tests for the user management service that work against the ts_global tables. Each
 * test first resets its own fixture login through Login, so it can run again on the same data. It
 * then calls service methods and reads the stored row back through Row to check the values column
 * by column. Within a test the steps build on each other: later assertions expect values that
 * earlier calls wrote.
 */
using System;
using System.Data;
using System.Linq;
using BravolorGC.DataAccessFact;
using Xunit;

namespace beltelio.Tests
{
    public class UserManagementTests
    {
        /// <summary>
        /// Each call builds a new service that carries the signed-in header. A test that swaps in a
        /// wrong header changes only its own instance.
        /// </summary>
        private static UserManagement.UserManagement Svc()
        {
            return new UserManagement.UserManagement { userSOAPHeader = Db.Header() };
        }

        /// <summary>Removes a login with its roles and detail; with an id, lays it anew with role 3.</summary>
        private static void Login(string name, int id = 0)
        {
            // Role rows are deleted before the login, because their subquery finds userids through
            // the login row. In the reverse order the subquery would match nothing and the roles
            // would remain.
            Db.Exec("delete from ts_global.ts_global_usr_usersinroles where userid in (select userid from ts_global.ts_global_sys_login where loginname='" + name + "')",
                "delete from ts_global.ts_global_sys_login where loginname='" + name + "'",
                "delete from ts_global.ts_global_dis_infdetail where distributor_id='" + name + "'");
            // With the default id of 0 the name is only cleared. For example, Login("U9007", 9007)
            // also lays login 9007 with status '1', end date 2030-01-01 and role '3'.
            if (id > 0)
                Db.Exec("insert into ts_global.ts_global_sys_login (userid, loginname, status, end_date) values (" + id + ",'" + name + "','1',to_date('2030-01-01 00:00:00','yyyy-mm-dd hh24:mi:ss'))",
                    "insert into ts_global.ts_global_usr_usersinroles values (" + id + ",'3')");
        }

        private static DataRow Row(string sql)
        {
            // SingleOrDefault gives null when no row matches and throws when several do.
            return Db.Table(sql).Rows.Cast<DataRow>().SingleOrDefault();
        }

        [Fact]
        public void AddAndUpdateMemberDetail()
        {
            Login("CN9000004");
            var svc = Svc();
            // All 43 fields start empty and only indices 0, 1, 7, 14 and 35 are set. The check
            // below shows that the blank date field FALLIN_DATE is stored as null.
            string[] add = Enumerable.Repeat("", 43).ToArray();
            add[0] = "CN9000004"; add[1] = "010-1"; add[7] = "2020-01-02 00:00:00"; add[14] = "1980-05-06 00:00:00"; add[35] = "1";
            Assert.Equal("ok", svc.AddUserMsg_new(add));
            DataRow r = Row("select * from ts_global.ts_global_dis_infdetail where distributor_id='CN9000004'");
            Assert.Equal(new object[] { "010-1", new DateTime(2020, 1, 2), DBNull.Value, new DateTime(1980, 5, 6), "1" },
                new[] { r["TELEPHONE"], r["SIGNUP_DATE"], r["FALLIN_DATE"], r["BIRTHDAY"], r["GETCARD"] });
            Assert.NotEqual(DBNull.Value, r["CREATION_DATE"]);

            // The update array has 41 fields and puts the birthday at index 12, not 14.
            // SIGNUP_DATE is left blank here, and the check expects it to become null again.
            string[] upd = Enumerable.Repeat("", 41).ToArray();
            upd[0] = "CN9000004"; upd[1] = "020-2"; upd[12] = "1981-07-08 00:00:00";
            Assert.Equal("ok", svc.UpdateUserMsg_new(upd));
            r = Row("select * from ts_global.ts_global_dis_infdetail where distributor_id='CN9000004'");
            Assert.Equal(new object[] { "020-2", new DateTime(1981, 7, 8), DBNull.Value }, new[] { r["TELEPHONE"], r["BIRTHDAY"], r["SIGNUP_DATE"] });

            // With a wrong header this method throws "Illegal invoke." instead of returning an
            // error string.
            svc.userSOAPHeader = Db.Header("wrong");
            Assert.Equal("Illegal invoke.", Assert.Throws<Exception>(() => svc.AddUserMsg_new(add)).Message);
        }

        [Fact]
        public void AddNewUserWithRoleAndDetail()
        {
            Login("U9005");
            var svc = Svc();
            // The login is passed as "u9005", but the query below looks it up as 'U9005', so the
            // test expects the name to be stored upper-cased.
            Assert.Equal("ok", svc.addNewUser(new[] { "u9005", "pw", "Wang", "1", "M1", Db.Shop, "3" }));
            Assert.Equal("ok", svc.addNewUser_detail(new[] { "U9005", "010-1", "139", "a@b.c", "100000", "Beijing", "tester" }));
            DataRow r = Row("select l.username, l.level_secondid, r.roleid from ts_global.ts_global_sys_login l join ts_global.ts_global_usr_usersinroles r on r.userid=l.userid where l.loginname='U9005'");
            Assert.Equal(new object[] { "Wang", Db.Shop, "3" }, r.ItemArray);
            Assert.Equal("139", Row("select mobile from ts_global.ts_global_dis_infdetail where distributor_id='U9005'")[0]);
        }

        [Fact]
        public void ChangeUserPwdStoresBothPasswords()
        {
            Login("TESTER", 9006);
            Assert.Equal("ok", Svc().changeUserPwd(Db.UserName, Db.Password, "n3w"));
            // Checks both the encrypted value in loginpwd and the sign-in: only the new password
            // should validate afterwards.
            Assert.Equal(new crypt { MaxLength = 3 }.Encrypt("n3w"), Row("select loginpwd from ts_global.ts_global_sys_login where loginname='TESTER'")[0]);
            Assert.True(new userValidate { UserName = Db.UserName, UserPWD = "n3w" }.IsValidUser(""));
            Assert.False(new userValidate { UserName = Db.UserName, UserPWD = Db.Password }.IsValidUser(""));
        }

        [Fact]
        public void ModifyUserAndPopedom()
        {
            Login("U9007", 9007);
            var svc = Svc();
            const string sql = "select status, end_date, modify_by, username, level_secondid, right_group_id from ts_global.ts_global_sys_login where loginname='U9007'";
            // An empty end date keeps 2030-01-01, the literal "null" clears it, and a date string
            // sets it. Take(3) compares status, end_date and modify_by.
            svc.modifyUser("op", "u9007", "0", "");
            Assert.Equal(new object[] { "0", new DateTime(2030, 1, 1), "op" }, Row(sql).ItemArray.Take(3));
            svc.modifyUser("op", "u9007", "1", "null");
            Assert.Equal(DBNull.Value, Row(sql)["END_DATE"]);
            svc.modifyUser("op", "u9007", "1", "2032-03-04 00:00:00");
            Assert.Equal(new DateTime(2032, 3, 4), Row(sql)["END_DATE"]);

            // The padded, lower-case " u9007 " must still match U9007. modify_by stays "op" from
            // the earlier calls, and the role changes to "5".
            Assert.Equal("ok", svc.modifyUser_popedom("2", "M2", "CN0102", "Li", "5", "2031-02-03 00:00:00", " u9007 "));
            Assert.Equal(new object[] { "2", new DateTime(2031, 2, 3), "op", "Li", "CN0102", "2" }, Row(sql).ItemArray);
            Assert.Equal("5", Row("select roleid from ts_global.ts_global_usr_usersinroles where userid=9007")[0]);
        }

        [Fact]
        public void DeleteUserRemovesLoginRolesAndDetail()
        {
            Login("U9008", 9008);
            // Adds a detail row so the delete is checked on all three tables.
            Db.Exec("insert into ts_global.ts_global_dis_infdetail (distributor_id) values ('U9008')");
            Assert.Equal("ok", Svc().deleteUser("U9008"));
            // One query on dual adds up the three counts. "0" means nothing remains, and ToString
            // allows for the numeric type the count comes back as.
            Assert.Equal("0", Row("select (select count(*) from ts_global.ts_global_sys_login where loginname='U9008') + (select count(*) from ts_global.ts_global_usr_usersinroles where userid=9008)"
                + " + (select count(*) from ts_global.ts_global_dis_infdetail where distributor_id='U9008') from dual")[0].ToString());
        }
    }
}
