/*
 * A SOAP header carrying a user name and password. IsValidUser logs the user on again on every
 * call. On success it loads the user's organizations into the cached BaseUserInfo, which UserInfo
 * exposes to services that build a BaseFunction. The result is false only when the logon status is
 * not OK; other failures throw.
 */
namespace beltelio
{
    using System;
    using System.Data;
    using System.Web.Services.Protocols;

    using DotNet.Service;
    using DotNet.Utilities;

    public class userValidate : SoapHeader
    {
        public string UserPWD;
        public string UserName;
        private BaseUserInfo userInfo;
        string clientCulture;

        /// <summary>
        /// 验证用户使用许可
        /// </summary>
        public bool IsValidUser(string Module)
        {
            // Process-wide settings are reset on every call before logon: configuration read from
            // file, online check off, password encryption on.
            BaseSystemInfo.ConfigurationFrom = ConfigurationCategory.File;
            BaseConfiguration.GetSetting();
            BaseSystemInfo.CheckOnLine = false;
            BaseSystemInfo.EncryptPassword = true;
            this.userInfo = new BaseUserInfo();
            string msg, datetime;
            // userInfo is replaced by the logon result; success is decided only by msg matching
            // the name of StatusCode.OK.
            userInfo = ServiceManager.Instance.LogOnService.UserLogOn(this.userInfo, UserName, UserPWD, out msg, out datetime);
            userInfo.CurrentLanguage = "zh-CN";
            //添加用户负责的所有机构
            if (msg.Equals(StatusCode.OK.ToString()))
            {
                string moduleName = "Resource.ManagePermission";
                // The organization rows come from the fixed module "Resource.ManagePermission",
                // not from the Module argument.
                DataTable maxOrganizeIdShopByUser = ServiceManager.Instance.PermissionService.GetMaxOrganizeIdShopByUser(userInfo, userInfo.Id, moduleName);
                DataTable roleDT = ServiceManager.Instance.UserService.GetRoleDT(userInfo, userInfo.Id);
                OrganizeMsg[] om = new OrganizeMsg[maxOrganizeIdShopByUser.Rows.Count];
                for (int i = 0; i < maxOrganizeIdShopByUser.Rows.Count; i++)
                {
                    om[i].ID = maxOrganizeIdShopByUser.Rows[i]["id"].ToString();
                    om[i].CODE = maxOrganizeIdShopByUser.Rows[i]["CODE"].ToString();
                    // Int32.Parse throws on a non-numeric CATEGORY, and that exception leaves
                    // IsValidUser instead of producing false.
                    om[i].CATEGORY = Int32.Parse(maxOrganizeIdShopByUser.Rows[i]["CATEGORY"].ToString());
                    om[i].Shop = maxOrganizeIdShopByUser.Rows[i]["shop_ID"].ToString();

                }
                // MainOrganize is set only on success; after a false result, UserInfo holds the
                // logon result without organizations.
                userInfo.MainOrganize = om;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 获取用户信息
        /// </summary>
        public DotNet.Utilities.BaseUserInfo UserInfo
        {
            get
            {
                return this.userInfo;
            }
        }

        /// <summary>
        /// 设置用户语言
        /// </summary>
        public string ClientCulture
        {
            get { return this.clientCulture; }
            set { this.clientCulture = value; }
        }
    }
}
