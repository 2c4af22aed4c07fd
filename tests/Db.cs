using System;
using System.Configuration;
using System.Data;
using System.Linq;
using MySqlConnector;

namespace MIROLIX.Core.DataAccess.Tests
{
    /// <summary>
    /// Direct, parameterised SQL against the test database, to set up rows and to check what the
    /// database holds after a call. Parameters are named @p0, @p1, ... in order. The database is
    /// shared by tests that run at once, so each test makes its rows with values of its own.
    /// </summary>
    internal static class Db
    {
        private static MySqlCommand Command(MySqlConnection connection, string sql, object[] values)
        {
            MySqlCommand command = new MySqlCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
                command.Parameters.AddWithValue("@p" + i, values[i]);
            return command;
        }

        private static MySqlConnection Open()
        {
            MySqlConnection connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["CoreConnection"].ConnectionString);
            connection.Open();
            return connection;
        }

        public static int Execute(string sql, params object[] values)
        {
            using (MySqlConnection connection = Open())
                return Command(connection, sql, values).ExecuteNonQuery();
        }

        public static object Scalar(string sql, params object[] values)
        {
            using (MySqlConnection connection = Open())
                return Command(connection, sql, values).ExecuteScalar();
        }

        public static string Unique()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        public static bool Has(DataTable table, string column, object value)
        {
            return table.Rows.Cast<DataRow>().Any(r => Equals(r[column], value));
        }
    }
}
