/*
 * Serves read-only bonus queries over SOAP, each requiring the bonus key to pass IsValidUser on
 * the SOAP header. Every method follows the same path: validate the header, build a BaseFunction
 * for the requested Ymonth, call one queryData query through fun.Inf, and return its result. A
 * blank Ymonth falls back to the current system year-month. A failed validation throws an
 * Exception. A query failure is swallowed and returned as null in every method except
 * DistributorBonusM. The fun field is replaced on each call, so no data carries from one method to
 * the next.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using DIMP.DAL;
using DIMP.DAL.BonusInfo;
using DIMP.DAL.DistributorInfo;
using DIMP.DAL.OrderInfo;
using Utilities;
using BravolorGC;

namespace beltelio.bonus
{
    #region Web Service

    /// <summary>
    /// Summary description for Bonus Calculation result
    /// </summary>
    [WebService(Namespace = "http://bravolor.dimp/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class BonusService : System.Web.Services.WebService
    {
        /// <summary>
        /// Populated from the SOAP header. IsValidUser is called on it with the key "bonus" at the
        /// start of every method.
        /// </summary>
        public userValidate userSOAPHeader;
        /// <summary>
        /// Rebuilt at the start of each method with that call's Ymonth; no method relies on the
        /// value a previous call left here.
        /// </summary>
        private BaseFunction fun;

        public BonusService()
        {
            userSOAPHeader = new userValidate();
        }

        /// <summary>
        /// 奖金计算的总计
        /// </summary>
        /// <param name="DistributorID"></param>
        /// <param name="Ymonth"></param>
        /// <returns></returns>
        [WebMethod(Description = "need authentication!"), SoapHeader("userSOAPHeader")]
        public string[] DistributorBonusM(string DistributorID, string Ymonth)
        {
            if (userSOAPHeader.IsValidUser("bonus"))
            {
                // Ymonth must not be null, because BaseFunction trims it; a blank value is
                // replaced with the system's current year-month.
                fun = new BaseFunction(Ymonth, userSOAPHeader.UserInfo);
                VIEW_BNS_MASTERDataTable dt = fun.Inf.BonusMInfo(DistributorID);
                // Null means no bonus; a failure reaches the caller as an exception.
                if (dt == null || dt.Count == 0) return null;
                VIEW_BNS_MASTERRow rw = dt[0];
                // Flattens the first row into six strings in a fixed order: DISTRIBUTOR_ID, then
                // SS, DS, SE, XBH and TB. Clients index the array by position, and only the first
                // row is read even if more rows match.
                string[] ret = new string[6];
                ret[0] = rw.DISTRIBUTOR_ID;
                ret[1] = rw.SS.ToString();
                ret[2] = rw.DS.ToString();
                ret[3] = rw.SE.ToString();
                ret[4] = rw.XBH.ToString();
                ret[5] = rw.TB.ToString();
                return ret;
            }
            else
            {
                // Thrown rather than returned, so an unauthenticated client gets a SOAP fault
                // instead of a null result; every method below does the same.
                throw new Exception("未通过安全验证");
            }
        }

        /// <summary>
        /// 用于序列版奖金贡献查询的信息
        /// </summary>
        /// <param name="Ymonth"></param>
        /// <param name="DistributorID"></param>
        /// <returns></returns>
        [WebMethod(Description = "need authentication!"), SoapHeader("userSOAPHeader")]
        public DataSet LoadBonusBaseInfo(string DistributorID, string Ymonth)
        {
            if (userSOAPHeader.IsValidUser("bonus"))
            {
                fun = new BaseFunction(Ymonth, userSOAPHeader.UserInfo);
                try
                {
                    // Any exception from the query is swallowed, and the caller gets null with no
                    // indication of the cause.
                    return fun.Inf.DisInfoConfig(DistributorID);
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

        /// <summary>
        /// 用于序列版奖金贡献查询的信息
        /// </summary>
        /// <param name="Ymonth"></param>
        /// <param name="DistributorID"></param>
        /// <returns></returns>
        [WebMethod(Description = "need authentication!"), SoapHeader("userSOAPHeader")]
        public VIEW_ORDDataTable LoadOrderInfo(string DistributorID, string Ymonth)
        {
            if (userSOAPHeader.IsValidUser("bonus"))
            {
                fun = new BaseFunction(Ymonth, userSOAPHeader.UserInfo);
                try
                {
                    return fun.Inf.DisOrdersInfo(DistributorID);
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

        /// <summary>
        /// 用于奖金贡献查询
        /// </summary>
        /// <param name="Ymonth"></param>
        /// <param name="DistributorID"></param>
        /// <returns></returns>
        /// 
        [WebMethod(Description = "need authentication!"), SoapHeader("userSOAPHeader")]
        public DataTable LoadAdjustment(string DistributorID, string Ymonth)
        {
            if (userSOAPHeader.IsValidUser("bonus"))
            {
                fun = new BaseFunction(Ymonth, userSOAPHeader.UserInfo);
                try
                {
                    DataTable dt = fun.Inf.DisTBinfo(DistributorID);
                    // A DataTable returned from a web method must have a TableName to be
                    // serialized, so it is named here. If the query returns null, setting the name
                    // throws and the catch returns null.
                    dt.TableName = "tbTable";
                    return dt;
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

        /// <summary>
        /// 用于奖金贡献查询
        /// </summary>
        /// <param name="Ymonth"></param>
        /// <param name="DistributorID"></param>
        /// <returns></returns>
        /// 
        [WebMethod(Description = "need authentication!"), SoapHeader("userSOAPHeader")]
        public DataTable LoadCNGZ(string DistributorID, string Ymonth)
        {
            if (userSOAPHeader.IsValidUser("bonus"))
            {
                fun = new BaseFunction(Ymonth, userSOAPHeader.UserInfo);
                try
                {
                    DataTable dt = fun.Inf.CNGetGZInformation(DistributorID);
                    // Named for serialization in the same way as tbTable in LoadAdjustment;
                    // gzTable is the name clients see.
                    dt.TableName = "gzTable";
                    return dt;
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

        /// <summary>
        /// 奖金计算总计的数据信息
        /// </summary>
        /// <param name="Ymonth"></param>
        /// <param name="DistributorID"></param>
        /// <returns></returns>
        /// 
        [WebMethod(Description = "need authentication!"), SoapHeader("userSOAPHeader")]
        public VIEW_BNS_MASTERDataTable LoadBnsMaster(string DistributorID, string Ymonth)
        {
            if (userSOAPHeader.IsValidUser("bonus"))
            {
                fun = new BaseFunction(Ymonth, userSOAPHeader.UserInfo);
                try
                {
                    // Returns the same table that DistributorBonusM flattens, but as the full
                    // typed table and with failures turned into null.
                    return fun.Inf.BonusMInfo(DistributorID);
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

        /// <summary>
        /// 奖金计算结果项的数量
        /// </summary>
        /// <param name="Ymonth"></param>
        /// <param name="DistributorID"></param>
        /// <returns></returns>
        /// 
        [WebMethod(Description = "need authentication!"), SoapHeader("userSOAPHeader")]
        public VIEW_BNS_DETAILDataTable LoadBnsDCont(string DistributorID, string Ymonth)
        {
            if (userSOAPHeader.IsValidUser("bonus"))
            {
                fun = new BaseFunction(Ymonth, userSOAPHeader.UserInfo);
                try
                {
                    // Takes the same distributor and period arguments as LoadBnsMaster but calls
                    // the BonusDCount query, which returns a detail-view table.
                    return fun.Inf.BonusDCount(DistributorID);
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

        /// <summary>
        /// 信息查询所需的信息
        /// </summary>
        /// <param name="keyword">关键词</param>
        /// <param name="searchType">查询类型(Dis/Shop 个人/单位)</param>
        /// <param name="Ymonth">年月</param>
        /// <returns></returns>
        /// 
        [WebMethod(Description = "need authentication!"), SoapHeader("userSOAPHeader")]
        public VIEW_DIS_INFMATIONDataTable LoadMultiBasicInfor(string keyword, string searchType, string Ymonth)
        {
            if (userSOAPHeader.IsValidUser("bonus"))
            {
                fun = new BaseFunction(Ymonth, userSOAPHeader.UserInfo);
                try
                {
                    // Passed to DisInfo as searchType first, then keyword, which is the reverse of
                    // this method's own parameter order.
                    return fun.Inf.DisInfo(searchType, keyword, true);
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

        /// <summary>
        /// 查询奖金项名称时所需信息
        /// </summary>
        /// <param name="keyword">关键词</param>
        /// <param name="nation">国家</param>
        /// <param name="Ymonth">年月</param>
        /// <returns></returns>
        /// 
        [WebMethod(Description = "need authentication!"), SoapHeader("userSOAPHeader")]
        public DataTable LoadBonusType(string keyword, string nation, string Ymonth)
        {
            if (userSOAPHeader.IsValidUser("bonus"))
            {
                fun = new BaseFunction(Ymonth, userSOAPHeader.UserInfo);
                try
                {
                    DataTable myDT = fun.Inf.BonusType(keyword, nation);
                    // Named bnType for serialization; keyword and nation are passed straight to
                    // BonusType.
                    myDT.TableName = "bnType";
                    return myDT;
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

        /// <summary>
        /// 奖金明细
        /// </summary>
        /// <param name="BH"></param>
        /// <param name="nation"></param>
        /// <param name="bonusDesc"></param>
        /// <param name="Ymonth"></param>
        /// <returns></returns>
        /// 
        [WebMethod(Description = "need authentication!"), SoapHeader("userSOAPHeader")]
        public VIEW_BNS_DETAILDataTable LoadBnsDetail(string BH, string nation, string bonusDesc, string Ymonth)
        {
            if (userSOAPHeader.IsValidUser("bonus"))
            {
                fun = new BaseFunction(Ymonth, userSOAPHeader.UserInfo);
                try
                {
                    // Unlike the other methods, this one takes BH, nation and bonusDesc rather
                    // than a distributor id. Ymonth only sets the period through BaseFunction.
                    return fun.Inf.BonusDInfo(BH, nation, bonusDesc);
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
    }

    #endregion
}
