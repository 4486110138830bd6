/*
 * Tests ErrorOrderService. CheckUserIsExist looks up a live member in rt_dis_calc and answers with
 * "success:" plus the name, or "fail:not found". SaveOrders moves an error order to another
 * member. Its replies name the first check that fails: the target member, then the order's month,
 * then the shop.
 */
using beltelio.ErrorOrder;
using Xunit;

namespace beltelio.Tests
{
    public class ErrorOrderServiceTests
    {
        static readonly string Ym = BonusServiceTests.Ym;

        [Fact]
        public void CheckUserIsExist_finds_the_live_member()
        {
            BonusServiceTests.Month("delete from ts_realtime.rt_dis_calc where distributor_id='E501'",
                "insert into ts_realtime.rt_dis_calc (distributor_id,distributor_name,xj,xj_rx,sponsor_id,sponsor_name,shop_id) values ('E501','Erin',1,1,'E500','Sam','CN0101')");
            var svc = new ErrorOrderService { userSOAPHeader = Db.Header() };
            Assert.Equal("success:Erin", svc.CheckUserIsExist("E501"));
            Assert.Equal("fail:not found", svc.CheckUserIsExist("E599"));
        }

        [Fact]
        public void SaveOrders_reassigns_an_order_of_the_month_in_the_users_shop()
        {
            string ins = "insert into ts_bonus.ts_bonus_ord_master_err (oid,distributor_id,distributor_name,statusid,write_yearmonth,shop_id) values ";
            // E51A is in Ym and in CN0101, the test user's shop from Db.Header. E51B is in an
            // older month, and E51C is in another shop, so each is made to fail one check.
            BonusServiceTests.Month("delete from ts_bonus.view_dis_infmation where distributor_id='E512'",
                "delete from ts_bonus.ts_bonus_ord_master_err where oid like 'E51%'",
                "insert into ts_bonus.view_dis_infmation values ('" + Ym + "','E512','Ned','E500','CN0101')",
                ins + "('E51A','E511','Old','Wrong','" + Ym + "','CN0101')",
                ins + "('E51B','E511','Old','Wrong','200001','CN0101')",
                ins + "('E51C','E511','Old','Wrong','" + Ym + "','CN0999')");
            var svc = new ErrorOrderService { userSOAPHeader = Db.Header() };
            Assert.Equal("not exist:distributor", svc.SaveOrders("S1", "E599", "X", "E51A"));
            Assert.Equal("not exist:yearmonth", svc.SaveOrders("S1", "E512", "Ned", "E51B"));
            Assert.Equal("not exist:shop", svc.SaveOrders("S1", "E512", "Ned", "E51C"));
            Assert.Equal("success", svc.SaveOrders("S1", "E512", "Ned", "E51A"));
            var r = Db.Table("select * from ts_bonus.ts_bonus_ord_master_err where oid='E51A'").Rows[0];
            // The saved order gets the new member and name, the sort ID S1, the status Right, Ym
            // as the modify month and the user code TESTER as modify_by.
            Assert.Equal("E512 Ned S1 Right " + Ym + " TESTER", string.Join(" ", r["distributor_id"], r["distributor_name"],
                r["ordersort_id"], r["statusid"], r["modify_yearmonth"], r["modify_by"]));
            Assert.NotEqual(System.DBNull.Value, r["modify_date"]);
        }
    }
}
