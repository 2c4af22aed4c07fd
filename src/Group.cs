/*
 * Manages groups and their role links through stored procedures. Read methods return DataTables;
 * write methods return either the new Id or nothing. Each method opens a connection inside a using
 * block, builds a command from positional values, executes it, and records the outcome in the
 * inherited Result, tagged with className, instead of throwing. Reads load the reader fully into a
 * new DataTable and close the reader in a finally block. The role methods call the RolesGroup
 * procedures: one inserts a role–group pair, one deletes a pair, and one deletes by group id
 * alone.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using MIROLIX.Core.Entities;
using MIROLIX.Flux.Result;

namespace MIROLIX.Core.DataAccess
{
    /// <summary>
    /// Uses className rather than a literal as the FluxResult tag, so results from a derived class
    /// carry the derived type's name.
    /// </summary>
    public class Group : CommonDataAccess
    {
        #region Const

        /// <summary>
        /// Read procedures here are called with only their input values, without the extra
        /// DBNull.Value output slot that EventLog passes.
        /// </summary>
        private const string spSelectAll = "spcore_Group_SelectAll";
        private const string spDeleteOne = "spcore_Group_DeleteOne";
        private const string spInsertOne = "spcore_Group_InsertOne";
        private const string spSelectOne = "spcore_Group_SelectOne";
        private const string spUpdateOne = "spcore_Group_UpdateOne";
        private const string spSearch = "spcore_Group_Search";
        /// <summary>
        /// Used by SelectAllFormatExcel. The columns of its result are decided entirely by the
        /// procedure, since Load copies them as returned.
        /// </summary>
        private const string spSelectAllFormatExcel = "spcore_Group_SelectAllFormatExcel";
        /// <summary>
        /// These three RolesGroup procedures act on role–group pairs rather than on the group rows
        /// themselves.
        /// </summary>
        private const string spAssociatePermissionForGroup = "spcore_RolesGroup_InsertOne";
        private const string spDessasociateOnePermissionForGroup = "spcore_RolesGroup_DeleteOne";
        private const string spDessasociatePermissionForGroup = "spcore_RolesGroup_DeleteByGroup";
        #endregion
        /// <summary>
        /// Holds for example MIROLIX.Core.DataAccess.Group. The constructor computes it once,
        /// before any method can run, and every FluxResult below is tagged with it.
        /// </summary>
        protected string className;

        #region Constructors

        public Group() : base("CoreConnection")
        {
            // GetType() reports the runtime type, so a subclass in another namespace yields its
            // own namespace and name here.
            className = String.Format("{0}.{1}", GetType().Namespace, GetType().Name);
        }
        #endregion Constructors

        #region Select

        /// <summary>
        /// SelectAllFormatExcel
        /// </summary>
        /// <returns></returns>
        public DataTable SelectAllFormatExcel()
        {
            // Null on any failure, and an empty but non-null table when the procedure returns no
            // rows.
            DataTable dt = null;
            try
            {
                using (DbConnection cnn = wdba.Database.CreateConnection())
                {
                    try
                    {
                        cnn.Open();
                        DbCommand cmd;
                        IDataReader dr;

                        try
                        {
                            // No parameter values are passed, so the procedure must require none.
                            cmd = wdba.Database.GetStoredProcCommand(spSelectAllFormatExcel);

                            dr = wdba.Database.ExecuteReader(cmd);
                        }
                        catch (Exception ex)
                        {
                            // Reached when the command cannot be built or executed; dt is still
                            // null at this point.
                            Result = new FluxResult(className, ex);
                            return null;
                        }

                        dt = new DataTable();
                        try
                        {
                            // If Load throws, the finally still closes the reader, and the
                            // exception then falls to the middle catch, which returns null.
                            dt.Load(dr);
                        }
                        finally
                        {
                            dr.Close();
                        }

                        // Set only after the reader has closed, so a failed close is reported as
                        // an error instead of success.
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
                // Covers failures in CreateConnection and in disposing the connection at the end
                // of the using block.
                Result = new FluxResult(className, ex);
                return null;
            }
            return dt;
        }

        /// <summary>
        /// SelectAll
        /// </summary>
        /// <returns></returns>
        public DataTable SelectAll()
        {
            // Same flow as SelectAllFormatExcel, but calling the plain select-all procedure.
            DataTable dt = null;
            try
            {
                using (DbConnection cnn = wdba.Database.CreateConnection())
                {
                    try
                    {
                        // Opening can fail, for instance on an unreachable server. That exception
                        // goes to the middle catch and the method returns null.
                        cnn.Open();
                        DbCommand cmd;
                        IDataReader dr;

                        try
                        {
                            cmd = wdba.Database.GetStoredProcCommand(spSelectAll);

                            dr = wdba.Database.ExecuteReader(cmd);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }

                        dt = new DataTable();
                        try
                        {
                            dt.Load(dr);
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
        /// SelectOne
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public DataTable SelectOne(string Id)
        {
            // Returns a table rather than a single row. Zero rows means no group matched Id, and
            // that case is still reported as success.
            DataTable dt = null;
            try
            {
                using (DbConnection cnn = wdba.Database.CreateConnection())
                {
                    try
                    {
                        cnn.Open();
                        DbCommand cmd;
                        IDataReader dr;

                        try
                        {
                            // Id is the only value, and a null Id is passed through as is, without
                            // conversion to DBNull.Value.
                            cmd = wdba.Database.GetStoredProcCommand(spSelectOne, Id);

                            dr = wdba.Database.ExecuteReader(cmd);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }

                        dt = new DataTable();
                        try
                        {
                            dt.Load(dr);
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
        /// Search
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="createdAt"></param>
        /// <param name="updatedAt"></param>
        /// <returns></returns>
        public DataTable Search(string id, string name, DateTime? createdAt, DateTime? updatedAt)
        {
            // Every filter is passed positionally, including null ones; how a null filter is
            // treated is left to the procedure.
            DataTable dt = null;
            try
            {
                using (DbConnection cnn = wdba.Database.CreateConnection())
                {
                    try
                    {
                        cnn.Open();
                        DbCommand cmd;
                        IDataReader dr;

                        try
                        {
                            // The order id, name, createdAt, updatedAt must match the procedure's
                            // parameters, because values bind by position.
                            cmd = wdba.Database.GetStoredProcCommand(spSearch, id, name, createdAt, updatedAt);

                            dr = wdba.Database.ExecuteReader(cmd);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }

                        dt = new DataTable();
                        try
                        {
                            dt.Load(dr);
                        }
                        finally
                        {
                            dr.Close();
                        }

                        // Success is recorded even when no group matches the filters; the caller
                        // then gets an empty table.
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
            return dt;
        }

        #endregion Select

        #region Insert

        /// <summary>
        /// InsertOne
        /// </summary>
        /// <param name="name"></param>
        /// <param name="createdAt"></param>
        /// <param name="updatedAt"></param>
        /// <returns></returns>
        public string InsertOne(string name, DateTime createdAt, DateTime? updatedAt)
        {
            // Assigned only on the success path, because every failure returns null first. A
            // non-null return is therefore the Id the procedure produced.
            string Id;
            try
            {
                using (DbConnection cnn = wdba.Database.CreateConnection())
                {
                    try
                    {
                        cnn.Open();
                        // DBNull.Value fills the Id slot that is read back after execution,
                        // followed by name and the two dates. updatedAt may be null.
                        DbCommand cmd = wdba.Database.GetStoredProcCommand(spInsertOne, DBNull.Value, name, createdAt,
                                                updatedAt);
                        try
                        {
                            wdba.Database.ExecuteNonQuery(cmd);

                            // The output is read by the parameter name Id. ToString() turns
                            // whatever type the procedure uses for it into the string returned to
                            // the caller.
                            Id = wdba.Database.GetParameterValue(cmd, "Id").ToString();

                            // Written only after the Id has been read, so a failure while reading
                            // it leaves the error in Result.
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
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }

            return Id;
        }

        #endregion Insert

        #region Delete

        /// <summary>
        /// DeleteOne
        /// </summary>
        /// <param name="IdGrupo"></param>
        public void DeleteOne(string IdGrupo)
        {
            // Returns nothing, so whether the delete took effect shows only in Result. A group id
            // that matches no row is not told apart from success here.
            try
            {
                using (DbConnection cnn = wdba.Database.CreateConnection())
                {
                    try
                    {
                        cnn.Open();                        

                        try
                        {
                            // Building the command sits inside the innermost try, so an unknown
                            // procedure name is reported by that catch.
                            DbCommand cmd = wdba.Database.GetStoredProcCommand(spDeleteOne, IdGrupo);
                            wdba.Database.ExecuteNonQuery(cmd);

                            Result = new FluxResult(className);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return;
                    }
                }
            }

            catch (Exception ex)
            {
                // Catches failures from CreateConnection or from disposing the connection.
                Result = new FluxResult(className, ex);
            }
        }
        #endregion Delete

        #region Update
        /// <summary>
        /// UpdateOne
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="updatedAt"></param>
        public void UpdateOne(string id, string name, DateTime updatedAt)
        {
            // Sends id, name and updatedAt in that order; no creation date is part of this update.
            try
            {
                using (DbConnection cnn = wdba.Database.CreateConnection())
                {
                    try
                    {
                        cnn.Open();

                        try
                        {
                            DbCommand cmd = wdba.Database.GetStoredProcCommand(spUpdateOne, id, name, updatedAt);
                            wdba.Database.ExecuteNonQuery(cmd);

                            // UpdateOne returns void, so this Result is the only sign that the
                            // update went through.
                            Result = new FluxResult(className);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return;
                    }
                }
            }

            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
            }
        }
        #endregion Update

        #region Roles
        /// <summary>
        /// DessasociateOnePermissionForGroup
        /// </summary>
        /// <param name="idRole"></param>
        /// <param name="idGroup"></param>
        public void DessasociateOnePermissionForGroup(string idRole, string idGroup)
        {
            // Counterpart of AssociatePermissionForGroup: it takes the same idRole and idGroup
            // values that created the pair.
            try
            {
                using (DbConnection cnn = wdba.Database.CreateConnection())
                {
                    try
                    {
                        cnn.Open();

                        try
                        {
                            // idRole and idGroup go, in AssociatePermissionForGroup's order, so only
                            // that permission of the group is removed.
                            DbCommand cmd = wdba.Database.GetStoredProcCommand(spDessasociateOnePermissionForGroup, idRole, idGroup);
                            wdba.Database.ExecuteNonQuery(cmd);

                            Result = new FluxResult(className);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return;
                    }
                }
            }

            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
            }
        }

        /// <summary>
        /// DessasociatePermissionForGroup
        /// </summary>
        /// <param name="idGroup"></param>
        public void DessasociatePermissionForGroup(string idGroup)
        {
            // Passes only idGroup to the delete-by-group procedure, so no role is named.
            // DessasociateOnePermissionForGroup, by contrast, also sends idRole.
            try
            {
                using (DbConnection cnn = wdba.Database.CreateConnection())
                {
                    try
                    {
                        cnn.Open();

                        try
                        {
                            DbCommand cmd = wdba.Database.GetStoredProcCommand(spDessasociatePermissionForGroup, idGroup);
                            wdba.Database.ExecuteNonQuery(cmd);

                            Result = new FluxResult(className);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return;
                    }
                }
            }

            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
            }
        }

        /// <summary>
        /// AssociatePermissionForGroup
        /// </summary>
        /// <param name="idRole"></param>
        /// <param name="idGroup"></param>
        /// <param name="createdAt"></param>
        /// <param name="updatedAt"></param>
        public void AssociatePermissionForGroup(string idRole, string idGroup, DateTime createdAt, DateTime? updatedAt)
        {
            // Adds one role–group pair. Nothing here checks for duplicates, so calling it twice
            // with the same pair behaves however the procedure and any key on the table decide.
            try
            {
                using (DbConnection cnn = wdba.Database.CreateConnection())
                {
                    try
                    {
                        cnn.Open();

                        try
                        {
                            // Values bind by position: idRole, idGroup, createdAt, then updatedAt,
                            // which may be null.
                            DbCommand cmd = wdba.Database.GetStoredProcCommand(spAssociatePermissionForGroup, idRole, idGroup, createdAt, updatedAt);
                            wdba.Database.ExecuteNonQuery(cmd);

                            Result = new FluxResult(className);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return;
                    }
                }
            }

            catch (Exception ex)
            {
                // Catches failures from CreateConnection or from disposing the connection.
                Result = new FluxResult(className, ex);
            }
        }

        #endregion Roles
    }
}
