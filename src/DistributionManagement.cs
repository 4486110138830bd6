/*
 * Exposes two SOAP operations that change a distributor's name or shop assignment. Each one
 * authenticates the caller from the userValidate SOAP header against the "DistributionManagement"
 * module. It then stores the header's user name in SysInitinst.UserID, calls a publicBLL change
 * method and commits.
 */
namespace beltelio
{
    using System;
    using System.ComponentModel;
    using System.Web;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using dmp.dal;
    using SolveTixSystem.publicBll;

    /// <summary>
    /// DistributionManagement 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class DistributionManagement : System.Web.Services.WebService
    {
        /// <summary>
        /// The SOAP framework fills this field from the incoming header named in each method's
        /// SoapHeader attribute, so the instance made in the constructor is only a default.
        /// </summary>
        public userValidate userSOAPHeader;

        public DistributionManagement()
        {
            userSOAPHeader = new userValidate();
        }

        /// <summary>
        /// 修改客户姓名
        /// </summary>
        [WebMethod]
        [SoapHeader("userSOAPHeader")]
        public void ChangeName(String DisID, String OldNmae,String NewName,String ComeFrom)
        {
            if (!userSOAPHeader.IsValidUser("DistributionManagement"))
            {
                throw new Exception("未通过安全验证");
            }
            // The user id is set before the business call, so anything that reads
            // SysInitinst.UserID during that call sees the authenticated caller; Commit runs only
            // if the change call returns without throwing.
            SysInitinst.UserID = userSOAPHeader.UserName;
            publicBLL.changeName(DisID, OldNmae, NewName, ComeFrom);
            publicBLL.Commit();
        }

        [WebMethod]
        [SoapHeader("userSOAPHeader")]
        public void ChangeShopID(String DisID,String DisName, String oldShop, String newShop,String ComeFrom)
        {
            if (!userSOAPHeader.IsValidUser("DistributionManagement"))
            {
                throw new Exception("未通过安全验证");
            }
            SysInitinst.UserID = userSOAPHeader.UserName;
            // The last two arguments, an empty string and true, are fixed here and never come from
            // the caller.
            publicBLL.changeShopID(DisID, DisName, oldShop, newShop, ComeFrom,"",true);
            publicBLL.Commit();
        }
    }
}
