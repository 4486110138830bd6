/*
 * Tests DistributionManagement's change methods. Svc resets one member to the name "Old" in shop
 * CN0101 and clears its change log. Each test first shows that a wrong password throws and leaves
 * the row as it was. It then makes the change with the right password and checks both the new
 * value and the logged change.
 */
using System.Data;
using Xunit;

namespace beltelio.Tests
{
    public class DistributionManagementTests
    {
        /// <summary>
        /// Takes the first log row for the member and item. If nothing was logged, Rows[0] throws,
        /// so this fails the test. It also requires the service to have filled change_date.
        /// </summary>
        static DataRow Change(string id, string item)
        {
            DataRow r = Db.Table("select * from ts_global.ts_global_dis_changelog where distributor_id='" + id + "' and change_item='" + item + "'").Rows[0];
            Assert.NotEqual(System.DBNull.Value, r["change_date"]);
            return r;
        }

        static DistributionManagement Svc(string id)
        {
            Db.Exec("delete from ts_global.ts_global_dis_changelog where distributor_id='" + id + "'",
                "delete from ts_global.ts_global_dis_infmaster where distributor_id='" + id + "'",
                "insert into ts_global.ts_global_dis_infmaster (distributor_id,distributor_name,shop_id) values ('" + id + "','Old','CN0101')");
            // The test keeps hold of this header and changes its password between calls to switch
            // sign-in from failing to passing.
            return new DistributionManagement { userSOAPHeader = Db.Header() };
        }

        [Fact]
        public void ChangeName_renames_and_logs()
        {
            var svc = Svc("M09A");
            svc.userSOAPHeader.UserPWD = "wrong";
            Assert.ThrowsAny<System.Exception>(() => svc.ChangeName("M09A", "Old", "Bad", "desk"));
            Assert.Equal("Old", Db.Table("select distributor_name from ts_global.ts_global_dis_infmaster where distributor_id='M09A'").Rows[0][0]);
            svc.userSOAPHeader.UserPWD = Db.Password;
            svc.ChangeName("M09A", "Old", "New", "desk");
            Assert.Equal("New", Db.Table("select distributor_name from ts_global.ts_global_dis_infmaster where distributor_id='M09A'").Rows[0][0]);
            DataRow r = Change("M09A", "DISTRIBUTOR_NAME");
            // changed_by holds the user name "tester", not the user code "TESTER".
            Assert.Equal("Old New desk tester", string.Join(" ", r["old_value"], r["new_value"], r["come_from"], r["changed_by"]));
        }

        [Fact]
        public void ChangeShopID_moves_and_logs()
        {
            var svc = Svc("M10A");
            svc.userSOAPHeader.UserPWD = "wrong";
            Assert.ThrowsAny<System.Exception>(() => svc.ChangeShopID("M10A", "Old", "CN0101", "CN0109", "desk"));
            Assert.Equal("CN0101", Db.Table("select shop_id from ts_global.ts_global_dis_infmaster where distributor_id='M10A'").Rows[0][0]);
            svc.userSOAPHeader.UserPWD = Db.Password;
            svc.ChangeShopID("M10A", "Old", "CN0101", "CN0102", "desk");
            Assert.Equal("CN0102", Db.Table("select shop_id from ts_global.ts_global_dis_infmaster where distributor_id='M10A'").Rows[0][0]);
            DataRow r = Change("M10A", "SHOP_ID");
            // The shop change log also records the member's name as passed in the second argument.
            Assert.Equal("Old CN0101 CN0102 desk tester", string.Join(" ", r["distributor_name"], r["old_value"], r["new_value"], r["come_from"], r["changed_by"]));
        }
    }
}
