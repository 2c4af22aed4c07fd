/*
 * Wraps stored procedures for site map nodes and the parent-child relations between them, running
 * each through the Enterprise Library Database reached via the inherited wdba field. Read methods
 * either load a data reader into a new DataTable or map rows onto CoreSiteMapNode with a mapper
 * built once in the constructor. Write methods pass an entity's fields, or plain keys, as
 * positional stored procedure values. Every public method catches all exceptions, stores the
 * outcome in the inherited Result as a FluxResult, and signals failure through its return value
 * instead of throwing.
 */
using MIROLIX.Core.Entities;
using MIROLIX.Flux;
using MIROLIX.Flux.Result;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
namespace MIROLIX.Core.DataAccess
{
    /// <summary>
    /// Result holds the outcome of the last call only and every method overwrites it, so a caller
    /// must read it straight after the call it belongs to, before using the same instance again.
    /// </summary>
    public class SiteMap : CommonDataAccess
    {
        //SiteMap
        private const string spSelectAll = "spcore_SiteMapNode_SelectAll";
        /// <summary>
        /// Procedure names are resolved by the database when a command runs, so a renamed or
        /// missing procedure only shows up as a caught exception and an error Result, not at
        /// compile time.
        /// </summary>
        private const string spSelectOne = "spcore_SiteMapNode_SelectOne";
        private const string spInsertOne = "spcore_SiteMapNode_InsertOne";
        private const string spDeleteOne = "spcore_SiteMapNode_DeleteOne";
        private const string spUpdateOne = "spcore_SiteMapNode_UpdateOne";
        private const string spSearch = "spcore_SiteMapNode_Search";
        private const string spSelectAllFormatExcel = "spcore_SiteMapNode_SelectAllFormatExcel"; 

        //SiteMapRelation
        private const string SpInsert_SiteMap_Node_Rel = "spcore_SiteMapNodeRelacion_InsertOne";
        /// <summary>
        /// Used by DeleteOne right after the node itself is deleted, with the same id.
        /// </summary>
        private const string SpDelete_SiteMap_Node_Rel = "spcore_SiteMapNodeRelacion_DeleteOne";
        /// <summary>
        /// Used only by Is_Node_Parent.
        /// </summary>
        private const string spIs_Node_Parent = "spcore_SiteMapNodeRelation_IsNodeParent";

        /// <summary>
        /// Used only by GetSubNodesTitle.
        /// </summary>
        private const string spSelectSubNodeTitle = "spcore_SiteMapSubNode_SelectTitle";
        
        /// <summary>
        /// Set once in the constructor and never changed afterwards.
        /// </summary>
        private string className = null;
        /// <summary>
        /// Built once and reused by every SelectOneEntity call, so the property-to-column mapping
        /// is not rebuilt per query.
        /// </summary>
        private  IRowMapper<CoreSiteMapNode> rowMapper;

