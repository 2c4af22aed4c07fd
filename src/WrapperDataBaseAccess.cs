using Microsoft.Practices.EnterpriseLibrary.Data;

namespace MIROLIX.Flux.DataAccess
{
    /// <summary>
    /// Holds the Database of one connection string name of the application's configuration file.
    /// </summary>
    public class WrapperDataBaseAccess
    {
        public WrapperDataBaseAccess(string connectionName)
        {
            Database = DatabaseFactory.CreateDatabase(connectionName);
        }

        public Database Database { get; private set; }
    }
}
