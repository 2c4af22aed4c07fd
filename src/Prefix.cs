/*
 * Stores prefix records through stored procedures and hands them out either as a DataTable or as
 * CorePrefix entities. A row mapper built once in the constructor turns the single-record query
 * into a CorePrefix. Inserts and updates read fields off the entity and pass them positionally,
 * replacing null identifiers and names with DBNull.Value. No exception leaves a method: each
 * failure is stored in the inherited Result, tagged with className, and the method returns null or
 * false. The bool returned by DeleteOne and by the UpdateOne overloads only says that no exception
 * occurred.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using MIROLIX.Core.Entities;
using MIROLIX.Flux.Result;

namespace MIROLIX.Core.DataAccess
{
    /// <summary>
    /// Prefix
    /// </summary>
    public class Prefix : CommonDataAccess
    {
        #region spNames
        private const string spSelectAll = "spcore_Prefix_SelectAll";
        private const string spDeleteOne = "spcore_Prefix_DeleteOne";
        private const string spInsertOne = "spcore_Prefix_InsertOne";
        private const string spSelectOne = "spcore_Prefix_SelectOne";
        private const string spUpdateOne = "spcore_Prefix_UpdateOne";
        /// <summary>
        /// Used by the three-argument UpdateOne, which sends only the id, the editor and the flag,
        /// with no name.
        /// </summary>
        private const string spChangeIsDisabled = "spcore_Prefix_ChangeIsDisabled";

        #endregion

        /// <summary>
        /// Holds for example MIROLIX.Core.DataAccess.Prefix, and tags every FluxResult written
        /// below.
        /// </summary>
        protected string className;

        #region rowMapper

        /// <summary>
        /// Built once and reused by every SelectOne call. Being readonly, it is fixed after
        /// construction.
        /// </summary>
        private readonly IRowMapper<CorePrefix> rowMapper;

        #endregion


        #region Constructors

        /// <summary>
        /// Prefix DataAccess Constructor
        /// </summary>
        public Prefix() : base("CoreConnection")
        {
            // MapAllProperties maps each public property of CorePrefix to a result column of the
            // same name. AspNetUsers and AspNetUsers1 are excluded so the mapper does not look for
            // columns by those names.
            rowMapper =
                MapBuilder<CorePrefix>.MapAllProperties()
                    .DoNotMap(x => x.AspNetUsers)
                    .DoNotMap(x => x.AspNetUsers1)
                    .Build();
            className = String.Format("{0}.{1}", GetType().Namespace, GetType().Name);
        }

        #endregion Constructors
        #region Select

        /// <summary>
        /// SelectAll
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable SelectAll()
        {
            // Returns rows as a DataTable rather than as entities, so rowMapper plays no part
            // here.
            System.Data.DataTable dt = null;
            try
            {
                using (DbConnection cnn = wdba.Database.CreateConnection())
                {
                    try
                    {
                        cnn.Open();
                        DbCommand cmd;
                        System.Data.IDataReader dr;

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

                        dt = new System.Data.DataTable();
                        try
                        {
                            // A failing Load still closes the reader in the finally, before the
                            // middle catch records the error.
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
        /// <param name="id"></param>
        /// <returns></returns>
        public CorePrefix SelectOne(string id)
        {
            // Stays null unless a row is found and mapped.
            CorePrefix entity = null;
            try
            {
                using (DbConnection cnn = wdba.Database.CreateConnection())
                {
                    try
                    {
                        cnn.Open();

                        try
                        {
                            // ExecuteSprocAccessor runs the procedure lazily: the query executes
                            // only when First() enumerates the sequence below, so database errors
                            // surface on that line, inside this try.
                            IEnumerable<CorePrefix> result = wdba.Database.ExecuteSprocAccessor(spSelectOne, rowMapper, id);
                            // First() throws when the procedure returns no rows, so an unknown id
                            // ends in the catch below, with the exception in Result and null
                            // returned. If several rows come back, only the first is mapped.
                            if (result != null)
                                entity = result.First();

                            result = null;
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
            
            return entity;
        }
        #endregion Select

        #region Insert

        /// <summary>
        /// Insert
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public CorePrefix InsertOne(CorePrefix entity)
        {
            // Returns the same entity instance it was given, with IdPrefix overwritten by the
            // procedure's output. On failure it returns null.
            try
            {
                using (DbConnection cnn = wdba.Database.CreateConnection())
                {
                    try
                    {
                        cnn.Open();

                        // A null IdPrefix is sent as DBNull.Value; the cast to object is needed
                        // because ?? requires both operands to share a type. Name, IdUserCreator
                        // and IsDisabled are passed as they are. A null entity throws here and is
                        // caught by the middle catch.
                        DbCommand cmd = wdba.Database.GetStoredProcCommand(spInsertOne,
                                            (object)entity.IdPrefix ?? DBNull.Value, entity.Name, entity.IdUserCreator, entity.IsDisabled);

                        try
                        {
                            wdba.Database.ExecuteNonQuery(cmd);
                            // Read by the parameter name IdPrefix after the call; ToString() gives
                            // the string form stored back on the entity.
                            entity.IdPrefix = wdba.Database.GetParameterValue(cmd, "IdPrefix").ToString();                            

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

            return entity;
        }

        #endregion Insert

        #region Delete

        /// <summary>
        /// DeleteOne
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool DeleteOne(string id)
        {
            // true only means no exception was raised; a delete that matches no row still returns
            // true.
            try
            {
                using (DbConnection cnn = wdba.Database.CreateConnection())
                {
                    try
                    {
                        cnn.Open();

                        try
                        {
                            DbCommand cmd = wdba.Database.GetStoredProcCommand(spDeleteOne, id);
                            wdba.Database.ExecuteNonQuery(cmd);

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

        #endregion Delete

        #region Update

        /// <summary>
        /// UpdateOne
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public bool UpdateOne(CorePrefix entity)
        {
            // Returns true when the command ran without error, however many rows it changed.
            try
            {
                using (DbConnection cnn = wdba.Database.CreateConnection())
                {
                    try
                    {
                        cnn.Open();

                        try
                        {
                            // IdPrefix and Name become DBNull.Value when null, while IdUserEditor
                            // and IsDisabled go as they are. This sends IdUserEditor, whereas
                            // InsertOne sends IdUserCreator.
                            DbCommand cmd =
                                wdba.Database.GetStoredProcCommand(spUpdateOne, (object)entity.IdPrefix ?? DBNull.Value, (object)entity.Name ?? DBNull.Value,
                                    entity.IdUserEditor, entity.IsDisabled);
                            wdba.Database.ExecuteNonQuery(cmd);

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
        /// UpdateOne
        /// </summary>
        /// <param name="id"></param>
        /// <param name="idUserEditor"></param>
        /// <param name="isDisabled"></param>
        /// <returns></returns>
        public bool UpdateOne(string id, string idUserEditor, bool isDisabled)
        {
            // For example, UpdateOne("P1", "u9", true) calls the ChangeIsDisabled procedure with
            // those three values in order and no name. Overload resolution picks this version over
            // UpdateOne(CorePrefix) by argument count.
            try
            {
                using (DbConnection cnn = wdba.Database.CreateConnection())
                {
                    try
                    {
                        cnn.Open();

                        try
                        {
                            DbCommand cmd = wdba.Database.GetStoredProcCommand(spChangeIsDisabled, id, idUserEditor, isDisabled);
                            wdba.Database.ExecuteNonQuery(cmd);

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
            // Reached only when none of the three catch blocks fired.
            return true;
        }
        #endregion Update
    }
}
