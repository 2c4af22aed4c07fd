// Stands in for the Enterprise Library data block (Microsoft.Practices.EnterpriseLibrary.Data):
// makes a Database from a connectionStrings entry of the application's configuration file.
using System;
using System.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public static class DatabaseFactory
    {
        public static Database CreateDatabase(string name)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[name];
            if (settings == null)
                throw new ConfigurationErrorsException(string.Format("No connection string named {0} is configured.", name));
            return new Database(settings.ConnectionString);
        }
    }
}
