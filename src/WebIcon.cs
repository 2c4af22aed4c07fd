/*
 * Reads and writes web icon records through five stored procedures on the "CoreConnection"
 * database, mirroring WebClass step for step. Each method opens a connection, runs one procedure,
 * and catches exceptions at three levels. Every outcome is written to Result as a FluxResult, and
 * failures return null or false. SelectAll fills a DataTable, and SelectOne maps a row to a
 * CoreWebIcon through a mapper built in the constructor. InsertOne and UpdateOne send seven entity
 * fields positionally, and InsertOne copies the generated integer Id back into the entity.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using MIROLIX.Core.Entities;
using MIROLIX.Flux.Result;
using System.Linq;

namespace MIROLIX.Core.DataAccess
{
    /// <summary>
    /// Each call overwrites Result, so it describes only the latest operation made through the
    /// instance.
    /// </summary>
    public class WebIcon : CommonDataAccess
    {
        /// <summary>
        /// Procedure names for each operation. Renaming a procedure only needs its constant changed
        /// here.
        /// </summary>
        private const string spSelectAll = "spcore_WebIcon_SelectAll";
        private const string spDeleteOne = "spcore_WebIcon_DeleteOne";
        private const string spInsertOne = "spcore_WebIcon_InsertOne";
        private const string spSelectOne = "spcore_WebIcon_SelectOne";
        private const string spUpdateOne = "spcore_WebIcon_UpdateOne";
        protected string className;
        /// <summary>
        /// Maps each public property of CoreWebIcon to the column with the same name. It is built
        /// once and reused by SelectOne.
        /// </summary>
        private IRowMapper<CoreWebIcon> rowMapper;

        public WebIcon() : base("CoreConnection")
        {
            rowMapper = MapBuilder<CoreWebIcon>.MapAllProperties().Build();
            // Taken from the runtime type, so a subclass would report its own namespace and name.
            className = string.Format("{0}.{1}", this.GetType().Namespace, this.GetType().Name);
        }

        /// <summary>
        /// Get all.
        /// </summary>
        /// <returns>DataTable&gt; with or without rows.</returns>
        public DataTable SelectAll()
        {
            // Null is returned on every failure path, so a non-null table means loading completed.
            DataTable dataTable = null;
            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        DbCommand command;
                        IDataReader reader;
                        try
                        {
                            command = wdba.Database.GetStoredProcCommand(spSelectAll);
                            // A failure creating or executing the command returns null here,
                            // before any table is built.
                            reader = wdba.Database.ExecuteReader(command);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }

                        dataTable = new DataTable();
                        try
                        {
                            // Copies all rows into the table and takes the columns from the
                            // reader's schema. No rows gives an empty table, not null.
                            dataTable.Load(reader);
                        }
                        finally
                        {
                            // Closing in finally frees the reader even when Load fails. The error
                            // is then caught and recorded below.
                            reader.Close();
                        }

                        // Success is recorded only after the load and the close have both
                        // finished.
                        Result = new FluxResult(className);
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return null;
                    }
                    finally
                    {

                    }
                }
            }
            catch (Exception ex)
            {
                // Covers CreateConnection and exceptions raised when the using block disposes the
                // connection.
                Result = new FluxResult(className, ex);
                return null;
            }

            return dataTable;

        }

        /// <summary>
        /// Get one.
        /// </summary>
        /// <param name="id">Id of the web icon.</param>
        /// <returns>CoreWebIcon&gt; with or without rows.</returns>
        public CoreWebIcon SelectOne(int id)
        {
            CoreWebIcon dataCoreWebIcon = null;
            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();

                        // Sends id as the procedure's only argument and maps each returned row
                        // through rowMapper.
                        var query = wdba.Database.ExecuteSprocAccessor<CoreWebIcon>(spSelectOne, rowMapper, id);

                        // Only the first row is taken. An empty result makes First throw
                        // InvalidOperationException, so the caller gets null and an error Result.
                        if (query != null)
                            dataCoreWebIcon = query.First();
                        query = null;
                        Result = new FluxResult(className);
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return null;
                    }
                    finally
                    {

                    }
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }

            return dataCoreWebIcon;
        }

        /// <summary>
        /// Insert one.
        /// </summary>
        /// <param name="entity">CoreWebIcon class.</param>
        /// <returns>CoreWebIcon, null if no data inserted.</returns>
        public CoreWebIcon InsertOne(CoreWebIcon entity)
        {
            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        DbCommand command;
                        // Values must follow the procedure's parameter order: Id, WebIcon, Name,
                        // CreatedRecord, UserRecord, UpdatedRecord, LastUserRecord. All but Id are
                        // cast to object so ?? can swap a null for DBNull.Value.
                        command = wdba.Database.GetStoredProcCommand(spInsertOne,
                                            entity.Id,
                                            (object)entity.WebIcon ?? DBNull.Value,
                                            (object)entity.Name ?? DBNull.Value,
                                            (object)entity.CreatedRecord ?? DBNull.Value,
                                            (object)entity.UserRecord ?? DBNull.Value,
                                            (object)entity.UpdatedRecord ?? DBNull.Value,
                                            (object)entity.LastUserRecord ?? DBNull.Value);
                        try
                        {
                            wdba.Database.ExecuteNonQuery(command);
                            // The output parameter Id is converted to text and parsed, so a
                            // returned 7 becomes "7" and then 7. A non-integer value throws and
                            // leads to a null return after the procedure has already executed.
                            entity.Id = int.Parse(wdba.Database.GetParameterValue(command, "Id").ToString());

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
                    }
                    finally
                    {

                    }
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }

            // The returned object is the caller's own instance, updated with the new Id.
            return entity;
        }

        /// <summary>
        /// Delete one.
        /// </summary>
        /// <param name="id">Id of the web icon.</param>
        /// <returns>Bool, true removed, false when not succeded.</returns>
        public bool DeleteOne(int id)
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
                            // Only the id is sent. True at the end means no exception was raised,
                            // not that a row was actually removed.
                            DbCommand command = wdba.Database.GetStoredProcCommand(spDeleteOne, id);
                            wdba.Database.ExecuteNonQuery(command);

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
                    finally
                    {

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
        /// Update one
        /// </summary>
        /// <param name="entity">CoreWebIcon class.</param>
        /// <returns>bool true if updated, false on error.</returns>
        public bool UpdateOne(CoreWebIcon entity)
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
                            // Same argument list and order as InsertOne, so the two calls have to
                            // change together if the procedure's parameters change.
                            DbCommand command = wdba.Database.GetStoredProcCommand(spUpdateOne,
                                                entity.Id,
                                                (object)entity.WebIcon ?? DBNull.Value,
                                                (object)entity.Name ?? DBNull.Value,
                                                (object)entity.CreatedRecord ?? DBNull.Value,
                                                (object)entity.UserRecord ?? DBNull.Value,
                                                (object)entity.UpdatedRecord ?? DBNull.Value,
                                                (object)entity.LastUserRecord ?? DBNull.Value);

                            // The affected-row count is ignored, so an unmatched Id still returns
                            // true unless the procedure raises an error.
                            wdba.Database.ExecuteNonQuery(command);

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
                    finally
                    {

                    }
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return false;
            }

            // Reached only when none of the catches ran.
            return true;
        }
    }
}
