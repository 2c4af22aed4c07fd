using System.Configuration;
using MySqlConnector;

namespace MIROLIX.Core.DataAccess.Tests
{
    /// <summary>
    /// Direct, parameterised SQL against the test database, to set up rows and to check what the
    /// database holds after a call. Parameters are named @p0, @p1, ... in order.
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
    }
}
