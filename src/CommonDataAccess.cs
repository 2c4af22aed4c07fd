using MIROLIX.Flux.DataAccess;
using MIROLIX.Flux.Result;

namespace MIROLIX.Core.DataAccess
{
    /// <summary>
    /// Base of every data-access class: the database of the named connection, and the outcome of
    /// the last call.
    /// </summary>
    public abstract class CommonDataAccess
    {
        protected WrapperDataBaseAccess wdba;

        protected CommonDataAccess(string connectionName)
        {
            wdba = new WrapperDataBaseAccess(connectionName);
        }

        public FluxResult Result { get; protected set; }
    }
}
