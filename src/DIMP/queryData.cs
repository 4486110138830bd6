using System;
using System.Configuration;
using System.Data;
using System.Data.OracleClient;
using DIMP.DAL.BonusInfo;
using DIMP.DAL.DistributorInfo;
using DIMP.DAL.OrderInfo;

namespace DIMP.DAL
{
    /// <summary>
    /// Queries of the bonus system for one year-month (Yearmonth), user (PageUser) and language
    /// (LanguageID); the connection comes from the oraConnectionString setting.
    /// </summary>
    public class queryData
    {
        private string connectionString = ConfigurationManager.AppSettings["oraConnectionString"];

        /// <summary>
        /// The signed-in user the queries run for.
        /// </summary>
        public DotNet.Utilities.BaseUserInfo PageUser { get; set; }

        /// <summary>
        /// The year-month (yyyymm) the queries read.
        /// </summary>
        public string Yearmonth { get; set; }

        /// <summary>
        /// The language of bonus item names.
        /// </summary>
        public string LanguageID { get; set; }

        /// <summary>
        /// The bonus system's open year-months, newest first.
        /// </summary>
        public string[] SystemYearMonth()
        {
            DataTable dt = Fill(new DataTable(), "select YEARMONTH from ts_bonus.ts_bonus_yearmonth order by YEARMONTH desc");
            string[] ret = new string[dt.Rows.Count];
            for (int i = 0; i < ret.Length; i++)
                ret[i] = dt.Rows[i]["YEARMONTH"].ToString();
            return ret;
        }

        /// <summary>
        /// The member's live row, or null.
        /// </summary>
        /// <param name="flag">true at every caller: the id must match exactly.</param>
        public DataRow baseDisInfoReal(string id, bool flag)
        {
            DataTable dt = Fill(new DataTable(), "select DISTRIBUTOR_ID, DISTRIBUTOR_NAME, XJ, XJ_RX, SPONSOR_ID, SPONSOR_NAME, SHOP_ID"
                + " from ts_realtime.rt_dis_calc where DISTRIBUTOR_ID=:p0", id);
            return dt.Rows.Count == 0 ? null : dt.Rows[0];
        }

        /// <summary>
        /// The member's row of Yearmonth, or null.
        /// </summary>
        /// <param name="flag">true at every caller: the id must match exactly.</param>
        public VIEW_DIS_INFMATIONRow baseDisInfo(string id, bool flag)
        {
            VIEW_DIS_INFMATIONDataTable dt = Fill(new VIEW_DIS_INFMATIONDataTable(), "select YEARMONTH, DISTRIBUTOR_ID, DISTRIBUTOR_NAME, SPONSOR_ID, SHOP_ID"
                + " from ts_bonus.view_dis_infmation where YEARMONTH=:p0 and DISTRIBUTOR_ID=:p1", Yearmonth, id);
            return dt.Rows.Count == 0 ? null : (VIEW_DIS_INFMATIONRow)dt.Rows[0];
        }

        /// <summary>
        /// Members of Yearmonth: by id or name for searchType "Dis", by shop id for "Shop".
        /// </summary>
        /// <param name="flag">true at every caller: the keyword may be any part of the value.</param>
        public VIEW_DIS_INFMATIONDataTable DisInfo(string searchType, string keyword, bool flag)
        {
            string where = searchType == "Shop" ? "SHOP_ID like '%'||:p1||'%'"
                : "(DISTRIBUTOR_ID like '%'||:p1||'%' or DISTRIBUTOR_NAME like '%'||:p1||'%')";
            return Fill(new VIEW_DIS_INFMATIONDataTable(), "select YEARMONTH, DISTRIBUTOR_ID, DISTRIBUTOR_NAME, SPONSOR_ID, SHOP_ID"
                + " from ts_bonus.view_dis_infmation where YEARMONTH=:p0 and " + where + " order by DISTRIBUTOR_ID", Yearmonth, keyword);
        }

        /// <summary>
        /// The member's bonus totals of Yearmonth.
        /// </summary>
        public VIEW_BNS_MASTERDataTable BonusMInfo(string id)
        {
            return Fill(new VIEW_BNS_MASTERDataTable(), "select DISTRIBUTOR_ID, SS, DS, SE, XBH, TB from ts_bonus.view_bns_master"
                + " where YEARMONTH=:p0 and DISTRIBUTOR_ID=:p1", Yearmonth, id);
        }

