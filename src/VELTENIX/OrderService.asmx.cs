/*
 * Exposes ASMX web methods that record an incoming product payment in Oracle tables and answer
 * status and member lookups. InsertTemp opens the shared connection, starts one transaction and
 * passes it to each lookup helper. As a result, the period lookup, member checks, order number
 * queries, inserts and flag updates all commit or roll back together. From the member lookups and
 * the price it decides whether to write a present sales row, an abroad sales row, both or neither,
 * after writing one payment detail row. CheckState_ByPaymentSerial and GetDistributorInfo_ByCode
 * run without a transaction, and their data adapter fills open and close the shared connection
 * themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Configuration;
using System.Data;
using System.Data.OracleClient;

namespace beltelio.VELTENIX
{
    /// <summary>
    /// Every method of the class builds its commands on the single oconn connection held by each
    /// instance.
    /// </summary>
    [WebService(Namespace = "http://bravolor.dimp/")]
    [WebServiceBinding(ConformsTo = System.Web.Services.WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class OrderServices : System.Web.Services.WebService
    {
        private string PermissionItemScopeCode = "Resource.ManagePermission";
        /// <summary>
        /// Built from the veltenixConnectionString app setting when the instance is created, so a
        /// missing setting makes construction fail. InsertTemp and CheckState_ByPaymentSerial open
        /// and close it by hand, while Fill calls made with it closed open it and close it again.
        /// </summary>
        private OracleConnection oconn = new OracleConnection(ConfigurationManager.AppSettings["veltenixConnectionString"].ToString());
        #region 插入流水号表
        /// <summary>
        /// The payment detail row is written first for each processed payment, with is_used '0' and
        /// IS_SENTPRESENT 0. InsertTemp later sets these to '3' and 1 by payment_serial when it
        /// writes the abroad or present sales row. oid comes from a sequence, and createon and
        /// TOSALE_TIME come from sysdate.
        /// </summary>
        private string insSql_Payment = @"insert into veltenix_zx.base_payment_detail
  (oid, payment_serial, product_id, product_name, product_price, product_pv, product_bv, sponsor_id, idcard, is_used, createon, distributor_id, distributor_name,PAID_IN,distributor_phone,zengpin_name,INSERT_PERIOD,TOSALE_PERIOD,IS_SENTPRESENT,TOSALE_TIME,nation_code)
values
  (veltenix_zx.SEQ_BASE_PAYMENT_DETAIL.nextval, :payment_serial, :product_id, :product_name, :product_price, :product_pv, :product_bv, :sponsor_id, :idcard, '0',  sysdate, :distributor_id, :distributor_name,:paid_in,:distributor_phone,:zengpin_name,:INSERT_PERIOD,'',0,sysdate,:nation_code)";

        #region 业绩报表插入语句
        /// <summary>
        /// Sales master insert for the abroad path (typeid 3). It differs from insSql_Present by
        /// filling modify_yearmonth instead of zengpin_name. InsertTemp binds :v_myearmonth to the
        /// period only when the member has exactly one calinformation row.
        /// </summary>
        private string insSql_Abroad = @"insert into veltenix_zx.base_sales_master
  (oid, order_id, distributor_id, sponsor_id, total_pv, total_bv, total_local, cur_yearmonth, payment_serial, 
createon, createuserid, createby,  shop_id, distributor_name, sponsor_name, typeid, statusid,PAID_IN,DISCOUNT,sponsor_IDCARD,distributor_IDCARD,DISTRIBUTOR_PHONE,GJ,modify_yearmonth)
values
  (veltenix_zx.seq_base_sales_master.nextval, :v_order_id, :v_distributor_id, :v_sponsor_id,
:v_total_pv, :v_total_bv, :v_total_local, :v_cur_yearmonth,
:v_payment_serial, sysdate, :v_createuserid, :v_createby, 
:v_shop_id, :v_distributor_name,:v_sponsor_name, :v_typeid, :v_statusid,
:v_PAID_IN,:v_DISCOUNT,:sponsor_IDCARD,:distributor_IDCARD,:DISTRIBUTOR_PHONE,:GJ,:v_myearmonth          
)";
        #endregion
        #region 赠品业绩表插入语句
        /// <summary>
        /// Sales master insert for the present path (typeid 2), carrying the present name in
        /// zengpin_name. Both sales inserts draw oid from the same sequence.
        /// </summary>
        private string insSql_Present = @"insert into veltenix_zx.base_sales_master
  (oid, order_id, distributor_id, sponsor_id, total_pv, total_bv, total_local, cur_yearmonth, payment_serial, 
createon, createuserid, createby,  shop_id, distributor_name, sponsor_name, typeid, statusid,PAID_IN,DISCOUNT,
sponsor_IDCARD,distributor_IDCARD,DISTRIBUTOR_PHONE,GJ,zengpin_name)
values
  (veltenix_zx.seq_base_sales_master.nextval, :v_order_id, :v_distributor_id, :v_sponsor_id,
:v_total_pv, :v_total_bv, :v_total_local, :v_cur_yearmonth,
:v_payment_serial, sysdate, :v_createuserid, :v_createby, 
:v_shop_id, :v_distributor_name,:v_sponsor_name, :v_typeid, :v_statusid,
:v_PAID_IN,:v_DISCOUNT,:sponsor_IDCARD,:distributor_IDCARD,:DISTRIBUTOR_PHONE,:GJ,:zengpin_name
)";
        #endregion


        /// <summary>
        /// Returns "1" after commit. Any exception thrown inside the try is turned into a rollback
        /// and the text "Error:" plus its message, so callers must test the returned string rather
        /// than expect a fault.
        /// </summary>
        [WebMethod(Description = "业绩中间表插入(返回字符串格式，‘1’为成功，异常返回ExceptionMessage)")]
        public String InsertTemp(string payment_serial, string product_id, string product_name, string product_price, string product_pv, string product_bv, string distributor_id, string distributor_name, string sponsor_id, string idcard, string paid_in, string distributor_phone, string zengpin_name,string nation_code)
        {
            // Opened here and closed in the finally. Every helper below receives ott, so its
            // command joins this transaction.
            oconn.Open();
            OracleTransaction ott = oconn.BeginTransaction();
            // Stays empty unless a branch below assigns a shop id. It feeds both getMaxOrderID and
            // the shop_id column.
            string op_shopid = "";
            try
            {
                // The period is always looked up for org "CN001" at the current date. With no
                // matching row, the throw lands in the catch, rolls back and returns "Error:" with
                // that message.
                DataTable dt_current = GetCurrentPeriod("CN001", DateTime.Now,ott);
                if (dt_current == null || dt_current.Rows.Count == 0) throw new Exception("业绩系统未设置业务周期");
                string insert_period = dt_current.Rows[0]["PERIOD_ID"].ToString();

                // Every branch of the member checks below sets this true, so the payment detail
                // insert runs whenever those checks finish without an exception.
                bool is_find_distributor = false;
                // Selects the abroad insert, while is_fromOut selects the present insert. Both can
                // be true: a member missing from infmaster, with a nation code other than "CN" and
                // a price of 50000 or more, gets both rows.
                bool is_inLand = false;
                bool is_fromOut = false;//境外标识
                /* 处理国家名称字段 */
                string op_gj = "1";
                string op_message = "";
                // Maps the price to a bracket value, and any value above zero marks the payment as
                // carrying a present under shop "CN000000". For example, "120000" gives 5000,
                // while "49999" or unparsable text gives 0 and no present.
                double localPrice = this.GetLocalByPrice(product_price);
                #region 根据金额设置是否赠品
                if (localPrice > 0)
                {
                    is_fromOut = true;
                    op_shopid = "CN000000";
                }
                #endregion

                #region 首先判断对面是否境内会员
                // An empty table means the member is not in ts_global_dis_infmaster.
                DataTable shop_id_dt = GetSponsorInfo_ByCode(distributor_id,ott);
                if (shop_id_dt == null || shop_id_dt.Rows.Count == 0)//TS_GLOBAL不存在该会员
                {
                    is_find_distributor = true;//找到
                    #region 不存在则按照传入的国家码填写，否则按照境内处理；
                    // For an unknown member with a code other than "CN", GJ comes from the nation
                    // table and the shop id is the code plus "000000", e.g. "MY" gives "MY000000".
                    // An unknown code throws and rolls back. is_fromOut is left as set by the
                    // price, so a present row may still follow.
                    if (nation_code != "CN")
                    {
                        is_inLand = true;
                        op_gj = GetNationIDByCode(nation_code,ott);
                        op_shopid = nation_code + "000000";
                    }
                    #endregion
                }
                else
                {
                    // The later Substring(0, 2) throws on a shop id shorter than two characters,
                    // which rolls the whole call back.
                    string op_shopid_que = shop_id_dt.Rows[0]["SHOP_ID"].ToString();
                    // Null both when the member has no calinformation row and when it has several,
                    // because the helper returns a row only on exactly one match.
                    DataRow dt_transfer = GetDistributorByCode_tsglobal(distributor_id,ott);//查询数据库再根据地区设置境内境外
                    if (null == dt_transfer)
                    {
                        is_find_distributor = true;//找到
                        #region 判断进货会员在TS_GLOBAL的地址信息，若是inland，则按照原样填写，否则特殊处理
                        // A "CN" code, or a code whose nation ID is "1", leaves the flags as the
                        // price set them. Any other code switches to the abroad path and cancels
                        // the present.
                        if (nation_code == "CN")
                        {
                            is_find_distributor = true;//找到
                        }
                        else
                        {
                            string gj_id=GetNationIDByCode(nation_code,ott);
                            if (gj_id == "1")
                            {
                                is_find_distributor = true;//找到
                            } 
                            else
                            {
                                is_find_distributor = true;//找到
                                is_inLand = true;
                                is_fromOut = false;
                                op_gj = gj_id;
                                op_shopid = nation_code + "000000";
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        // An infmaster shop id not starting with "CN" means the abroad path, with
                        // GJ and SHOP_ID taken from the calinformation row and the present
                        // cancelled.
                        if (op_shopid_que.Substring(0, 2) != "CN")
                        {
                            is_find_distributor = true;//找到
                            is_inLand = true;
                            is_fromOut = false;
                            op_gj = dt_transfer["GJ"].ToString();
                            op_shopid = dt_transfer["SHOP_ID"].ToString();
                        }
                        else
                        {
                            is_find_distributor = true;//找到
                            double op_xj = 0;
                            // The level is parsed from the xj column, and unparsable text leaves
                            // 0. A level above 6 cancels the present: xj 7 drops it, while xj 6
                            // keeps it.
                            double.TryParse(dt_transfer["xj"].ToString(), out op_xj);
                            if(op_xj>6) is_fromOut = false;                            
                        }                     
                    }
                }
                #endregion

                // Reached with true whenever the checks above did not throw, so the payment detail
                // row is written for every such call.
                if (is_find_distributor)
                {
                    #region 先将数据插入处理流水号表  插入成功即认为处理完
                    // Parameters bind by name to the :placeholders of insSql_Payment. The
                    // command's Transaction must be ott because the connection has a transaction
                    // open.
                    OracleCommand payment_inscom = new OracleCommand(insSql_Payment, oconn);
                    payment_inscom.Transaction = ott;
                    OracleParameter[] payment_ins_parameters = { 
                                                         new OracleParameter("payment_serial",payment_serial),
                                                         new OracleParameter("product_id",product_id),
                                                         new OracleParameter("product_name",product_name), 
                                                         new OracleParameter("product_price",product_price),
                                                         new OracleParameter("product_pv",product_pv),
                                                         new OracleParameter("product_bv",product_bv),
                                                         new OracleParameter("distributor_id",distributor_id),
                                                         new OracleParameter("distributor_name",distributor_name),
                                                         new OracleParameter("sponsor_id",sponsor_id),
                                                         new OracleParameter("idcard",idcard),
                                                         new OracleParameter("paid_in",paid_in),
                                                         new OracleParameter("distributor_phone",distributor_phone),
                                                         new OracleParameter("zengpin_name",zengpin_name),
                                                         new OracleParameter("INSERT_PERIOD",insert_period),
                                                         new OracleParameter("nation_code",nation_code)
                                                         
                                                     };
                    foreach (OracleParameter para in payment_ins_parameters)
                    {
                        payment_inscom.Parameters.Add(para);//使用参数形式赋值
                    }
                    op_message = payment_inscom.ExecuteNonQuery().ToString();
                    #endregion
                    // Present row: typeid 2, statusid 0, total_local "0", createby "Auto_Present",
                    // with PV and BV passed through unchanged from the caller.
                    if (is_fromOut)
                    {
                        #region 赠品直接插入业绩表
                        OracleCommand insertcom = new OracleCommand(insSql_Present, oconn);
                        insertcom.Transaction = ott;
                        OracleParameter[] ins_parameters = { 
                                                     new OracleParameter("v_payment_serial",payment_serial.ToUpper()),
                                                     new OracleParameter("v_order_id",getMaxOrderID(insert_period, op_shopid.ToUpper(),ott)),
                                                     new OracleParameter("v_distributor_id",distributor_id),
                                                     new OracleParameter("v_sponsor_id",sponsor_id),
                                                     new OracleParameter("v_distributor_name",distributor_name),
                                                     new OracleParameter("v_sponsor_name",""),
                                                     new OracleParameter ("v_typeid",OracleType.Number){Value=2},
                                                     new OracleParameter ("v_statusid",OracleType.Number){Value=0}, 
                                                     new OracleParameter("v_total_pv",product_pv),
                                                     new OracleParameter("v_total_bv",product_bv),
                                                     new OracleParameter("v_total_local","0"),
                                                     new OracleParameter("v_cur_yearmonth",insert_period),
                                                     new OracleParameter("v_createuserid",""),
                                                     new OracleParameter("v_createby","Auto_Present"),
                                                     new OracleParameter("v_shop_id",op_shopid.ToUpper()),
                                                     new OracleParameter("v_PAID_IN",paid_in),
                                                     new OracleParameter ("v_DISCOUNT","0"),
                                                     new OracleParameter("sponsor_IDCARD",""),
                                                     new OracleParameter("distributor_IDCARD",idcard.Trim()),
                                                     new OracleParameter("DISTRIBUTOR_PHONE",distributor_phone),
                                                     new OracleParameter("GJ",op_gj),
                                                     new OracleParameter("zengpin_name",zengpin_name)
                                                 };
                            foreach (OracleParameter para in ins_parameters)
                            {
                                insertcom.Parameters.Add(para);//使用参数形式赋值
                            }
                            op_message = insertcom.ExecuteNonQuery().ToString();

                            // Marks every payment detail row with this serial, including the one
                            // just inserted, as having had its present sent.
                            string updateSql = "update veltenix_zx.base_payment_detail set \r\n                                        IS_SENTPRESENT = 1\r\n                                        where payment_serial = :payment_serial ";
                            OracleParameter para1 = new OracleParameter("payment_serial", payment_serial);
                            OracleCommand cmd = new OracleCommand(updateSql, oconn);
                            cmd.Transaction = ott;
                            cmd.Parameters.Add(para1);
                            op_message = cmd.ExecuteNonQuery().ToString();

                        #endregion
                    }
                    // Abroad row: typeid 3 with createby "Auto_Abroad". PV and BV are derived from
                    // the price rather than taken from the caller.
                    if (is_inLand)
                    {
                        #region  境外和境内
                        // Looked up again so the row can depend on whether the member has exactly
                        // one calinformation row. If so, statusid is "1" and v_myearmonth is the
                        // period; otherwise statusid is "3" and v_myearmonth is empty.
                        DataRow drow = GetDistributorByCode_tsglobal(distributor_id,ott);
                        bool boldrow = drow != null;
                        OracleParameter[] ins_parameters = { 
                                                                           new OracleParameter("v_payment_serial",payment_serial.ToUpper()),//销售单号
                                                                           new OracleParameter("v_order_id",getMaxOrderID(insert_period, op_shopid,ott).ToUpper()),//订单号
                                                                           new OracleParameter("v_distributor_id",distributor_id),//经销商ID
                                                                           new OracleParameter("v_sponsor_id",sponsor_id),
                                                                           new OracleParameter("v_distributor_name",distributor_name),
                                                                           new OracleParameter("v_sponsor_name",""),
                                                                           new OracleParameter ("v_typeid","3"),
                                                                           (boldrow)?new OracleParameter ("v_statusid","1"):new OracleParameter ("v_statusid","3"), 
                                                                           new OracleParameter("v_total_pv",double.TryParse(product_price,out localPrice)?(localPrice*0.4):(localPrice)),
                                                                           new OracleParameter("v_total_bv",double.TryParse(product_price,out localPrice)?localPrice*0.4:(localPrice)),
                                                                           new OracleParameter("v_total_local",product_price),
                                                                           new OracleParameter("v_cur_yearmonth",insert_period),
                                                                           new OracleParameter("v_createuserid",""),
                                                                           new OracleParameter("v_createby","Auto_Abroad"),
                                                                           new OracleParameter("v_shop_id",op_shopid.ToUpper()),
                                                                           new OracleParameter("v_PAID_IN",paid_in),
                                                                           new OracleParameter ("v_DISCOUNT",""),
                                                                           new OracleParameter("sponsor_IDCARD",""),
                                                                           new OracleParameter("distributor_IDCARD",idcard),
                                                                           new OracleParameter("DISTRIBUTOR_PHONE",distributor_phone),
                                                                           new OracleParameter("GJ",op_gj),
                                                                     (boldrow)?new OracleParameter("v_myearmonth",insert_period):new OracleParameter("v_myearmonth","") 
                                                                  };
                        OracleCommand insertSalesCmd = new OracleCommand(insSql_Abroad, oconn);
                        insertSalesCmd.Transaction = ott;
                        // AddRange binds the parameters by name, just as the loops above do.
                        insertSalesCmd.Parameters.AddRange(ins_parameters);
                        op_message = insertSalesCmd.ExecuteNonQuery().ToString();

                        // Sets is_used to '3' on every payment detail row with this serial,
                        // recording that a sales row was written for it.
                        string updateSql = "update veltenix_zx.base_payment_detail set \r\n                                        is_used = '3'\r\n                                        where payment_serial = :payment_serial ";
                        OracleParameter para1 = new OracleParameter("payment_serial", payment_serial);
                        OracleCommand cmd = new OracleCommand(updateSql, oconn);
                        cmd.Transaction = ott;
                        cmd.Parameters.Add(para1);
                        op_message = cmd.ExecuteNonQuery().ToString();
                        #endregion
                    }
                }
                // Commits only after every insert and update; any exception above skips this and
                // reaches the rollback.
                ott.Commit();
                return "1";
            }
            catch (Exception ExceptionMessage)
            {
                ott.Rollback();
                return "Error:" + ExceptionMessage.Message;
            }
            finally { oconn.Close(); }
        }
        #endregion

        #region 处理与设置相关
        /// <summary>
        /// 根据国家简码查数据库处理成业绩表可以识别的国家码
        /// </summary>
        /// <param name="nation_id"></param>
        /// <returns></returns>
        private string GetNationIDByCode(string nation_id,OracleTransaction otc)
        {
            // Returns the ID column for the given nation code. It throws when there is no row or
            // the ID is null, which InsertTemp turns into a rollback.
            string nation_exist_sql = "select ID from ts_global.ts_global_sys_nation t where t.nation_id=:nation_id";
            OracleCommand nation_cmd = new OracleCommand(nation_exist_sql, oconn);
            nation_cmd.Transaction = otc;
            // A null code is sent as DBNull, which matches no row under "=", so it ends in the
            // throw.
            nation_cmd.Parameters.Add(new OracleParameter("nation_id", (object)nation_id ?? DBNull.Value));
            object gj_exist = nation_cmd.ExecuteScalar();
            if (gj_exist == null || gj_exist == DBNull.Value) throw new Exception("不可识别的国家码");
            return gj_exist.ToString();
        }
        /// <summary>
        /// 根据金额的不同获取对应的本币价格
        /// </summary>
        /// <param name="product_price"></param>
        /// <returns></returns>
        private Double GetLocalByPrice(string product_price)
        {
            // Brackets include their lower bound and exclude their upper: 150000 gives 7500, and
            // 149999.99 gives 5000. Prices below 50000, negative prices and unparsable text all
            // give 0.
            double pprice = 0;
            double localPrice = 0;
            double.TryParse(product_price, out pprice);
            if (pprice < 50000) return 0;
            else if (pprice >= 50000 && pprice < 100000) localPrice = 2500;
            else if (pprice >= 100000 && pprice < 150000) localPrice = 5000;
            else if (pprice >= 150000 && pprice < 200000) localPrice = 7500;
            else if (pprice >= 200000 && pprice < 300000) localPrice = 10000;
            else if (pprice >= 300000 && pprice < 400000) localPrice = 15000;
            else if (pprice >= 400000 && pprice < 500000) localPrice = 20000;
            else if (pprice >= 500000) localPrice = 25000;
            return localPrice;
        }
        #endregion

        #region 查询订单状态  查询经销商信息
        /// <summary>
        /// Looks in the sales table first and falls back to the payment detail table only to tell a
        /// pending serial from an unknown one.
        /// </summary>
        [WebMethod(Description = "根据流水号查询具体状态（返回DataTable）")]
        public DataTable CheckState_ByPaymentSerial(string serial)
        {
            // This Fill runs with oconn closed, so the adapter opens and closes the connection
            // itself.
            string selstringSql = "select  \r\n  distributor_id, sponsor_id, total_pv, total_bv, total_local, cur_yearmonth, payment_serial,shop_id, distributor_name, sponsor_name, typeid,   discount,  paid_in,  distributor_idcard, distributor_phone,createon from veltenix_zx.base_sales_master where payment_serial=:serial";
            DataTable table = new DataTable();
            table.TableName = "serial";
            OracleCommand cmdca = new OracleCommand(selstringSql, oconn);
            cmdca.Parameters.Add(new OracleParameter("serial", serial));
            OracleDataAdapter da = new OracleDataAdapter(cmdca);
            da.Fill(table);
            
            // With no sales row, the method returns the empty table if a payment detail row
            // exists, and null if neither table knows the serial.
            if (table.Rows.Count == 0)
            {
                //查询流水表查看
                string find_pay_sql = "select count(oid) from veltenix_zx.base_payment_detail t where t.payment_serial=:serial";
                // Opened by hand because ExecuteScalar, unlike Fill, needs an open connection. The
                // finally closes it even when the query fails.
                oconn.Open();
                int payExist;
                try
                {
                    cmdca = new OracleCommand(find_pay_sql, oconn);
                    cmdca.Parameters.Add(new OracleParameter("serial", serial));
                    payExist = Convert.ToInt32(cmdca.ExecuteScalar());
                }
                finally { oconn.Close(); }
                if (payExist > 0)
                { return table; }
                else return null;
            }
            return table;
        }

        /// <summary>
        /// Tries FTCRM customer data first, then the infmaster table. It returns a table named
        /// "disinfo" with at most one row, or a one-row "errorTable".
        /// </summary>
        [WebMethod(Description = "根据编号查询人信息（返回DataTable）")]
        public DataTable GetDistributorInfo_ByCode(string dis_code)
        {
            #region 变量初始化及表格定义
            // Tracks the INTERFNO of the FTCRM row being tried.
            string ord_dis_code = dis_code;
            bool isFind = false;//判断已找到
            bool isSeek = false;
            // Doubles each single quote so a quote in the code stays inside the quoted literals of
            // tempSql. A null code becomes empty text.
            string safe_code = (dis_code ?? "").Replace("'", "''");
            // Matches the code against mobile, custno, IDNO or INTERFNO, so one input can return
            // several customers.
            string tempSql = @"select INTERFNO,IDNO,POSTNO,ADDRESS,MOBILE,custname,parentmrid  from 
            DATATALK_CN.DISTROBUTOR_EX t where t.MOBILE='" + safe_code + "' or t.custno='" + safe_code + "' or t.IDNO='" + safe_code + "' or t.INTERFNO='" + safe_code + "'";
            // Only distributor_id, distributor_name and shop_id from this query are copied into
            // the result; its other columns are constants.
            string sqlExistSponsor = @"select distributor_id,distributor_name,0 as xj, shop_id,
                                            '' as POSTNO,'' as ADDRESS,'' as MOBILE,'' as IDNO from 
            ts_global.ts_global_dis_infmaster t where t.distributor_id=:dis_code";
            #endregion

            try
            {
                // The result holds at most row 0, which each step below overwrites.
                DataTable serialTable = PrepareSerialTable();
                BravolorGC.OracleDataAccess order = new BravolorGC.OracleDataAccess("datatalk_cn", "<password>", "FTCRM");
                DataTable tempSer_Table = order.getTable(tempSql);
                tempSer_Table.TableName = "da";
                DataTable disTable = new DataTable();
                disTable.TableName = "ts";
                // Each FTCRM match overwrites row 0 with its own fields, then its INTERFNO is
                // checked in infmaster. The first hit there replaces id, name and shop and stops
                // the loop. If there is no hit, row 0 keeps the fields of the last FTCRM row
                // tried.
                if (tempSer_Table != null && tempSer_Table.Rows.Count > 0)//从FTCRM中查到
                {
                    serialTable.Rows.Add(serialTable.NewRow());
                    isSeek = true;
                    foreach (DataRow dtrow in tempSer_Table.Rows)
                    {
                        serialTable.Rows[0]["IDNO"] = dtrow["IDNO"];
                        serialTable.Rows[0]["POSTNO"] = dtrow["POSTNO"];
                        serialTable.Rows[0]["ADDRESS"] = dtrow["ADDRESS"];
                        serialTable.Rows[0]["MOBILE"] = dtrow["MOBILE"];
                        serialTable.Rows[0]["distributor_id"] = dtrow["INTERFNO"];
                        serialTable.Rows[0]["distributor_name"] = dtrow["custname"];
                        serialTable.Rows[0]["shop_id"] = dtrow["parentmrid"];
                        serialTable.Rows[0]["xj"] = "0";
                        ord_dis_code = serialTable.Rows[0]["distributor_id"].ToString();
                        // disTable is filled in place, so the check below sees the rows this call
                        // adds.
                        GetDisInfo_infomaster(ord_dis_code, sqlExistSponsor, serialTable, disTable);
                        if (disTable == null || disTable.Rows.Count == 0)
                        {
                            continue;
                        }
                        else
                        {
                            isFind = true;
                            break;
                        }
                    }
                }
                // As a fallback, the raw input code is looked up in infmaster. If found, only id,
                // name and shop in row 0 are replaced, and FTCRM fields already written stay. A
                // row is added only when none exists yet.
                if (!isFind)
                {
                    FillTable(dis_code, sqlExistSponsor, disTable);
                    if (disTable != null && disTable.Rows.Count > 0)
                    {
                        if (isSeek != true)
                            serialTable.Rows.Add(serialTable.NewRow());
                        serialTable.Rows[0]["distributor_id"] = disTable.Rows[0]["distributor_id"];
                        serialTable.Rows[0]["distributor_name"] = disTable.Rows[0]["distributor_name"];
                        serialTable.Rows[0]["shop_id"] = disTable.Rows[0]["shop_id"];
                    }
                }
                serialTable.TableName = "disinfo";
                serialTable.AcceptChanges();
                return serialTable;
            }
            catch (Exception ee)
            {
                // Failures come back as a one-row table named "errorTable" holding the message in
                // column "ee", so callers must check the table name rather than catch a fault.
                DataTable errorTable = new DataTable();
                errorTable.Columns.Add("ee");
                errorTable.TableName = "errorTable";
                DataRow errorRow = errorTable.NewRow();
                errorRow[0] = ee.Message;
                errorTable.Rows.Add(errorRow);
                return errorTable;
            }
        }

        /// <summary>
        /// 外部第一次查询后，第二次查询Tiens_Global表中是否存在该会员
        /// </summary>
        /// <param name="DISTRIBUTOR_ID"></param>
        /// <param name="sql">第二次查询语句</param>
        /// <param name="serialTable">最终要存入serialTable中</param>
        /// <param name="tempSer_Table">第二次查询后直接存储表</param>
        private void GetDisInfo_infomaster(string DISTRIBUTOR_ID, string sql, DataTable serialTable, DataTable tempSer_Table)
        {
            // Copies id, name and shop from the first fetched row into row 0 of serialTable, which
            // must already have a row.
            FillTable(DISTRIBUTOR_ID, sql, tempSer_Table);
            if (tempSer_Table != null && tempSer_Table.Rows.Count != 0)
            {
                serialTable.Rows[0]["distributor_id"] = tempSer_Table.Rows[0]["distributor_id"];
                serialTable.Rows[0]["distributor_name"] = tempSer_Table.Rows[0]["distributor_name"];
                serialTable.Rows[0]["shop_id"] = tempSer_Table.Rows[0]["shop_id"];
            }
        }

        /// <summary>
        /// 根据sql语句填入目标表里
        /// </summary>
        /// <param name="dis_code"></param>
        /// <param name="sql"></param>
        /// <param name="tempSer_Table"></param>
        private void FillTable(string dis_code, string sql, DataTable tempSer_Table)
        {
            // No transaction is set, so this is only usable while no InsertTemp transaction is
            // open. The query must use the :dis_code placeholder.
            OracleCommand cmd1 = new OracleCommand(sql, oconn);
            cmd1.Parameters.Add(new OracleParameter("dis_code", dis_code));
            OracleDataAdapter da = new OracleDataAdapter(cmd1);
            // Fill appends to rows already in the table rather than replacing them.
            da.Fill(tempSer_Table);
        }

        /// <summary>
        /// 定义新表格
        /// </summary>
        /// <returns></returns>
        private DataTable PrepareSerialTable()
        {
            // Columns added by name alone are of type string, so values copied in from query rows
            // are stored as text.
            DataTable serialTable = new DataTable();
            serialTable.TableName = "dis";
            serialTable.Columns.Add("distributor_id");
            serialTable.Columns.Add("distributor_name");
            serialTable.Columns.Add("xj");
            serialTable.Columns.Add("shop_id");
            serialTable.Columns.Add("IDNO");
            serialTable.Columns.Add("POSTNO");
            serialTable.Columns.Add("ADDRESS");
            serialTable.Columns.Add("MOBILE");
            return serialTable;
        }

        public DataTable GetSponsorInfo_ByCode(string spo_code,OracleTransaction otc)
        {
            // Returns every column of the matching infmaster rows, and an empty table when none
            // match. InsertTemp reads SHOP_ID from the first row.
            string sqlExistSponsor = @"select * from ts_global.ts_global_dis_infmaster t where t.distributor_id=:dis_code";
            DataTable disTable = new DataTable();
            disTable.TableName = "disinfo";
            OracleCommand cmd1 = new OracleCommand(sqlExistSponsor, oconn);
            cmd1.Transaction = otc;
            cmd1.Parameters.Add(new OracleParameter("dis_code", spo_code));
            OracleDataAdapter da = new OracleDataAdapter(cmd1);
            da.Fill(disTable);
            return disTable;
        }

        /// <summary>
        /// Returns the row only when exactly one calinformation row matches; none or several give
        /// null.
        /// </summary>
        public DataRow GetDistributorByCode_tsglobal(string dis_code, OracleTransaction otc)
        {
            string sqlExistSponsor = @"select distributor_id,distributor_name,sponsor_id,xj,nation_id,shop_id,GJ from
            ts_global.ts_global_dis_calinformation t
where t.distributor_id=:dis_code";
            DataTable disTable = new DataTable();
            disTable.TableName = "disinfo";
            OracleCommand cmd1 = new OracleCommand(sqlExistSponsor, oconn);
            cmd1.Transaction = otc;
            cmd1.Parameters.Add(new OracleParameter("dis_code", dis_code));
            OracleDataAdapter da = new OracleDataAdapter(cmd1);
            da.Fill(disTable);
            if (disTable.Rows.Count == 1) return disTable.Rows[0];
            return null;
        }
        #endregion
        #region 查询订单编号
        private string getMaxOrderID(string period, string shopid, OracleTransaction otc)
        {
            // Gets the largest four-character ORDER_ID suffix in this period and shop. The max is
            // a string comparison, which follows numeric order while every suffix is four digits.
            string sql = "Select max(substr( ORDER_ID,length( ORDER_ID)-3,4) )FROM veltenix_zx.base_sales_master WHERE CUR_YEARMONTH=:period AND shop_id=:shopid";
            DateTime dtn = DateTime.Now;
            // The prefix is "VELTENIX00100", then four characters of the period from index 2, then
            // four digits of the current tick count from index 11. For example, period "202405"
            // contributes "2405". A period shorter than six characters makes Substring throw.
            string orderid = "VELTENIX00100" + period.Substring(2, 4) + dtn.Ticks.ToString().Substring(11, 4);
            OracleCommand odc = new OracleCommand(sql, oconn);
            odc.Transaction = otc;
            odc.Parameters.Add(new OracleParameter("period", period));
            odc.Parameters.Add(new OracleParameter("shopid", shopid));
            object maxOrderNo = odc.ExecuteScalar();
            // With no matching row the max is DBNull, whose text is empty, so the suffix starts at
            // "0001". Otherwise it is the max plus one, padded to four digits, e.g. "0041" gives
            // "0042"; a non-numeric suffix throws.
            if (maxOrderNo.ToString() == "") return orderid + "0001";
            else
                return orderid + string.Format("{0:D4}", Convert.ToInt32(maxOrderNo) + 1);
        }
        #endregion

        #region Datatable+
        /// <summary>
        /// 获取当前编号所属期间
        /// </summary>
        /// <param name="OrgId">默认地区编号</param>
        /// <param name="DateTimeNow">默认访问日期</param>
        /// <returns>返回期间表</returns>
        public DataTable GetCurrentPeriod(string OrgId, DateTime DateTimeNow,OracleTransaction otc)
        {
            DataTable dtPeriod = new DataTable();
            // Finds period rows of type 1 for the org whose begin and end dates enclose the given
            // date.
            string periodSql = @"SELECT * FROM dsys_extra.DS_PERIOD T WHERE T.ORG_ID=:OrgId AND :DateTimeNow BETWEEN T.BEGIN_DATE AND T.END_DATE AND T.PERIOD_TYPE_ID = 1";
            OracleParameter[] pars = {
                                         new OracleParameter("OrgId",OrgId), 
                                         new OracleParameter("DateTimeNow",OracleType.DateTime){Value=DateTimeNow.ToString("yyyy-MM-dd")}
                                     };
            OracleDataAdapter odda = new OracleDataAdapter(periodSql, oconn);
            // Set because InsertTemp calls this while its transaction is open on oconn.
            odda.SelectCommand.Transaction = otc;
            foreach(OracleParameter op in pars)
            odda.SelectCommand.Parameters.Add(op);
            odda.Fill(dtPeriod);
            return dtPeriod;
        }
        #endregion
    }
}
