/*
 * Runs the contributor stored procedures named in the constants through the wdba member's Database
 * object, which comes from the base class. Each method creates and opens a connection and builds a
 * command with GetStoredProcCommand. It then either loads a data reader into a DataTable or runs
 * ExecuteNonQuery. Every path, success or failure, overwrites the Result member with a FluxResult
 * built from className, plus the caught exception on failure, and no caught exception is rethrown.
 * Callers therefore get null or false on failure and must read Result before the next call on the
 * same instance replaces it.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using MIROLIX.Core.Entities;
using MIROLIX.Flux.DataAccess;
using MIROLIX.Flux.Result;

namespace MIROLIX.Core.DataAccess
{
    /// <summary>
    /// The base constructor receives the connection name "CoreConnection"; wdba and Result are not
    /// declared here, so they are inherited from CommonDataAccess.
    /// </summary>
    public class Contributor : CommonDataAccess
    {
        /// <summary>
        /// Each method passes exactly one of these procedure names to GetStoredProcCommand, so
        /// renaming a procedure in the database means changing only its constant here.
        /// </summary>
        private const string spSelectAll = "spcore_Contributor_SelectAll";
        private const string spDeleteOne = "spcore_Contributor_DeleteOne";
        private const string spInsertOne = "spcore_Contributor_InsertOne";
        private const string spSelectOne = "spcore_Contributor_SelectOne";
        private const string spUpdateOne = "spcore_Contributor_UpdateOne";
        private const string spSelectByContributorCode = "spcore_Contributor_SelectByContributorCode";
        private const string spFindSelect2 = "spcore_Contributor_FindSelect2";
        protected string className;
        private IRowMapper<CoreCompany> rowMapper;

        public Contributor() : base("CoreConnection")
        {
            // Builds a mapper that fills each CoreCompany property from a result column of the
            // same name, except the four properties excluded with DoNotMap, which mapping leaves
            // untouched.
            rowMapper = MapBuilder<CoreCompany>.MapAllProperties()
                .DoNotMap(x => x.CoreCountry)
                .DoNotMap(x => x.CoreDistrict)
                .DoNotMap(x => x.CoreProvince)
                .DoNotMap(x => x.CoreRegion)
                .Build();
            // Fully qualified type name, such as "MIROLIX.Core.DataAccess.Contributor", passed to
            // every FluxResult so the outcome names its source.
            className = string.Format("{0}.{1}", GetType().Namespace, GetType().Name);
        }

        #region Database Methods

        public DataTable SelectAll()
        {
            // Stays null until the reader has been obtained, so a failure at any earlier step
            // makes the method return null.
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
                            // Called with no parameter values, so the procedure runs with no
                            // caller-supplied arguments, and the whole result is read below.
                            objCommand = wdba.Database.GetStoredProcCommand(spSelectAll);
                            datos = wdba.Database.ExecuteReader(objCommand);
                        }
                        catch (Exception ex)
                        {
                            // This catch covers only building and executing the command; a failure
                            // during Load is handled by the catch further out.
                            Result = new FluxResult(className, ex);
                            return null;
                        }
                        resultSet = new DataTable();
                        // Load reads every row into memory. Close then releases the reader, also
                        // when Load throws and the outer catch returns null.
                        try
                        {
                            resultSet.Load(datos);
                        }
                        finally
                        {
                            datos.Close();
                        }
                        // Success is recorded only after the table is filled and the reader
                        // closed, so Result never reports success for a partly loaded table.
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
                // Reached only by failures outside the middle try, such as CreateConnection
                // throwing or disposing the connection at the end of the using block.
                Result = new FluxResult(className, ex);
                return null;
            }
            return resultSet;
        }

        public DataTable SelectOne(int id)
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
                            // With a value list, Enterprise Library discovers the procedure's
                            // parameters and assigns the values by position, so id fills the
                            // procedure's first parameter.
                            objCommand = wdba.Database.GetStoredProcCommand(spSelectOne, id);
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
                // Unlike SelectAll, this catch records the error but does not return. The method
                // then returns whatever resultSet holds: null if CreateConnection failed, or the
                // filled table if only disposing the connection threw after a successful load.
                Result = new FluxResult(className, ex);
            }

            return resultSet;
        }

        public DataTable SelectByContributorCode(string rut)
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
                            // rut is passed unchanged as the procedure's first parameter, and any
                            // matching rule lives inside the procedure.
                            objCommand = wdba.Database.GetStoredProcCommand(spSelectByContributorCode, rut);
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
                // As in SelectOne, the error is recorded without returning, so a table that loaded
                // before a disposal failure is still returned alongside a failing Result.
                Result = new FluxResult(className, ex);
            }

            return resultSet;
        }

        public DataTable FindSelect2(string containt)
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
                            // The search text in containt goes unchanged to the procedure's first
                            // parameter; how rows are matched against it is decided inside the
                            // procedure.
                            objCommand = wdba.Database.GetStoredProcCommand(spFindSelect2, containt);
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
                // Same non-returning catch as in SelectOne, so the return value can be a filled
                // table even when Result carries an exception.
                Result = new FluxResult(className, ex);
            }

            return resultSet;
        }

        /// <summary>
        /// Returns the same instance it was given, with IdContributor replaced by the value the
        /// procedure reports, or null on any failure.
        /// </summary>
        public CoreContributor InsertOne(CoreContributor entity)
        {
            try
            {
                using (var connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        // The eleven values are assigned to the procedure's parameters by
                        // position, so this order must match the procedure's signature. Optional
                        // members that are null are sent as DBNull.Value, the ADO.NET form of SQL
                        // NULL. ContributorCode, Name, CreatedAt and CreatedAtUtc are passed as
                        // they are.
                        DbCommand objCommand = wdba.Database.GetStoredProcCommand(spInsertOne,
                            entity.IdContributor,
                            entity.ContributorCode,
                            entity.Name,
                            entity.Email ?? (object)DBNull.Value,
                            entity.Url ?? (object)DBNull.Value,
                            entity.ResolutionNumber ?? (object)DBNull.Value,
                            entity.ResolutionDate ?? (object)DBNull.Value,
                            entity.CreatedAt,
                            entity.CreatedAtUtc,
                            entity.UpdatedAt ?? (object)DBNull.Value,
                            entity.UpdatedAtUtc ?? (object)DBNull.Value);
                        try
                        {
                            // The insert runs first, and the output parameter below is read only
                            // afterwards, because the procedure sets it during execution.
                            wdba.Database.ExecuteNonQuery(objCommand);
                            // Reads the IdContributor parameter after execution and converts it
                            // through text. For example, a value of 42 becomes "42" and then 42. A
                            // DBNull value does not parse as an int, so the catch returns null
                            // even though the insert already ran.
                            entity.IdContributor = int.Parse(wdba.Database.GetParameterValue(objCommand, "IdContributor").ToString());
                            Result = new FluxResult(className);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            // IdContributor is assigned only after int.Parse succeeds, so a
                            // failure here leaves the caller's entity with its original id.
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
        /// True means only that no exception occurred. The row count from ExecuteNonQuery is not
        /// examined, so an id that matches no row still returns true.
        /// </summary>
        public bool DeleteOne(int id)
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
                            // Unlike InsertOne, the command is built inside the innermost try, so
                            // a failure during parameter discovery is handled by this catch;
                            // either way the method returns false.
                            var objCommand = wdba.Database.GetStoredProcCommand(spDeleteOne, id);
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

            return true;
        }

        /// <summary>
        /// Sends the full entity in the same eleven-value order as InsertOne, including CreatedAt
        /// and CreatedAtUtc. Whatever the caller holds in every field is passed to the procedure.
        /// </summary>
        public bool UpdateOne(CoreContributor entity)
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
                            DbCommand objCommand = wdba.Database.GetStoredProcCommand(spUpdateOne,
                                entity.IdContributor,
                                entity.ContributorCode,
                                entity.Name,
                                entity.Email ?? (object)DBNull.Value,
                                entity.Url ?? (object)DBNull.Value,
                                entity.ResolutionNumber ?? (object)DBNull.Value,
                                entity.ResolutionDate ?? (object)DBNull.Value,
                                entity.CreatedAt,
                                entity.CreatedAtUtc,
                                entity.UpdatedAt ?? (object)DBNull.Value,
                                entity.UpdatedAtUtc ?? (object)DBNull.Value);
                            // The affected-row count is not examined, so true is returned even if
                            // IdContributor matches no row.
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

            return true;
        }
        #endregion
    }
}
