/*
 * Wraps a fixed set of role stored procedures in methods that report their outcome through the
 * inherited Result instead of returning errors. Each method opens a connection from wdba.Database,
 * runs one procedure and overwrites Result with a FluxResult built from className, either alone on
 * success or with the caught exception. The four select methods load the rows into a new DataTable
 * and return null on failure. InsertOne returns the id read back from a parameter, while DeleteOne
 * and Update return nothing. Because every call replaces Result, a caller must read it before
 * making the next call on the same instance.
 */
using MIROLIX.Flux.Result;
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace MIROLIX.Core.DataAccess
{
    public class AspNetRoles: CommonDataAccess
    {
        /// <summary>
        /// Set once in the constructor and passed to every FluxResult. For this class it reads
        /// "MIROLIX.Core.DataAccess.AspNetRoles"; a derived class would get its own namespace and
        /// name, because GetType resolves the runtime type.
        /// </summary>
        protected string className;

        /// <summary>
        /// Procedure names used with GetStoredProcCommand. Any values passed alongside a name are
        /// bound to that procedure's parameters by position, so the argument order in each call
        /// must follow the procedure's declared order.
        /// </summary>
        private const string spSelectAllFormatExcel = "spcore_AspNetRoles_SelectAllFormatExcel";
        private const string spSelectAll = "spcore_AspNetRoles_SelectAll";
        private const string spSelectById = "spcore_AspNetRoles_SelectById";
        private const string spSelectByName = "spcore_AspNetRoles_SelectByName";
        private const string spDeleteOne = "spcore_AspNetRoles_DeleteOne";
        private const string spInsertOne = "spcore_AspNetRoles_InsertOne";
        private const string spUpdateOne = "spcore_AspNetRoles_UpdateOne";

        /// <summary>
        /// Hands "CoreConnection" to the base constructor; every method below reaches the database
        /// only through wdba.Database.
        /// </summary>
        public AspNetRoles() : base("CoreConnection")
        {
            className = String.Format("{0}.{1}", GetType().Namespace, GetType().Name);
        }

        /// <summary>
        /// Returns every row the procedure yields, with no filtering. An empty result set gives an
        /// empty DataTable carrying the reader's columns, not null, so a null return means only
        /// that an exception was caught and stored in Result.
        /// </summary>
        public DataTable SelectAllFormatExcel()
        {
            DataTable dt = null;

            // The three nested catches end the same way. The outer one covers CreateConnection and
            // disposal, the middle one covers Open, Load and Close, and the innermost covers
            // building and executing the command. Each stores the exception and returns null, so a
            // partly loaded dt is never handed back.
            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();

                        DbCommand dbCommand;
                        IDataReader reader;

                        try
                        {
                            // Only the procedure name is given, so no argument values are sent
                            // from here.
                            dbCommand = wdba.Database.GetStoredProcCommand(spSelectAllFormatExcel);
                            reader = wdba.Database.ExecuteReader(dbCommand);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }

                        dt = new DataTable();
                        // Load reads until the reader is exhausted. The Close that follows
                        // releases the reader's connection, also when Load throws.
                        try
                        {
                            dt.Load(reader);
                        }
                        finally
                        {
                            reader.Close();
                        }
                        // Success is recorded only after Close has run in the finally block, so an
                        // exception thrown while closing still takes the error path.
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

            return dt;
        }

        /// <summary>
        /// Follows the same flow as SelectAllFormatExcel; the only difference is the procedure it
        /// runs.
        /// </summary>
        public DataTable SelectAll()
        {
            DataTable dt = null;

            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();

                        DbCommand dbCommand;
                        IDataReader reader;

                        try
                        {
                            dbCommand = wdba.Database.GetStoredProcCommand(spSelectAll);
                            reader = wdba.Database.ExecuteReader(dbCommand);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }

                        dt = new DataTable();
                        try
                        {
                            dt.Load(reader);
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

            return dt;
        }

        /// <summary>
        /// Id is the single positional value for spSelectById. An id that matches nothing yields an
        /// empty table with a success Result, which a caller must tell apart from the null of a
        /// failure by checking Rows.Count.
        /// </summary>
        public DataTable SelectById(string Id)
        {
            DataTable dt = null;

            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();

                        DbCommand dbCommand;
                        IDataReader reader;

                        try
                        {
                            dbCommand = wdba.Database.GetStoredProcCommand(spSelectById, Id);
                            reader = wdba.Database.ExecuteReader(dbCommand);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }

                        dt = new DataTable();
                        try
                        {
                            dt.Load(reader);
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

            return dt;
        }

        /// <summary>
        /// Same flow as SelectById, with name as the single value for spSelectByName. No match
        /// gives an empty table, not null.
        /// </summary>
        public DataTable SelectByName(string name)
        {
            DataTable dt = null;

            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();

                        DbCommand dbCommand;
                        IDataReader reader;

                        try
                        {
                            dbCommand = wdba.Database.GetStoredProcCommand(spSelectByName, name);
                            reader = wdba.Database.ExecuteReader(dbCommand);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }

                        dt = new DataTable();
                        try
                        {
                            dt.Load(reader);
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

            return dt;
        }

        /// <summary>
        /// DBNull.Value fills the procedure's first parameter and Permission its second. After
        /// execution, the value of the parameter named Id is returned, so the result depends on the
        /// procedure setting that parameter.
        /// </summary>
        public string InsertOne(string Permission)
        {
            string id = null;
            // CreateConnection sits outside the try, so an exception it raises reaches the caller
            // instead of Result. The same holds in DeleteOne and Update.
            using (DbConnection connection = wdba.Database.CreateConnection())
            {
                try
                {
                    connection.Open();
                    DbCommand dbCommand = wdba.Database.GetStoredProcCommand(spInsertOne, DBNull.Value, Permission);
                    wdba.Database.ExecuteNonQuery(dbCommand);
                    // If the procedure leaves Id as DBNull, ToString gives an empty string, not
                    // null. Only an exception leaves id null.
                    id = wdba.Database.GetParameterValue(dbCommand, "Id").ToString();
                    Result = new FluxResult(className);
                }
                catch (Exception ex)
                {
                    Result = new FluxResult(className, ex);
                    // On failure id still holds null, because it is assigned only after both the
                    // call and the read succeed.
                    return id;
                }
                finally
                {
                }

            }
            return id;
        }

        /// <summary>
        /// Returns nothing, so a failure is visible only in Result. The row count from
        /// ExecuteNonQuery is not checked, so an id that matches no row still leaves a success
        /// Result.
        /// </summary>
        public void DeleteOne(string id)
        {
            using (DbConnection connection = wdba.Database.CreateConnection())
            {
                try
                {
                    connection.Open();

                    DbCommand dbCommand = wdba.Database.GetStoredProcCommand(spDeleteOne, id);
                    wdba.Database.ExecuteNonQuery(dbCommand);

                    Result = new FluxResult(className);
                }
                catch (Exception ex)
                {
                    Result = new FluxResult(className, ex);
                }
                finally
                {
                }
            }
        }

        /// <summary>
        /// Passes id, then name, as the procedure's first two values. The affected-row count is
        /// discarded, so an unknown id still reports success.
        /// </summary>
        public void Update(string id, string name)
        {
            using (DbConnection connection = wdba.Database.CreateConnection())
            {
                try
                {
                    connection.Open();

                    DbCommand dbCommand = wdba.Database.GetStoredProcCommand(spUpdateOne, id, name);
                    wdba.Database.ExecuteNonQuery(dbCommand);
                    Result = new FluxResult(className);
                }
                catch (Exception ex)
                {
                    Result = new FluxResult(className, ex);
                }
                finally
                {
                }
            }
        }
    }
}
