/*
 * Reads and writes province rows through stored procedures on the database held by the inherited
 * wdba member. List queries come back as DataTables, while single-row lookups, inserts and updates
 * work with CoreProvince entities. Every public method follows the same shape: it opens a
 * connection inside a using block, builds and runs one stored-procedure command, and sets the
 * inherited Result. On success Result is a FluxResult built from className alone, and on failure
 * one built from className plus the caught exception. Failures are not thrown to the caller; they
 * surface as a null or false return alongside that Result.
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
    public class Province : CommonDataAccess
    {
        /// <summary>
        /// Each constant names one stored procedure. Methods pass their arguments to it
        /// positionally, so the order of values in each call must match the procedure's parameter
        /// order.
        /// </summary>
        private const string spSelectAll = "spcore_Province_SelectAll";
        private const string spDeleteOne = "spcore_Province_DeleteOne";
        private const string spInsertOne = "spcore_Province_InsertOne";
        private const string spSelectOne = "spcore_Province_SelectOne";
        private const string spUpdateOne = "spcore_Province_UpdateOne";
        private const string spSelectAllFormatExcel = "spcore_Province_SelectAllFormatExcel";
        private const string spSelectByRegion = "spcore_Province_SelectByRegion";
        protected string className;
        /// <summary>
        /// Maps each reader column to the CoreProvince property of the same name, leaving
        /// CoreRegion unmapped so it keeps its default on returned entities. It is built once in
        /// the constructor and reused by SelectOne.
        /// </summary>
        private IRowMapper<CoreProvince> rowMapper;

        public Province() : base("CoreConnection")
        {
            rowMapper = MapBuilder<CoreProvince>.MapAllProperties().DoNotMap(x => x.CoreRegion).Build();
            // Combines the namespace and the runtime type name, for example
            // "MIROLIX.Core.DataAccess.Province". Because GetType() is used, a subclass would
            // report its own name in every FluxResult.
            className = string.Format("{0}.{1}", GetType().Namespace, GetType().Name);
            
        }
        /// <summary>
        /// Select para columnas seleccionadas
        /// </summary>
        public DataTable SelectAllFormatExcel()
        {
            // Starts as null so every failure path returns null. A successful call with zero rows
            // still returns a table, so only null signals a failure.
            DataTable oDataTable = null;
            try
            {
                // The using block disposes the connection on every exit, including the early
                // return null statements inside it.
                using (var connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        IDataReader dr;
                        System.Data.Common.DbCommand oSql;

                        // This innermost catch covers only command creation and execution, so a
                        // failed query is recorded here before any table is built.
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
                            // The reader is closed even when Load throws; that exception then
                            // lands in the catch below, which sets a failure Result and returns
                            // null.
                            dr.Close();
                        }
                        // Success is recorded only after the table is fully loaded and the reader
                        // closed.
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
                // Reached by exceptions raised outside the inner try blocks, such as from
                // CreateConnection itself.
                Result = new FluxResult(className, ex);
                return null;
            };
            return oDataTable;
        }
        /// <summary>
        /// Follows the same steps as SelectAllFormatExcel but with the full-list procedure. A table
        /// with zero rows counts as success, not failure.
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
        /// Runs the select-one procedure through rowMapper and keeps only the first mapped row. If
        /// the procedure returns no rows, First() throws InvalidOperationException, which the catch
        /// turns into a failure Result and a null return. A missing id is therefore reported the
        /// same way as a database error.
        /// </summary>
        public CoreProvince SelectOne(string id)
        {
            CoreProvince oEntity = null;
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
        /// Select para buscar a todos los estados de una region
        /// </summary>  
        public DataTable SelectByRegion(string idRegion) 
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
                            // idRegion is the procedure's single argument value. Matching rows
                            // come back untyped in a DataTable rather than as CoreProvince
                            // entities.
                            oSql = wdba.Database.GetStoredProcCommand(spSelectByRegion, idRegion);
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
        /// Inserts the entity and returns the same instance, with IdProvince overwritten by the
        /// value read back from the procedure's IdProvince parameter. On failure it returns null.
        /// </summary>
        public CoreProvince InsertOne(CoreProvince entity)
        {
            try
            {
                using (var connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        // Values go to the procedure in this order: IdProvince, IdCountry,
                        // IdRegion, Code, Description. A null property is replaced by DBNull.Value
                        // so it is sent as SQL NULL; for example, an entity with IdRegion null
                        // passes DBNull.Value in the third position. Description is passed as it
                        // stands.
                        var oSql =
                            wdba.Database.GetStoredProcCommand(spInsertOne,
                                                               (object)entity.IdProvince ?? DBNull.Value,
                                                               (object)entity.IdCountry ?? DBNull.Value,
                                                               (object)entity.IdRegion ?? DBNull.Value,
                                                               (object)entity.Code ?? DBNull.Value,
                                                               entity.Description);
                        try
                        {
                            wdba.Database.ExecuteNonQuery(oSql);
                            // Reading the parameter after ExecuteNonQuery picks up whatever the
                            // procedure wrote to it, and ToString() turns that into the string id
                            // stored on the entity. An exception here also falls into the catch
                            // below, so an insert that already ran still returns null if its id
                            // cannot be read.
                            entity.IdProvince = wdba.Database.GetParameterValue(oSql, "IdProvince").ToString();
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
        /// Returns true whenever the procedure runs without an exception. The affected-row count
        /// from ExecuteNonQuery is not checked, so deleting an id that does not exist also returns
        /// true.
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
        /// Sends the same five values in the same order as InsertOne, with nulls mapped to
        /// DBNull.Value. It returns true on any run without an exception, however many rows
        /// changed. Unlike InsertOne, command creation sits inside the innermost try here.
        /// </summary>
        public bool UpdateOne(CoreProvince entity)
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
                                                                   (object)entity.IdProvince ?? DBNull.Value,
                                                                   (object)entity.IdCountry ?? DBNull.Value,
                                                                   (object)entity.IdRegion ?? DBNull.Value,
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
