/*
 * Offers SOAP lookups of distributor relations, rank and bonus records against Oracle through
 * DataAccessFact.oraDataAccess. Each lookup is gated by IsValidUser with an empty permission key.
 * GetCNDisInfo and GetDisBonusInfo return a DataSet holding one table, while GetDisRankByCode
 * returns a single string.
 */
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using BravolorGC;
using DataAccessFact = BravolorGC.DataAccessFact;
using System.Collections;

namespace beltelio.distributor
{
    /// <summary>
    /// DistributorCN 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class DistributorCN : System.Web.Services.WebService
    {

        public userValidate userSOAPHeader;
        #region 根据该编号返回中文系统所需信息

        /// <summary>
        /// 返回该编号相关的中文系统信息
        /// </summary>
        /// <param name="DIScode">编号 planment/sponsor/dis_id</param>
        /// <returns>信息集合</returns>
        [WebMethod]
        [SoapHeader("userSOAPHeader")]
        public DataSet GetCNDisInfo(string DIScode)
        {
            DataSet ret = new DataSet();
            // A blank code returns an empty DataSet before the header is checked. A null code
            // throws at Trim.
            if (DIScode.Trim() == string.Empty) return ret;

            if (userSOAPHeader.IsValidUser(""))
            {
                // The one value binds all three uses of :p0. The result holds the distributor's
                // own row, the rows of everyone it sponsors, and its sponsor's row.
                string sql = " select t.distributor_id,t.distributor_name,sponsor_id,SPONSOR_name,placement_id,placement_name,t.shop_id,t.cur_yearmonth  from ts_global.ts_global_dis_infmaster t where t.sponsor_id=:p0 or distributor_id=:p0 or distributor_id=(select sponsor_id from ts_global.ts_global_dis_infmaster where distributor_id=:p0 ) ";
                DataTable dt = DataAccessFact.oraDataAccess.getTable(sql, DIScode);
                ret.Tables.Add(dt);
                return ret;
            }
            else
            {
                throw new Exception("未通过安全验证");
            }
        }

        #endregion

        #region 获取职称


        [WebMethod]
        [SoapHeader("userSOAPHeader")]
        public string GetDisRankByCode(string disId)
        {
            string disRank =string.Empty;
            if (userSOAPHeader.IsValidUser(""))
            {
                // Joins the distributor's network row to the rank table on rank. The left join
                // keeps the network row, so an unmatched rank yields a null description.
                string sql = @" select drank.description from 
                                 (
                                   select * from VELTENIX_JS_YSHG.DIS_NETWORK where distributor_id=:p0
 
                                 ) net
                             left join VELTENIX_JS_YSHG.DIS_RANK drank 
                             on net.rank=drank.rank";

                ArrayList listp = new ArrayList();
                listp.Add(disId);


                    try
                    {
                        // Any query failure is returned as an empty string.
                        disRank = DataAccessFact.oraDataAccess.SingleReturn(sql, listp);
                    }
                    catch (Exception)
                    {
                        disRank = "";
                    }


                return disRank;
            }
            else
            {
                throw new Exception("未通过安全验证");
            }
        }

        #endregion

        #region 根据年月和会员编号获取销售奖金计算结果
        /// <summary>
        /// 根据年月和会员编号获取销售奖金计算结果
        /// </summary>
        /// <param name="disId">会员编号</param>
        /// <param name="yearMonth">年月(yyyymm)</param>
        /// <returns>计算结果</returns>
        [SoapHeader("userSOAPHeader")]
        [WebMethod]
        public DataSet GetDisBonusInfo(string disId, string yearMonth)
        {
            DataSet ret = new DataSet();
            // Missing arguments return null before the header is checked.
            if (string.IsNullOrEmpty(disId)||string.IsNullOrEmpty(yearMonth))
            {
                return null;
            }

            // Each year-month has its own table, so yearMonth is concatenated into the table name
            // and cannot be passed as a bind variable.
            string tab_Name = "VELTENIX_JS_YSHG.BONUS_HEAD_" + yearMonth;
            if (userSOAPHeader.IsValidUser(""))
            {
                try
                {
                    // Only letters, digits, underscores and dots pass. A yearMonth containing
                    // spaces, quotes or other punctuation returns null before any SQL is built.
                    if (!Regex.IsMatch(tab_Name.Trim(), "^[A-Za-z0-9_.]+$")) return null;
                    string sql = @" select distributor_id,bonus_value,bonus_type,'奖金' as typedesc from "+ tab_Name.Trim()+@" where distributor_id=:p0 ";
                    DataTable dt = DataAccessFact.oraDataAccess.getTable(sql, disId);
                    ret.Tables.Add(dt);

                    return ret;
                }
                catch (Exception)
                {
                    return null;
                }
                
            }
            else
            {
                throw new Exception("未通过安全验证");
            }

        }


        #endregion
    }
}
