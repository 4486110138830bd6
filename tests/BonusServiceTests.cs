/*
 * Tests for BonusService's read methods. Each test calls Month to make Ym the only open year-month
 * and seed rows under its own member IDs (B50x to B54x) in the ts_bonus tables. It then builds the
 * service with Db.Header's signed-in test user and checks the values, the table names and what an
 * unknown member gives. Other test classes reuse Month and Ym, and every class shares one
 * database.
 */
using System.Data;
using beltelio.bonus;
using Utilities;
using Xunit;

namespace beltelio.Tests
{
    public class BonusServiceTests
    {
        /// <summary>
        /// Read once, when the class is first used, so every test in a run, including other classes
        /// that copy it, works with the same year-month.
        /// </summary>
        internal static readonly string Ym = DIMPUtility.CurYMonth();

        /// <summary>Makes Ym the bonus system's only open year-month, then runs the statements.</summary>
        internal static void Month(params string[] sql)
        {
            // The table is emptied before Ym goes in, so no other open month is left behind.
            // Callers with no statements, such as the upgrade test, use this only to reset the
            // month.
            Db.Exec("delete from ts_bonus.ts_bonus_yearmonth", "insert into ts_bonus.ts_bonus_yearmonth values ('" + Ym + "')");
            Db.Exec(sql);
        }

        static BonusService Svc()
        {
            return new BonusService { userSOAPHeader = Db.Header() };
        }

        [Fact]
        public void DistributorBonusM_and_LoadBnsMaster_give_the_totals()
        {
            Month("delete from ts_bonus.view_bns_master where distributor_id='B501'",
                "insert into ts_bonus.view_bns_master values ('" + Ym + "','B501',1.5,2,3,4,-5)");
            var svc = Svc();
            // The five amounts come back as strings with two decimals (1.5 gives "1.50", -5 gives
            // "-5.00"), after the member ID. A member with no row gives null, not an empty array.
            Assert.Equal(new[] { "B501", "1.50", "2.00", "3.00", "4.00", "-5.00" }, svc.DistributorBonusM("B501", Ym));
            Assert.Null(svc.DistributorBonusM("B599", Ym));
            // The last seeded amount, -5, is the one LoadBnsMaster exposes as TB.
            Assert.Equal(-5m, svc.LoadBnsMaster("B501", Ym)[0].TB);
        }

        [Fact]
        public void LoadBonusBaseInfo_and_LoadOrderInfo()
        {
            // B512's fourth column names B511, so B511 lands in the "Distributor" table and B512
            // in "Sponsored". The single order O511 belongs to B511.
            Month("delete from ts_bonus.view_dis_infmation where distributor_id like 'B51%'",
                "delete from ts_bonus.view_ord where distributor_id='B511'",
                "insert into ts_bonus.view_dis_infmation values ('" + Ym + "','B511','Ann','B500','CN0101')",
                "insert into ts_bonus.view_dis_infmation values ('" + Ym + "','B512','Bob','B511','CN0101')",
                "insert into ts_bonus.view_ord values ('" + Ym + "','O511','B511',100)");
            var svc = Svc();
            DataSet ds = svc.LoadBonusBaseInfo("B511", Ym);
            Assert.Equal("Ann", ds.Tables["Distributor"].Rows[0]["DISTRIBUTOR_NAME"]);
            Assert.Equal("B512", ds.Tables["Sponsored"].Rows[0]["DISTRIBUTOR_ID"]);
            Assert.Equal("O511", svc.LoadOrderInfo("B511", Ym).Rows[0]["ORDER_ID"]);
        }

        [Fact]
        public void LoadAdjustment_and_LoadCNGZ()
        {
            Month("delete from ts_bonus.ts_bonus_tb where distributor_id='B521'",
                "delete from ts_bonus.ts_bonus_cn_gz where distributor_id='B521'",
                "insert into ts_bonus.ts_bonus_tb values ('" + Ym + "','B521',-7,'returned order')",
                "insert into ts_bonus.ts_bonus_cn_gz values ('" + Ym + "','B521',8)");
            var svc = Svc();
            // Each method gives its table a fixed name, which callers can look up by name.
            DataTable tb = svc.LoadAdjustment("B521", Ym), gz = svc.LoadCNGZ("B521", Ym);
            Assert.Equal("tbTable", tb.TableName);
            Assert.Equal("returned order", tb.Rows[0]["REMARK"]);
            Assert.Equal("gzTable", gz.TableName);
            Assert.Equal(8m, gz.Rows[0]["GZ"]);
        }

        [Fact]
        public void LoadBnsDetail_LoadBnsDCont_and_LoadBonusType()
        {
            // B531 has two B53R rows (10 and 20) and one B53L row (5). LoadBnsDetail, filtered by
            // B53R, should give just the first two, which sum to 30.
            Month("delete from ts_bonus.view_bns_detail where distributor_id='B531'",
                "delete from ts_bonus.ts_bonus_item where bonus_desc like 'B53%'",
                "insert into ts_bonus.view_bns_detail values ('" + Ym + "','B531','CN','B53R','B532',10)",
                "insert into ts_bonus.view_bns_detail values ('" + Ym + "','B531','CN','B53R','B533',20)",
                "insert into ts_bonus.view_bns_detail values ('" + Ym + "','B531','CN','B53L','B532',5)",
                "insert into ts_bonus.ts_bonus_item values ('CN','B53R','zh-CN','B53 tuijian')",
                "insert into ts_bonus.ts_bonus_item values ('CN','B53R','en-US','B53 referral')");
            var svc = Svc();
            DataTable d = svc.LoadBnsDetail("B531", "CN", "B53R", Ym), c = svc.LoadBnsDCont("B531", Ym);
            Assert.Equal(30m, (decimal)d.Rows[0]["AMOUNT"] + (decimal)d.Rows[1]["AMOUNT"]);
            // The counts per bonus type are expected in the order B53L, then B53R, each with its
            // number of rows.
            Assert.Equal("B53L 1,B53R 2", c.Rows[0]["BONUS_DESC"] + " " + c.Rows[0]["CNT"] + "," + c.Rows[1]["BONUS_DESC"] + " " + c.Rows[1]["CNT"]);
            // Of the two language rows for B53R, the test expects only the zh-CN name back.
            DataTable t = svc.LoadBonusType("B53", "CN", Ym);
            Assert.Equal("bnType", t.TableName);
            Assert.Equal("B53 tuijian", ((DataRow)Assert.Single(t.Rows))["BONUS_NAME"]);
        }

        [Fact]
        public void LoadMultiBasicInfor_by_member_and_by_shop()
        {
            // "Carla B54" appears twice, but B543's row is for the month 200001. The search with a
            // blank year-month should find only B541. The shop search on the prefix B54S with Ym
            // finds B541 and B542, both in shop B54S1.
            Month("delete from ts_bonus.view_dis_infmation where distributor_id like 'B54%'",
                "insert into ts_bonus.view_dis_infmation values ('" + Ym + "','B541','Carla B54','B500','B54S1')",
                "insert into ts_bonus.view_dis_infmation values ('" + Ym + "','B542','Dirk','B541','B54S1')",
                "insert into ts_bonus.view_dis_infmation values ('200001','B543','Carla B54','B500','B54S1')");
            var svc = Svc();
            Assert.Equal("B541", ((DataRow)Assert.Single(svc.LoadMultiBasicInfor("Carla", "Dis", " ").Rows))["DISTRIBUTOR_ID"]);
            Assert.Equal(2, svc.LoadMultiBasicInfor("B54S", "Shop", Ym).Rows.Count);
        }
    }
}
