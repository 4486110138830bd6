namespace SolveTixSystem.publicBll
{
    using System;
    using System.Configuration;
    using System.Data.OracleClient;

    using dmp.dal;

    /// <summary>
    /// Changes to a member's master row (ts_global.ts_global_dis_infmaster), each logged in
    /// ts_global.ts_global_dis_changelog with SysInitinst.UserID. The changes of a request wait in one
    /// pending transaction (one per request thread) until Commit.
    /// </summary>
    public static class publicBLL
    {
        [ThreadStatic]
        private static OracleConnection conn;
        [ThreadStatic]
        private static OracleTransaction tran;

        /// <summary>
        /// Renames the member.
        /// </summary>
        public static void changeName(string disId, string oldName, string newName, string comeFrom)
        {
            Execute("update ts_global.ts_global_dis_infmaster set distributor_name=:newName where distributor_id=:disId",
                new OracleParameter("newName", newName), new OracleParameter("disId", disId));
            Log(disId, newName, "DISTRIBUTOR_NAME", oldName, newName, comeFrom, "");
        }

        /// <summary>
        /// Moves the member to another shop.
        /// </summary>
        /// <param name="flag">the change is logged; true at every caller</param>
        public static void changeShopID(string disId, string disName, string oldShop, string newShop, string comeFrom, string remark, bool flag)
        {
            Execute("update ts_global.ts_global_dis_infmaster set shop_id=:newShop where distributor_id=:disId",
                new OracleParameter("newShop", newShop), new OracleParameter("disId", disId));
            Log(disId, disName, "SHOP_ID", oldShop, newShop, comeFrom, remark);
        }

        /// <summary>
        /// Commits the pending changes.
        /// </summary>
        public static void Commit()
        {
            if (tran == null) return;
            try
            {
                tran.Commit();
            }
            finally
            {
                End();
            }
        }

        private static void Log(string disId, string disName, string item, string oldValue, string newValue, string comeFrom, string remark)
        {
            Execute("insert into ts_global.ts_global_dis_changelog (distributor_id,distributor_name,change_item,old_value,new_value,come_from,remark,changed_by,change_date)"
                + " values (:disId,:disName,:item,:oldValue,:newValue,:comeFrom,:remark,:userId,sysdate)",
                new OracleParameter("disId", disId), new OracleParameter("disName", disName), new OracleParameter("item", item),
                new OracleParameter("oldValue", oldValue), new OracleParameter("newValue", newValue), new OracleParameter("comeFrom", comeFrom),
                new OracleParameter("remark", remark), new OracleParameter("userId", SysInitinst.UserID));
        }

        /// <summary>
        /// Runs the statement in the pending transaction, which it begins when none is pending; on an
        /// error the pending changes are rolled back.
        /// </summary>
        private static void Execute(string sql, params OracleParameter[] values)
        {
            if (tran == null)
            {
                conn = new OracleConnection(ConfigurationManager.AppSettings["oraConnectionString"]);
                conn.Open();
                tran = conn.BeginTransaction();
            }
            OracleCommand cmd = new OracleCommand(sql, conn);
            cmd.Transaction = tran;
            cmd.Parameters.AddRange(values);
            try
            {
                cmd.ExecuteNonQuery();
            }
            catch
            {
                tran.Rollback();
                End();
                throw;
            }
        }

        private static void End()
        {
            conn.Close();
            conn = null;
            tran = null;
        }
    }
}
