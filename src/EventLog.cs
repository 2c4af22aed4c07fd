/*
 * Reads and writes event-log entries through stored procedures, with one procedure name per
 * operation held in the constants below. Every public method follows the same shape: it creates
 * and opens a connection, builds a stored-procedure command from positional values, executes it,
 * and for reads loads the reader into a new DataTable. No exception leaves a method. Three nested
 * catch blocks each store the error in the inherited Result as a FluxResult tagged "EventLog" and
 * then return null or just return, while success overwrites Result with an error-free FluxResult.
 * Callers therefore have to check Result after every call, because a null return is the only other
 * sign of failure.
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
    /// Result and the wdba accessor come from CommonDataAccess. Each call replaces Result, so it
    /// only ever describes the most recent operation on this instance.
    /// </summary>
    public class EventLog : CommonDataAccess
    {
        #region Const
        private const string tbName = "tb_core_eventlog";
        /// <summary>
        /// The database matches these procedure names exactly as written. Each method refers to its
        /// procedure only through these constants, so a renamed procedure means changing only the
        /// constant.
        /// </summary>
        private const string spSelAll = "sp_ui_tb_core_eventlog_selall";
        private const string spSelAllPaginado = "sp_ui_tb_core_eventlog_selall_Paginado";
        private const string spDelete = "sp_ui_tb_core_eventlog_delete";
        private const string spInsert = "sp_ui_tb_core_eventlog_insert";
        private const string spUpdate = "sp_ui_tb_core_eventlog_update";
        /// <summary>
        /// Used by UpdateLastEvent, which sends only an IdLog and a timestamp rather than a whole
        /// row.
        /// </summary>
        private const string spUpdate_LastEvent = "sp_ui_tb_core_eventlog_lastevent_update";
        private const string spSelectId = "sp_ui_tb_core_eventlog_id_select";
        private const string spSelectIdLog = "sp_ui_tb_core_eventlog_idlog_select";
        private const string spSelectEventHash = "sp_ui_tb_core_eventlog_eventhash_select";

        #endregion

        /// <summary>
        /// Holds the namespace-qualified type name, for example MIROLIX.Core.DataAccess.EventLog.
        /// Because it comes from GetType(), a derived class gets its own name. The methods below
        /// tag their results with the literal "EventLog" instead.
        /// </summary>
        protected string className;

        #region Constructors

        /// <summary>
        /// The base class receives the connection name CoreConnection; the wdba accessor used by
        /// every method is inherited from that base.
        /// </summary>
        public EventLog() : base("CoreConnection")
        {
            className = String.Format("{0}.{1}", GetType().Namespace, GetType().Name);
        }
        #endregion Constructors

        #region Select

        /// <summary>
        /// SelectAll_Paginado
        /// </summary>
        /// <param name="draw"></param>
        /// <param name="Start"></param>
        /// <param name="length"></param>
        /// <param name="orderdir"></param>
        /// <param name="orderColumn"></param>
        /// <param name="search"></param>
        /// <returns></returns>
        public DataTable SelectAll_Paginado(Int32 draw, Int32 Start, Int32 length, string orderdir, string orderColumn, string search)
        {
            // Stays null until the procedure has run and been loaded. Only the success path
            // reaches the final return with a filled table.
            DataTable dt = null;
            try
            {
                // The using block disposes the connection on every exit, including the early
                // returns from the catch blocks.
                using (DbConnection cnn = wdba.Database.CreateConnection())
                {
                    try
                    {
                        // A failure to open, such as an unreachable server, falls to the middle
                        // catch and returns null.
                        cnn.Open();
                        DbCommand cmd;
                        IDataReader dr;

                        try
                        {
                            // Values bind to the procedure's parameters by position, so this order
                            // must match the procedure's parameter list. The trailing DBNull.Value
                            // fills the output slot, whose value is never read back here.
                            cmd = wdba.Database.GetStoredProcCommand(spSelAllPaginado,
                                draw,
                                Start,
                                length,
                                orderdir,
                                orderColumn,
                                search, DBNull.Value); //OUT

                            // The reader stays open until the finally below closes it after Load.
                            dr = wdba.Database.ExecuteReader(cmd);
                        }
                        catch (Exception ex)
                        {
                            // Errors while building or executing the command return here, before
                            // any DataTable exists.
                            Result = new FluxResult("EventLog", ex);
                            return null;
                        }

                        // A procedure that returns no rows yields an empty table rather than null,
                        // so a null return from this method always means a failure.
                        dt = new DataTable();
                        try
                        {
                            // Load takes its columns from the reader's schema, so the table's
                            // shape follows whatever the procedure returns.
                            dt.Load(dr);
                        }
                        finally
                        {
                            // Close runs whether or not Load succeeds.
                            dr.Close();
                        }

                        // Success replaces any error left in Result by an earlier call.
                        Result = new FluxResult("EventLog");
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult("EventLog", ex);
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                // The outer catch covers CreateConnection and any failure while the using block
                // disposes the connection.
                Result = new FluxResult("EventLog", ex);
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
                            // Only the output slot is passed, because this procedure takes no
                            // input values.
                            cmd = wdba.Database.GetStoredProcCommand(spSelAll,
                                DBNull.Value); //OUT

                            dr = wdba.Database.ExecuteReader(cmd);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult("EventLog", ex);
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

                        Result = new FluxResult("EventLog");
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult("EventLog", ex);
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult("EventLog", ex);
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Select
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public DataTable Select(string Id)
        {
            // Overload resolution picks this version for string arguments. Select("7") reads by
            // Id, while Select(7) converts the int to long and goes to the IdLog overload below.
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
                            cmd = wdba.Database.GetStoredProcCommand(spSelectId,
                                 Id,
                                DBNull.Value); //OUT

                            dr = wdba.Database.ExecuteReader(cmd);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult("EventLog", ex);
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

                        Result = new FluxResult("EventLog");
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult("EventLog", ex);
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult("EventLog", ex);
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Select IdLog
        /// </summary>
        /// <param name="IdLog"></param>
        /// <returns></returns>
        public DataTable Select(long IdLog)
        {
            // Keyed by the numeric IdLog, which Insert reads back from the procedure's IdLog
            // output, rather than by the string Id.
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
                            // Same two-slot call as the Id overload; only the procedure name and
                            // the value's type differ.
                            cmd = wdba.Database.GetStoredProcCommand(spSelectIdLog,
                                 IdLog,
                                DBNull.Value); //OUT

                            dr = wdba.Database.ExecuteReader(cmd);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult("EventLog", ex);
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

                        Result = new FluxResult("EventLog");
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult("EventLog", ex);
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult("EventLog", ex);
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Select EventHash
        /// </summary>
        /// <param name="EventHash"></param>
        /// <returns></returns>
        public DataTable SelectByHash(string EventHash)
        {
            // Looks an entry up by the EventHash value, which Insert takes from the row's
            // EventHash column.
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
                            cmd = wdba.Database.GetStoredProcCommand(spSelectEventHash,
                                 EventHash,
                                DBNull.Value); //OUT

                            dr = wdba.Database.ExecuteReader(cmd);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult("EventLog", ex);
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

                        Result = new FluxResult("EventLog");
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult("EventLog", ex);
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult("EventLog", ex);
                return null;
            }
            return dt;
        }

        #endregion Select

        #region Insert

        /// <summary>
        /// Insert
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        public virtual DataRow Insert(DataRow dr)
        {
            // Set to the caller's own row after the procedure runs, not to a copy of it.
            DataRow ndr = null;
            try
            {
                using (DbConnection cnn = wdba.Database.CreateConnection())
                {
                    try
                    {
                        cnn.Open();
                        // The row must contain every column named here, or the indexer throws and
                        // the catch returns null before anything is sent. The two leading and two
                        // trailing DBNull.Value entries fill slots that carry no input value, and
                        // the last one is marked as an output.
                        DbCommand cmd = wdba.Database.GetStoredProcCommand(spInsert,
                                            DBNull.Value,
                                            DBNull.Value,
                                            dr["EventlogTypeName"],
                                            dr["ProcessName"],
                                            dr["ServerName"],
                                            dr["IdUser"],
                                            dr["UserName"],
                                            dr["Source"],
                                            dr["KeyWords"],
                                            dr["StackTrace"],
                                            dr["FirstEvent"],
                                            dr["LastEvent"],
                                            dr["TimesNumber"],
                                            dr["Description"],
                                            dr["XmlDescription"],
                                            dr["EventHash"],
                                            dr["dt_created"],
                                            DBNull.Value,
                                            DBNull.Value);     //OUT
                        // ExecuteNonQuery fills the output parameters that the two
                        // GetParameterValue calls below read by name.
                        wdba.Database.ExecuteNonQuery(cmd);

                        // ndr is the same object as dr, so the caller's row is changed in place
                        // and the new Id and IdLog show through both references.
                        ndr = dr;

                        // The row's table needs Id and IdLog columns that accept these values. If
                        // it lacks them, the exception is caught, Result records it and null is
                        // returned, even though the procedure has already run.
                        ndr["Id"] = wdba.Database.GetParameterValue(cmd, "Id");
                        ndr["IdLog"] = wdba.Database.GetParameterValue(cmd, "IdLog");

                        Result = new FluxResult("EventLog");

                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult("EventLog", ex);
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult("EventLog", ex);
                return null;
            }
            return ndr;
        }

        #endregion Insert

        #region Update


        /// <summary>
        /// Update
        /// </summary>
        public void UpdateLastEvent(long IdLog, DateTime lastEvent)
        {
            // Returns nothing, so success or failure shows only in Result. For example,
            // UpdateLastEvent(12, DateTime.Now) passes 12 and the timestamp positionally, followed
            // by the output slot.
            try
            {
                using (DbConnection cnn = wdba.Database.CreateConnection())
                {
                    try
                    {
                        cnn.Open();                        

                        // The order IdLog, lastEvent, output slot must follow the procedure's
                        // parameter order.
                        DbCommand cmd = wdba.Database.GetStoredProcCommand(spUpdate_LastEvent,
                                                        IdLog,
                                                        lastEvent,
                                                        DBNull.Value);     //OUT

                        wdba.Database.ExecuteNonQuery(cmd);                        

                        Result = new FluxResult("EventLog");
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult("EventLog", ex);
                        return;
                    }
                }
            }

            catch (Exception ex)
            {
                // Catches failures from CreateConnection or from disposing the connection.
                Result = new FluxResult("EventLog", ex);
            }
        }
        #endregion Update
    }
}
