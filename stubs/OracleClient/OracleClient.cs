// Stand-in for Oracle's client library System.Data.OracleClient: the members this project calls,
// handing on to MariaDB in Oracle mode through MySqlConnector. Every connection reaches the one server
// named by the "OracleClient.Server" setting, whatever Oracle connection string it is given.
namespace System.Data.OracleClient
{
    using System.Collections.Generic;
    using System.Configuration;
    using System.Text;
    using MySqlConnector;

    /// <summary>
    /// Only three type names are defined here, while the library's OracleType has many more.
    /// </summary>
    public enum OracleType
    {
        DateTime,
        Number,
        VarChar
    }

    /// <summary>
    /// A database error, with the database's message.
    /// </summary>
    public sealed class OracleException : Exception
    {
        /// <summary>
        /// Unlike the library's OracleException, this one has no Code property. The MySqlException
        /// is kept as InnerException.
        /// </summary>
        internal OracleException(MySqlException inner) : base(inner.Message, inner)
        {
        }

        internal static T Run<T>(Func<T> call)
        {
            try
            {
                return call();
            }
            catch (MySqlException ex)
            {
                throw new OracleException(ex);
            }
        }
    }

    public sealed class OracleConnection : IDisposable
    {
        internal readonly MySqlConnection Inner;

        public OracleConnection(string connectionString)
        {
            Inner = new MySqlConnection(ConfigurationManager.AppSettings["OracleClient.Server"]);
        }

        public ConnectionState State
        {
            get { return Inner.State; }
        }

        public void Open()
        {
            OracleException.Run(() => { Inner.Open(); return 0; });
        }

        public void Close()
        {
            Inner.Close();
        }

        public OracleTransaction BeginTransaction()
        {
            return new OracleTransaction(OracleException.Run(() => Inner.BeginTransaction()));
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    public sealed class OracleTransaction
    {
        internal readonly MySqlTransaction Inner;

        internal OracleTransaction(MySqlTransaction inner)
        {
            Inner = inner;
        }

        public void Commit()
        {
            OracleException.Run(() => { Inner.Commit(); return 0; });
        }

        public void Rollback()
        {
            OracleException.Run(() => { Inner.Rollback(); return 0; });
        }
    }

    public sealed class OracleParameter
    {
        public OracleParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }

        /// <summary>
        /// The type is ignored here, while the library's constructor records it as the parameter's
        /// OracleType. This stub has no such property, and Value stays null until it is set.
        /// </summary>
        public OracleParameter(string name, OracleType oracleType)
        {
            ParameterName = name;
        }

        public string ParameterName { get; set; }

        public object Value { get; set; }
    }

    public sealed class OracleParameterCollection
    {
        internal readonly List<OracleParameter> Items = new List<OracleParameter>();

        public OracleParameter Add(OracleParameter parameter)
        {
            Items.Add(parameter);
            return parameter;
        }

        public void AddRange(OracleParameter[] parameters)
        {
            Items.AddRange(parameters);
        }

        public OracleParameter AddWithValue(string name, object value)
        {
            return Add(new OracleParameter(name, value));
        }
    }

    public sealed class OracleCommand
    {
        private readonly OracleParameterCollection parameters = new OracleParameterCollection();

        public OracleCommand(string commandText, OracleConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
            CommandType = CommandType.Text;
        }

        public string CommandText { get; set; }

        public OracleConnection Connection { get; set; }

        public OracleTransaction Transaction { get; set; }

        public CommandType CommandType { get; set; }

        public OracleParameterCollection Parameters
        {
            get { return parameters; }
        }

        public int ExecuteNonQuery()
        {
            return OracleException.Run(() => ToMySql().ExecuteNonQuery());
        }

        public object ExecuteScalar()
        {
            return OracleException.Run(() => ToMySql().ExecuteScalar());
        }

        /// <summary>
        /// The same command for MariaDB: :name binds become @name outside quoted text, a stored
        /// procedure becomes CALL name(@p, ...) with the parameters in order, and an empty string is
        /// NULL, as Oracle takes it.
        /// </summary>
        internal MySqlCommand ToMySql()
        {
            var cmd = new MySqlCommand();
            var names = new List<string>();
            foreach (OracleParameter p in parameters.Items)
            {
                string name = "@" + p.ParameterName.TrimStart(':');
                names.Add(name);
                object value = p.Value == null || "".Equals(p.Value) ? DBNull.Value : p.Value;
                cmd.Parameters.AddWithValue(name, value);
            }
            cmd.CommandText = CommandType == CommandType.StoredProcedure
                ? "CALL " + CommandText + "(" + string.Join(",", names) + ")"
                : Rebind(CommandText);
            cmd.Connection = Connection.Inner;
            cmd.Transaction = Transaction == null ? null : Transaction.Inner;
            return cmd;
        }

        private static string Rebind(string sql)
        {
            var text = new StringBuilder(sql.Length);
            char quote = '\0';
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (quote != '\0')
                {
                    if (c == quote) quote = '\0';
                }
                else if (c == '\'' || c == '"')
                {
                    quote = c;
                }
                else if (c == ':' && i + 1 < sql.Length && (char.IsLetter(sql[i + 1]) || sql[i + 1] == '_'))
                {
                    c = '@';
                }
                text.Append(c);
            }
            return text.ToString();
        }
    }

    /// <summary>
    /// Fills tables from a select command; a closed connection is opened and closed again around it.
    /// </summary>
    public sealed class OracleDataAdapter
    {
        public OracleDataAdapter(OracleCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }

        public OracleDataAdapter(string selectCommandText, OracleConnection selectConnection)
            : this(new OracleCommand(selectCommandText, selectConnection))
        {
        }

        public OracleCommand SelectCommand { get; set; }

        public int Fill(DataSet dataSet)
        {
            return OracleException.Run(() => new MySqlDataAdapter(SelectCommand.ToMySql()).Fill(dataSet));
        }

        public int Fill(DataTable dataTable)
        {
            return OracleException.Run(() => new MySqlDataAdapter(SelectCommand.ToMySql()).Fill(dataTable));
        }
    }
}
