/*
 * Reads and writes user type records through named stored procedures on the "CoreConnection"
 * database, using the data-access members inherited from CommonDataAccess. Each public method
 * opens a connection and runs one stored procedure. Exceptions are caught at every level and
 * recorded by assigning a new FluxResult to Result, and the method then returns null or false. The
 * list queries load the whole result set into a DataTable, and SelectOne maps a row to a
 * CoreUserType through a row mapper built once in the constructor. The write methods pass entity
 * fields to their procedures as positional arguments.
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
    /// Every call overwrites Result, so it only describes the most recent call made through the
    /// instance and should be read right after the call it belongs to.
    /// </summary>
    public class UserType : CommonDataAccess
    {
        /// <summary>
        /// Names of the stored procedures this class runs. Each method uses exactly one of them, so
        /// renaming a procedure in the database only needs the matching constant changed here.
        /// </summary>
        private const string spSelectAll = "sp_ui_tb_core_usertype_SelectAll";
        private const string spDeleteOne = "sp_ui_tb_core_usertype_DeleteOne";
        private const string spInsertOne = "sp_ui_tb_core_usertype_InsertOne";
        private const string spSelectOne = "sp_ui_tb_core_usertype_SelectOne";
        private const string spUpdateOne = "sp_ui_tb_core_usertype_UpdateOne";
        private const string spSelectAllFormatExcel = "sp_ui_tb_core_usertype_SelectAllFormatExcel";
        private const string spChangeIsDisabled = "sp_ui_tb_core_usertype_ChangeIsDisabled";
        private const string spSelectEnabled = "sp_ui_tb_core_usertype_SelectAllEnabled";
        /// <summary>
        /// This is protected so derived classes can pass the same value to FluxResult. GetType()
        /// gives the runtime type, so a subclass would record its own name rather than UserType.
        /// </summary>
        protected string className;
        /// <summary>
        /// Built once and reused by SelectOne. MapAllProperties maps each public property of
        /// CoreUserType to the result column of the same name, so spSelectOne's column names have
        /// to match the property names.
        /// </summary>
        private IRowMapper<CoreUserType> rowMapper;

        /// <summary>
        /// The connection name goes to CommonDataAccess, and wdba with its Database comes from
        /// there for every method below.
        /// </summary>
        public UserType() : base("CoreConnection")
        {
            rowMapper = MapBuilder<CoreUserType>.MapAllProperties().Build();
            // Recorded in every FluxResult so the outcome names the class it came from, for
            // example "MIROLIX.Core.DataAccess.UserType".
            className = string.Format("{0}.{1}", this.GetType().Namespace, this.GetType().Name);
        }

        /// <summary>
        /// Get all Users Types to format data to Excel
        /// </summary>
        /// <returns>DataTable with results.</returns>
        public DataTable SelectAllFormatExcel()
        {
            // Stays null until the reader has produced rows to load. Every failure path returns
            // null explicitly, so a non-null return means the table loaded fully.
            DataTable dataTable = null;
            try
            {
                // The using block disposes the connection on every exit, including the early
                // returns taken from the catch blocks inside it.
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        DbCommand command;
                        IDataReader reader;
                        // Building and executing the command has its own catch, so a failure here
                        // returns before any DataTable exists. The variables are declared outside
                        // it because Load and Close use them afterwards.
                        try
                        {
                            command = wdba.Database.GetStoredProcCommand(spSelectAllFormatExcel);
                            reader = wdba.Database.ExecuteReader(command);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }

                        // A new table is made on each call, so a table already returned to a
                        // caller is never changed by later calls.
                        dataTable = new DataTable();
                        try
                        {
                            // Load copies every row into the table and builds the columns from the
                            // reader's schema. An empty result gives a table with columns but no
                            // rows, not null.
                            dataTable.Load(reader);
                        }
                        finally
                        {
                            // Closing in finally releases the reader even when Load throws. That
                            // exception then reaches the catch below, which records it and returns
                            // null.
                            reader.Close();
                        }

                        // Success is recorded only after the reader is loaded and closed, so an
                        // error-free Result always comes with a non-null table.
                        Result = new FluxResult(className);
                    }
                    catch (Exception ex)
                    {
                        // Catches failures from Open and from Load. All three catch levels do the
                        // same thing, so the caller sees null plus an error Result whichever step
                        // failed.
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
                // The outermost catch covers CreateConnection and any exception thrown while the
                // using block disposes the connection.
                Result = new FluxResult(className, ex);
                return null;
            }

            return dataTable;
        }

        /// <summary>
        /// Get all user types
        /// </summary>
        /// <returns>DataTable with results.</returns>
        public DataTable SelectAll()
        {
            // Same steps and error handling as SelectAllFormatExcel. Only the stored procedure
            // differs, so a change to the flow of one list method usually belongs in the others
            // too.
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
                            dataTable.Load(reader);
                        }
                        finally
                        {
                            reader.Close();
                        }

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

            return dataTable;

        }

        /// <summary>
        /// Get one UserType by Id
        /// </summary>
        /// <returns>CoreUserType&gt; with or without rows.</returns>
        public CoreUserType SelectOne(string id)
        {
            // Stays null unless a row is mapped. Null is returned both on error and on the paths
            // described below.
            CoreUserType dataCoreUserType = null;
            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();

                        // Runs spSelectOne with id as its only positional argument and turns each
                        // returned row into a CoreUserType through rowMapper.
                        var query = wdba.Database.ExecuteSprocAccessor<CoreUserType>(spSelectOne, rowMapper, id);

                        // Only the first row is kept. If the procedure returns no rows, First
                        // throws InvalidOperationException, and the catch below turns that into a
                        // null return with an error Result. Check Result to tell a missing id
                        // apart from a database failure.
                        if (query != null)
                            dataCoreUserType = query.First();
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

            return dataCoreUserType;
        }

        /// <summary>
        /// Gets all enabled user types (IsEnabled = 1)
        /// </summary>
        /// <returns>DataTable&gt; with or without rows.</returns>
        public DataTable SelectAllEnabled()
        {
            // Same flow as SelectAll. Which rows count as enabled is decided inside
            // spSelectEnabled, not in this method.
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
                            command = wdba.Database.GetStoredProcCommand(spSelectEnabled);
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
                            dataTable.Load(reader);
                        }
                        finally
                        {
                            reader.Close();
                        }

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

            return dataTable;

        }

        /// <summary>
        /// Insert an User Type
        /// </summary>
        /// <param name="entity">CoreUserType with data to insert.</param>
        /// <returns>CoreUserType with data inserted, null if no data.</returns>
        public CoreUserType InsertOne(CoreUserType entity)
        {
            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        DbCommand command;
                        // With an argument array, GetStoredProcCommand discovers the procedure's
                        // parameters and assigns these values in order: id, name, enabled flag.
                        // The cast to object lets ?? yield DBNull.Value, so a null IdUserType or
                        // Name is sent as SQL NULL. A failure building the command goes to the
                        // middle catch.
                        command = wdba.Database.GetStoredProcCommand(spInsertOne, new object[]
                        {
                        (object)entity.IdUserType ?? DBNull.Value,
                        (object)entity.Name ?? DBNull.Value,
                        entity.IsEnabled
                        });
                        try
                        {
                            wdba.Database.ExecuteNonQuery(command);
                            // After execution, the IdUserType parameter is read back into the
                            // entity. The returned object is the same instance that was passed in,
                            // now carrying the stored identifier.
                            entity.IdUserType = wdba.Database.GetParameterValue(command, "IdUserType").ToString();

                            Result = new FluxResult(className);
                        }
                        catch (Exception ex)
                        {
                            // If the failure came from reading IdUserType back, the procedure has
                            // already run, so a null return does not by itself mean nothing was
                            // written.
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

            return entity;
        }

        /// <summary>
        /// Deletes a record in the table
        /// </summary>
        /// <param name="id">Primary Key Id of the user type</param>
        /// <returns>bool true if the record is deleted correctly.</returns>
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
                            // id is the procedure's only argument. The count returned by
                            // ExecuteNonQuery is not read, so true only means no exception was
                            // raised, not that a row was removed.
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
        /// <param name="entity">CoreUserType class.</param>
        /// <returns>bool true if updated, false on error.</returns>
        public bool UpdateOne(CoreUserType entity)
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
                            // Same argument order and DBNull substitution as InsertOne: id, name,
                            // enabled flag. As in DeleteOne, the affected-row count is not
                            // checked.
                            DbCommand command = wdba.Database.GetStoredProcCommand(spUpdateOne,
                                (object)entity.IdUserType ?? DBNull.Value,
                                                (object)entity.Name ?? DBNull.Value,
                                                entity.IsEnabled);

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
        /// Changes the status of a user type from Enabled to Disabled or vice versa
        /// </summary>
        /// <returns>bool true if the status is changed, false on error.</returns>
        public bool UpdateOne(string id, bool isEnabled)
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
                            // Only id and isEnabled are sent, in that order, so the flag can be
                            // switched without building a full entity. C# picks this overload over
                            // the entity one by its argument types.
                            DbCommand command = wdba.Database.GetStoredProcCommand(spChangeIsDisabled, id, isEnabled);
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

            // Reached only when none of the three catches ran.
            return true;
        }
    }
}
