// Stands in for the Enterprise Library data block (Microsoft.Practices.EnterpriseLibrary.Data):
// only the members that src/ calls, doing the work through MySqlConnector.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using MySqlConnector;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    /// <summary>
    /// A database reached by one connection string. Commands run on connections of their own.
    /// </summary>
    public class Database
    {
        private readonly string connectionString;

        public Database(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public DbConnection CreateConnection()
        {
            return new MySqlConnection(connectionString);
        }

        public DbCommand GetStoredProcCommand(string storedProcedureName)
        {
            return new MySqlCommand(storedProcedureName) { CommandType = CommandType.StoredProcedure };
        }

        /// <summary>
        /// Discovers the procedure's parameters and assigns the values by position; null goes as
        /// DBNull. The number of values must equal the procedure's parameter count.
        /// </summary>
        public DbCommand GetStoredProcCommand(string storedProcedureName, params object[] parameterValues)
        {
            MySqlCommand command = (MySqlCommand)GetStoredProcCommand(storedProcedureName);
            using (MySqlConnection connection = (MySqlConnection)CreateConnection())
            {
                connection.Open();
                command.Connection = connection;
                MySqlCommandBuilder.DeriveParameters(command);
                command.Connection = null;
            }
            if (command.Parameters.Count != parameterValues.Length)
                throw new InvalidOperationException(string.Format(
                    "The procedure {0} takes {1} parameters, but {2} values were given.",
                    storedProcedureName, command.Parameters.Count, parameterValues.Length));
            for (int i = 0; i < parameterValues.Length; i++)
                command.Parameters[i].Value = parameterValues[i] ?? DBNull.Value;
            return command;
        }

        /// <summary>
        /// Runs the command on a connection of its own, which closes with the reader.
        /// </summary>
        public IDataReader ExecuteReader(DbCommand command)
        {
            DbConnection connection = CreateConnection();
            try
            {
                connection.Open();
                command.Connection = connection;
                return command.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }

        public IDataReader ExecuteReader(string storedProcedureName, params object[] parameterValues)
        {
            return ExecuteReader(GetStoredProcCommand(storedProcedureName, parameterValues));
        }

        public int ExecuteNonQuery(DbCommand command)
        {
            using (DbConnection connection = CreateConnection())
            {
                connection.Open();
                command.Connection = connection;
                try
                {
                    return command.ExecuteNonQuery();
                }
                finally
                {
                    command.Connection = null;
                }
            }
        }

        /// <summary>
        /// The value of a parameter, named without its prefix, after the command ran.
        /// </summary>
        public object GetParameterValue(DbCommand command, string name)
        {
            foreach (DbParameter parameter in command.Parameters)
                if (string.Equals(parameter.ParameterName.TrimStart('@', '?'), name, StringComparison.OrdinalIgnoreCase))
                    return parameter.Value;
            throw new ArgumentException(string.Format("The command has no parameter {0}.", name), "name");
        }

        /// <summary>
        /// Runs the procedure when the result is enumerated, mapping each row with the mapper.
        /// </summary>
        public IEnumerable<TResult> ExecuteSprocAccessor<TResult>(string procedureName, IRowMapper<TResult> rowMapper, params object[] parameterValues)
            where TResult : new()
        {
            DbCommand command = GetStoredProcCommand(procedureName, parameterValues);
            using (IDataReader reader = ExecuteReader(command))
            {
                while (reader.Read())
                    yield return rowMapper.MapRow(reader);
            }
        }

        public IEnumerable<TResult> ExecuteSprocAccessor<TResult>(string procedureName, params object[] parameterValues)
            where TResult : new()
        {
            return ExecuteSprocAccessor(procedureName, MapBuilder<TResult>.MapAllProperties().Build(), parameterValues);
        }
    }
}
