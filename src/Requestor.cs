/*
 * Fetches requestor records through a filtered-list procedure and a single-record procedure,
 * returning each result as a DataTable. Both methods follow the shared pattern of a using-scoped
 * connection and nested catches that set the inherited Result from the exception and return null
 * instead of throwing.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using MIROLIX.Core.Entities;
using MIROLIX.Flux.Result;

namespace MIROLIX.Core.DataAccess
{
    public class Requestor : CommonDataAccess
    {
        private const string spSelectFiltered = "spcore_Requestor_Select_Filtered";
        private const string spSelectOne = "spcore_Requestor_Select_One";
        protected string className;
        
        public Requestor() : base("CoreConnection")
        {
            // For this class the name is "MIROLIX.Core.DataAccess.Requestor", used in every
            // FluxResult below.
            className = string.Format("{0}.{1}", GetType().Namespace, GetType().Name);
            
        }

        /// <summary>
        /// q and Company are passed positionally as the procedure's two argument values, so their
        /// order must match its parameters; the filtering itself happens in the procedure.
        /// </summary>
        public DataTable SelectAllFiltered(string q, string Company)
        {
            DataTable oDataTable = null;
            try
            {
                using (var connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        IDataReader dr;
                        System.Data.Common.DbCommand oSql;

                        try
                        {
                            oSql = wdba.Database.GetStoredProcCommand(spSelectFiltered, q, Company);
                            // Errors from creating or executing the command are recorded here and
                            // end the call with null before a table exists.
                            dr = wdba.Database.ExecuteReader(oSql);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }
                        oDataTable = new DataTable();
                        try
                        {
                            oDataTable.Load(dr);
                        }
                        finally
                        {
                            // The finally block guarantees the reader is closed even when Load
                            // fails.
                            dr.Close();
                        }
                        Result = new FluxResult(className);
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return null;
                    };
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            };
            return oDataTable;
        }

        /// <summary>
        /// Gives back a DataTable, not an entity, so an unknown Id yields zero rows with a success
        /// Result rather than null.
        /// </summary>
        public DataTable SelectOne(string Id)
        {
            DataTable oDataTable = null;
            try
            {
                using (var connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        IDataReader dr;
                        System.Data.Common.DbCommand oSql;

                        try
                        {
                            oSql = wdba.Database.GetStoredProcCommand(spSelectOne, Id);
                            dr = wdba.Database.ExecuteReader(oSql);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }
                        oDataTable = new DataTable();
                        try
                        {
                            oDataTable.Load(dr);
                        }
                        finally
                        {
                            dr.Close();
                        }
                        // Success is recorded only after the rows are loaded and the reader has
                        // been closed.
                        Result = new FluxResult(className);
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return null;
                    };
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            };
            return oDataTable;
        }
        
    }
}
