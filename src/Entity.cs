/*
 * Reads and writes CoreEntity records through stored procedures on the "CoreConnection" database.
 * It follows the same steps as the other data access classes in this namespace: open a connection,
 * run one named procedure, and record a FluxResult tagged with className in the inherited Result.
 * SelectAll and GetSelect2 load a reader into a DataTable. SelectOne maps one row through
 * rowMapper, InsertOne writes back the IdEntity reported by the procedure, and UpdateOne and
 * DeleteOne report success as a bool. Failures come back as null or false, with the caught
 * exception stored in Result.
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
    /// Each call replaces Result, so it has to be read right after the call it describes.
    /// </summary>
    public class Entity : CommonDataAccess
    {
        private const String spSelectAll = "spcore_Entity_SelectAll";
        private const String spSelectOne = "spcore_Entity_SelectOne";
        private const String spInsertOne = "spcore_Entity_InsertOne";
        private const String spDeleteOne = "spcore_Entity_DeleteOne";
        private const String spUpdateOne = "spcore_Entity_UpdateOne";
        private const String spGetSelect2 = "spcore_Entity_GetSelect2";
        protected string className;
        /// <summary>
        /// Built once in the constructor and used only by SelectOne to turn a result row into a
        /// CoreEntity.
        /// </summary>
        private IRowMapper<CoreEntity> rowMapper;
        public Entity() : base("CoreConnection")
        {
            // The five related-object properties are excluded, so SelectOne never tries to fill
            // them from result columns.
            rowMapper = MapBuilder<CoreEntity>.MapAllProperties()
                .DoNotMap(x => x.CoreCountry)
                .DoNotMap(x => x.CoreRegion)
                .DoNotMap(x => x.CoreDistrict)
                .DoNotMap(x => x.CoreProvince)
                .DoNotMap(x => x.CoreEntityType)
                .Build();
            className = $"{this.GetType().Namespace}.{this.GetType().Name}";
        }

        /// <summary>
        /// Runs spSelectAll with no arguments and returns every row. An empty result gives a table
        /// with columns and no rows, while null means a failure recorded in Result.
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
        /// Returns the first CoreEntity mapped from spSelectOne for id. An empty result makes First
        /// throw; the inner catch records that and returns null, so Result is what tells a missing
        /// id from a database error.
        /// </summary>
        public CoreEntity SelectOne(string id)
        {
            CoreEntity entity = null;
            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        // id fills the procedure's only parameter by position, and each row is
                        // mapped by rowMapper.
                        var result = wdba.Database.ExecuteSprocAccessor<CoreEntity>(spSelectOne, rowMapper, id);
                        if (result != null) entity = result.First();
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
                // This catch records the error but does not return, so execution falls through and
                // returns entity, still null unless the lookup had succeeded.
                Result = new FluxResult(className, ex);
            }

            return entity;
        }

        /// <summary>
        /// Passes term as the only value for spGetSelect2 and returns the rows it yields; how term
        /// filters them is decided inside the procedure.
        /// </summary>
        public DataTable GetSelect2(string term)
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
                            command = wdba.Database.GetStoredProcCommand(spGetSelect2, term);
                            dataReader = wdba.Database.ExecuteReader(command);
                        }
                        catch (Exception exc)
                        {
                            Result = new FluxResult(className, exc);
                            return null;
                        }
                        // No matching rows gives an empty table with a success Result.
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
        /// Inserts entity and returns it with IdEntity set from the procedure, or null with the
        /// exception in Result. The 23 values below are matched to the procedure's parameters by
        /// position. Adding or reordering one means changing the procedure, this call and UpdateOne
        /// together.
        /// </summary>
        public CoreEntity InsertOne(CoreEntity entity)
        {            
            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        // Only fields wrapped with ?? or the SecondAddress test become
                        // DBNull.Value when null; the conditional on SecondAddress has the same
                        // effect as ?? here. All other fields are passed exactly as they are.
                        DbCommand command = wdba.Database.GetStoredProcCommand(spInsertOne
                            , entity.IdEntity
                            , entity.IdBranchOffice ?? (object)DBNull.Value
                            , entity.BranchOfficeName
                            , entity.RutBranchOffice
                            , entity.FictionalRut
                            , entity.EffectiveDateStart
                            , entity.EffectiveDateEnd
                            , entity.IdEntityType
                            , entity.BusinessName
                            , entity.Alias
                            , entity.PhoneNumber ?? (object)DBNull.Value
                            , entity.CommercialBusiness
                            , entity.Address
                            , entity.SecondAddress == null ? DBNull.Value : (object)entity.SecondAddress
                            , entity.PostalCode ?? (object)DBNull.Value
                            , entity.IdCoreCountry ?? (object)DBNull.Value
                            , entity.IdCoreRegion ?? (object)DBNull.Value
                            , entity.IdCoreProvince ?? (object)DBNull.Value
                            , entity.IdCoreDistrict
                            , entity.FaxNumber ?? (object)DBNull.Value
                            , entity.Personality
                            , entity.Nacionality
                            , entity.IdUserCreator);
                        try
                        {
                            wdba.Database.ExecuteNonQuery(command);
                            // The IdEntity parameter is read after execution and its string form
                            // replaces the id sent in, so the returned object carries the value
                            // the procedure reported.
                            entity.IdEntity = wdba.Database.GetParameterValue(command, "IdEntity").ToString();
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

            return entity;
        }

        /// <summary>
        /// True means spDeleteOne ran without an exception; the affected-row count is not checked.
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
        /// Sends the same 23 values, in the same order, as InsertOne, including IdUserCreator. No
        /// parameter is read back, so entity is left unchanged. Returns true on completion, and
        /// false with Result holding the exception otherwise.
        /// </summary>
        public bool UpdateOne(CoreEntity entity)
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
                            DbCommand command = wdba.Database.GetStoredProcCommand(spUpdateOne
                                , entity.IdEntity
                                , entity.IdBranchOffice ?? (object)DBNull.Value
                                , entity.BranchOfficeName
                                , entity.RutBranchOffice
                                , entity.FictionalRut
                                , entity.EffectiveDateStart
                                , entity.EffectiveDateEnd
                                , entity.IdEntityType
                                , entity.BusinessName
                                , entity.Alias
                                , entity.PhoneNumber ?? (object)DBNull.Value
                                , entity.CommercialBusiness
                                , entity.Address
                                , entity.SecondAddress == null ? DBNull.Value : (object)entity.SecondAddress
                                , entity.PostalCode ?? (object)DBNull.Value
                                , entity.IdCoreCountry ?? (object)DBNull.Value
                                , entity.IdCoreRegion ?? (object)DBNull.Value
                                , entity.IdCoreProvince ?? (object)DBNull.Value
                                , entity.IdCoreDistrict
                                , entity.FaxNumber ?? (object)DBNull.Value
                                , entity.Personality
                                , entity.Nacionality
                                , entity.IdUserCreator);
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
