/*
 * Wraps Enterprise Library stored procedure calls for user accounts, their roles and permissions,
 * group membership, environments and activity logs, with one public method per procedure named in
 * the constants below. Each method creates and opens a connection and builds a command whose
 * values are matched by position to the procedure's parameters. It then loads the returned rows
 * into a DataTable, maps them to entities, or reads the output parameter named Id. Errors caught
 * by the try blocks are not rethrown: they are stored in the inherited Result as a FluxResult
 * carrying className and the exception, and the method returns null, false or nothing. A
 * successful call replaces Result with a FluxResult carrying only className, so callers must read
 * Result right after each call, before the next call on the same instance overwrites it.
 */
using MIROLIX.Core.Entities;
using MIROLIX.Flux.Result;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace MIROLIX.Core.DataAccess
{
    /// <summary>
    /// Inherits wdba and Result from CommonDataAccess. Every method here creates and executes its
    /// commands through wdba.Database and reports its outcome through Result as well as through its
    /// return value.
    /// </summary>
    public class Users : CommonDataAccess
    {
        /// <summary>
        /// Stored procedure names. When values are supplied, GetStoredProcCommand discovers the
        /// named procedure's parameters, so renaming a procedure or changing its parameter list
        /// means updating both the constant and the positional value list in the method that uses
        /// it.
        /// </summary>
        const string spSelectAllFormatExcel = "spcore_UsersData_AspNetUsers_SelectAllFormatExcel";
        const string spSelectAll = "spcore_UsersData_AspNetUsers_SelectAll";
        const string spInsertOne = "spcore_AspNetUsers_InsertOne";
        const string spUpdateOne = "spcore_AspNetUsers_UpdateOne";
        const string spSelectOne = "spcore_UsersData_SelectOne";
        const string spSelectByEmail = "spcore_AspNetUsers_SelectByEmail";
        const string spSelectByUserIdToCreateDocument = "spcore_CoreUsersData_SelectByUserIdToCreateDocument";
        const string spSelect_PermissionByUser = "spcore_PermissionByUser";
        const string spSelect_PermissionByUserName = "spcore_PermissionByUserName";
        const string spSelectByCompany = "spcore_AspNetUsers_SelectByCompany";
        const string spSelectUserByCompany = "spcore_AspNetUsers_SelectUserByCompany";
        const string spSelect_UsersDataByIdUser = "spcore_UsersData_SelectByUser";        
        const string spChangeStatus = "spcore_UsersData_ChangeStatus";
        const string spSelect_RolesGroupByGroup = "spcore_RolesGroup_byGroup";

        /// <summary>
        /// Procedures on the user-to-role table. DeleteByPermission and DeleteByUserAndGroup call
        /// the delete procedures with the user id placed before the permission or group id.
        /// </summary>
        const string spInsert_AspNetUserRoles = "spcore_AspNetUserRoles_InsertOne";
        const string spDeleteByPermission = "spcore_AspNetUserRoles_DeleteOne";
        const string spDelete_AspNetUserRoles_DeleteAllPermisionGroupByUser = "spcore_AspNetUserRoles_DeleteAllPermisionGroupByUser";

        /// <summary>
        /// Group membership procedures: Insert_UsersGroup uses the insert, DeleteByUserAndGroup the
        /// delete, and SelectUserGroupByUserId the search by user.
        /// </summary>
        const string spInsert_UsersGroup = "spcore_UsersGroup_InsertOne";
        const string spDelete_UsersGroupByUserAndGroup = "spcore_UsersGroup_DeleteByUserAndGroup";
        const string spSelect_UsersGroup_SearchByUser = "spcore_UsersGroup_SearchByUser";

        /// <summary>
        /// Log procedures, used by SelectUserLog, SelectAllUserLog_Paginado and InsertLog in that
        /// order.
        /// </summary>
        const string spUserLogSelectOne = "spcore_UserLog_SelectOne";
        const string spUserLogSelectAllPaginate = "spcore_UserLog_SelectAllPaginate";
        const string spUserLogInsertOne = "spcore_UserLog_InsertOne";

        /// <summary>
        /// Procedure names for the account, group search, environment and log listing methods
        /// further down. Those methods still pass their values by position and often pad trailing
        /// parameters with DBNull.
        /// </summary>
        const string spSelectAll_usersdata_aspnetusersActive = "sp_ui_tb_core_usersdata_aspnetusers_selallActive"; 
        const string spSelectByGroupName = "sp_ui_tb_core_usersdata_aspnetusers_select_by_group"; 
        const string spSelect_UserRole_exists = "sp_ui_tb_core_usersdetail_SelOne"; 
        const string spSelectSearch_usersgroup = "sp_ui_tb_core_usersgroup_search"; 
        const string spInsert_User = "sp_ui_UserAccount_insert"; 
        const string spInsert_User2 = "sp_ui_UserAccount_insert2";
        const string spUpdate_User = "sp_ui_UserAccount_Update"; 
        const string spUpdate_User2 = "sp_ui_UserAccount_Update2";
        const string spDelete_usersaccount = "sp_ui_AspNetUsers_delete"; 
        const string spDeleteAllPermissionsOnUser = "sp_ui_tb_core_usersgroup_deleteAll";
        const string spDeleteAllPermissionsAspNetUsers = "sp_ui_AspNetUserRoles_deleteAll";
        const string selectAllUserLog = "sp_ui_tb_core_userlog_selall"; 
        const string spSelectByUserName = "sp_ui_AspNetUsers_select_byUserName";
        const string spPasswordRecovery = "spx_AspNetUsers_UpdatePass";
        const string spSelByUserType = "sp_ui_tb_core_usersdata_aspnetusers_selByUserType";
        const string spSelectByUserEnvironment = "sp_ui_tb_core_userenvironment_sel"; 
        const string spSelectEnvironmentsForUser = "spb_sgt_EnvironmentCompany_SelectAllActive"; 
        const string spInsertUserEnvironment = "spb_sgt_UserEnvironment_InsertOne"; 
        const string spDeleteUserEnvironment = "spb_sgt_UserEnvironment_DeleteOne"; 

        /// <summary>
        /// Source label passed to every FluxResult this class creates. It is set once in the
        /// constructor and never changed afterwards.
        /// </summary>
        private string className;
        /// <summary>
        /// Row mapper for CoreUsersData. It is built once per instance in the constructor and
        /// reused by SelectOneEntity on each call.
        /// </summary>
        private IRowMapper<CoreUsersData> rowMapper;
        
        /// <summary>
        /// Passes "CoreConnection" to the base constructor, then builds rowMapper and className, so
        /// both fields are ready before any method runs.
        /// </summary>
        public Users()
            : base("CoreConnection")
        {
            // MapAllProperties maps each public property of CoreUsersData to a column of the same
            // name. The DoNotMap calls exclude the related-entity properties (district, prefix,
            // country, region, province, user type and the user references), so those stay at
            // their default values on every mapped entity.
            rowMapper = MapBuilder<CoreUsersData>.MapAllProperties().DoNotMap(x => x.CoreDistrict).DoNotMap(x => x.AspNetUsers).DoNotMap(x => x.CorePrefix).DoNotMap(x => x.AspNetUsers1).DoNotMap(x => x.AspNetUsers2).DoNotMap(x => x.CoreCountry).DoNotMap(x => x.CoreRegion).DoNotMap(x => x.CoreProvince).DoNotMap(x => x.CoreUsersData1).DoNotMap(x => x.CoreUsersData2).DoNotMap(x => x.CoreUserType).Build();
            // For this class the value is "MIROLIX.Core.DataAccess.Users". GetType() returns the
            // runtime type, so a derived class reports its own namespace and name instead.
            className = String.Format("{0}.{1}", GetType().Namespace, GetType().Name);
        }

        #region Select
        /// <summary>
        /// Runs the Excel-format listing procedure without values and returns all of its rows as a
        /// DataTable. Returns null, with the error in Result, when any step fails.
        /// </summary>
        public DataTable SelectAllFormatExcel()
        {
            DataTable collection = null;

            // Three nested catch levels. This outer one covers CreateConnection and Open. The next
            // covers building the command and loading rows. The innermost covers only
            // ExecuteReader.
            try
            {
                using (DbConnection cn = wdba.Database.CreateConnection())
                {
                    // open connection
                    cn.Open();

                    try
                    {
                        DbCommand cmd;
                        IDataReader dr;

                        cmd = wdba.Database.GetStoredProcCommand(spSelectAllFormatExcel);
                        try
                        {
                            // A failure here returns before any DataTable exists, so the null
                            // result and Result both describe the execution error rather than a
                            // loading error.
                            dr = wdba.Database.ExecuteReader(cmd);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }

                        // serializo los datos
                        collection = new DataTable();
                        // DataTable.Load takes its columns from the reader's schema. A procedure
                        // that returns no rows therefore yields an empty table with columns, not
                        // null, so callers can tell "nothing found" (Rows.Count == 0) from a
                        // failure (null).
                        try
                        {
                            collection.Load(dr);
                        }
                        finally
                        {
                            // Closing the reader releases the connection Enterprise Library opened
                            // for the command, whether or not Load succeeded.
                            dr.Close();
                        }

                        // Reached only after Load completes. An exception inside Load runs the
                        // finally that closes the reader, then lands in the catch below, which
                        // replaces Result with the failure.
                        Result = new FluxResult(className);
                    }
                    catch (Exception ex)
                    {
                        // Catches failures while building the command or loading rows, including
                        // Enterprise Library rejecting a value list whose length differs from the
                        // procedure's parameter count.
                        Result = new FluxResult(className, ex);
                        return null;
                    }
                    finally
                    { }
                // end finally
                }
            }
            catch (Exception ex)
            {
                // Reached when CreateConnection or Open throws. The using block has already
                // disposed the connection if it had been created.
                Result = new FluxResult(className, ex);
                return null;
            }

            // Non-null only on the success path, because each failure path above returns null
            // explicitly.
            return collection;
        }

        /// <summary>
        /// Follows the same steps as SelectAllFormatExcel but runs the general listing procedure.
        /// Returns every row it yields, or null on failure.
        /// </summary>
        public DataTable SelectTodos()
        {
            DataTable collection = null;

            try
            {
                using (DbConnection cn = wdba.Database.CreateConnection())
                {
                    // open connection
                    cn.Open();

                    try
                    {
                        DbCommand cmd;
                        IDataReader dr;

                        cmd = wdba.Database.GetStoredProcCommand(spSelectAll);
                        try
                        {
                            dr = wdba.Database.ExecuteReader(cmd);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }

                        // serializo los datos
                        collection = new DataTable();
                        try
                        {
                            collection.Load(dr);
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
                    finally
                    { }
                    // end finally
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }

            return collection;
        }


        /// <summary>
        /// Returns the first user-data row for id, mapped through rowMapper, or null. SelectOne
        /// uses a different procedure and returns a DataTable instead.
        /// </summary>
        public CoreUsersData SelectOneEntity(string id)
        {
            CoreUsersData userData = null;

            try
            {
                using (DbConnection cn = wdba.Database.CreateConnection())
                {
                    // open connection
                    cn.Open();

                    try
                    {
                        // The accessor yields entities lazily: the procedure runs and rows are
                        // mapped only when the sequence is enumerated, which here happens inside
                        // First().
                        var result = wdba.Database.ExecuteSprocAccessor<CoreUsersData>(spSelectOne, rowMapper, id);
                        // First throws InvalidOperationException when the procedure returns no
                        // rows. The catch below turns that into a null return with the exception
                        // in Result, so a missing user and a database error both appear as null
                        // plus a failure Result.
                        if (result != null)
                            userData = result.First();
                        result = null;

                        Result = new FluxResult(className);
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return null;
                    }
                    finally
                    { }
                    // end finally
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }

            return userData;
        }

        /// <summary>
        /// Looks users up by e-mail address and loads the result into a DataTable, with the same
        /// three-level error handling as the other readers.
        /// </summary>
        public DataTable SelectByEmail(string Email)
        {
            DataTable collection = null;

            try
            {
                using (DbConnection cn = wdba.Database.CreateConnection())
                {
                    // open connection
                    cn.Open();

                    try
                    {
                        DbCommand cmd;
                        IDataReader dr;

                        // Values are assigned to the discovered parameters by position. Enterprise
                        // Library refuses to build the command when the number of values differs
                        // from the number of parameters, so this procedure must take exactly one.
                        // That refusal is caught by the middle catch.
                        cmd = wdba.Database.GetStoredProcCommand(spSelectByEmail, Email);
                        try
                        {
                            dr = wdba.Database.ExecuteReader(cmd);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }

                        // serializo los datos
                        collection = new DataTable();
                        try
                        {
                            collection.Load(dr);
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
                    finally
                    { }
                    // end finally
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }

            return collection;
        }

        /// <summary>
        /// Returns the rows the document-creation procedure gives for IdUser, using the same load
        /// and error handling as the other DataTable readers.
        /// </summary>
        public DataTable SelectToCreateDocument(string IdUser)
        {
            DataTable collection = null;

            try
            {
                using (DbConnection cn = wdba.Database.CreateConnection())
                {
                    // open connection
                    cn.Open();

                    try
                    {
                        DbCommand cmd;
                        IDataReader dr;

                        cmd = wdba.Database.GetStoredProcCommand(spSelectByUserIdToCreateDocument, IdUser);
                        try
                        {
                            dr = wdba.Database.ExecuteReader(cmd);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }

                        // serializo los datos
                        collection = new DataTable();
                        try
                        {
                            collection.Load(dr);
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
                    finally
                    { }
                    // end finally
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }

            return collection;
        }

        /// <summary>
        /// Returns the permission rows for a user id. SelectUserPermissionByUserName is the
        /// counterpart keyed by user name and calls its own procedure.
        /// </summary>
        public DataTable SelectUserPermission(string idUser)
        {
            DataTable collection = null;

            try
            {
                using (DbConnection cn = wdba.Database.CreateConnection())
                {
                    // open connection
                    cn.Open();

                    try
                    {
                        DbCommand cmd;
                        IDataReader dr;

                        cmd = wdba.Database.GetStoredProcCommand(spSelect_PermissionByUser, idUser);
                        try
                        {
                            dr = wdba.Database.ExecuteReader(cmd);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }

                        // serializo los datos
                        collection = new DataTable();
                        try
                        {
                            collection.Load(dr);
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
                    finally
                    { }
                    // end finally
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }

            return collection;
        }

        /// <summary>
        /// Permission lookup keyed by user name. One value is sent, so the procedure must declare a
        /// single parameter.
        /// </summary>
        public DataTable SelectUserPermissionByUserName(string userName)
        {
            DataTable collection = null;

            try
            {
                using (DbConnection cn = wdba.Database.CreateConnection())
                {
                    // open connection
                    cn.Open();

                    try
                    {
                        DbCommand cmd;
                        IDataReader dr;

                        cmd = wdba.Database.GetStoredProcCommand(spSelect_PermissionByUserName, userName);
                        try
                        {
                            dr = wdba.Database.ExecuteReader(cmd);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }

                        // serializo los datos
                        collection = new DataTable();
                        try
                        {
                            collection.Load(dr);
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
                    finally
                    { }
                    // end finally
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }

            return collection;
        }

        /// <summary>
        /// Runs the same procedure as SelectByCompany but loads the rows into a DataTable, so every
        /// returned column is kept as a table column rather than being mapped onto AspNetUsers
        /// properties.
        /// </summary>
        public DataTable SelectByCompanyDataTable(string idCompany)
        {
            DataTable collection = null;

            try
            {
                using (DbConnection cn = wdba.Database.CreateConnection())
                {
                    // open connection
                    cn.Open();

                    try
                    {
                        DbCommand cmd;
                        IDataReader dr;

                        cmd = wdba.Database.GetStoredProcCommand(spSelectByCompany, idCompany);
                        try
                        {
                            dr = wdba.Database.ExecuteReader(cmd);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }

                        // serializo los datos
                        collection = new DataTable();
                        try
                        {
                            collection.Load(dr);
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
                    finally
                    { }
                    // end finally
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }

            return collection;
        }

        /// <summary>
        /// Company listing through the user-by-company procedure. It differs from
        /// SelectByCompanyDataTable only in which procedure it calls.
        /// </summary>
        public DataTable SelectUserByCompanyDataTable(string idCompany)
        {
            DataTable collection = null;

            try
            {
                using (DbConnection cn = wdba.Database.CreateConnection())
                {
                    // open connection
                    cn.Open();

                    try
                    {
                        DbCommand cmd;
                        IDataReader dr;

                        cmd = wdba.Database.GetStoredProcCommand(spSelectUserByCompany, idCompany);
                        try
                        {
                            dr = wdba.Database.ExecuteReader(cmd);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }

                        // serializo los datos
                        collection = new DataTable();
                        try
                        {
                            collection.Load(dr);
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
                    finally
                    { }
                    // end finally
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }

            return collection;
        }

        /// <summary>
        /// Maps the company procedure's rows to AspNetUsers. No row mapper is given, so the
        /// accessor uses the library's default property-to-column mapping for that type.
        /// </summary>
        public IEnumerable<AspNetUsers> SelectByCompany(string IdCompany)
        {
            IEnumerable<AspNetUsers> collection = null;

            try
            {
                using (DbConnection cn = wdba.Database.CreateConnection())
                {
                    // open connection
                    cn.Open();

                    try
                    {
                        // The sequence is returned without being enumerated, so the procedure
                        // actually runs when the caller iterates it. That happens after this
                        // method has returned and set a success Result, so errors at that point
                        // reach the caller as exceptions rather than through Result.
                        collection = wdba.Database.ExecuteSprocAccessor<AspNetUsers>(spSelectByCompany, IdCompany);

                        Result = new FluxResult(className);
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return null;
                    }
                    finally
                    { }
                    // end finally
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }

            return collection;
        }
        #endregion Select

        #region Insert, Update, Delete
        /// <summary>
        /// Inserts a user built from entity plus Password, writes the new id back into
        /// entity.IdUser and returns that same instance. Returns null, with the error in Result, on
        /// failure.
        /// </summary>
        public CoreUsersData InserOne(CoreUsersData entity, string Password)
        {
            // CreateConnection runs outside the try, so an exception from it propagates to the
            // caller without Result being set. Open and everything after it run inside the try.
            using (DbConnection cn = wdba.Database.CreateConnection())
            {
                try
                {
                    // open connection
                    cn.Open();

                    // 29 values in the procedure's parameter order. Nullable fields become DBNull
                    // explicitly, and the numeric constants and DBNull entries fill fixed
                    // positions. MailAddress is sent three times (second, twelfth and
                    // twenty-fourth) and Password fourth. The twelfth and thirteenth values,
                    // MailAddress and Rut, are passed as they are, without the DBNull conversion.
                    object[] array = {
                        entity.IdUser == null ? (object)System.DBNull.Value : entity.IdUser,
                        entity.MailAddress == null ? (object)System.DBNull.Value : entity.MailAddress,
                        0,
                        Password,
                        System.DBNull.Value,
                        entity.PhoneNumber == null ? (object)System.DBNull.Value : entity.PhoneNumber,
                        0,
                        0,
                        System.DBNull.Value,
                        1,
                        0,
                        entity.MailAddress,
                        entity.Rut, 
                        entity.IdPrefix == null ? (object)System.DBNull.Value : entity.IdPrefix,
                        entity.Name == null ? (object)System.DBNull.Value : entity.Name,
                        entity.MidleName == null ? (object)System.DBNull.Value : entity.MidleName,
                        entity.LastName == null ? (object)System.DBNull.Value : entity.LastName,
                        entity.IdCountry == null ? (object)System.DBNull.Value : entity.IdCountry,
                        entity.IdRegion == null ? (object)System.DBNull.Value : entity.IdRegion,
                        entity.IdProvince == null ? (object)System.DBNull.Value : entity.IdProvince,
                        entity.IdDistrict == null ? (object)System.DBNull.Value : entity.IdDistrict,
                        entity.Address == null ? (object)System.DBNull.Value : entity.Address,
                        entity.MobileNumber == null ? (object)System.DBNull.Value : entity.MobileNumber,
                        entity.MailAddress == null ? (object)System.DBNull.Value : entity.MailAddress,
                        entity.IdUserType == null ? (object)System.DBNull.Value : entity.IdUserType,
                        entity.IdUserCreator == null ? (object)System.DBNull.Value : entity.IdUserCreator,
                        entity.IsEnabled == null ? (object)System.DBNull.Value : entity.IsEnabled,
                        entity.UserNameOtherSystem == null ? (object)System.DBNull.Value : entity.UserNameOtherSystem,
                        entity.ImageProfile == null ? (object)System.DBNull.Value : entity.ImageProfile
                    };

                    // If the array length differs from the procedure's parameter count, this call
                    // throws and the exception lands in the catch below before anything is
                    // written.
                    DbCommand cmd = wdba.Database.GetStoredProcCommand(spInsertOne, array);                

                    // GetParameterValue below reads the Id parameter only as the procedure left it
                    // once this execution has returned.
                    wdba.Database.ExecuteNonQuery(cmd);

                    // actualizo id
                    entity.IdUser = wdba.Database.GetParameterValue(cmd, "Id").ToString();

                    // final
                    Result = new FluxResult(className);
                }
                catch (Exception ex)
                {
                    Result = new FluxResult(className, ex);
                    // On failure the caller's entity is not returned. Its IdUser keeps its earlier
                    // value, because the assignment from Id happens only after a successful
                    // execution and read.
                    return null;
                }
                finally
                { }
                // end finally
            }

            // The same object the caller passed in, now carrying the id read from the Id
            // parameter.
            return entity;
        }

        /// <summary>
        /// Updates a user from entity and returns true on success, or false with the error in
        /// Result. The entity itself is not modified.
        /// </summary>
        public bool UpdateOne(CoreUsersData entity)
        {
            using (DbConnection cn = wdba.Database.CreateConnection())
            {
                try
                {
                    // open connection
                    cn.Open();

                    // 28 values, laid out like InserOne's array without the password. The fourth
                    // value is DBNull where the insert sent Password, and the insert's following
                    // DBNull is gone, so every later value sits one position earlier. For example,
                    // Phone is fifth here instead of sixth, and Rut is twelfth instead of
                    // thirteenth.
                    object[] array = {
                        entity.IdUser == null ? (object)System.DBNull.Value : entity.IdUser,
                        entity.MailAddress == null ? (object)System.DBNull.Value : entity.MailAddress,
                        0,
                        System.DBNull.Value,
                        entity.PhoneNumber == null ? (object)System.DBNull.Value : entity.PhoneNumber,
                        0,
                        0,
                        System.DBNull.Value,
                        1,
                        0,
                        entity.MailAddress,
                        entity.Rut, 
                        entity.IdPrefix == null ? (object)System.DBNull.Value : entity.IdPrefix,
                        entity.Name == null ? (object)System.DBNull.Value : entity.Name,
                        entity.MidleName == null ? (object)System.DBNull.Value : entity.MidleName,
                        entity.LastName == null ? (object)System.DBNull.Value : entity.LastName,
                        entity.IdCountry == null ? (object)System.DBNull.Value : entity.IdCountry,
                        entity.IdRegion == null ? (object)System.DBNull.Value : entity.IdRegion,
                        entity.IdProvince == null ? (object)System.DBNull.Value : entity.IdProvince,
                        entity.IdDistrict == null ? (object)System.DBNull.Value : entity.IdDistrict,
                        entity.Address == null ? (object)System.DBNull.Value : entity.Address,
                        entity.MobileNumber == null ? (object)System.DBNull.Value : entity.MobileNumber,
                        entity.MailAddress == null ? (object)System.DBNull.Value : entity.MailAddress,
                        entity.IdUserType == null ? (object)System.DBNull.Value : entity.IdUserType,
                        entity.IdUserCreator == null ? (object)System.DBNull.Value : entity.IdUserCreator,
                        entity.IsEnabled == null ? (object)System.DBNull.Value : entity.IsEnabled,
                        entity.UserNameOtherSystem == null ? (object)System.DBNull.Value : entity.UserNameOtherSystem,
                        entity.ImageProfile == null ? (object)System.DBNull.Value : entity.ImageProfile
                    };

                    DbCommand cmd = wdba.Database.GetStoredProcCommand(spUpdateOne, array);                  
                    wdba.Database.ExecuteNonQuery(cmd);

                    // final
                    Result = new FluxResult(className);
                }
                catch (Exception ex)
                {
                    Result = new FluxResult(className, ex);
                    // Result already holds the exception, and false is the only signal in the
                    // return value.
                    return false;
                }
                finally
                { }
                // end finally
            }

            return true;
        }

        /// <summary>
        /// Runs the procedure held in spInsert_User with fifteen values and returns its Id output
        /// as a string. Returns null, with the error in Result, on failure.
        /// </summary>
        public string update_UserAccount(string UserName, string Name, string Password, string Mail, string Observation, string Phone)
        {
            string id = null;
            using (DbConnection cn = wdba.Database.CreateConnection())
            {
                try
                {
                    // open connection
                    cn.Open();

                    // Mail is second, Password fourth and Phone sixth, the same positions those
                    // account fields take in InserOne's array. UserName, Name and Observation fill
                    // positions twelve to fourteen, and the fifteenth value is DBNull.
                    DbCommand cmd = wdba.Database.GetStoredProcCommand(spInsert_User, System.DBNull.Value, Mail, 0, Password, System.DBNull.Value, Phone, 0, 0, System.DBNull.Value, 1, 0, UserName, Name, Observation, System.DBNull.Value);
                    wdba.Database.ExecuteNonQuery(cmd);                    
                    id = wdba.Database.GetParameterValue(cmd, "Id").ToString();                                        

                    // final
                    Result = new FluxResult(className);
                }
                catch (Exception ex)
                {
                    Result = new FluxResult(className, ex);
                    // id is still null here, because the assignment above runs after the
                    // procedure call.
                    return id;
                }
                finally
                { }
                // end finally
            }

            return id;
        }

        /// <summary>
        /// Sends Mail and Pass to the password update procedure and returns its Id output as a
        /// string. Returns null, with the error in Result, when the call fails.
        /// </summary>
        public string passwordRecovery(string Mail, string Pass)
        {
            string id = null;
            using (DbConnection cn = wdba.Database.CreateConnection())
            {
                try
                {
                    // open connection
                    cn.Open();

                    // Mail and Pass fill the first two parameters, DBNull the Id output, which is
                    // read back after execution.
                    DbCommand cmd = wdba.Database.GetStoredProcCommand(spPasswordRecovery, Mail, Pass, System.DBNull.Value);
                    wdba.Database.ExecuteNonQuery(cmd);
                    id = wdba.Database.GetParameterValue(cmd, "Id").ToString();

                    // final
                    Result = new FluxResult(className);
                }
                catch (Exception ex)
                {
                    Result = new FluxResult(className, ex);
                    return id;
                }
                finally
                { }
                // end finally
            }

            return id;
        }

        /// <summary>
        /// The values of update_UserAccount, with code appended as a sixteenth value, sent to a
        /// procedure of its own (insert2) that takes sixteen parameters.
        /// </summary>
        public string Insert_UserAccount2(string UserName, string Name, string code, string Password, string Mail, string Observation, string Phone)
        {
            string id = null;
            using (DbConnection cn = wdba.Database.CreateConnection())
            {
                try
                {
                    // open connection
                    cn.Open();

                    DbCommand cmd = wdba.Database.GetStoredProcCommand(spInsert_User2, System.DBNull.Value, Mail, 0, Password, System.DBNull.Value, Phone, 0, 0, System.DBNull.Value, 1, 0, UserName, Name, Observation, System.DBNull.Value, code);
                    wdba.Database.ExecuteNonQuery(cmd);
                    id = wdba.Database.GetParameterValue(cmd, "Id").ToString();

                    // final
                    Result = new FluxResult(className);
                }
                catch (Exception ex)
                {
                    Result = new FluxResult(className, ex);
                    return id;
                }
                finally
                { }
                // end finally
            }

            return id;
        }

        /// <summary>
        /// Sends id and valor to the status procedure and returns the procedure's Id output in
        /// place of the argument. Returns null on failure.
        /// </summary>
        public string ChangeStatus(string id, bool valor)
        {
            using (DbConnection cn = wdba.Database.CreateConnection())
            {
                try
                {
                    // open connection
                    cn.Open();

                    DbCommand cmd = wdba.Database.GetStoredProcCommand(spChangeStatus, id, valor);
                    wdba.Database.ExecuteNonQuery(cmd);
                    // Overwrites the id argument, so the string returned is whatever the procedure
                    // wrote into Id, which need not equal the value passed in.
                    id = wdba.Database.GetParameterValue(cmd, "Id").ToString();

                    // final
                    Result = new FluxResult(className);
                }
                catch (Exception ex)
                {
                    Result = new FluxResult(className, ex);
                    return null;
                }
                finally
                { }
            }

            return id;
        }

        /// <summary>
        /// Adds a role for a user within a group and company. It returns nothing, so Result is the
        /// only sign of failure.
        /// </summary>
        public void Insert_RolesUsers(string idUser, string idRole, string idGroup, string idCompany)
        {
            using (DbConnection cn = wdba.Database.CreateConnection())
            {
                try
                {
                    // open connection
                    cn.Open();

                    // Values go in the order user, role, group, company, the same order as the
                    // method's parameters.
                    DbCommand cmd = wdba.Database.GetStoredProcCommand(spInsert_AspNetUserRoles, idUser, idRole, idGroup, idCompany);
                    wdba.Database.ExecuteNonQuery(cmd);

                    // final
                    Result = new FluxResult(className);
                }
                catch (Exception ex)
                {
                    Result = new FluxResult(className, ex);
                }
                finally
                { }
                // end finally
            }
        }

        /// <summary>
        /// Links a user to an environment. Insert_UserEnvironment and DeleteUserEnvironment call
        /// the insert and delete procedures with the same two values in the same order.
        /// </summary>
        public void Insert_UserEnvironment(string UserId, string idEnvironment)
        {
            using (DbConnection cn = wdba.Database.CreateConnection())
            {
                try
                {
                    // open connection
                    cn.Open();

                    DbCommand cmd = wdba.Database.GetStoredProcCommand(spInsertUserEnvironment, UserId, idEnvironment);
                    wdba.Database.ExecuteNonQuery(cmd);

                    // final
                    Result = new FluxResult(className);
                }
                catch (Exception ex)
                {
                    Result = new FluxResult(className, ex);
                }
                finally
                { }
                // end finally
            }
        }

        /// <summary>
        /// Removes the user from group Id in a company, then removes the role rows tied to that
        /// group for the user, as two separate procedure executions.
        /// </summary>
        public void DeleteByUserAndGroup(string Id, string UserId, string idCompany)
        {
            try
            {
                using (DbConnection cn = wdba.Database.CreateConnection())
                {
                    // open connection
                    cn.Open();

                    try
                    {
                        DbCommand cmd;
                        // The procedure receives UserId before Id, the reverse of this method's
                        // parameter order. The second delete below uses the same order.
                        cmd = wdba.Database.GetStoredProcCommand(spDelete_UsersGroupByUserAndGroup, UserId, Id, idCompany);
                        wdba.Database.ExecuteNonQuery(cmd);

                        DbCommand cmd2;
                        // Runs only if the first delete succeeded. If it throws, the membership
                        // row is already deleted while the role rows remain, unless the caller
                        // wraps the call in a transaction; Result then holds the exception.
                        cmd2 = wdba.Database.GetStoredProcCommand(spDelete_AspNetUserRoles_DeleteAllPermisionGroupByUser, UserId, Id, idCompany);
                        wdba.Database.ExecuteNonQuery(cmd2);

                        Result = new FluxResult(className);
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return;
                    }
                    finally
                    { }
                    // end finally
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
            }
        }

        /// <summary>
        /// Deletes the account for UserId. The procedure's second parameter is sent as DBNull.
        /// </summary>
        public void DeleteAccount(string UserId)
        {
            try
            {
                using (DbConnection cn = wdba.Database.CreateConnection())
                {
                    // open connection
                    cn.Open();

                    try
                    {
                        DbCommand cmd;
                        cmd = wdba.Database.GetStoredProcCommand(spDelete_usersaccount, UserId, System.DBNull.Value);
                        wdba.Database.ExecuteNonQuery(cmd);

                        Result = new FluxResult(className);
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return;
                    }
                    finally
                    { }
                    // end finally
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
            }
        }

        /// <summary>
        /// Deletes one role assignment. As in DeleteByUserAndGroup, the procedure gets UserId first
        /// and Id second.
        /// </summary>
        public void DeleteByPermission(string Id, string UserId, string idCompany)
        {
            try
            {
                using (DbConnection cn = wdba.Database.CreateConnection())
                {
                    // open connection
                    cn.Open();

                    try
                    {
                        DbCommand cmd;
                        cmd = wdba.Database.GetStoredProcCommand(spDeleteByPermission, UserId, Id, idCompany);
                        wdba.Database.ExecuteNonQuery(cmd);

                        Result = new FluxResult(className);
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return;
                    }
                    finally
                    { }
                    // end finally
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
            }
        }

        /// <summary>
        /// Removes the link between a user and an environment, undoing Insert_UserEnvironment.
        /// </summary>
        public void DeleteUserEnvironment(string idUser, string idEnvironment)
        {
            try
            {
                using (DbConnection cn = wdba.Database.CreateConnection())
                {
                    // open connection
                    cn.Open();

                    try
                    {
                        DbCommand cmd;
                        cmd = wdba.Database.GetStoredProcCommand(spDeleteUserEnvironment, idUser, idEnvironment);
                        wdba.Database.ExecuteNonQuery(cmd);

                        Result = new FluxResult(className);
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return;
                    }
                    finally
                    { }
                    // end finally
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
            }
        }

        /// <summary>
        /// Calls the users-group delete-all procedure for UserId. Failures only appear in Result.
        /// </summary>
        public void DeleteAllPermissionsOnUser(string UserId)
        {
            try
            {
                using (DbConnection cn = wdba.Database.CreateConnection())
                {
                    // open connection
                    cn.Open();

                    try
                    {
                        DbCommand cmd;
                        cmd = wdba.Database.GetStoredProcCommand(spDeleteAllPermissionsOnUser, UserId);
                        wdba.Database.ExecuteNonQuery(cmd);

                        Result = new FluxResult(className);
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return;
                    }
                    finally
                    { }
                    // end finally
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
            }
        }

        /// <summary>
        /// Calls the role-table delete-all procedure for UserId. Running it together with
        /// DeleteAllPermissionsOnUser is left to the caller, and each call sets Result
        /// independently.
        /// </summary>
        public void DeleteAllPermissionsAspNetUsers(string UserId)
        {
            try
            {
                using (DbConnection cn = wdba.Database.CreateConnection())
                {
                    // open connection
                    cn.Open();

                    try
                    {
                        DbCommand cmd;
                        cmd = wdba.Database.GetStoredProcCommand(spDeleteAllPermissionsAspNetUsers, UserId);
                        wdba.Database.ExecuteNonQuery(cmd);

                        Result = new FluxResult(className);
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return;
                    }
                    finally
                    { }
                    // end finally
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
            }
        }

        /// <summary>
        /// Updates an account through spUpdate_User with nine values, the ninth being DBNull.
        /// ConfirmPassword is sent as a separate value and is not compared with Password here.
        /// </summary>
        public void EditAccount(string Mail, string Password, string ConfirmPassword, string Name, string Phone, string Observation, string UserId, string TeamViwerId)
        {
            try
            {
                using (DbConnection cn = wdba.Database.CreateConnection())
                {
                    // open connection
                    cn.Open();

                    try
                    {
                        DbCommand cmd;
                        cmd = wdba.Database.GetStoredProcCommand(spUpdate_User, Mail, Password, ConfirmPassword, Name, Phone, Observation, UserId, TeamViwerId, System.DBNull.Value);
                        wdba.Database.ExecuteNonQuery(cmd);

                        Result = new FluxResult(className);
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return;
                    }
                    finally
                    { }
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
            }
        }

        /// <summary>
        /// Overload that also takes Rut and calls spUpdate_User2. Rut is the fifth method parameter
        /// but is sent as the tenth and last value, after the DBNull.
        /// </summary>
        public void EditAccount(string Mail, string Password, string ConfirmPassword, string Name, string Rut, string Phone, string Observation, string UserId, string TeamViwerId)
        {
            try
            {
                using (DbConnection cn = wdba.Database.CreateConnection())
                {
                    // open connection
                    cn.Open();

                    try
                    {
                        DbCommand cmd;
                        cmd = wdba.Database.GetStoredProcCommand(spUpdate_User2, Mail, Password, ConfirmPassword, Name, Phone, Observation, UserId, TeamViwerId, System.DBNull.Value, Rut);
                        wdba.Database.ExecuteNonQuery(cmd);

                        Result = new FluxResult(className);
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return;
                    }
                    finally
                    { }
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
            }
        }

        /// <summary>
        /// Adds a user to a group in a company with the given creation time. Failures only appear
        /// in Result.
        /// </summary>
        public void Insert_UsersGroup(string idUser, string idGroup, DateTime createdAt, string idCompany)
        {
            using (DbConnection cn = wdba.Database.CreateConnection())
            {
                try
                {
                    // open connection
                    cn.Open();

                    // createdAt is sent fourth, after idCompany, although it is the third method
                    // parameter. The fifth value is DBNull.
                    DbCommand cmd = wdba.Database.GetStoredProcCommand(spInsert_UsersGroup, idUser, idGroup, idCompany, createdAt, System.DBNull.Value);
                    wdba.Database.ExecuteNonQuery(cmd);

                    // final
                    Result = new FluxResult(className);
                }
                catch (Exception ex)
                {
                    Result = new FluxResult(className, ex);
                }
                finally
                { }
                // end finally
            }
        }

        /// <summary>
        /// Lists active users and returns them in a DataTable, or null on failure.
        /// </summary>
        public DataTable SelectAllActive()
        {
            DataTable collection = null;

            try
            {
                using (DbConnection cn = wdba.Database.CreateConnection())
                {
                    // open connection
                    cn.Open();

                    try
                    {
                        DbCommand cmd;
                        IDataReader dr;
                        // The procedure's single parameter is sent as DBNull. Omitting that value
                        // would make the value count differ from the parameter count, and the
                        // command would not build.
                        cmd = wdba.Database.GetStoredProcCommand(spSelectAll_usersdata_aspnetusersActive, System.DBNull.Value);
                        try
                        {
                            dr = wdba.Database.ExecuteReader(cmd);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }

                        // serializo los datos
                        collection = new DataTable();
                        try
                        {
                            collection.Load(dr);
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
                    finally
                    { }
                    // end finally
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }

            return collection;
        }

        /// <summary>
        /// Lists the users of the group named groupName.
        /// </summary>
        public DataTable SelectByGroupName(string groupName)
        {
            DataTable collection = null;

            try
            {
                using (DbConnection cn = wdba.Database.CreateConnection())
                {
                    // open connection
                    cn.Open();

                    try
                    {
                        DbCommand cmd;
                        IDataReader dr;
                        cmd = wdba.Database.GetStoredProcCommand(spSelectByGroupName, groupName);
                        try
                        {
                            dr = wdba.Database.ExecuteReader(cmd);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }

                        // serializo los datos
                        collection = new DataTable();
                        try
                        {
                            collection.Load(dr);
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
                    finally
                    { }
                    // end finally
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }

            return collection;
        }

        /// <summary>
        /// Returns the group rows found for one user through the search-by-user procedure.
        /// </summary>
        public DataTable SelectUserGroupByUserId(string xUserId)
        {
            DataTable collection = null;

            try
            {
                using (DbConnection cn = wdba.Database.CreateConnection())
                {
                    // open connection
                    cn.Open();

                    try
                    {
                        DbCommand cmd;
                        IDataReader dr;
                        cmd = wdba.Database.GetStoredProcCommand(spSelect_UsersGroup_SearchByUser, xUserId);
                        try
                        {
                            dr = wdba.Database.ExecuteReader(cmd);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }

                        // serializo los datos
                        collection = new DataTable();
                        try
                        {
                            collection.Load(dr);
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
                    finally
                    { }
                    // end finally
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }

            return collection;
        }

        /// <summary>
        /// Searches group membership by user and group through the search procedure.
        /// </summary>
        public DataTable SelectUserGroup(string xUserId, string xGroup)
        {
            DataTable collection = null;

            try
            {
                using (DbConnection cn = wdba.Database.CreateConnection())
                {
                    // open connection
                    cn.Open();

                    try
                    {
                        DbCommand cmd;
                        IDataReader dr;
                        // xUserId and xGroup fill the first two parameters. Three DBNull values
                        // fill the remaining ones, so they reach the procedure as null.
                        cmd = wdba.Database.GetStoredProcCommand(spSelectSearch_usersgroup, xUserId, xGroup, System.DBNull.Value, System.DBNull.Value, System.DBNull.Value);
                        try
                        {
                            dr = wdba.Database.ExecuteReader(cmd);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }

                        // serializo los datos
                        collection = new DataTable();
                        try
                        {
                            collection.Load(dr);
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
                    finally
                    { }
                    // end finally
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }

            return collection;
        }

        /// <summary>
        /// Returns the role rows attached to idGroup.
        /// </summary>
        public DataTable SelectRolesGroupByGroup(string idGroup)
        {
            DataTable collection = null;

            try
            {
                using (DbConnection cn = wdba.Database.CreateConnection())
                {
                    // open connection
                    cn.Open();

                    try
                    {
                        DbCommand cmd;
                        IDataReader dr;

                        cmd = wdba.Database.GetStoredProcCommand(spSelect_RolesGroupByGroup, idGroup);
                        try
                        {
                            dr = wdba.Database.ExecuteReader(cmd);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }

                        // serializo los datos
                        collection = new DataTable();
                        try
                        {
                            collection.Load(dr);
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
                    finally
                    { }
                    // end finally
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }

            return collection;
        }

        /// <summary>
        /// Returns the user-data rows for idUser as a DataTable through spSelect_UsersDataByIdUser,
        /// which is a different procedure from the one SelectOneEntity maps.
        /// </summary>
        public DataTable SelectOne(string idUser)
        {
            DataTable collection = null;

            try
            {
                using (DbConnection cn = wdba.Database.CreateConnection())
                {
                    // open connection
                    cn.Open();

                    try
                    {
                        DbCommand cmd;
                        IDataReader dr;
                        cmd = wdba.Database.GetStoredProcCommand(spSelect_UsersDataByIdUser, idUser);
                        try
                        {
                            dr = wdba.Database.ExecuteReader(cmd);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }

                        // serializo los datos
                        collection = new DataTable();
                        try
                        {
                            collection.Load(dr);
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
                    finally
                    { }
                    // end finally
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }

            return collection;
        }

        /// <summary>
        /// Looks up an account by user name and returns the rows in a DataTable, or null on
        /// failure.
        /// </summary>
        public DataTable SelectByUserName(string UserName)
        {
            DataTable collection = null;

            try
            {
                using (DbConnection cn = wdba.Database.CreateConnection())
                {
                    // open connection
                    cn.Open();

                    try
                    {
                        DbCommand cmd;
                        IDataReader dr;
                        // The procedure's second parameter is sent as DBNull. Sending only
                        // UserName would not match its parameter count.
                        cmd = wdba.Database.GetStoredProcCommand(spSelectByUserName, UserName, System.DBNull.Value);

                        try
                        {
                            dr = wdba.Database.ExecuteReader(cmd);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }

                        // serializo los datos
                        collection = new DataTable();
                        try
                        {
                            collection.Load(dr);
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
                    finally
                    { }
                    // end finally
                 }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }

            return collection;
        }

        /// <summary>
        /// Uses the ExecuteReader overload that takes the procedure name and values directly, so no
        /// command object is kept. The reader is closed after Load, whether or not Load succeeds.
        /// </summary>
        public DataTable SelectByUserType(string IdUserType)
        {
            DataTable collection = null;

            try
            {
                using (DbConnection cn = wdba.Database.CreateConnection())
                {
                    // open connection
                    cn.Open();

                    try
                    {
                        IDataReader dr;
                        // This overload creates the command and discovers its parameters inside
                        // the call. A value-count mismatch or an execution error therefore lands
                        // in the catch below, since there is no separate catch around the reader.
                        dr = wdba.Database.ExecuteReader(spSelByUserType, IdUserType);

                        collection = new DataTable();
                        try
                        {
                            collection.Load(dr);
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
                    finally
                    { }
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }

            return collection;
        }

        /// <summary>
        /// Returns the environments assigned to one user.
        /// </summary>
        public DataTable SelectUserEnvironment(string xUserId)
        {
            DataTable collection = null;

            try
            {
                using (DbConnection cn = wdba.Database.CreateConnection())
                {
                    // open connection
                    cn.Open();

                    try
                    {
                        DbCommand cmd;
                        IDataReader dr;
                        cmd = wdba.Database.GetStoredProcCommand(spSelectByUserEnvironment, xUserId);
                        try
                        {
                            dr = wdba.Database.ExecuteReader(cmd);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }

                        // serializo los datos
                        collection = new DataTable();
                        try
                        {
                            collection.Load(dr);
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
                    finally
                    { }
                    // end finally
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }

            return collection;
        }

        /// <summary>
        /// Lists the active environment-company rows. The procedure is called without values.
        /// </summary>
        public DataTable SelectEnvironmentsForUser()
        {
            DataTable collection = null;

            try
            {
                using (DbConnection cn = wdba.Database.CreateConnection())
                {
                    // open connection
                    cn.Open();

                    try
                    {
                        DbCommand cmd;
                        IDataReader dr;
                        cmd = wdba.Database.GetStoredProcCommand(spSelectEnvironmentsForUser);
                        try
                        {
                            dr = wdba.Database.ExecuteReader(cmd);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }

                        // serializo los datos
                        collection = new DataTable();
                        try
                        {
                            collection.Load(dr);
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
                    finally
                    { }
                    // end finally
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }

            return collection;
        }

        /// <summary>
        /// Writes one log entry and returns its Id output as a string. Returns null, with the error
        /// in Result, on failure.
        /// </summary>
        public string InsertLog(string UserlogTypeName, string keyWords, string Description, string paramsLog, string url, DateTime accessDate, string areaName, string controllerName, string actionName, string idUser, string userName, string logHash)
        {
            string id = null;
            using (DbConnection cn = wdba.Database.CreateConnection())
            {
                try
                {
                    // open connection
                    cn.Open();

                    // Sixteen values in the procedure's order, which differs from the method's.
                    // paramsLog comes first, then two DBNulls, then type, area, controller,
                    // action, user id, user name, keywords, description, url, access date and
                    // hash, followed by two more DBNulls.
                    DbCommand cmd = wdba.Database.GetStoredProcCommand(spUserLogInsertOne, paramsLog, System.DBNull.Value, System.DBNull.Value, UserlogTypeName, areaName, controllerName, actionName, idUser, userName, keyWords, Description, url, accessDate, logHash, System.DBNull.Value, System.DBNull.Value);

                    // The inner catch covers execution and reading Id. The outer catch covers
                    // failures in Open and in building the command. Both return null.
                    try
                    {
                        wdba.Database.ExecuteNonQuery(cmd);
                        id = wdba.Database.GetParameterValue(cmd, "Id").ToString();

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
                { }
                // end finally
            }

            return id;
        }

        /// <summary>
        /// Lists all log entries. The procedure's single parameter is sent as DBNull.
        /// </summary>
        public DataTable SelectAllUserLog()
        {
            DataTable collection = null;
            try
            {
                using (DbConnection cn = wdba.Database.CreateConnection())
                {
                    // open connection
                    cn.Open();

                    try
                    {
                        DbCommand cmd;
                        IDataReader dr;

                        cmd = wdba.Database.GetStoredProcCommand(selectAllUserLog, System.DBNull.Value);

                        try
                        {
                            dr = wdba.Database.ExecuteReader(cmd);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }

                        // serializo los datos
                        collection = new DataTable();
                        try
                        {
                            collection.Load(dr);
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
                    finally
                    { }
                    // end finally
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }

            return collection;
        }

        /// <summary>
        /// Fetches one page of log entries for a paged table request. draw, Start, length, orderdir
        /// and search are passed through unchanged, and only orderColumn is converted.
        /// </summary>
        public DataTable SelectAllUserLog_Paginado(int draw, int Start, int length, string orderdir, string orderColumn, string search)
        {
            DataTable collection = null;
            try
            {
                using (DbConnection cn = wdba.Database.CreateConnection())
                {
                    // open connection
                    cn.Open();

                    try
                    {
                        DbCommand cmd;
                        IDataReader dr;
                        // int.Parse turns orderColumn into a number, so "2" becomes 2. A null or
                        // non-numeric value throws before the command is built, and the middle
                        // catch then returns null with that exception in Result. The seventh value
                        // is DBNull.
                        cmd = wdba.Database.GetStoredProcCommand(spUserLogSelectAllPaginate, draw, Start, length, orderdir, int.Parse(orderColumn), search, System.DBNull.Value);                        
                        try
                        {
                            dr = wdba.Database.ExecuteReader(cmd);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }                        
                        collection = new DataTable();
                        try
                        {
                            collection.Load(dr);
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
                    finally
                    { }
                    // end finally
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }
            return collection;
        }

        /// <summary>
        /// Returns the log entry whose id is Id, loaded into a DataTable.
        /// </summary>
        public DataTable SelectUserLog(string Id)
        {
            DataTable collection = null;
            try
            {
                using (DbConnection cn = wdba.Database.CreateConnection())
                {
                    // open connection
                    cn.Open();

                    try
                    {
                        DbCommand cmd;
                        IDataReader dr;

                        cmd = wdba.Database.GetStoredProcCommand(spUserLogSelectOne, Id);

                        try
                        {
                            dr = wdba.Database.ExecuteReader(cmd);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }

                        // serializo los datos
                        collection = new DataTable();
                        try
                        {
                            collection.Load(dr);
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
                    finally
                    { }
                    // end finally
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }

            // Null on every failure path above. Otherwise the loaded table, which may have no rows
            // when no entry has that id.
            return collection;
        }
        #endregion Insert, Update, Delete

    }
}