        /// <summary>
        /// The member's (BH) bonus detail rows of Yearmonth for one nation and bonus item.
        /// </summary>
        public VIEW_BNS_DETAILDataTable BonusDInfo(string BH, string nation, string bonusDesc)
        {
            return Fill(new VIEW_BNS_DETAILDataTable(), "select DISTRIBUTOR_ID, NATION_ID, BONUS_DESC, FROM_ID, AMOUNT from ts_bonus.view_bns_detail"
                + " where YEARMONTH=:p0 and DISTRIBUTOR_ID=:p1 and NATION_ID=:p2 and BONUS_DESC=:p3 order by FROM_ID", Yearmonth, BH, nation, bonusDesc);
        }

        /// <summary>
        /// How many bonus detail rows the member has in Yearmonth for each nation and bonus item (CNT).
        /// </summary>
        public VIEW_BNS_DETAILDataTable BonusDCount(string id)
        {
            return Fill(new VIEW_BNS_DETAILDataTable(), "select DISTRIBUTOR_ID, NATION_ID, BONUS_DESC, count(*) CNT from ts_bonus.view_bns_detail"
                + " where YEARMONTH=:p0 and DISTRIBUTOR_ID=:p1 group by DISTRIBUTOR_ID, NATION_ID, BONUS_DESC order by NATION_ID, BONUS_DESC", Yearmonth, id);
        }

        /// <summary>
        /// The bonus items of a nation whose name holds the keyword, named in LanguageID.
        /// </summary>
        public DataTable BonusType(string keyword, string nation)
        {
            return Fill(new DataTable(), "select BONUS_DESC, BONUS_NAME from ts_bonus.ts_bonus_item"
                + " where NATION_ID=:p0 and LANGUAGE_ID=:p1 and BONUS_NAME like '%'||:p2||'%' order by BONUS_DESC", nation, LanguageID, keyword);
        }

        /// <summary>
        /// The member's row ("Distributor") and the rows of those he sponsors ("Sponsored"), of Yearmonth.
        /// </summary>
        public DataSet DisInfoConfig(string id)
        {
            DataSet ds = new DataSet();
            string sql = "select YEARMONTH, DISTRIBUTOR_ID, DISTRIBUTOR_NAME, SPONSOR_ID, SHOP_ID from ts_bonus.view_dis_infmation where YEARMONTH=:p0 and ";
            ds.Tables.Add(Fill(new DataTable("Distributor"), sql + "DISTRIBUTOR_ID=:p1", Yearmonth, id));
            ds.Tables.Add(Fill(new DataTable("Sponsored"), sql + "SPONSOR_ID=:p1 order by DISTRIBUTOR_ID", Yearmonth, id));
            return ds;
        }

        /// <summary>
        /// The member's orders of Yearmonth.
        /// </summary>
        public VIEW_ORDDataTable DisOrdersInfo(string id)
        {
            return Fill(new VIEW_ORDDataTable(), "select ORDER_ID, DISTRIBUTOR_ID, PV from ts_bonus.view_ord"
                + " where YEARMONTH=:p0 and DISTRIBUTOR_ID=:p1 order by ORDER_ID", Yearmonth, id);
        }

        /// <summary>
        /// The member's adjustments (TB) of Yearmonth.
        /// </summary>
        public DataTable DisTBinfo(string id)
        {
            return Fill(new DataTable(), "select DISTRIBUTOR_ID, TB, REMARK from ts_bonus.ts_bonus_tb"
                + " where YEARMONTH=:p0 and DISTRIBUTOR_ID=:p1", Yearmonth, id);
        }

        /// <summary>
        /// The member's GZ rows of Yearmonth.
        /// </summary>
        public DataTable CNGetGZInformation(string id)
        {
            return Fill(new DataTable(), "select DISTRIBUTOR_ID, GZ from ts_bonus.ts_bonus_cn_gz"
                + " where YEARMONTH=:p0 and DISTRIBUTOR_ID=:p1", Yearmonth, id);
        }

        /// <summary>
        /// Fills the table with the rows of the query, the values bound to :p0, :p1, ...
        /// </summary>
        private T Fill<T>(T table, string sql, params object[] values) where T : DataTable
        {
            OracleCommand cmd = new OracleCommand(sql, new OracleConnection(connectionString));
            for (int i = 0; i < values.Length; i++)
                cmd.Parameters.AddWithValue("p" + i, values[i] ?? DBNull.Value);
            new OracleDataAdapter(cmd).Fill(table);
            return table;
        }
    }
}
