/*
 * Publishes SOAP operations that write distributor detail rows, login accounts, role links and
 * passwords to Oracle tables through oraDataAccess. Every operation first checks the userValidate
 * header against the "userManage" module, throws "Illegal invoke." on failure and returns "ok" on
 * success. Most statements bind values as :pN placeholders from a one-row string[,] whose column N
 * feeds :pN. modifyUser and deleteUser instead splice literals into the SQL with single quotes
 * doubled. A password change writes two tables, each with its own encoding.
 */
namespace beltelio.UserManagement
{
    using System;
    using System.Web;
    using System.Web.Services;
    using System.Web.Services.Protocols;

    using DotNet.Manager;

    using BravolorGC.DataAccessFact;



    /// <summary>
    /// UserManagement 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://bravolor.dimp/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class UserManagement : System.Web.Services.WebService
    {
        public userValidate userSOAPHeader;
        private BaseFunction fun;

        public UserManagement()
        {
            userSOAPHeader = new userValidate();
        }
        /// <summary>
        /// 新增会员信息 (GETCARD 1:需要补办卡 null:不需要补办卡)
        /// </summary>
        [WebMethod]
        [SoapHeader("userSOAPHeader")]
        public string AddUserMsg_new(string[] DisMsg)
        {
            //添加数据
            string[,] cmds = new string[1, DisMsg.Length];
            // Copies the array into row 0 so that element i binds to :p{i}; this runs before the
            // header check, so a null DisMsg fails here even for a caller who would not pass
            // validation.
            for (int i = 0; i < DisMsg.Length; i++)
            {
                cmds[0, i] = DisMsg[i];
            }

            if (userSOAPHeader.IsValidUser("userManage"))
            {
                // DisMsg needs at least 43 elements, in column order. CREATION_DATE comes from
                // sysdate rather than the array, so :p34 feeds SIGNUP_STATE and GETCARD is element
                // 35. The date columns at 7, 8, 14 and 17 go through strDate, so a blank value
                // binds without to_date.
                string cmdText = "INSERT INTO TS_GLOBAL.TS_GLOBAL_DIS_INFDETAIL   ( DISTRIBUTOR_ID, TELEPHONE, MOBILE, EMAIL, POSTCODE, ADDRESS, BANK_PROVINCE, SIGNUP_DATE, FALLIN_DATE, ID_NUMBER, RACE, FAX,DRIVER_LICENSE_NUMBER, PASSPORT_NUMBER,BIRTHDAY, SPOUSE_ID, SPOUSE_NAME,   SPOUSE_BIRTHDAY, POSTADDRESS, SEX, ADDRESS1, BANK_CITY, AGE, INCOME, DEGREE, SPOUSE_VOCATION, SPOUSE_DEGREE, DISTRIBUTOR_VOCATION,  SPOUSE_SEX, TAX_CODE, CUR_YEARMONTH,CREATED_BY, BANKACCOUNT, BANKNAME,CREATION_DATE,SIGNUP_STATE,GETCARD,PRIVATE_CERTIF,LEGAL_CERTIF,ATTRIBUTE,PRIVATE_TAXNUMBER,LEGAL_TAXNUMBER,STATISTICS_CODE,LAW_ADDRESS)" +
                    "VALUES (:p0,:p1,:p2,:p3,:p4,:p5,:p6," + strDate(DisMsg[7], 7) + "," + strDate(DisMsg[8], 8)
                    + ",:p9,:p10,:p11,:p12,:p13," + strDate(DisMsg[14], 14) + ",:p15,:p16," + strDate(DisMsg[17], 17) +
                    ",:p18,:p19,:p20,:p21,:p22,:p23,:p24,:p25,:p26,:p27,:p28,:p29,:p30,:p31,:p32,:p33,sysdate,:p34,:p35,:p36,:p37,:p38,:p39,:p40,:p41,:p42)";
                oraDataAccess.executeSQL(cmdText, cmds);
                return "ok";
            }
            else throw new Exception("Illegal invoke.");
        }

        /// <summary>
        /// 更新会员信息 (GETCARD 1:需要补办卡 null:不需要补办卡)
        /// </summary>
        [WebMethod]
        [SoapHeader("userSOAPHeader")]
        public string UpdateUserMsg_new(string[] DisMsg)
        {
            //添加数据
            string[,] cmds = new string[1, DisMsg.Length];
            for (int i = 0; i < DisMsg.Length; i++)
            {
                cmds[0, i] = DisMsg[i];
            }

            if (userSOAPHeader.IsValidUser("userManage"))
            {
                // This layout is not the insert's: :p0 is the key in WHERE, 41 elements are
                // needed, and index 7 is ID_NUMBER here but SIGNUP_DATE in the insert. The dates
                // at 12, 15, 30 and 31 always pass through to_date, and GETCARD is :p33.
                string cmdText = "update TS_GLOBAL.TS_GLOBAL_DIS_INFDETAIL set TELEPHONE= :p1, MOBILE= :p2, EMAIL= :p3, POSTCODE = :p4, ADDRESS  = :p5, BANK_PROVINCE= :p6, ID_NUMBER= :p7, RACE = :p8, FAX  = :p9, DRIVER_LICENSE_NUMBER = :p10, PASSPORT_NUMBER= :p11, BIRTHDAY = to_date(:p12,'yyyy-mm-dd hh24:mi:ss'), SPOUSE_ID= :p13, SPOUSE_NAME= :p14, SPOUSE_BIRTHDAY =to_date(:p15,'yyyy-mm-dd hh24:mi:ss'), POSTADDRESS= :p16, SEX  = :p17, address1 = :p18, BANK_CITY= :p19, AGE = :p20, INCOME = :p21, DEGREE= :p22, SPOUSE_VOCATION= :p23, SPOUSE_DEGREE  = :p24, DISTRIBUTOR_VOCATION  = :p25, SPOUSE_SEX = :p26, TAX_CODE= :p27, BANKACCOUNT= :p28, BANKNAME = :p29,SIGNUP_DATE=to_date(:p30,'yyyy-mm-dd hh24:mi:ss'),  FALLIN_DATE=to_date(:p31,'yyyy-mm-dd hh24:mi:ss'),SIGNUP_STATE=:p32,GETCARD\t=\t:p33,PRIVATE_CERTIF\t=\t:p34,LEGAL_CERTIF\t=\t:p35,ATTRIBUTE\t=\t:p36,PRIVATE_TAXNUMBER\t=\t:p37,LEGAL_TAXNUMBER\t=\t:p38,STATISTICS_CODE\t=\t:p39,LAW_ADDRESS\t=\t:p40  where DISTRIBUTOR_ID = :p0";
                oraDataAccess.executeSQL(cmdText, cmds);
                return "ok";
            }
            else throw new Exception("Illegal invoke.");
        }

        /// <summary>
        /// 新增用户与用户权限关系
        /// </summary>
        [WebMethod]
        [SoapHeader("userSOAPHeader")]
        public string addNewUser(string[] DisMsg)
        {
            //添加数据
            if (userSOAPHeader.IsValidUser("userManage"))
            {
                // The array goes to the stored procedure unchanged; no element is checked or
                // reordered here.
                oraDataAccess.ExecuteProcedure("ts_global.addnewuser", DisMsg);
                return "ok";
            }
            else throw new Exception("Illegal invoke.");
        }

        /// <summary>
        /// 修改用户密码
        /// </summary>
        [WebMethod]
        [SoapHeader("userSOAPHeader")]
        public string changeUserPwd(string username, string oldPassword, string newPassword)
        {
            //添加数据
            if (userSOAPHeader.IsValidUser("userManage"))
            {
                BaseUserManager manager = new BaseUserManager();
                // The two tables get different encodings: base_user receives BaseUserManager's
                // EncryptUserPassword result, and ts_global_sys_login receives crypt.Encrypt
                // output with MaxLength set to the new password's length first.
                string pwd = manager.EncryptUserPassword(newPassword);
                crypt mycrypt = new crypt();
                mycrypt.MaxLength = newPassword.Length;
                string cmdText = "update ts_global.ts_global_sys_login set loginpwd=:p0,MODIFY_PWD_DATE=SYSDATE where LOGINNAME=:p1";  //加密了
                string[,] cmds = new string[1, 2];
                cmds[0, 0] = mycrypt.Encrypt(newPassword);
                // sys_login is matched on the upper-cased login name, while base_user is matched
                // through lower(USERNAME) against the lower-cased name, so that second match
                // ignores case.
                cmds[0, 1] = username.ToUpper();
                oraDataAccess.executeSQL(cmdText, cmds);

                string[,] userCmds = new string[1, 2];
                userCmds[0, 0] = pwd;
                userCmds[0, 1] = username.ToLower();
                // The two updates go out as separate executeSQL calls, so if this second one
                // throws, the first has already been sent.
                oraDataAccess.executeSQL("update ts_popedom.base_user set USERPASSWORD=:p0 where lower(USERNAME)=:p1", userCmds);
                return "ok";
            }
            else throw new Exception("Illegal invoke.");
        }

        /// <summary>
        /// 暂停/启用用户及终止日期
        /// </summary>
        /// <param name="Operator">操作员</param>
        /// <param name="userid">客户ID</param>
        /// <param name="status">状态</param>
        /// <param name="end_date">终止日期</param>
        [WebMethod]
        [SoapHeader("userSOAPHeader")]
        public string modifyUser(string Operator, string userid, string status, string end_date)
        {
            if (userSOAPHeader.IsValidUser("userManage"))
            {
                // For "" the END_DATE clause is left out and the column is untouched, and "null"
                // sets END_DATE=null. Any other value is quoted into to_date; a null end_date
                // yields END_DATE=to_date('',...). The clause ends in a comma because MODIFY_BY
                // follows it.
                string end_date_str = (end_date == "") ? "" : " END_DATE=to_date('" + (end_date ?? "").Replace("'", "''") + "','yyyy-mm-dd hh24:mi:ss'),";
                if (end_date == "null")
                {
                    end_date_str = "END_DATE=null,";
                }
                // Values are spliced in as literals with single quotes doubled (a'b becomes a''b);
                // userid has no null fallback, so a null userid throws before any SQL runs.
                oraDataAccess.executeSQL("update ts_global.ts_global_sys_login set STATUS='" + (status ?? "").Replace("'", "''") + "'," + end_date_str + "MODIFY_BY='" + (Operator ?? "").Replace("'", "''") + "',MODIFY_DATE=sysdate where LOGINNAME='" + userid.ToUpper().Replace("'", "''") + "'");
                return "ok";
            }
            else throw new Exception("Illegal invoke.");
        }

        /// <summary>
        /// 删除用户
        /// </summary>
        [WebMethod]
        [SoapHeader("userSOAPHeader")]
        public string deleteUser(string LOGINNAME)
        {
            if (userSOAPHeader.IsValidUser("userManage"))
            {
                // The role links are deleted first because their subquery finds userid through the
                // ts_global_sys_login row; deleting that login row first would leave the subquery
                // empty and the role rows in place.
                LOGINNAME = (LOGINNAME ?? "").Replace("'", "''");
                string[] SQL = { "delete from ts_global.ts_global_usr_usersinroles where userid in(select userid from ts_global.ts_global_sys_login where LOGINNAME='" + LOGINNAME + "')",
            "delete from ts_global.ts_global_dis_infdetail where DISTRIBUTOR_ID='" + LOGINNAME + "'",
            "delete  from ts_global.ts_global_sys_login where LOGINNAME='" + LOGINNAME + "'"};
                oraDataAccess.executeSQL(SQL);
                return "ok";
            }
            else throw new Exception("Illegal invoke.");
        }

        /// <summary>
        /// 权限设置(程序主力在ts_global.ts_global_sys_login里面设置right_group_id在废弃的base_user里面设置权限,新表里面加入权限)
        /// </summary>
        [WebMethod]
        [SoapHeader("userSOAPHeader")]
        public string modifyUser_popedom(string UserStatus, string MASTERID, string ShopID, string UserName, string roleid, string enddate, string LoginName)
        {
            if (userSOAPHeader.IsValidUser("userManage"))
            {
                // RIGHT_GROUP_ID and WEB_RIGHT_ID are always written as '2' and '4', whatever the
                // inputs; enddate always passes through to_date.
                string cmdText = "update ts_global.ts_global_sys_login set RIGHT_GROUP_ID='2',WEB_RIGHT_ID='4',STATUS=:p0,LEVEL_MASTERID=:p1,LEVEL_SECONDID=:p2,USERNAME=:p3,END_DATE=to_date(:p4,'yyyy-mm-dd hh24:mi:ss') where LOGINNAME=:p5";
                string[,] cmds = new string[1, 6];
                cmds[0, 0] = UserStatus;
                cmds[0, 1] = MASTERID;
                cmds[0, 2] = ShopID;
                cmds[0, 3] = UserName;
                cmds[0, 4] = enddate;
                // The trimmed, upper-cased login name is the key for both statements; a null
                // LoginName throws here, before either update runs.
                cmds[0, 5] = LoginName.Trim().ToUpper();
                oraDataAccess.executeSQL(cmdText, cmds);

                string[,] roleCmds = new string[1, 2];
                roleCmds[0, 0] = roleid;
                roleCmds[0, 1] = LoginName.Trim().ToUpper();
                // Runs after the login update and finds the user through ts_global_sys_login, so
                // every role row of that user gets the one roleid.
                oraDataAccess.executeSQL("update ts_global.ts_global_usr_usersinroles set roleid= :p0 where userid=(select userid from ts_global.ts_global_sys_login where LOGINNAME=:p1 )", roleCmds);
                return "ok";
            }
            else throw new Exception("Illegal invoke.");
        }

        /// <summary>
        /// 新增用户与用户权限关系(这里在保存ts_global.ts_global_dis_infdetail(基本上不用运行,这张表目前没有补充也不用维护了;故废弃!)
        /// </summary>
        [WebMethod]
        [SoapHeader("userSOAPHeader")]
        public string addNewUser_detail(string[] DisMsg)
        {
            //添加数据
            if (userSOAPHeader.IsValidUser("userManage"))
            {
                oraDataAccess.ExecuteProcedure("ts_global.add_newuser_detail", DisMsg);
                return "ok";
            }
            else throw new Exception("Illegal invoke.");
        }
        /// <summary>
        /// 字符串转换成日期类型
        /// </summary>
        private string strDate(string date, int index)
        {
            // Whitespace-only input counts as blank; for example, "  " at index 7 yields ":p7",
            // yet the untrimmed value is still what gets bound. Any other value at index 14 yields
            // "to_date(:p14,'yyyy-mm-dd hh24:mi:ss')". A null date throws.
            if (date.ToLower().Trim() == "")
            {
                return ":p" + index;
            }
            else
            {
                return "to_date(:p" + index + ",'yyyy-mm-dd hh24:mi:ss')";
            }
        }
    }

}
