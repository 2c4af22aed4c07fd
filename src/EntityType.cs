/*
 * Lists all entity types by running spcore_EntityType_SelectAll on the "CoreConnection" database.
 * The rows come back as a DataTable, or as null with the exception stored in the inherited Result.
 * The method uses the same connection, reader and three-level catch steps as the other data access
 * classes in this namespace.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using MIROLIX.Core.Entities;
using MIROLIX.Flux.Result;
using System;
using System.Data;
using System.Data.Common;

namespace MIROLIX.Core.DataAccess
{
    public class EntityType : CommonDataAccess
    {
        private const String spSelectAll = "spcore_EntityType_SelectAll";     
        protected string className;
        private IRowMapper<CoreEntityType> rowMapper;
        public EntityType() : base("CoreConnection")
        {
            rowMapper = MapBuilder<CoreEntityType>.MapAllProperties()                
                .Build();
            className = $"{this.GetType().Namespace}.{this.GetType().Name}";
        }
        /// <summary>
        /// An empty result gives a table with columns and no rows. Success is recorded in Result
        /// only after Load completes and the reader is closed.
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
                            // Closed in finally so the reader is released whether Load completes
                            // or throws; a throw then continues to the middle catch.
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
    }
}