        public SiteMap() : base("CoreConnection")
        {
            // MapAllProperties maps each public property of CoreSiteMapNode to a result column of
            // the same name, so the columns returned by the select-one procedure have to line up
            // with those property names.
            this.rowMapper = MapBuilder<CoreSiteMapNode>.MapAllProperties().Build();
            // Full type name, for example "MIROLIX.Core.DataAccess.SiteMap". It is recorded as the
            // source of every FluxResult except those from Is_Node_Parent.
            this.className = string.Format("{0}.{1}",
                this.GetType().Namespace,
                this.GetType().Name);
        }
        /// <summary>
        /// Returns whatever columns the sub-node title procedure yields for the given site,
        /// controller and action, or null when any step fails; the three values are passed in this
        /// order and must match the procedure's parameter order.
        /// </summary>
        public DataTable GetSubNodesTitle(string site, string controller, string action)
        {
            // Stays null on every failure path; only a fully loaded table is returned.
            DataTable dt = null;
            // This outermost handler catches failures from CreateConnection itself, for example
            // when the configured connection cannot be created.
            try
            {
                using (DbConnection conn = this.wdba.Database.CreateConnection())
                {
                    try
                    {
                        // Opening here means an unreachable server is caught by the middle handler
                        // and reported before any command is built.
                        conn.Open();
                        DbCommand cmd;
                        IDataReader reader;

                        try
                        {
                            // Enterprise Library discovers the procedure's parameters and assigns
                            // these values by position; a count mismatch throws, which the catch
                            // just below turns into an error Result and a null return.
                            cmd = wdba.Database.GetStoredProcCommand(SiteMap.spSelectSubNodeTitle, site, controller, action);
                            reader = wdba.Database.ExecuteReader(cmd);
                        }
                        catch (Exception ex)
                        {
                            // Leaves before a DataTable is created, so the caller sees null rather
                            // than an empty table.
                            Result = new FluxResult(className, ex);
                            return null;
                        }

                        dt = new DataTable();
                        try
                        {
                            // Load reads every row into memory, so the cost grows with the size of
                            // the result set.
                            dt.Load(reader);
                        }
                        finally
                        {
                            // Runs even when Load throws, so the reader is always closed; the
                            // exception then reaches the middle handler, which discards the partly
                            // filled table and returns null.
                            reader.Close();
                        }
                        // Success is recorded only after the whole reader has been loaded.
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

            // Reached only when no handler returned, so a non-null table always goes with a
            // success Result.
            return dt;
        }




        /// <summary>
        /// Same flow as GetSubNodesTitle; returns every node row, or null on failure.
        /// </summary>
        public DataTable SelectAll()
        {
            DataTable dt = null;
            try
            {
                using (DbConnection conn = this.wdba.Database.CreateConnection())
                {
                    try
                    {
                        conn.Open();
                        DbCommand cmd;
                        IDataReader reader;

                        try
                        {
                            // One DBNull value is passed, so the procedure receives a single
                            // parameter set to database null; removing it would change the value
                            // count and cause a parameter mismatch.
                            cmd = wdba.Database.GetStoredProcCommand(SiteMap.spSelectAll, DBNull.Value);
                            reader = wdba.Database.ExecuteReader(cmd);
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
        /// Same flow as SelectAll, but the procedure takes no values, and the result holds whatever
        /// column layout that procedure returns.
        /// </summary>
        public DataTable SelectAllFormatExcel()
        {
            DataTable dt = null;
            try
            {
                using (DbConnection conn = this.wdba.Database.CreateConnection())
                {
                    try
                    {
                        conn.Open();
                        DbCommand cmd;
                        IDataReader reader;

                        try
                        {
                            // No values follow the name, so the procedure must declare no
                            // parameters for value assignment to succeed.
                            cmd = wdba.Database.GetStoredProcCommand(SiteMap.spSelectAllFormatExcel);
                            reader = wdba.Database.ExecuteReader(cmd);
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
        /// Returns the rows for one node key as a DataTable; an unknown key yields an empty table
        /// with a success Result, not null.
        /// </summary>
        public DataTable SelectOne(string key)
        {
            DataTable dt = null;
            try
            {
                using (DbConnection conn = this.wdba.Database.CreateConnection())
                {
                    try
                    {
                        conn.Open();
                        DbCommand cmd;
                        IDataReader reader;

                        try
                        {
                            // The key is the only positional value.
                            cmd = wdba.Database.GetStoredProcCommand(SiteMap.spSelectOne, key);
                            reader = wdba.Database.ExecuteReader(cmd);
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
        /// Same flow as SelectOne, but it reports under the literal source "SiteMap.DataAccess";
        /// callers read the answer from the rows of the returned table.
        /// </summary>
        public DataTable Is_Node_Parent(string ChildNodeId)
        {
            DataTable dt = null;
            try
            {
                using (DbConnection conn = this.wdba.Database.CreateConnection())
                {
                    try
                    {
                        conn.Open();
                        DbCommand cmd;
                        IDataReader reader;

                        try
                        {
                            // The child node id is the only positional value.
                            cmd = wdba.Database.GetStoredProcCommand(SiteMap.spIs_Node_Parent, ChildNodeId);
                            reader = wdba.Database.ExecuteReader(cmd);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult("SiteMap.DataAccess", ex);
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
                        Result = new FluxResult("SiteMap.DataAccess");
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult("SiteMap.DataAccess", ex);
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult("SiteMap.DataAccess", ex);
                return null;
            }

            return dt;
        }

        /// <summary>
        /// Maps the node with the given id onto a CoreSiteMapNode, returning null when the query
        /// fails or finds no row.
        /// </summary>
        public CoreSiteMapNode SelectOneEntity(string id)
        {
            CoreSiteMapNode data = null;
            try
            {
                using (DbConnection conn = this.wdba.Database.CreateConnection())
                {
                    try
                    {
                        conn.Open();
                        // The accessor is lazy: the query only runs when the sequence is
                        // enumerated by First on the next line, so database errors surface there
                        // and go to the catch below.
                        var result = this.wdba.Database.ExecuteSprocAccessor<CoreSiteMapNode>(spSelectOne, rowMapper ,id);
                        // First throws on an empty sequence, so an unknown id sets an error Result
                        // and returns null, the same as a database failure; when several rows come
                        // back only the first is kept.
                        if (result != null)
                            data = result.First<CoreSiteMapNode>();
                        result = null;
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
        /// Inserts one node and returns the key the procedure reports back, or an empty string on
        /// failure.
        /// </summary>
        public string InsertOne(CoreSiteMapNode enti, string xKeyParentNode)
        {
            // Starts as an empty string, the same value used as the failure return, so callers
            // cannot tell a blank key from a failed insert by the return value alone.
            string id = "";
            try
            {
                using (DbConnection conn = this.wdba.Database.CreateConnection())
                {
                    try
                    {
                        conn.Open();
                        // The entity fields below are passed positionally, so their order must
                        // match the insert procedure's parameter order exactly; moving, adding or
                        // dropping one shifts every later value into the wrong parameter or causes
                        // a count mismatch.
                        try
                        {
                            //SiteMapNode.DataAccess: SiteMap
                            DbCommand cmd = wdba.Database.GetStoredProcCommand(SiteMap.spInsertOne,
                                enti.key,
                                enti.order,
                                enti.httpmethod,
                                enti.resourcekey,
                                enti.title, 
                                enti.description,
                                enti.targetframe, 
                                enti.imageurl, 
                                enti.imageurlprotocol,
                                enti.imageurlhostname,

                                enti.roles, 
                                enti.visibility, 
                                enti.visibilityprovider, 
                                enti.dynamicnodeprovider, 
                                enti.clickable,
                                enti.urlresolver, 
                                enti.url, 
                                enti.cacheresolvedurl, 
                                enti.includeambientvaluesinurl,
                                enti.protocol,

                                enti.hostName,

                                enti.canonicalkey, 
                                enti.canonicalurl, 
                                enti.canonicalurlprotocol,
                                enti.canonicalurlhostname, 
                                enti.metarobotsvalueid, 
                                enti.route,
                                enti.inheritedrouteparameters,
                                enti.preservedrouteparameters,
                                enti.area,
                                enti.controller, 
                                enti.action,
                                enti.provider, 

                                enti.sitemapfile, 
                                enti.lastmodifieddate,
                                enti.changefrequencyid,
                                enti.updatepriorityid,
                                enti.CreatedAt,
                                enti.UpdatedAt);
                            // The insert procedure runs alone, so no relation row is written here;
                            // InsertOneRelation is a separate call.
                            wdba.Database.ExecuteNonQuery(cmd);

                            // Reads the procedure's key parameter after execution, so the returned
                            // id is whatever the procedure leaves there, not necessarily the
                            // enti.key value sent in; a failure while reading it is caught and
                            // returns an empty string.
                            id = wdba.Database.GetParameterValue(cmd, "key").ToString();

                            Result = new FluxResult(className);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return "";
                        }
                        Result = new FluxResult(className);
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return "";
                    }
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return "";
            }
            return id;
        }

        /// <summary>
        /// Adds one parent-child link between two node keys and returns true on success or false
        /// after recording the exception.
        /// </summary>
        public Boolean InsertOneRelation(string keyParent, string keyChildren)
        {
            try
            {
                using (DbConnection conn = this.wdba.Database.CreateConnection())
                {
                    try
                    {
                        conn.Open();
                        // After the two keys, the current local time is passed as the third value
                        // and database null as the fourth; these positions must match the relation
                        // procedure's parameters.
                        DbCommand cmd = wdba.Database.GetStoredProcCommand(SiteMap.SpInsert_SiteMap_Node_Rel,
                            keyParent, keyChildren, DateTime.Now, DBNull.Value);
                        // There is no duplicate check here, so inserting a link that already
                        // exists depends entirely on how the procedure and table react.
                        wdba.Database.ExecuteNonQuery(cmd);
                        Result = new FluxResult(className);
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
        /// Rewrites a node with the entity's fields and returns true on success or false after
        /// recording the exception.
        /// </summary>
        public bool UpdateOne(CoreSiteMapNode enti, string xKeyParentNode)
        {
            try
            {
                using (DbConnection conn = this.wdba.Database.CreateConnection())
                {
                    try
                    {
                        conn.Open();
                        try
                        {
                            // The value list and its order are identical to InsertOne's, so a
                            // change to the entity's fields has to be mirrored in both methods and
                            // in both procedures.
                            DbCommand cmd = wdba.Database.GetStoredProcCommand(SiteMap.spUpdateOne,
                                enti.key,
                                enti.order,
                                enti.httpmethod,
                                enti.resourcekey,
                                enti.title, 
                                enti.description,
                                enti.targetframe, 
                                enti.imageurl, 
                                enti.imageurlprotocol,
                                enti.imageurlhostname,
                                
                                enti.roles, 
                                enti.visibility, 
                                enti.visibilityprovider, 
                                enti.dynamicnodeprovider, 
                                enti.clickable,
                                enti.urlresolver, 
                                enti.url, 
                                enti.cacheresolvedurl, 
                                enti.includeambientvaluesinurl,
                                enti.protocol,

                                enti.hostName,
                                
                                enti.canonicalkey, 
                                enti.canonicalurl, 
                                enti.canonicalurlprotocol,
                                enti.canonicalurlhostname, 
                                enti.metarobotsvalueid, 
                                enti.route,
                                enti.inheritedrouteparameters,
                                enti.preservedrouteparameters,
                                enti.area,
                                enti.controller, 
                                enti.action,
                                enti.provider, 

                                enti.sitemapfile, 
                                enti.lastmodifieddate,
                                enti.changefrequencyid,
                                enti.updatepriorityid,
                                enti.CreatedAt,
                                enti.UpdatedAt);
                            // No affected-row count is checked, so updating a key that matches no
                            // row still returns true with a success Result.
                            wdba.Database.ExecuteNonQuery(cmd);

                            Result = new FluxResult(className);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return false;
                        }
                        Result = new FluxResult(className);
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
        /// Deletes the node with the given id and then its relation rows, returning "0" on success
        /// or null on failure.
        /// </summary>
        public string DeleteOne(string  ChildNodeId)
        {
            try
            {
                using (DbConnection conn = this.wdba.Database.CreateConnection())
                {
                    try
                    {
                        conn.Open();
                        try
                        {
                            // The node is deleted first; the two commands run separately, not
                            // inside a shared transaction.
                            DbCommand cmd = wdba.Database.GetStoredProcCommand(SiteMap.spDeleteOne, ChildNodeId);
                            wdba.Database.ExecuteNonQuery(cmd);

                            // If this second command fails, the node row removed by the first
                            // command stays deleted, while the method records the error and
                            // returns null.
                            cmd = wdba.Database.GetStoredProcCommand(SiteMap.SpDelete_SiteMap_Node_Rel, ChildNodeId);
                            wdba.Database.ExecuteNonQuery(cmd);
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

            // The fixed "0" is the only success value; callers should compare against null or read
            // Result rather than parse the string.
            return "0";
        }
    }
}
