/*
 * Reads and writes district rows through stored procedures on the "CoreConnection" database. Each
 * public method opens a connection, runs one procedure named by a constant below, and sets the
 * inherited Result to a FluxResult tagged with className. On success that FluxResult has no
 * exception; on failure it carries the exception. List queries load a reader into a DataTable,
 * SelectOne maps one row to CoreDistrict through rowMapper, and the write methods return the
 * entity or a bool. Failures surface only as null or false, so Result is the one place where the
 * caught exception can be read.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using MIROLIX.Core.Entities;
using MIROLIX.Flux.Result;
using System;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace MIROLIX.Core.DataAccess
{
    /// <summary>
    /// Result is overwritten by every call on an instance, so it describes only the most recent
    /// operation and must be read before the next call.
    /// </summary>
    public class District : CommonDataAccess
    {
        /// <summary>
        /// Procedure names are sent to the database exactly as written, so each string must match a
        /// procedure that exists on the CoreConnection database.
        /// </summary>
        private const String spSelectAll = "spcore_District_SelectAll";
        private const String spDeleteOne = "spcore_District_DeleteOne";
        private const String spInsertOne = "spcore_District_InsertOne";
        private const String spSelectOne = "spcore_District_SelectOne";
        private const String spUpdateOne = "spcore_District_UpdateOne";
        /// <summary>
        /// Used only by SelectAllFormatExcel; the column layout of that table comes entirely from
        /// this procedure.
        /// </summary>
        private const String spSelectAllFormatExcel = "spcore_District_SelectAllformatExcel";
        private const String spSelectByRegion = "spcore_District_SelectByRegion";
        private const String spSelectByProvince = "spcore_District_SelectByProvince";
        protected string className;
        /// <summary>
        /// Built once per instance in the constructor and used only by SelectOne; it sets
        /// CoreDistrict properties from result columns of the same name.
        /// </summary>
        private IRowMapper<CoreDistrict> rowMapper;
        /// <summary>
        /// The base class receives the connection name and supplies the wdba object that every
        /// method here uses to create connections and commands.
        /// </summary>
        public District() : base("CoreConnection")
        {
            // CoreRegion and CoreCountry are excluded, so the mapper never tries to fill those two
            // properties from result columns.
            rowMapper = MapBuilder<CoreDistrict>.MapAllProperties()
                    .DoNotMap(x => x.CoreRegion)
                    .DoNotMap(x=> x.CoreCountry)
                .Build();
            // Namespace plus type name, e.g. "MIROLIX.Core.DataAccess.District", tags every Result
            // written by this class.
            className = $"{this.GetType().Namespace}.{this.GetType().Name}";
        }

        /// <summary>
        /// Runs spSelectAllFormatExcel with no arguments and returns all its rows, or null with the
        /// exception in Result. The three catch levels differ only in where the failure happened:
        /// building or executing the command, opening or loading, or creating and disposing the
        /// connection.
        /// </summary>
        public DataTable SelectAllFormatExcel()
        {       
            // Stays null until loading starts, so each early return hands back null rather than a
            // half-filled table.
            DataTable data = null;
            try
            {                
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        // A connection that cannot be opened throws here and is caught by the
                        // middle catch before any command is built.
                        connection.Open();
                        DbCommand command;
                        IDataReader dataReader;
                        try
                        {
                            command = wdba.Database.GetStoredProcCommand(spSelectAllFormatExcel);
                            // The reader is created outside any using block; it is closed after Load,
                            // also when Load throws and the outer catch records the error.
                            dataReader = wdba.Database.ExecuteReader(command);
                        }
                        catch (Exception exc)
                        {
                            Result = new FluxResult(className, exc);
                            return null;
                        }
                        // Load builds the columns from the reader's schema and copies every row,
                        // so an empty result gives a table with columns and zero rows, not null.
                        data = new System.Data.DataTable();
                        try
                        {
                            data.Load(dataReader);
                        }
                        finally
                        {
                            dataReader.Close();
                        }
                        // Success is recorded only after Load finishes and the reader is closed,
                        // replacing any error Result left by an earlier call.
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

            // Reached only on the success path, so the caller gets a non-null table here.
            return data;
        }

        /// <summary>
        /// Same steps as SelectAllFormatExcel, differing only in the procedure called, so the two
        /// results can have different columns.
        /// </summary>
        public DataTable SelectAll()
        {
            DataTable data = null;
            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        DbCommand command;
                        IDataReader dataReader;
                        try
                        {
                            command = wdba.Database.GetStoredProcCommand(spSelectAll);
                            // The reader stays open until the finally block below closes it,
                            // whether Load succeeds or fails.
                            dataReader = wdba.Database.ExecuteReader(command);
                        }
                        catch (Exception exc)
                        {
                            Result = new FluxResult(className, exc);
                            return null;
                        }
                        data = new System.Data.DataTable();
                        try
                        {
                            data.Load(dataReader);
                        }
                        finally
                        {
                            dataReader.Close();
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
                // This outer catch covers CreateConnection and the disposal at the end of the
                // using block.
                Result = new FluxResult(className, ex);
                return null;
            }

            return data;
        }

        /// <summary>
        /// Looks up one district by id and returns the first mapped row. If the procedure returns
        /// no rows, First throws InvalidOperationException, the inner catch stores it in Result and
        /// the method returns null. A null return alone therefore does not tell a missing id from a
        /// database error; Result does.
        /// </summary>
        public CoreDistrict SelectOne(string id)
        {
            CoreDistrict district = null;
            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        // id is the only value passed and fills the procedure's first parameter by
                        // position; each returned row is turned into a CoreDistrict by rowMapper.
                        var result = wdba.Database.ExecuteSprocAccessor<CoreDistrict>(spSelectOne, rowMapper, id);
                        // If two rows come back for the same id, First keeps the first one and the
                        // rest are ignored.
                        if (result != null) district = result.First();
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

            return district;
        }

        /// <summary>
        /// Metodo Para Llenar Select2 de todas las Comunas que tiene la Region.        
        /// </summary>
        public DataTable SelectByRegion(string idRegion)
        {
            DataTable data = null;
            try
            {                
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        DbCommand command;
                        IDataReader dataReader;
                        try
                        {
                            // idRegion is the only value given; Enterprise Library assigns it to
                            // the procedure's parameter by position.
                            command = wdba.Database.GetStoredProcCommand(spSelectByRegion, idRegion);
                            dataReader = wdba.Database.ExecuteReader(command);
                        }
                        catch (Exception exc)
                        {
                            Result = new FluxResult(className, exc);
                            return null;
                        }
                        // A region with no districts gives an empty table with a success Result,
                        // not null.
                        data = new System.Data.DataTable();
                        try
                        {
                            data.Load(dataReader);
                        }
                        finally
                        {
                            dataReader.Close();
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

            return data;
        }

        /// <summary>
        /// Metodo Para Llenar Select2 de todas las Comunas que tiene la Provincia.        
        /// </summary>
        public DataTable SelectByProvincia(string idProvincia)
        {
            // Same shape as SelectByRegion, differing only in the procedure called and the id it
            // is given.
            DataTable data = null;
            try
            {               
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        DbCommand command;
                        IDataReader dataReader;
                        try
                        {
                            command = wdba.Database.GetStoredProcCommand(spSelectByProvince, idProvincia);
                            dataReader = wdba.Database.ExecuteReader(command);
                        }
                        catch (Exception exc)
                        {
                            Result = new FluxResult(className, exc);
                            return null;
                        }
                        data = new System.Data.DataTable();
                        try
                        {
                            data.Load(dataReader);
                        }
                        finally
                        {
                            dataReader.Close();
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

            return data;
        }

        /// <summary>
        /// Inserts entity through spInsertOne and returns the same instance with IdDistrict
        /// replaced by the value the procedure reports back, or null with the exception in Result.
        /// Values are matched to the procedure's parameters by position, so the argument order
        /// below must follow the procedure's parameter list.
        /// </summary>
        public CoreDistrict InsertOne(CoreDistrict entity)
        {
            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        // Null ids and Code become DBNull.Value so the database gets SQL NULL; the
                        // (object) cast gives both sides of ?? a common type. Description is
                        // passed as it stands.
                        DbCommand command = wdba.Database.GetStoredProcCommand(spInsertOne
                            , entity.IdDistrict ?? (object)DBNull.Value
                            , entity.IdProvince ?? (object)DBNull.Value
                            , entity.IdRegion ?? (object)DBNull.Value
                            , entity.IdCountry ?? (object)DBNull.Value
                            , entity.Code ?? (object)DBNull.Value
                            , entity.Description);
                        try
                        {
                            wdba.Database.ExecuteNonQuery(command);
                            // After execution the IdDistrict parameter holds the value the
                            // procedure set, and its string form overwrites the id the caller
                            // supplied.
                            entity.IdDistrict = wdba.Database.GetParameterValue(command, "IdDistrict").ToString();
                            Result = new FluxResult(className);
                        }
                        catch (Exception exc)
                        {
                            Result = new FluxResult(className, exc);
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

            // The returned object is the caller's own instance, now carrying the id read back from
            // the procedure.
            return entity;
        }

        /// <summary>
        /// Deletes by id through spDeleteOne. True means the procedure completed without an
        /// exception; the affected-row count from ExecuteNonQuery is not consulted.
        /// </summary>
        public bool DeleteOne(string id)
        {
            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        try
                        {
                            var command = wdba.Database.GetStoredProcCommand(spDeleteOne, id);
                            wdba.Database.ExecuteNonQuery(command);
                            Result = new FluxResult(className);
                        }
                        catch (Exception exc)
                        {
                            Result = new FluxResult(className, exc);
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
        /// Sends the same six values, in the same order, as InsertOne, but reads nothing back, so
        /// entity is not changed. Returns true when the procedure completes without an exception
        /// and false otherwise, with Result set either way.
        /// </summary>
        public bool UpdateOne(CoreDistrict entity)
        {            
            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        try
                        {
                            // Here the command is built inside the innermost try, so an error
                            // while building it reaches the inner catch instead of the middle one.
                            DbCommand command = wdba.Database.GetStoredProcCommand(spUpdateOne
                                , entity.IdDistrict ?? (object)DBNull.Value
                                , entity.IdProvince ?? (object)DBNull.Value
                                , entity.IdRegion ?? (object)DBNull.Value
                                , entity.IdCountry ?? (object)DBNull.Value
                                , entity.Code ?? (object)DBNull.Value
                                , entity.Description);
                            wdba.Database.ExecuteNonQuery(command);
                            Result = new FluxResult(className);
                        }
                        catch (Exception exc)
                        {
                            Result = new FluxResult(className, exc);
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
    }
}
