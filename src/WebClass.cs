/*
 * Reads and writes web class records through five stored procedures on the "CoreConnection"
 * database, following the same pattern as the other data-access classes here. Each method opens a
 * connection, runs its procedure, catches any exception at three nested levels, records the
 * outcome in Result, and returns null or false on failure. SelectAll loads every row into a
 * DataTable, and SelectOne maps a row to a CoreWebClass using a mapper built in the constructor.
 * InsertOne and UpdateOne send the entity's seven fields positionally, and InsertOne reads the
 * generated integer Id back into the entity.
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
    /// Result is replaced on every call, so read it straight after the call whose outcome matters.
    /// </summary>
    public class WebClass : CommonDataAccess
    {
        /// <summary>
        /// One procedure per operation. Changing a procedure name in the database only means
        /// changing its constant here.
        /// </summary>
        private const string spSelectAll = "spcore_WebClass_SelectAll";
        private const string spDeleteOne = "spcore_WebClass_DeleteOne";
        private const string spInsertOne = "spcore_WebClass_InsertOne";
        private const string spSelectOne = "spcore_WebClass_SelectOne";
        private const string spUpdateOne = "spcore_WebClass_UpdateOne";
        protected string className;
        /// <summary>
        /// MapAllProperties links each public property of CoreWebClass to the column of the same
        /// name. It is built once and used only by SelectOne.
        /// </summary>
        private IRowMapper<CoreWebClass> rowMapper;

        public WebClass() : base("CoreConnection")
        {
            rowMapper = MapBuilder<CoreWebClass>.MapAllProperties().Build();
            // Uses the runtime type, so a derived class would put its own full name into each
            // FluxResult.
            className = string.Format("{0}.{1}", this.GetType().Namespace, this.GetType().Name);
        }

        /// <summary>
        /// Get all.
        /// </summary>
        /// <returns>DataTable&gt; with or without rows.</returns>
        public DataTable SelectAll()
        {
            // Null is the failure value. Every catch below returns it, so a non-null table means
            // the load finished.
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
                            // Command errors are caught here before a table is created, and the
                            // method returns null with the exception in Result.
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
                            // An empty result still yields a table whose columns come from the
                            // reader's schema, with zero rows.
                            dataTable.Load(reader);
                        }
                        finally
                        {
                            // The reader is closed even if Load throws. The exception then goes to
                            // the catch that records it and returns null.
                            reader.Close();
                        }

                        // Success is recorded only once the table is filled and the reader closed.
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
                // Catches CreateConnection failures and any exception raised while the connection
                // is disposed.
                Result = new FluxResult(className, ex);
                return null;
            }

            return dataTable;

        }

        /// <summary>
        /// Get one.
        /// </summary>
        /// <param name="id">Id of the web class.</param>
        /// <returns>CoreWebClass&gt; with or without rows.</returns>
        public CoreWebClass SelectOne(int id)
        {
            CoreWebClass dataCoreWebClass = null;
            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();

                        // id is passed as the procedure's single positional argument, and each
                        // returned row is mapped through rowMapper.
                        var query = wdba.Database.ExecuteSprocAccessor<CoreWebClass>(spSelectOne, rowMapper, id);

                        // Only the first row is used. No rows makes First throw
                        // InvalidOperationException, so the method returns null with an error
                        // Result rather than a quiet null.
                        if (query != null)
                            dataCoreWebClass = query.First();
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

            return dataCoreWebClass;
        }

        /// <summary>
        /// Insert one.
        /// </summary>
        /// <param name="entity">CoreWebClass class.</param>
        /// <returns>CoreWebClass, null if no data inserted.</returns>
        public CoreWebClass InsertOne(CoreWebClass entity)
        {
            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        DbCommand command;
                        // Arguments are matched to the procedure's parameters in order: Id,
                        // WebClass, Name, CreatedRecord, UserRecord, UpdatedRecord,
                        // LastUserRecord. Id is passed as it is, while the other six go through
                        // (object)value ?? DBNull.Value so a null is sent as SQL NULL.
                        command = wdba.Database.GetStoredProcCommand(spInsertOne,
                                            entity.Id,
                                            (object)entity.WebClass ?? DBNull.Value,
                                            (object)entity.Name ?? DBNull.Value,
                                            (object)entity.CreatedRecord ?? DBNull.Value,
                                            (object)entity.UserRecord ?? DBNull.Value,
                                            (object)entity.UpdatedRecord ?? DBNull.Value,
                                            (object)entity.LastUserRecord ?? DBNull.Value);
                        try
                        {
                            wdba.Database.ExecuteNonQuery(command);
                            // The output parameter Id is turned into text and parsed, so a
                            // returned 42 becomes "42" and then 42. Text that is not an integer
                            // makes int.Parse throw, and the catch returns null even though the
                            // procedure has already run.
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

            // Returns the same instance that was passed in, now holding the database Id.
            return entity;
        }

        /// <summary>
        /// Delete one.
        /// </summary>
        /// <param name="id">Id of the web class.</param>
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
                            // Only the id is sent. The affected-row count is not read, so true at
                            // the end only means no exception occurred.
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
        /// <param name="entity">CoreWebClass class.</param>
        /// <returns>bool true if updated, false on error.</returns>
        public bool UpdateOne(CoreWebClass entity)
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
                            // Same seven arguments in the same order as InsertOne. Any change to
                            // the procedure's parameter list must be mirrored in both calls.
                            DbCommand command = wdba.Database.GetStoredProcCommand(spUpdateOne,
                                                entity.Id,
                                                (object)entity.WebClass ?? DBNull.Value,
                                                (object)entity.Name ?? DBNull.Value,
                                                (object)entity.CreatedRecord ?? DBNull.Value,
                                                (object)entity.UserRecord ?? DBNull.Value,
                                                (object)entity.UpdatedRecord ?? DBNull.Value,
                                                (object)entity.LastUserRecord ?? DBNull.Value);

                            // No row count is checked, so an Id matching no row still returns true
                            // if the procedure raises no error.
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
