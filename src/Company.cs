/*
 * Maps company records and user-company links onto stored procedures run through wdba.Database,
 * following one pattern throughout: open a connection, run one procedure, then overwrite the
 * inherited Result with a FluxResult built from className alone on success or with the caught
 * exception. Queries come back either as DataTables loaded from a reader or as CoreCompany objects
 * built by the rowMapper set up in the constructor. Writes send entity fields as positional
 * values, turning nulls into DBNull.Value. Failure paths return null, false or nothing, so callers
 * must read Result before the next call on the same instance.
 */
using MIROLIX.Flux.Result;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using MIROLIX.Core.Entities;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace MIROLIX.Core.DataAccess
{
    public class Company: CommonDataAccess
    {
        /// <summary>
        /// Procedure names. The values passed with each are bound to its parameters by position, so
        /// argument order in every call has to match the procedure's declared order.
        /// </summary>
        private const string spSelectAll = "spcore_Company_SelectAll";
        private const string spDeleteOne = "spcore_Company_DeleteOne";
        private const string spInsertOne = "spcore_Company_InsertOne";
        private const string spSelectOne = "spcore_Company_SelectOne";
        private const string spUpdateOne = "spcore_Company_UpdateOne";
        private const string spSelectByUser = "spcore_Company_SelectByUser";
        private const string spSelectByUserName = "spcore_Company_SelectByUserName";
        private const string spSelectAllFormatExcel = "spcore_Company_SelectAllFormatExcel";
        private const string spSelectByNameOrRut = "spcore_Company_SelectByNameOrRut";
        private const string spGetSelect2= "spcore_Company_GetSelect2";
        private const string spSelectdtOne = "spcore_Company_SelectdtOne";
        private const string spUserCompany_DeleteByCompany = "spcore_UserCompany_DeleteByCompany";
        private const string spUserCompany_DeleteOne = "spcore_UserCompany_DeleteOne";
        private const string spUserCompany_InsertOne = "spcore_UserCompany_InsertOne";
        
        /// <summary>
        /// Holds the full type name that tags each FluxResult, for example
        /// "MIROLIX.Core.DataAccess.Company".
        /// </summary>
        protected string className;
        /// <summary>
        /// Built once per instance in the constructor and shared by SelectOne and SelectByUser, so
        /// both produce CoreCompany objects mapped the same way.
        /// </summary>
        private IRowMapper<CoreCompany> rowMapper;

        public Company() : base("CoreConnection")
        {
            // MapAllProperties maps each CoreCompany property to the column of the same name. The
            // four DoNotMap calls exclude CoreCountry, CoreDistrict, CoreProvince and CoreRegion,
            // so the mapper never fills those and they keep whatever value a new CoreCompany gives
            // them.
            this.rowMapper = MapBuilder<CoreCompany>
                .MapAllProperties()
                .DoNotMap(x => x.CoreCountry)
                .DoNotMap(x => x.CoreDistrict)
                .DoNotMap(x => x.CoreProvince)
                .DoNotMap(x => x.CoreRegion)
                .Build();
            // GetType is resolved at runtime, so a derived type would tag its results with its own
            // name.
            className = String.Format("{0}.{1}", GetType().Namespace, GetType().Name);
        }

        /// <summary>
        /// A null return means an exception was caught and stored in Result. A procedure that
        /// yields no rows gives an empty DataTable instead.
        /// </summary>
        public DataTable SelectAll()
        {
            DataTable dt = null;

            // The outer catch covers connection creation and disposal, the middle one covers Open,
            // Load and Close, and the innermost covers building and executing the command. All
            // three store the exception and return null.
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
        /// Same flow as SelectAll; only the procedure differs.
        /// </summary>
        public DataTable SelectAllFormatExcel()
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
                            dbCommand = wdba.Database.GetStoredProcCommand(spSelectAllFormatExcel);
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
        /// Returns the first mapped company for id. If the procedure returns no rows, First throws,
        /// the inner catch stores that exception in Result and null comes back, so a missing
        /// company and a database failure are told apart only through Result. Any rows after the
        /// first are ignored.
        /// </summary>
        public CoreCompany SelectOne(string id)
        {
            
            CoreCompany company = null;

            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();

                        IEnumerable<CoreCompany> result =
                            wdba.Database.ExecuteSprocAccessor(spSelectOne, rowMapper, id);
                        if (result != null)
                            company = result.First();
                        result = null;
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
                // The outer catch falls through to return company, which is still null at this
                // point. The outcome matches the other failure paths.
                Result = new FluxResult(className, ex);
            }

            return company;
        }

        /// <summary>
        /// Uses the overload that takes the procedure name and values directly. The reader is
        /// closed after Load, whether or not Load succeeds, which releases its connection.
        /// </summary>
        public DataTable SelectByUserDataTable(string UserId)
        {
            // Runs spSelectByUser, the same procedure SelectByUser uses, but keeps the raw rows
            // instead of mapping them. Every returned column is therefore kept, including columns
            // with no matching CoreCompany property.
            DataTable dt = null;
            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        // Building and executing the command share the middle catch here, unlike
                        // the methods that build a command separately. A failure at either step
                        // still ends with the exception in Result and a null return.
                        IDataReader reader = wdba.Database.ExecuteReader(spSelectByUser, UserId);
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
        /// NameRut is the single value for spSelectByNameOrRut. The matching itself happens inside
        /// the procedure, not in this method.
        /// </summary>
        public DataTable SelectByNameOrRut(string NameRut)
        {
            DataTable dt = null;

            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        IDataReader reader = wdba.Database.ExecuteReader(spSelectByNameOrRut, NameRut);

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
        /// term is sent to spGetSelect2 unchanged. An empty or null term is not checked here, and
        /// whatever rows the procedure returns for it are loaded.
        /// </summary>
        public DataTable GetSelect2(string term)
        {
            DataTable dt = null;

            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        IDataReader reader = wdba.Database.ExecuteReader(spGetSelect2, term);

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
        /// Returns a DataTable rather than a CoreCompany, looked up by idTenant. No row count is
        /// checked, so zero or several rows come back as they are, unlike SelectOne, which keeps
        /// only the first.
        /// </summary>
        public DataTable SelectdtOne(string idTenant)
        {
            DataTable dt = null;

            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        IDataReader reader = wdba.Database.ExecuteReader(spSelectdtOne, idTenant);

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
        /// Same as SelectByUserDataTable, except the lookup value is a user name and the procedure
        /// is spSelectByUserName.
        /// </summary>
        public DataTable SelectByUserNameDataTable(string UserName)
        {
            DataTable dt = null;
            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();
                        IDataReader reader = wdba.Database.ExecuteReader(spSelectByUserName, UserName);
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
        /// Returns the sequence from ExecuteSprocAccessor as it is, without First or ToList, so the
        /// caller gets every mapped company and chooses how to enumerate it. Null means an
        /// exception was caught and stored in Result.
        /// </summary>
        public IEnumerable<CoreCompany> SelectByUser(string idUser)
        {
            IEnumerable<CoreCompany> Companies = null;

            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();

                        Companies =
                            wdba.Database.ExecuteSprocAccessor(spSelectByUser, rowMapper, idUser);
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

            return Companies;
        }

        /// <summary>
        /// Sends every column of entity as a positional value. On success it returns the same
        /// instance, with IdCompany replaced by the value the procedure leaves in its IdCompany
        /// parameter; any failure returns null.
        /// </summary>
        public CoreCompany InsertOne(CoreCompany entity)
        {
            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();

                        // Each nullable field becomes DBNull.Value when null, because ADO.NET
                        // treats a null parameter value as not supplied rather than as SQL NULL.
                        // The (Object) cast gives both branches of the conditional a common type,
                        // since DBNull and the property's type have no conversion between them.
                        // IdCompany, Rut, Name, CreatedAt and CreatedAtUtc are sent without this
                        // guard. For example, Phone null with Logo set sends DBNull.Value for
                        // Phone and the Logo value itself.
                        DbCommand dbCommand = wdba.Database.GetStoredProcCommand(spInsertOne,
                            entity.IdCompany,
                            entity.Rut,
                            entity.Name,
                            entity.Sucursal==null? DBNull.Value: (Object)entity.Sucursal,
                            entity.Address ==null? DBNull.Value: (Object)entity.Address,
                            entity.IdDistrict ==null? DBNull.Value: (Object)entity.IdDistrict,
                            entity.IdProvince ==null? DBNull.Value: (Object)entity.IdProvince,
                            entity.IdRegion ==null? DBNull.Value: (Object)entity.IdRegion,
                            entity.IdCountry ==null? DBNull.Value: (Object)entity.IdCountry,
                            entity.Phone == null? DBNull.Value: (Object) entity.Phone,
                            entity.NameContact == null? DBNull.Value: (Object)entity.NameContact,
                            entity.PhoneContact == null? DBNull.Value: (Object)entity.PhoneContact,
                            entity.CelContact == null? DBNull.Value: (Object)entity.CelContact,
                            entity.Acteco == null? DBNull.Value: (Object) entity.Acteco,
                            entity.Logo == null? DBNull.Value: (Object) entity.Logo,
                            entity.CreatedAt,
                            entity.CreatedAtUtc,
                            entity.UpdatedAt == null? DBNull.Value:(Object) entity.UpdatedAt,
                            entity.UpdatedAtUtc == null ? DBNull.Value : (Object)entity.UpdatedAtUtc

                            );

                        // This inner try wraps only the execute and the read-back. Its catch, like
                        // the two outer ones, stores the exception and returns null.
                        try
                        {
                            wdba.Database.ExecuteNonQuery(dbCommand);
                            // After the insert, the IdCompany output parameter is read back into
                            // the entity. If it comes back DBNull, ToString leaves an empty
                            // string.
                            entity.IdCompany= wdba.Database.GetParameterValue(dbCommand, "IdCompany").ToString();

                            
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

            // Reached only when every step succeeded. The object returned is the caller's own
            // entity, now carrying the new IdCompany.
            return entity;
        }

        /// <summary>
        /// Returns true when no exception was caught, whether or not a row matched id, because the
        /// ExecuteNonQuery count is not checked. Each false return comes with the exception stored
        /// in Result.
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
                            // id is the only value for spDeleteOne. Rows linking users to this
                            // company are not touched here.
                            DbCommand dbCommand = wdba.Database.GetStoredProcCommand(spDeleteOne, id);
                            wdba.Database.ExecuteNonQuery(dbCommand);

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
        /// Sends the same 19 values in the same order as InsertOne. Nothing is read back, and true
        /// means only that no exception occurred.
        /// </summary>
        public bool UpdateOne(CoreCompany entity)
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
                            // Uses the same null-to-DBNull mapping as InsertOne. Keeping the value
                            // order identical to the procedure's parameters is required, because
                            // binding is positional.
                            DbCommand dbCommand = wdba.Database.GetStoredProcCommand(spUpdateOne,
                                entity.IdCompany,
                                entity.Rut,
                                entity.Name,
                                entity.Sucursal==null? DBNull.Value: (Object)entity.Sucursal,
                                entity.Address ==null? DBNull.Value: (Object)entity.Address,
                                entity.IdDistrict ==null? DBNull.Value: (Object)entity.IdDistrict,
                                entity.IdProvince ==null? DBNull.Value: (Object)entity.IdProvince,
                                entity.IdRegion ==null? DBNull.Value: (Object)entity.IdRegion,
                                entity.IdCountry ==null? DBNull.Value: (Object)entity.IdCountry,
                                entity.Phone == null? DBNull.Value: (Object) entity.Phone,
                                entity.NameContact == null? DBNull.Value: (Object)entity.NameContact,
                                entity.PhoneContact == null? DBNull.Value: (Object)entity.PhoneContact,
                                entity.CelContact == null? DBNull.Value: (Object)entity.CelContact,
                                entity.Acteco == null? DBNull.Value: (Object) entity.Acteco,
                                entity.Logo == null? DBNull.Value: (Object) entity.Logo,
                                entity.CreatedAt,
                                entity.CreatedAtUtc,
                                entity.UpdatedAt == null? DBNull.Value:(Object) entity.UpdatedAt,
                                entity.UpdatedAtUtc == null ? DBNull.Value : (Object)entity.UpdatedAtUtc
                                );

                            wdba.Database.ExecuteNonQuery(dbCommand);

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
        /// Passes idCompany before IdUser to spUserCompany_DeleteOne. Swapped arguments at a call
        /// site would be bound to the wrong parameters, with no check here.
        /// </summary>
        public virtual bool DisassociateUser(string idCompany, string IdUser)
        {
            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();

                        DbCommand dbCommand = wdba.Database.GetStoredProcCommand(spUserCompany_DeleteOne,
                            idCompany,
                            IdUser);

                        wdba.Database.ExecuteNonQuery(dbCommand);

                        Result = new FluxResult(className);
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
        /// Runs spUserCompany_InsertOne with idCompany, then idUser. An already existing pair
        /// counts as success or failure only according to whether the procedure raises an error.
        /// </summary>
        public virtual bool AssociateUser(string idCompany, string idUser)
        {
            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();

                        DbCommand dbCommand = wdba.Database.GetStoredProcCommand(spUserCompany_InsertOne,
                            idCompany,
                            idUser);

                        wdba.Database.ExecuteNonQuery(dbCommand);

                        Result = new FluxResult(className);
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
        /// Takes only the company id and returns nothing, so the outcome is known only through
        /// Result.
        /// </summary>
        public virtual void DisassociateByCompany(string IdCompany)
        {
            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();

                        DbCommand dbCommand = wdba.Database.GetStoredProcCommand(spUserCompany_DeleteByCompany,
                            IdCompany);

                        // Any row count is discarded, so a company with no linked users still ends
                        // with a success Result.
                        wdba.Database.ExecuteNonQuery(dbCommand);

                        Result = new FluxResult(className);
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        // Both this return and the outer catch's fall-through end the method with
                        // the exception stored in Result.
                        return;
                    }
                    finally
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
            }
        }
    }
}
