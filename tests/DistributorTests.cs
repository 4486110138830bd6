/*
 * Tests read and write methods of DistributorCN and DistributorService. Each test seeds rows under
 * its own prefix (K19 to K26) and compares the results. Ranks reloads a fixed five-step rank
 * ladder before a test's own statements.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using beltelio.distributor;
using Xunit;

namespace beltelio.Tests
{
    public class DistributorTests
    {
        /// <summary>
        /// Takes the first column of the first table, sorted as strings and joined by commas, so
        /// the order in which the service returns rows does not matter.
        /// </summary>
        static string Ids(DataSet ds)
        {
            return string.Join(",", ds.Tables[0].Rows.Cast<DataRow>().Select(r => r[0].ToString()).OrderBy(s => s));
        }

        static void Ranks(params string[] sql)
        {
            // The third value is each rank's threshold: 0, 100, 200, 300, 500. UpgradeAdvisor's
            // shortfalls are worked from these.
            Db.Exec("delete from veltenix_js_yshg.dis_rank",
                "insert into veltenix_js_yshg.dis_rank values (1,'Member',0)", "insert into veltenix_js_yshg.dis_rank values (2,'Silver',100)",
                "insert into veltenix_js_yshg.dis_rank values (3,'Gold',200)", "insert into veltenix_js_yshg.dis_rank values (4,'Ruby',300)",
                "insert into veltenix_js_yshg.dis_rank values (5,'Diamond',500)");
            Db.Exec(sql);
        }

        [Fact]
        public void GetCNDisInfo_gives_the_member_his_downlines_and_his_sponsor()
        {
            // K19A is at the top, K19B and K19D are under it, and K19C is under K19B. For K19B the
            // expected set is its sponsor K19A, itself and its downline K19C, but not the sibling
            // K19D. A blank ID gives a dataset with no tables.
            Db.Exec("delete from ts_global.ts_global_dis_infmaster where distributor_id like 'K19%'",
                "insert into ts_global.ts_global_dis_infmaster (distributor_id,sponsor_id) values ('K19A',null)",
                "insert into ts_global.ts_global_dis_infmaster (distributor_id,sponsor_id) values ('K19B','K19A')",
                "insert into ts_global.ts_global_dis_infmaster (distributor_id,sponsor_id) values ('K19C','K19B')",
                "insert into ts_global.ts_global_dis_infmaster (distributor_id,sponsor_id) values ('K19D','K19A')");
            var svc = new DistributorCN { userSOAPHeader = Db.Header() };
            Assert.Equal("K19A,K19B,K19C", Ids(svc.GetCNDisInfo("K19B")));
            Assert.Empty(svc.GetCNDisInfo(" ").Tables);
        }

        [Fact]
        public void GetDisRankByCode_gives_the_rank_description()
        {
            // K20A holds rank 3, which the ladder names Gold. A member with no network row gives
            // an empty string, not null.
            Ranks("delete from veltenix_js_yshg.dis_network where distributor_id like 'K20%'",
                "insert into veltenix_js_yshg.dis_network values ('K20A','200001',3,0)");
            var svc = new DistributorCN { userSOAPHeader = Db.Header() };
            Assert.Equal("Gold", svc.GetDisRankByCode("K20A"));
            Assert.Equal("", svc.GetDisRankByCode("K20B"));
        }

        [Fact]
        public void GetDisBonusInfo_reads_the_months_bonus_table()
        {
            // The month argument picks the table by its suffix, so the test builds
            // bonus_head_209912 itself. K21B's row must not appear for K21A.
            Db.Exec("drop table if exists veltenix_js_yshg.bonus_head_209912",
                "create table veltenix_js_yshg.bonus_head_209912 (distributor_id varchar2(20),bonus_value number(12,2),bonus_type varchar2(10))",
                "insert into veltenix_js_yshg.bonus_head_209912 values ('K21A',10,'A'),('K21A',5,'B'),('K21B',7,'A')");
            var svc = new DistributorCN { userSOAPHeader = Db.Header() };
            DataTable dt = svc.GetDisBonusInfo("K21A", "209912").Tables[0];
            // Columns 1 to 3 carry the value with two decimals, the bonus type, and a fixed text
            // the service adds.
            Assert.Equal("10.00 A 奖金,5.00 B 奖金", string.Join(",", dt.Rows.Cast<DataRow>().Select(r => r[1] + " " + r[2] + " " + r[3])));
            // A month argument that is more than a bare suffix gives null instead of a dataset.
            Assert.Null(svc.GetDisBonusInfo("K21A", "209912 where 1=1 --"));
        }

        [Fact]
        public void IsGrantCard_and_DisPersonalInfoDetail_read_the_detail()
        {
            Db.Exec("delete from ts_global.ts_global_dis_infdetail where distributor_id='K22A'",
                "insert into ts_global.ts_global_dis_infdetail (distributor_id,mobile,getcard,law_address) values ('K22A','139','1','Street 1')");
            var svc = new DistributorService { userSOAPHeader = Db.Header() };
            Assert.Equal("1", svc.IsGrantCard("K22A"));
            Assert.Null(svc.IsGrantCard("K22B"));
            string[] d = svc.DisPersonalInfoDetail("K22A");
            // DisPersonalInfoDetail returns 44 strings. The test places the ID at 0, the mobile at
            // 2, the card flag at 36 and the legal address at 43.
            Assert.Equal(new[] { "44", "K22A", "139", "1", "Street 1" }, new[] { d.Length.ToString(), d[0], d[2], d[36], d[43] });
        }

        [Fact]
        public void GetSponsorInfo_and_GetDownlines()
        {
            // K23C exists only in ts_global_dis_calinformation, so its presence in GetDownlines
            // shows where that method reads. GetSponsorInfo gives the sponsor's ID, name and shop
            // from rt_dis_calc.
            Db.Exec("delete from ts_realtime.rt_dis_calc where distributor_id like 'K23%'",
                "delete from ts_global.ts_global_dis_calinformation where distributor_id like 'K23%'",
                "insert into ts_realtime.rt_dis_calc (distributor_id,distributor_name,sponsor_id,shop_id) values ('K23A','Ann',null,'CN0101')",
                "insert into ts_realtime.rt_dis_calc (distributor_id,distributor_name,sponsor_id,shop_id) values ('K23B','Bob','K23A','CN0102')",
                "insert into ts_global.ts_global_dis_calinformation (distributor_id,distributor_name,sponsor_id) values ('K23B','Bob','K23A')",
                "insert into ts_global.ts_global_dis_calinformation (distributor_id,distributor_name,sponsor_id) values ('K23C','Cy','K23A')");
            var svc = new DistributorService { userSOAPHeader = Db.Header() };
            Assert.Equal(new object[] { "K23A", "Ann", "CN0101" }, svc.GetSponsorInfo("K23B").Tables[0].Rows[0].ItemArray);
            Assert.Equal("K23B,K23C", Ids(svc.GetDownlines("K23A")));
        }

        [Fact]
        public void find_best_pos_pl_goes_breadth_first_and_pl2_down_the_smallest_id()
        {
            // K24A places K24B and K24C; K24B places K24D and K24E; K24C places K24F.
            Db.Exec("delete from ts_global.ts_global_dis_infmaster where distributor_id like 'K24%'",
                "insert into ts_global.ts_global_dis_infmaster (distributor_id,placement_id) values ('K24A',null),('K24B','K24A'),('K24C','K24A'),('K24D','K24B'),('K24E','K24B'),('K24F','K24C')");
            var svc = new DistributorService { userSOAPHeader = Db.Header() };
            // K24A already has two members under it, and so does K24B. K24C, with one, is the
            // first member level by level with fewer than two, and so the expected answer.
            Assert.Equal("K24C", svc.find_best_pos_pl("K24A"));
            // Going down by the smallest ID: K24A to K24B to K24D, and K24D has no one under it.
            Assert.Equal("K24D", svc.find_best_pos_pl2("K24A"));
        }

        [Fact]
        public void AddUserMsg_stores_a_detail_row()
        {
            Db.Exec("delete from ts_global.ts_global_dis_infdetail where distributor_id='K25A'");
            // AddUserMsg takes 43 fields. Here only the ID (0), the signup date (7) and the card
            // flag (35) are filled.
            string[] msg = Enumerable.Repeat("", 43).ToArray();
            msg[0] = "K25A"; msg[7] = "2024-01-02 00:00:00"; msg[35] = "1";
            var svc = new DistributorService { userSOAPHeader = Db.Header() };
            Assert.Equal("ok", svc.AddUserMsg(msg));
            DataRow r = Db.Table("select signup_date,getcard,creation_date from ts_global.ts_global_dis_infdetail where distributor_id='K25A'").Rows[0];
            Assert.Equal("2024-01-02 1", ((System.DateTime)r[0]).ToString("yyyy-MM-dd") + " " + r[1]);
            // creation_date is not among the fields sent, so the service must fill it.
            Assert.NotEqual(System.DBNull.Value, r[2]);
        }

        [Fact]
        public void UpgradeAdvisor_lists_the_ranks_up_to_the_top()
        {
            Ranks("delete from veltenix_js_yshg.dis_network where distributor_id='K26A'",
                "insert into veltenix_js_yshg.dis_network values ('K26A','" + BonusServiceTests.Ym + "',3,250)");
            // Makes Ym the open month, so UpgradeAdvisor reads K26A's row for Ym: rank 3 with 250.
            BonusServiceTests.Month();
            var svc = new DistributorService { userSOAPHeader = Db.Header() };
            List<returnMessage> msgs;
            disMsg dis;
            DataTable dt = svc.UpgradeAdvisor("K26A", out msgs, out dis).Tables[0];
            // Each rank above the current one comes back as rank, name, threshold, current value
            // and shortfall. Ruby gives 300 - 250 = 50 and Diamond gives 500 - 250 = 250.
            Assert.Equal("4 Ruby 300.00 250.00 50.00,5 Diamond 500.00 250.00 250.00",
                string.Join(",", dt.Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray))));
            Assert.Equal(new[] { 4, 5 }, msgs.Select(m => m.rank));
            // The advised rank is the top one, 5, not the next one, 4.
            Assert.Equal("3 5 K26A", dis.currentRank + " " + dis.adviceRank + " " + dis.DISTRIBUTOR_ID);
        }
    }
}
