/*
 * Serves distributor data to SOAP clients: personal details from TS_GLOBAL_DIS_INFDETAIL, a card
 * flag, sponsor and direct-downline lists, an upgrade analysis and best-placement lookups through
 * database functions. Only methods marked WebMethod are exposed; DisPersonalInfoDetail,
 * AddUserMsg, DistributorInfo and UpgradeAdvisor are public but not exposed. Header checks use
 * different module names: "distributor.DistributorInfo", "bonus", "distributor.UpgradeAdvisor" or
 * an empty string. Failed checks throw, and DisPersonalInfoDetail performs none.
 */
namespace beltelio.distributor
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Web;
    using System.Web.Services;
    using System.Web.Services.Protocols;

    using BravolorGC.DataAccessFact;

    /// <summary>
    /// DistributorService 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://bravolor.dimp/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]

    public class DistributorService : System.Web.Services.WebService
    {
        public userValidate userSOAPHeader;
        /// <summary>
        /// Reassigned on every call of DistributorInfo and UpgradeAdvisor with a BaseFunction built
        /// from a year-month and the header's user info.
        /// </summary>
        private BaseFunction fun;
        public DistributorService()
        {
            userSOAPHeader = new userValidate();
        }

        /// <summary>
        /// 获得经销商的个人资料
        /// </summary>
        public string[] DisPersonalInfoDetail(string DistributorID)
        {
            string[] DisMsg;
            // Each column becomes a string in select order. CREATION_DATE is included at index 34,
            // so from there on indexes run one ahead of AddUserMsg's bind positions; for example,
            // GETCARD is element 36 here but :p35 there.
            DataRow dr = DisPersonalInfo(DistributorID);

            // Callers treat null as "no such distributor" and pass it straight back.
            if (dr == null) return null;
            DisMsg = new string[dr.ItemArray.Length];
            int i = 0;
            foreach (object o in dr.ItemArray)
            {
                DisMsg[i] = o.ToString();
                i++;
            }
            return DisMsg;
        }

        /// <summary>
        /// 获得经销商的个人资料
        /// </summary>
        private DataRow DisPersonalInfo(string DistributorID)
        {
            // Single quotes in the id are doubled and a null id becomes an empty string before it
            // is spliced into the literal.
            return oraDataAccess.singleRow("select DISTRIBUTOR_ID, TELEPHONE, MOBILE, EMAIL, POSTCODE, ADDRESS, BANK_PROVINCE, SIGNUP_DATE, FALLIN_DATE, ID_NUMBER, RACE, FAX,DRIVER_LICENSE_NUMBER, PASSPORT_NUMBER,BIRTHDAY, SPOUSE_ID, SPOUSE_NAME,   SPOUSE_BIRTHDAY, POSTADDRESS, SEX, ADDRESS1, BANK_CITY, AGE, INCOME, DEGREE, SPOUSE_VOCATION, SPOUSE_DEGREE, DISTRIBUTOR_VOCATION,  SPOUSE_SEX, TAX_CODE, CUR_YEARMONTH,CREATED_BY, BANKACCOUNT, BANKNAME,CREATION_DATE,SIGNUP_STATE,GETCARD,PRIVATE_CERTIF,LEGAL_CERTIF,ATTRIBUTE,PRIVATE_TAXNUMBER,LEGAL_TAXNUMBER,STATISTICS_CODE,LAW_ADDRESS from TS_GLOBAL.TS_GLOBAL_DIS_INFDETAIL where DISTRIBUTOR_ID='" + (DistributorID ?? "").Replace("'", "''") + "'");
        }


        /// <summary>
        /// 获得经销商是否需要卡(GETCARD)
        /// </summary>
        /// <param name="DistributorID">经销商ID</param>
        /// <returns>需要卡时为"1",不需要为"0"</returns>
        [WebMethod]
        [SoapHeader("userSOAPHeader")]
        public string IsGrantCard(string DistributorID)
        {
            if (!userSOAPHeader.IsValidUser("distributor.DistributorInfo"))
            {
                throw new Exception("未通过安全验证");
            }
            // The id is lower-cased before lookup, so only rows stored in lower case match; a null
            // DistributorID throws here. The GETCARD text is returned unchanged.
            DataRow dr = DisPersonalInfo(DistributorID.ToLower());
            if (dr == null) return null;
            return dr["GETCARD"].ToString();
        }

        /// <summary>
        /// Writes the same 43-element insert layout as UserManagement.AddUserMsg_new, but takes
        /// dates through BaseFunction.strDate and checks the "distributor.DistributorInfo" module.
        /// </summary>
        public string AddUserMsg(string[] DisMsg)
        {
            //添加数据
            string[,] cmds = new string[1, DisMsg.Length];
            for (int i = 0; i < DisMsg.Length; i++)
            {
                cmds[0, i] = DisMsg[i];
            }

            if (userSOAPHeader.IsValidUser("distributor.DistributorInfo"))
            {
                string cmdText = "INSERT INTO TS_GLOBAL.TS_GLOBAL_DIS_INFDETAIL   ( DISTRIBUTOR_ID, TELEPHONE, MOBILE, EMAIL, POSTCODE, ADDRESS, BANK_PROVINCE, SIGNUP_DATE, FALLIN_DATE, ID_NUMBER, RACE, FAX,DRIVER_LICENSE_NUMBER, PASSPORT_NUMBER,BIRTHDAY, SPOUSE_ID, SPOUSE_NAME,   SPOUSE_BIRTHDAY, POSTADDRESS, SEX, ADDRESS1, BANK_CITY, AGE, INCOME, DEGREE, SPOUSE_VOCATION, SPOUSE_DEGREE, DISTRIBUTOR_VOCATION,  SPOUSE_SEX, TAX_CODE, CUR_YEARMONTH,CREATED_BY, BANKACCOUNT, BANKNAME,CREATION_DATE,SIGNUP_STATE,GETCARD,PRIVATE_CERTIF,LEGAL_CERTIF,ATTRIBUTE,PRIVATE_TAXNUMBER,LEGAL_TAXNUMBER,STATISTICS_CODE,LAW_ADDRESS)" +
                    "VALUES (:p0,:p1,:p2,:p3,:p4,:p5,:p6," + BaseFunction.strDate(DisMsg[7], 7) + "," + BaseFunction.strDate(DisMsg[8], 8)
                    + ",:p9,:p10,:p11,:p12,:p13," + BaseFunction.strDate(DisMsg[14], 14) + ",:p15,:p16," + BaseFunction.strDate(DisMsg[17], 17) +
                    ",:p18,:p19,:p20,:p21,:p22,:p23,:p24,:p25,:p26,:p27,:p28,:p29,:p30,:p31,:p32,:p33,sysdate,:p34,:p35,:p36,:p37,:p38,:p39,:p40,:p41,:p42)";

                oraDataAccess.executeSQL(cmdText, cmds);
                return "ok";
            }
            else throw new Exception("Illegal invoke.");
        }

        /// <summary>
        /// 获得经销商的基本信息
        /// </summary>
        public string[] DistributorInfo(string DistributorID, string Ymonth)
        {
            if (userSOAPHeader.IsValidUser("distributor.DistributorInfo"))
            {
                // The BaseFunction is built for the requested year-month. The result is a fixed
                // 7-element array: id, name, XJ, XJ_RX, sponsor id, sponsor name, shop id.
                fun = new BaseFunction(Ymonth, userSOAPHeader.UserInfo);
                DataRow dr = fun.Inf.baseDisInfoReal(DistributorID, true);
                if (dr == null) return null;
                string[] strinfo = new string[7];
                strinfo[0] = dr["DISTRIBUTOR_ID"].ToString();
                strinfo[1] = dr["DISTRIBUTOR_NAME"].ToString();
                strinfo[2] = dr["XJ"].ToString();
                strinfo[3] = dr["XJ_RX"].ToString();
                strinfo[4] = dr["SPONSOR_ID"].ToString();
                strinfo[5] = dr["SPONSOR_NAME"].ToString();
                strinfo[6] = dr["SHOP_ID"].ToString();
                return strinfo;
            }
            else
            {
                throw new Exception("未通过安全验证");
            }
        }

        [WebMethod]
        [SoapHeader("userSOAPHeader")]
        public DataSet GetSponsorInfo(string DIScode)
        {
            DataSet ds = new DataSet();
            // A blank or whitespace code returns an empty DataSet before the header is checked; a
            // null code throws.
            if (DIScode.Trim() == string.Empty) return ds;
            if (userSOAPHeader.IsValidUser("bonus"))
            {
                // The subquery finds the given distributor's sponsor_id in rt_dis_calc, and the
                // outer query returns that sponsor's own row.
                string cmdText = "select t.distributor_id,t.distributor_name,t.shop_id"
                + " from ts_realtime.rt_dis_calc t where t.distributor_id=(select sponsor_id from ts_realtime.rt_dis_calc where distributor_id=:p0 )";
                DataTable myTable = oraDataAccess.getTable(cmdText, DIScode);
                ds.Tables.Add(myTable);
                return ds;
            }
            else
            {
                throw new Exception("未通过安全验证");
            }
        }


        [WebMethod]
        [SoapHeader("userSOAPHeader")]
        public DataSet GetDownlines(string DIScode)
        {
            DataSet ds = new DataSet();
            if (DIScode.Trim() == string.Empty) return ds;
            if (userSOAPHeader.IsValidUser("bonus"))
            {
                // Returns only direct children (rows whose sponsor_id equals the code), read from
                // ts_global_dis_calinformation rather than the rt_dis_calc table used for the
                // sponsor.
                string cmdText = "select t.distributor_id,t.distributor_name from ts_global.ts_global_dis_calinformation t where t.sponsor_id=:p0";
                DataTable myTable = oraDataAccess.getTable(cmdText, DIScode);
                ds.Tables.Add(myTable);
                return ds;
            }
            else
            {
                throw new Exception("未通过安全验证");
            }
        }

        #region 升级顾问
        /// <summary>
        /// 升级顾问功能接口,可以全套操作,但是在这个函数内部做推荐的选择
        /// </summary>
        /// <param name="DistributorID">经销商ID</param>
        /// <param name="message">LevelAnalyse函数运算的过程信息</param>
        /// <param name="DisMsg">经销商升级的状态信息,可供业务判断返回给业务操作程序用</param>
        /// <returns>返回的数据集</returns>
        public DataSet UpgradeAdvisor(string DistributorID, out List<returnMessage> message, out disMsg DisMsg)
        {
            if (userSOAPHeader.IsValidUser("distributor.UpgradeAdvisor"))
            {
                // The year-month used is the first element of SystemYearMonth(), not a caller
                // value. adviceRank is set to 3 before disRank and targetRank are read and before
                // calc fills message.
                fun = new BaseFunction(string.Empty, userSOAPHeader.UserInfo);
                DisMsg = new disMsg();
                string year_month = fun.Inf.SystemYearMonth()[0];
                LevelAnalyse LA = new LevelAnalyse(DistributorID, year_month);
                LA.adviceRank = 3;
                DisMsg.currentRank = LA.disRank;
                DisMsg.adviceRank = LA.targetRank;
                DisMsg.DISTRIBUTOR_ID = DistributorID;
                DataSet ds = new DataSet();
                ds.Tables.Add(LA.calc(out message));
                return ds;
            }
            else
            {
                throw new Exception("未通过安全验证");
            }
        }
        #endregion


        #region 前台最佳安置位置
        /// <summary>
        /// 推荐帐套B的最佳安置位置
        /// </summary>
        [WebMethod]
        [SoapHeader("userSOAPHeader")]
        public string find_best_pos_pl(string DisID)
        {
            // An empty module name is passed, so the check depends only on the header's user name
            // and password.
            if (userSOAPHeader.IsValidUser(""))
            {
                ArrayList list = new ArrayList();
                list.Add(DisID);
                // The database function's scalar result from dual is returned as a string;
                // find_best_pos_pl2 differs only in the function it calls.
                string sql = "select ts_js_week.find_best_pos_pl(:p0) from dual";
                return oraDataAccess.SingleReturn(sql, list);
            }
            else
            {
                throw new Exception("未通过安全验证");
            }
        }

        [WebMethod]
        [SoapHeader("userSOAPHeader")]
        public string find_best_pos_pl2(string DisID)
        {
            if (userSOAPHeader.IsValidUser(""))
            {
                ArrayList list = new ArrayList();
                list.Add(DisID);

                string sql = "select ts_js_week.find_best_pos_pl2(:p0) from dual";
                return oraDataAccess.SingleReturn(sql, list);
            }
            else
            {
                throw new Exception("未通过安全验证");
            }
        }

        #endregion
    }
}
