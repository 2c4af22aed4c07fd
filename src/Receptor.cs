/*
 * Looks up receptor rows through two stored procedures and returns them as DataTables. It uses the
 * same using-scoped connection, nested try/catch and inherited Result pattern as the other
 * data-access classes: a failure sets Result from the caught exception and returns null. No entity
 * mapper is involved, so both methods hand back raw columns.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using MIROLIX.Core.Entities;
using MIROLIX.Flux.Result;

namespace MIROLIX.Core.DataAccess
{
    public class Receptor : CommonDataAccess
    {
        private const string spSelectFiltered = "spcore_Receptor_Select_Filtered";
        private const string spSelectOne = "spcore_Receptor_Select_One";
        protected string className;

        public Receptor()
            : base("CoreConnection")
        {
            // Evaluates to "MIROLIX.Core.DataAccess.Receptor" here and is the only identifier
            // given to each FluxResult below.
            className = string.Format("{0}.{1}", GetType().Namespace, GetType().Name);
        }

        /// <summary>
        /// Passes q and Company, in that order, as the filtered procedure's argument values; which
        /// rows match is decided by the procedure. An empty match yields a table with zero rows and
        /// a success Result.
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
                            // Closing in finally releases the reader even if Load fails; that
                            // failure is then recorded by the catch below.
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
        /// Returns the single-record query as a DataTable rather than an entity. An unknown Id
        /// therefore gives a table with zero rows and a success Result, not null.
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
