/*
 * Exposes SOAP methods that check and correct records in ts_bonus_ord_master_err, each gated by
 * passing the ErrorOrderManage key to the header's IsValidUser. CheckUserIsExist looks up a
 * distributor's name by id. SaveOrders first calls CheckSave, which requires three things: the
 * distributor must exist, the order's WRITE_YEARMONTH must equal the current system year-month,
 * and the order's shop_id must be among the user's permitted shops. Only when CheckSave answers
 * "pass" does SaveOrders rewrite the row's distributor, sort id and status in a transaction.
 * Results come back as strings prefixed success:, fail:, error: or not exist:. The single oconn
 * field is shared by the lookup and the update.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Data;
using DIMP;
using DIMP.DAL;
using System.Data.OracleClient;
using System.Configuration;
using DIMP.DAL.DistributorInfo;
using BravolorGC;
using System.Web.Services.Protocols;
using Utilities;
using AppPermissionService=DotNet.Service.ServiceManager;

namespace beltelio.ErrorOrder
{
    /// <summary>
    /// 错误订单 service
    /// </summary>
    [WebService(Namespace = "http://bravolor.dimp/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class ErrorOrderService : System.Web.Services.WebService
    {
        /// <summary>
        /// Filled from the incoming SOAP header named in each SoapHeader attribute. Every method
        /// calls IsValidUser on it before doing any work.
        /// </summary>
        public userValidate userSOAPHeader;
        private BaseFunction fun;

        /// <summary>
        /// Scope code passed to the organize lookup in PrepareShopLists; it decides which shops
        /// count as the user's.
        /// </summary>
        private string PermissionItemScopeCode = "Resource.ManagePermission";

        /// <summary>
        /// One connection per service instance, used by GetErrOrderInfoByOrderID through a data
        /// adapter, which opens and closes a closed connection itself, and by SaveOrders, which
        /// opens it explicitly and closes it in finally.
        /// </summary>
        OracleConnection oconn = new OracleConnection(ConfigurationManager.AppSettings["oraConnectionString"].ToString());

        public ErrorOrderService()
        {
            userSOAPHeader = new userValidate();
        }

        /// <summary>
        /// 验证用户号是否存在
        /// </summary>
        /// <param name="distributor_id"></param>
        /// <returns></returns>
        [WebMethod(Description = "need authentication!"), SoapHeader("userSOAPHeader")]
        public string CheckUserIsExist(string distributor_id)
        {
            if (userSOAPHeader.IsValidUser("ErrorOrderManage"))
            {
                try
                {
                    // The current system year-month is fetched first, so the lookup runs against
                    // that period rather than one chosen by the caller.
                    queryData YearMonthD = new queryData();
                    string Ymonth = YearMonthD.SystemYearMonth()[0];
                    fun = new BaseFunction(Ymonth, userSOAPHeader.UserInfo);
                    // A null row is reported as fail:not found. Any exception, Oracle or
                    // otherwise, becomes error: plus its message.
                    DataRow dr = fun.Inf.baseDisInfoReal(distributor_id, true);

                    if (dr != null)
                    {
                        return "success:" + dr["DISTRIBUTOR_NAME"].ToString();
                    }
                    else
                    {
                        return "fail:not found";
                    }

                }
                catch (OracleException oracleEx)
                {
                    return "error:" + oracleEx.Message;
                }
                catch (System.Exception ex)
                {
                    return "error:" + ex.Message;
                }
            }
            else
            {
                return "error:no permission";
            }
        }


        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="order_sortID">orderSORT_ID</param>
        /// <param name="distributorID">distributor_id</param>
        /// <param name="distributorName">distributorName</param>
        /// <param name="oid">oid</param>
        /// <returns></returns>
        [WebMethod(Description = "need authentication!"), SoapHeader("userSOAPHeader")]
        public string SaveOrders(string order_sortID, string distributorID, String distributorName, string oid)
        {
            if (userSOAPHeader.IsValidUser("ErrorOrderManage"))
            {
                // CheckSave returns exactly "pass" when every rule holds. Any other string it
                // returns is passed back to the caller unchanged as the result.
                string strSQL = CheckSave(distributorID, oid);

                if (strSQL == "pass")
                {
                    // Marks the record corrected: STATUSID becomes 'Right', and the modify fields
                    // take the current year-month, the user's code and the database sysdate. The
                    // row is matched by oid.
                    strSQL = "update ts_bonus.ts_bonus_ord_master_err set\r\n                distributor_id=:distributorID,distributor_Name=:distributorName" +
                             ",orderSORT_ID=:orderSortID,STATUSID='Right',MODIFY_YEARMONTH=:modifyYearMonth,MODIFY_BY=:modifyBy" +
                             ",MODIFY_DATE=sysdate where oid = :oid";
                
                    OracleCommand cmd = new OracleCommand(strSQL, oconn);
                    // Null arguments are bound as DBNull, so the matching column is set to NULL.
                    cmd.Parameters.AddWithValue("distributorID", (object)distributorID ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("distributorName", (object)distributorName ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("orderSortID", (object)order_sortID ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("modifyYearMonth", (object)DIMPUtility.CurYMonth() ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("modifyBy", (object)userSOAPHeader.UserInfo.Code ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("oid", (object)oid ?? DBNull.Value);
                    // Opened before the try, so a failure to open propagates out of the web method
                    // instead of becoming an error: string.
                    oconn.Open();
                    OracleTransaction tran = oconn.BeginTransaction();
                    cmd.Transaction = tran;
            
                    try
                    {
                        int updated = cmd.ExecuteNonQuery();
         
                        // Commit is issued only when exactly one row changed. Zero or several rows
                        // give fail:updating, and no commit is issued before the connection is
                        // closed.
                        if (updated == 1)
                        {
                            tran.Commit();
                            strSQL = "success";
                        }
                        else
                        {
                            strSQL = "fail:updating";
                        }

                    }
                    catch (System.Exception ex)
                    {
                        // An exception rolls the update back and returns error: with the message.
                        // The finally block closes the connection in every outcome.
                        tran.Rollback();
                        strSQL = "error:"+ex.Message; 
                    }
                    finally
                    {
                        oconn.Close();
                    }
                }

                return strSQL;
            }
            else
            {
                return "fail:no pro";
            }


        }

        /// <summary>
        /// 检查可保存条件
        /// </summary>
        /// <param name="distributorID"></param>
        /// <param name="oid"></param>
        /// <returns></returns>
        public string CheckSave(string distributorID,string oid)
        {
            // The checks run in order, and the first one that fails decides the answer:
            // distributor, then year-month, then shop.
            try
            {
                queryData YearMonthD = new queryData();
                string Ymonth =YearMonthD.SystemYearMonth()[0];
                fun = new BaseFunction(Ymonth, userSOAPHeader.UserInfo);
                // Null means the distributor id is unknown for the current system year-month.
                VIEW_DIS_INFMATIONRow DisInfRow = fun.Inf.baseDisInfo(distributorID, true);

                if (DisInfRow == null) return "not exist:distributor";

                // If oid matches no record, CheckEdit reads from a null row. The resulting
                // exception comes back through the catch below as error: plus its message.
                if (!CheckEdit(oid))
                {
                    return "not exist:yearmonth";
                }

                DataRow OrderRow = GetErrOrderInfoByOrderID(oid);
                List<String> ShopLists = PrepareShopLists();
                // Passes only when the order's shop_id text appears among the codes returned by
                // PrepareShopLists.
                if (!(ShopLists != null && ShopLists.Contains(OrderRow["shop_id"].ToString())))
                {
                    return "not exist:shop";
                }

                return "pass";
            }
            catch (System.Exception ex)
            {
                return "error:" + ex.Message;
            }
        }


        /// <summary>
        /// True only when the record's WRITE_YEARMONTH text equals the first value of
        /// SystemYearMonth, i.e. the record was written in the current period.
        /// </summary>
        private bool CheckEdit(string oid)
        {
            DataRow OrderRow = GetErrOrderInfoByOrderID(oid);
            string write_yearmonth = OrderRow["WRITE_YEARMONTH"].ToString();
            queryData YearMonthD = new queryData();

            if (YearMonthD.SystemYearMonth()[0] == write_yearmonth)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// 通过订单号获取信息
        /// </summary>
        /// <param name="oid">订单号</param>
        /// <returns></returns>
        private DataRow GetErrOrderInfoByOrderID(string oid)
        {
            // Every column is fetched; the callers read shop_id and WRITE_YEARMONTH from the
            // result.
            string strSQL = "select * from ts_bonus.ts_bonus_ord_master_err where oid = :oid";
            try
            {
                OracleCommand cmd = new OracleCommand(strSQL, oconn);
                cmd.Parameters.AddWithValue("oid", (object)oid ?? DBNull.Value);
                OracleDataAdapter da = new OracleDataAdapter(cmd);
                DataSet ds = new DataSet();
                da.Fill(ds);
                // Rows[0] throws when no row matches, and the catch below turns that into null;
                // a database error reaches the caller.
                return ds.Tables[0].Rows[0];
            }
            catch (System.IndexOutOfRangeException)
            {
                // 返回空
                return null;
            }


        }

        /// <summary>
        /// 准备营业部
        /// </summary>
        /// <returns></returns>
        private List<String> PrepareShopLists()
        {
            DataTable dt = AppPermissionService.Instance.PermissionService.GetOrganizeDTByPermission(userSOAPHeader.UserInfo, userSOAPHeader.UserInfo.Id, PermissionItemScopeCode);


            List<String> ShopLists = new List<string>();


            foreach (DataRow dr in dt.Rows)
            {
                // Only rows whose category is "600" are kept. Their code column becomes the shop
                // identifier compared against the order's shop_id.
                if (dr["category"].ToString() == "600")
                {
                    ShopLists.Add(dr["code"].ToString());
                }
            }

            return ShopLists;

        }


    }
}
