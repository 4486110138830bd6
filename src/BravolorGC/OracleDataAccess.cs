namespace BravolorGC
{
    using System.Data;

    /// <summary>
    /// Data access on an Oracle database named by its user, password and data source.
    /// </summary>
    public class OracleDataAccess
    {
        private readonly string connectionString;

        public OracleDataAccess(string user, string password, string dataSource)
        {
            connectionString = "Data Source=" + dataSource + ";User Id=" + user + ";Password=" + password;
        }

        public DataTable getTable(string sql)
        {
            return DataAccessFact.oraDataAccess.Fill(connectionString, sql);
        }
    }
}
