/*
 * Reads and writes region rows through stored procedures on the inherited wdba database. List
 * queries come back as DataTables, while lookups by id or code, inserts and updates work with
 * CoreRegion entities. Each method opens a connection in a using block, runs one procedure, and
 * records the outcome in the inherited Result: a FluxResult from className on success, or from
 * className and the exception on failure. Errors never propagate; callers see null or false and
 * must read Result for the cause.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using MIROLIX.Core.Entities;
using MIROLIX.Flux.Result;

namespace MIROLIX.Core.DataAccess
{
    public class Region : CommonDataAccess
    {
        /// <summary>
        /// Each constant names one stored procedure. Arguments are handed to it positionally, so
        /// their order in each call must follow the procedure's parameter list.
        /// </summary>
        private const string spSelectAll = "spcore_Region_SelectAll";
        private const string spDeleteOne = "spcore_Region_DeleteOne";
        private const string spInsertOne = "spcore_Region_InsertOne";
        private const string spSelectOne = "spcore_Region_SelectOne";
        private const string spUpdateOne = "spcore_Region_UpdateOne";
        private const string spSelectAllFormatExcel = "spcore_Region_SelectAllFormatExcel";
        private const string spSelectByCode = "spcore_Region_SelectByCode";
        private const string spSelectByCountry = "spcore_Region_SelectByCountry";
        protected string className;
        /// <summary>
        /// Matches every CoreRegion property to the column of the same name, leaving out
        /// CoreCountry. Entities from SelectOne and SelectByCode therefore never have CoreCountry
        /// filled.
        /// </summary>
        private IRowMapper<CoreRegion> rowMapper;

        public Region()
            : base("CoreConnection")
        {
            rowMapper = MapBuilder<CoreRegion>.MapAllProperties().DoNotMap(x => x.CoreCountry).Build();
            // Yields "MIROLIX.Core.DataAccess.Region" for this class; it is the only identifier
            // passed to every FluxResult created here.
            className = string.Format("{0}.{1}", GetType().Namespace, GetType().Name);
            
        }
        /// <summary>
        /// Select para columnas seleccionadas
        /// </summary>
        public DataTable SelectAllFormatExcel()
        {
            // Starts as null so every failure path returns null, while a successful empty query
            // returns a zero-row table.
            DataTable oDataTable = null;
            try
            {
                // Disposing the connection at the end of the using block also happens on the early
                // returns inside it.
                using (var connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        IDataReader dr;
                        System.Data.Common.DbCommand oSql;

                        // Catching here separates failures in building or running the command from
                        // failures while loading rows, though both end with a failure Result and
                        // null.
                        try
                        {
                            oSql = wdba.Database.GetStoredProcCommand(spSelectAllFormatExcel);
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
                            // Closing in finally releases the reader whether Load succeeds or
                            // throws.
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
                // Reached only by exceptions raised outside the inner try blocks, such as from
                // CreateConnection.
                Result = new FluxResult(className, ex);
                return null;
            };
            return oDataTable;
        }
        /// <summary>
        /// Follows the same path as SelectAllFormatExcel with the full-list procedure; zero rows
        /// still count as success.
        /// </summary>
        public DataTable SelectAll()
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
                            oSql = wdba.Database.GetStoredProcCommand(spSelectAll);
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
        /// <summary>
        /// Select para buscar regiones que pertenecen a una pais
        /// </summary>  
        public DataTable SelectByCountry(string country)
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
                            // country is the procedure's only argument value. Matching regions
                            // come back as an untyped DataTable.
                            oSql = wdba.Database.GetStoredProcCommand(spSelectByCountry, country);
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
        /// <summary>
        /// Maps the procedure's rows with rowMapper and takes the first. With no row, First()
        /// throws, and the catch sets a failure Result and returns null, so a missing id and a
        /// database error look alike to the caller.
        /// </summary>
        public CoreRegion SelectOne(string id)
        {
            CoreRegion oEntity = null;
            try
            {
                using (var connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        var sqlQuery = wdba.Database.ExecuteSprocAccessor(spSelectOne, rowMapper, id);
                        if (sqlQuery != null) oEntity = sqlQuery.First();
                        sqlQuery = null;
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
            return oEntity;
        }
        /// <summary>
        /// Follows the same lookup path as SelectOne but is keyed by code. If several regions share
        /// a code, only the first row returned is kept.
        /// </summary>
        public CoreRegion SelectByCode(string code)
        {
            CoreRegion oEntity = null;
            try
            {
                using (var connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        var sqlQuery = wdba.Database.ExecuteSprocAccessor(spSelectByCode, rowMapper, code);
                        if (sqlQuery != null) oEntity = sqlQuery.First();
                        sqlQuery = null;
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
            return oEntity;
        }
        /// <summary>
        /// Sends IdRegion, IdCountry, Code and Description in that order, with nulls replaced by
        /// DBNull.Value so they reach the procedure as SQL NULL; for example, a new region with
        /// IdRegion null sends DBNull.Value first. Returns the same instance, or null on failure.
        /// </summary>
        public CoreRegion InsertOne(CoreRegion entity)
        {
            try
            {
                using (var connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        var oSql =
                            wdba.Database.GetStoredProcCommand(spInsertOne,
                                                               (object)entity.IdRegion ?? DBNull.Value,
                                                               (object)entity.IdCountry ?? DBNull.Value,
                                                               (object)entity.Code ?? DBNull.Value,
                                                               entity.Description);
                        try
                        {
                            wdba.Database.ExecuteNonQuery(oSql);
                            // After execution the IdRegion parameter holds whatever the procedure
                            // wrote to it, and that value, as a string, replaces entity.IdRegion.
                            // An exception while reading it still returns null, even though the
                            // insert has already run.
                            entity.IdRegion = wdba.Database.GetParameterValue(oSql, "IdRegion").ToString();
                            Result = new FluxResult(className);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }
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
            return entity;
        }
        /// <summary>
        /// Any run without an exception gives true. ExecuteNonQuery's row count is ignored, so an
        /// unknown id also yields true.
        /// </summary>
        public bool DeleteOne(string id)
        {
            try
            {
                using (var connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        try
                        {
                            var oSql = wdba.Database.GetStoredProcCommand(spDeleteOne, id);
                            wdba.Database.ExecuteNonQuery(oSql);
                            Result = new FluxResult(className);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return false;
                    };
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return false;
            };
            return true;
        }

        /// <summary>
        /// Uses the same four values in the same order as InsertOne. The entity is not changed, and
        /// true means only that the procedure ran without throwing.
        /// </summary>
        public bool UpdateOne(CoreRegion entity)
        {
            try
            {
                using (var connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        try
                        {
                            var oSql =
                                wdba.Database.GetStoredProcCommand(spUpdateOne,
                                                                   (object)entity.IdRegion ?? DBNull.Value,
                                                                   (object)entity.IdCountry ?? DBNull.Value,
                                                                   (object)entity.Code ?? DBNull.Value,
                                                                   entity.Description);
                            wdba.Database.ExecuteNonQuery(oSql);
                            Result = new FluxResult(className);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return false;
                    };
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return false;
            };
            return true;
        }

    }
}
