// Stand-in for the framework's System.Data.OracleClient, which needs an Oracle server that can't be had here.
// Only the members that CommonDBConnection calls; each is handed on to MySqlConnector against MariaDB.
// Stored procedures stay stored procedures; a Cursor output is answered by the procedure's own result set.
using System.Collections.Generic;
using System.Data;
using MySqlConnector;

namespace System.Data.OracleClient
{
    /// <summary>
    /// This stub has only three members; the framework's OracleType has many more, such as Blob and
    /// DateTime.
    /// </summary>
    public enum OracleType
    {
        Cursor,
        Number,
        VarChar
    }

    public sealed class OracleConnection : IDisposable
    {
        internal readonly MySqlConnection Inner;

        public OracleConnection(string connectionString)
        {
            // Takes a MySqlConnector connection string, not the Oracle form that the framework's
            // class expects.
            Inner = new MySqlConnection(connectionString);
        }

        public void Open()
        {
            Inner.Open();
        }

        public OracleTransaction BeginTransaction()
        {
            return new OracleTransaction(Inner.BeginTransaction());
        }

        public void Close()
        {
            Inner.Close();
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
            Inner.Commit();
        }
    }

    public sealed class OracleParameter
    {
        public OracleParameter(string parameterName, OracleType oracleType)
        {
            ParameterName = parameterName;
            OracleType = oracleType;
            Direction = ParameterDirection.Input;
        }

        public string ParameterName { get; }
        public OracleType OracleType { get; }
        public ParameterDirection Direction { get; set; }
        public object Value { get; set; }
    }

    public sealed class OracleParameterCollection
    {
        internal readonly List<OracleParameter> Items = new List<OracleParameter>();

        public OracleParameter Add(string parameterName, OracleType oracleType)
        {
            OracleParameter parameter = new OracleParameter(parameterName, oracleType);
            Items.Add(parameter);
            return parameter;
        }

        public OracleParameter this[string parameterName]
        {
            // An unknown name gives null in this stub, unlike the framework's collection, which
            // throws IndexOutOfRangeException.
            get { return Items.Find(p => p.ParameterName == parameterName); }
        }
    }

    public sealed class OracleCommand : IDisposable
    {
        public OracleConnection Connection { get; set; }
        public OracleTransaction Transaction { get; set; }
        public string CommandText { get; set; }
        public CommandType CommandType { get; set; } = CommandType.Text;
        public int CommandTimeout { get; set; } = 30;
        public OracleParameterCollection Parameters { get; } = new OracleParameterCollection();

        /// <summary>
        /// Runs the call on a MySqlConnector command with these parameters, then reads the outputs back. A Cursor
        /// output is left out, since MariaDB hands the rows back as a result set.
        /// </summary>
        internal T Execute<T>(Func<MySqlCommand, T> call)
        {
            List<KeyValuePair<OracleParameter, MySqlParameter>> outputs = new List<KeyValuePair<OracleParameter, MySqlParameter>>();
            using (MySqlCommand command = new MySqlCommand(CommandText, Connection.Inner, Transaction == null ? null : Transaction.Inner))
            {
                command.CommandType = CommandType;
                command.CommandTimeout = CommandTimeout;
                foreach (OracleParameter parameter in Parameters.Items)
                {
                    if (parameter.OracleType == OracleType.Cursor)
                    {
                        continue;
                    }
                    MySqlParameter inner = command.Parameters.AddWithValue(parameter.ParameterName, parameter.Value ?? DBNull.Value);
                    inner.Direction = parameter.Direction;
                    if (parameter.Direction != ParameterDirection.Input)
                    {
                        outputs.Add(new KeyValuePair<OracleParameter, MySqlParameter>(parameter, inner));
                    }
                }
                T result = call(command);
                foreach (KeyValuePair<OracleParameter, MySqlParameter> output in outputs)
                {
                    output.Key.Value = output.Value.Value;
                }
                return result;
            }
        }

        public int ExecuteNonQuery()
        {
            return Execute(command => command.ExecuteNonQuery());
        }

        public object ExecuteScalar()
        {
            return Execute(command => command.ExecuteScalar());
        }

        /// <summary>
        /// Empty in this stub, while the framework's OracleCommand frees its resources on Dispose.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public sealed class OracleDataAdapter
    {
        private readonly OracleCommand selectCommand;

        public OracleDataAdapter(OracleCommand selectCommand)
        {
            this.selectCommand = selectCommand;
        }

        public int Fill(DataSet dataSet)
        {
            return selectCommand.Execute(command => new MySqlDataAdapter(command).Fill(dataSet));
        }
    }
}
