// Stand-in for the outside sign-in and permission framework (DotNet.Utilities, DotNet.Service,
// DotNet.Manager): only the members this project calls, working on the ts_popedom tables through
// System.Data.OracleClient, with the connection of the "oraConnectionString" setting.
namespace DotNet.Utilities
{
    using System.Configuration;

    public enum ConfigurationCategory
    {
        File
    }

    public enum StatusCode
    {
        OK,
        UserNotFound,
        PasswordError
    }

    public struct OrganizeMsg
    {
        public string ID;
        public string CODE;
        public int CATEGORY;
        public string Shop;
    }

    public class BaseUserInfo
    {
        public string Id { get; set; }

        public string Code { get; set; }

        public string CurrentLanguage { get; set; }

        public OrganizeMsg[] MainOrganize { get; set; }
    }

    public static class BaseSystemInfo
    {
        public static ConfigurationCategory ConfigurationFrom;
        public static bool CheckOnLine;
        public static bool EncryptPassword;
        internal static string DbConnection;
    }

    public static class BaseConfiguration
    {
        /// <summary>
        /// Reads the framework's settings from the configuration file.
        /// </summary>
        public static void GetSetting()
        {
            BaseSystemInfo.DbConnection = ConfigurationManager.AppSettings["oraConnectionString"];
        }
    }
}

namespace DotNet.Manager
{
    using System.Security.Cryptography;
    using System.Text;

    public class BaseUserManager
    {
        /// <summary>
        /// The stored form of a password: its SHA-256, in lowercase hex.
        /// </summary>
        public string EncryptUserPassword(string password)
        {
            byte[] hash;
            using (SHA256 sha = SHA256.Create())
            {
                hash = sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? ""));
            }
            var hex = new StringBuilder();
            foreach (byte b in hash) hex.Append(b.ToString("x2"));
            return hex.ToString();
        }
    }
}

namespace DotNet.Service
{
    using System;
    using System.Data;
    using System.Data.OracleClient;
    using DotNet.Manager;
    using DotNet.Utilities;

    public class ServiceManager
    {
        public static readonly ServiceManager Instance = new ServiceManager();

        public readonly LogOnService LogOnService = new LogOnService();
        public readonly PermissionService PermissionService = new PermissionService();
        public readonly UserService UserService = new UserService();

        internal static DataTable Query(string sql, string userId)
        {
            var cmd = new OracleCommand(sql, new OracleConnection(BaseSystemInfo.DbConnection));
            cmd.Parameters.AddWithValue("userId", userId);
            var dt = new DataTable();
            new OracleDataAdapter(cmd).Fill(dt);
            return dt;
        }
    }

    public class LogOnService
    {
        /// <summary>
        /// Logs a user on by name and password; statusCode is StatusCode.OK and the user's Id and Code
        /// are filled only when both match, otherwise userInfo comes back as it was given.
        /// </summary>
        public BaseUserInfo UserLogOn(BaseUserInfo userInfo, string userName, string password, out string statusCode, out string statusMessage)
        {
            DataTable dt = ServiceManager.Query("select ID, CODE, USERPASSWORD from ts_popedom.base_user where lower(USERNAME)=:userId", (userName ?? "").ToLower());
            statusMessage = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            if (dt.Rows.Count == 0)
            {
                statusCode = StatusCode.UserNotFound.ToString();
                return userInfo;
            }
            string stored = BaseSystemInfo.EncryptPassword ? new BaseUserManager().EncryptUserPassword(password) : password;
            if (dt.Rows[0]["USERPASSWORD"].ToString() != stored)
            {
                statusCode = StatusCode.PasswordError.ToString();
                return userInfo;
            }
            userInfo.Id = dt.Rows[0]["ID"].ToString();
            userInfo.Code = dt.Rows[0]["CODE"].ToString();
            statusCode = StatusCode.OK.ToString();
            return userInfo;
        }
    }

    public class PermissionService
    {
        private const string UserOrganizes = "select o.ID, o.CODE, o.CATEGORY, o.SHOP_ID from ts_popedom.base_organize o join ts_popedom.base_user_organize u on u.ORGANIZEID=o.ID where u.USERID=:userId";

        /// <summary>
        /// The organisations (id, code, category, shop_id) the user is linked to.
        /// </summary>
        public DataTable GetMaxOrganizeIdShopByUser(BaseUserInfo userInfo, string userId, string permissionItemCode)
        {
            return ServiceManager.Query(UserOrganizes, userId);
        }

        /// <summary>
        /// The organisations (id, code, category, shop_id) the user is linked to.
        /// </summary>
        public DataTable GetOrganizeDTByPermission(BaseUserInfo userInfo, string userId, string permissionItemScopeCode)
        {
            return ServiceManager.Query(UserOrganizes, userId);
        }
    }

    public class UserService
    {
        /// <summary>
        /// The user's roles (id, realname).
        /// </summary>
        public DataTable GetRoleDT(BaseUserInfo userInfo, string userId)
        {
            return ServiceManager.Query("select r.ID, r.REALNAME from ts_popedom.base_role r join ts_popedom.base_user_role u on u.ROLEID=r.ID where u.USERID=:userId", userId);
        }
    }
}
