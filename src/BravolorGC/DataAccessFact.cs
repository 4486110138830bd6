namespace BravolorGC.DataAccessFact
{
    using System;
    using System.Collections;
    using System.Configuration;
    using System.Data;
    using System.Data.OracleClient;
    using System.Text;

    /// <summary>
    /// Data access on the database of the "oraConnectionString" setting. Values are bound in order to
    /// :p0, :p1, ...; every call that writes runs in one transaction.
    /// </summary>
    public static class oraDataAccess
    {
        private static string ConnectionString
        {
            get { return ConfigurationManager.AppSettings["oraConnectionString"]; }
        }

        public static DataTable getTable(string sql, params object[] values)
        {
            return Fill(ConnectionString, sql, values);
        }

        /// <summary>
        /// The first row, or null when there is none.
        /// </summary>
        public static DataRow singleRow(string sql)
        {
            DataTable dt = getTable(sql);
            return dt.Rows.Count == 0 ? null : dt.Rows[0];
        }

        /// <summary>
        /// The first column of the first row as text ("" when there is none).
        /// </summary>
        public static string SingleReturn(string sql, ArrayList values)
        {
            OracleConnection conn = new OracleConnection(ConnectionString);
            conn.Open();
            try
            {
                return Convert.ToString(Command(sql, conn, null, values.ToArray()).ExecuteScalar());
            }
            finally
            {
                conn.Close();
            }
        }

        public static void executeSQL(string sql)
        {
            InTransaction((conn, tran) => Command(sql, conn, tran).ExecuteNonQuery());
        }

        /// <summary>
        /// Runs the statement once for each row of values.
        /// </summary>
        public static void executeSQL(string sql, string[,] rows)
        {
            InTransaction((conn, tran) =>
            {
                for (int r = 0; r < rows.GetLength(0); r++)
                {
                    object[] values = new object[rows.GetLength(1)];
                    for (int i = 0; i < values.Length; i++) values[i] = rows[r, i];
                    Command(sql, conn, tran, values).ExecuteNonQuery();
                }
            });
        }

        public static void executeSQL(string[] sqls)
        {
            InTransaction((conn, tran) =>
            {
                foreach (string sql in sqls) Command(sql, conn, tran).ExecuteNonQuery();
            });
        }

        /// <summary>
        /// Calls the stored procedure with the values as its parameters, in order.
        /// </summary>
        public static void ExecuteProcedure(string name, string[] values)
        {
            InTransaction((conn, tran) =>
            {
                OracleCommand cmd = Command(name, conn, tran, values);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.ExecuteNonQuery();
            });
        }

        internal static DataTable Fill(string connectionString, string sql, params object[] values)
        {
            DataTable dt = new DataTable();
            new OracleDataAdapter(Command(sql, new OracleConnection(connectionString), null, values)).Fill(dt);
            return dt;
        }

        private static OracleCommand Command(string sql, OracleConnection conn, OracleTransaction tran, params object[] values)
        {
            OracleCommand cmd = new OracleCommand(sql, conn);
            cmd.Transaction = tran;
            for (int i = 0; i < values.Length; i++)
            {
                cmd.Parameters.AddWithValue("p" + i, values[i] ?? DBNull.Value);
            }
            return cmd;
        }

        private static void InTransaction(Action<OracleConnection, OracleTransaction> work)
        {
            OracleConnection conn = new OracleConnection(ConnectionString);
            conn.Open();
            OracleTransaction tran = conn.BeginTransaction();
            try
            {
                work(conn, tran);
                tran.Commit();
            }
            catch
            {
                tran.Rollback();
                throw;
            }
            finally
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// A simple character cipher: each printable character of the first MaxLength characters is
    /// turned forward through the printable range by its position plus one.
    /// </summary>
    public class crypt
    {
        public int MaxLength { get; set; }

        public string Encrypt(string text)
        {
            StringBuilder ret = new StringBuilder();
            for (int i = 0; i < text.Length && i < MaxLength; i++)
            {
                char c = text[i];
                ret.Append(c >= ' ' && c <= '~' ? (char)(' ' + (c - ' ' + i + 1) % 95) : c);
            }
            return ret.ToString();
        }
    }
}
