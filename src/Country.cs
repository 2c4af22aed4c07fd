/*
 * Runs the country stored procedures named in the constants through the wdba member's Database
 * object, which comes from the base class. Table queries load a data reader into a DataTable.
 * SelectOne and SelectByCode instead map rows to CoreCountry through the shared rowMapper and keep
 * only the first row. Inserts, deletes and updates run ExecuteNonQuery with values assigned by
 * position. Every path overwrites the Result member with a FluxResult built from className, plus
 * the caught exception on failure. Callers get null or false on failure and must read Result for
 * the cause before the next call replaces it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using MIROLIX.Core.Entities;
using MIROLIX.Flux.DataAccess;
using MIROLIX.Flux.Result;

namespace MIROLIX.Core.DataAccess
{
    /// <summary>
    /// Objeto de acceso a datos CoreCountry.
    /// </summary>
    public class Country : CommonDataAccess
    {
        #region Constantes Stored Procedures

        /// <summary>
        /// Each method uses one of these names; changing a procedure name in the database needs
        /// only its constant updated here.
        /// </summary>
        private const string spSelectAll = "spcore_Country_SelectAll";
        private const string spDeleteOne = "spcore_Country_DeleteOne";
        private const string spInsertOne = "spcore_Country_InsertOne";
        private const string spSelectOne = "spcore_Country_SelectOne";
        private const string spUpdateOne = "spcore_Country_UpdateOne";
        private const string spSelectAllFormatExcel = "spcore_Country_SelectAllFormatExcel";
        private const string spSelectByCode = "sp_ui_tb_core_country_SelectByCode";
        private const string spChangeIsDisabled = "spcore_Country_ChangeIsDisabled";
        private const string spSelectEnabled = "spcore_Country_SelectAllEnabled";
        #endregion
        protected string className;
        /// <summary>
        /// Shared by SelectOne and SelectByCode to turn result rows into CoreCountry objects.
        /// </summary>
        private IRowMapper<CoreCountry> rowMapper;
        #region Constructor

        public Country()
            : base("CoreConnection")
        {
            // Fills every CoreCountry property from a result column of the same name, with no
            // exclusions, unlike the mapper in Contributor.
            rowMapper = MapBuilder<CoreCountry>.MapAllProperties().Build();
            className = string.Format("{0}.{1}", GetType().Namespace, GetType().Name);
        }
        #endregion
        #region Database methods

        /// <summary>
        /// Follows the same reader-to-table flow as SelectAll but runs a different procedure, so
        /// the columns returned are whatever that procedure selects.
        /// </summary>
        public DataTable SelectAllFormatExcel()
        {
            DataTable resultSet = null;
            try
            {
                using (var connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        DbCommand objCommand;
                        IDataReader datos;
                        try
                        {
                            objCommand = wdba.Database.GetStoredProcCommand(spSelectAllFormatExcel);
                            datos = wdba.Database.ExecuteReader(objCommand);
                        }
                        catch (Exception ex)
                        {
                            // This catch covers only building and executing the command; a failure
                            // in Load falls to the catch further out.
                            Result = new FluxResult(className, ex);
                            return null;
                        }
                        resultSet = new DataTable();
                        // Load reads every row into memory, and the reader is then closed
                        // explicitly, also when Load throws and the outer catch runs.
                        try
                        {
                            resultSet.Load(datos);
                        }
                        finally
                        {
                            datos.Close();
                        }
                        // Success is recorded only after the reader is closed and the table is
                        // fully loaded.
                        Result = new FluxResult(className);
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when CreateConnection fails or when disposing the connection throws.
                Result = new FluxResult(className, ex);
                return null;
            }
            return resultSet;
        }

        public DataTable SelectAll()
        {
            DataTable resultSet = null;
            try
            {
                using (var connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        DbCommand objCommand;
                        IDataReader datos;
                        try
                        {
                            objCommand = wdba.Database.GetStoredProcCommand(spSelectAll);
                            datos = wdba.Database.ExecuteReader(objCommand);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }
                        resultSet = new DataTable();
                        try
                        {
                            // Load reads every row into memory before the reader is closed in the
                            // finally block, also when Load throws.
                            resultSet.Load(datos);
                        }
                        finally
                        {
                            datos.Close();
                        }
                        Result = new FluxResult(className);
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }
            return resultSet;
        }

        /// <summary>
        /// Returns the first mapped row, or null on failure. An id that matches no row is not a
        /// separate outcome: First throws, and Result then holds that exception.
        /// </summary>
        public CoreCountry SelectOne(string id)
        {
            CoreCountry entity = null;
            try
            {
                using (var connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        IEnumerable<CoreCountry> enumerable =
                            wdba.Database.ExecuteSprocAccessor(spSelectOne, rowMapper, id);
                        // First takes the first mapped row and ignores any further rows. An empty
                        // result makes First throw, and the catch turns that into a null return.
                        if (enumerable != null) entity = enumerable.First();
                        Result = new FluxResult(className);
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return null;
                    }
                }
            }

            catch (Exception ex)
            {
                // This catch does not return, so if only disposing the connection throws after a
                // successful read, the found entity is still returned while Result carries the
                // exception.
                Result = new FluxResult(className, ex);
            }

            return entity;
        }

        public CoreCountry SelectByCode(string code)
        {
            CoreCountry entity = null;
            try
            {
                using (var connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        IEnumerable<CoreCountry> enumerable =
                            wdba.Database.ExecuteSprocAccessor(spSelectByCode, rowMapper, code);
                        // As in SelectOne, the first row wins and an empty result throws inside
                        // First, which gives a null return with the exception in Result.
                        if (enumerable != null) entity = enumerable.First();
                        Result = new FluxResult(className);
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return null;
                    }
                }
            }

            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                // Unlike SelectOne, this catch also returns null, so a disposal failure discards
                // an entity that was already read.
                return null;
            }

            return entity;
        }

        public DataTable SelectAllEnabled()
        {
            DataTable resultSet = null;
            try
            {
                using (var connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        DbCommand objCommand;
                        IDataReader datos;
                        try
                        {
                            // Has the same flow as SelectAll with a different procedure; which
                            // rows count as enabled is decided inside the procedure.
                            objCommand = wdba.Database.GetStoredProcCommand(spSelectEnabled);
                            datos = wdba.Database.ExecuteReader(objCommand);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }
                        resultSet = new DataTable();
                        try
                        {
                            resultSet.Load(datos);
                        }
                        finally
                        {
                            datos.Close();
                        }
                        // Result reports success only once the table is loaded and the reader
                        // closed.
                        Result = new FluxResult(className);
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }
            return resultSet;
        }

        /// <summary>
        /// Inserta una entidad en la base de datos. Al insertar obtenemos el valor del nuevo id.
        /// </summary>
        public CoreCountry InsertOne(CoreCountry entity)
        {
            try
            {
                using (var connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        // The four values are assigned by position, so the order must match the
                        // procedure's parameters. IdCountry and Code are sent as DBNull.Value when
                        // null, while Description and IsEnabled are passed as they are.
                        DbCommand objCommand = wdba.Database.GetStoredProcCommand(spInsertOne,
                            entity.IdCountry ?? (object)DBNull.Value,
                            entity.Code ?? (object)DBNull.Value,
                            entity.Description,
                            entity.IsEnabled);
                        try
                        {
                            wdba.Database.ExecuteNonQuery(objCommand);
                            // Replaces the caller's IdCountry with the text form of the output
                            // parameter, for example 7 becomes "7". No numeric parse is applied,
                            // unlike the int.Parse in Contributor.InsertOne.
                            entity.IdCountry = wdba.Database.GetParameterValue(objCommand, "IdCountry").ToString();
                            Result = new FluxResult(className);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            // If execution fails, IdCountry has not been reassigned, so the
                            // caller's entity keeps its original id.
                            return null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return null;
                    }
                }
            }

            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }

            return entity;
        }

        /// <summary>
        /// Borra una entidad en la base de datos.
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
                            // id is assigned by position to the procedure's first parameter.
                            var objCommand = wdba.Database.GetStoredProcCommand(spDeleteOne, id);
                            wdba.Database.ExecuteNonQuery(objCommand);
                            // Success only means no exception occurred: the row count from
                            // ExecuteNonQuery is discarded, so an id that matches no row still
                            // returns true.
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
                    }
                }
            }

            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Actualiza una entidad en la base de datos
        /// </summary>
        public bool UpdateOne(CoreCountry entity)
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
                            // Uses the same four values in the same order as InsertOne, with null
                            // IdCountry or Code sent as DBNull.Value.
                            DbCommand objCommand = wdba.Database.GetStoredProcCommand(spUpdateOne,
                                entity.IdCountry ?? (object)DBNull.Value,
                                entity.Code ?? (object)DBNull.Value,
                                entity.Description,
                                entity.IsEnabled);
                            wdba.Database.ExecuteNonQuery(objCommand);
                            // The affected-row count is not checked, so an unmatched IdCountry
                            // still returns true.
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
                    }
                }
            }

            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Actualiza una entidad en la base de datos
        /// </summary>
        public bool UpdateOne(string id, bool isEnabled)
        {
            // This overload changes only the enabled flag. It sends id and isEnabled to a separate
            // procedure, so other columns are left to that procedure rather than taken from an
            // entity.
            try
            {
                using (var connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        try
                        {
                            // The two values are assigned by position, with id first and isEnabled
                            // second, matching the procedure's parameter order.
                            var objCommand = wdba.Database.GetStoredProcCommand(spChangeIsDisabled, id, isEnabled);
                            wdba.Database.ExecuteNonQuery(objCommand);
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
                    }
                }
            }

            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return false;
            }

            // True means the call completed without an exception, not that a row was found for id.
            return true;
        }

        #endregion
    }
}
