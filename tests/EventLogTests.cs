/*
 * Checks the event log data class against the live test database: rows are built by NewRow,
 * written through EventLog.Insert, and read back both through the class's own selects and through
 * direct SQL in Db. After each call a test reads log.Result.Exception, which stays null on
 * success; a failed Insert returns null and leaves its exception there. Each test tags its rows
 * with a fresh value, and tests that write rows delete them by that tag in finally.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace MIROLIX.Core.DataAccess.Tests
{
    public class EventLogTests
    {
        /// <summary>
        /// Whole-second time used for all three dates, so the values read back compare equal.
        /// </summary>
        private static readonly DateTime First = new DateTime(2026, 3, 4, 5, 6, 7);

        /// <summary>
        /// Builds a detached row in a table of its own. Id and IdLog start empty for Insert to
        /// fill, and times becomes TimesNumber, the key the paging test sorts on.
        /// </summary>
        private static DataRow NewRow(string source, string hash, int times)
        {
            DataTable table = new DataTable();
            table.Columns.Add("Id", typeof(string));
            table.Columns.Add("IdLog", typeof(long));
            foreach (string name in new[] { "EventlogTypeName", "ProcessName", "ServerName", "IdUser", "UserName", "Source", "KeyWords", "StackTrace", "Description", "XmlDescription", "EventHash" })
                table.Columns.Add(name, typeof(string));
            table.Columns.Add("FirstEvent", typeof(DateTime));
            table.Columns.Add("LastEvent", typeof(DateTime));
            table.Columns.Add("dt_created", typeof(DateTime));
            table.Columns.Add("TimesNumber", typeof(int));
            DataRow row = table.NewRow();
            row["EventlogTypeName"] = "Error";
            row["ProcessName"] = "w3wp";
            row["ServerName"] = "srv1";
            row["IdUser"] = "u1";
            row["UserName"] = "ana";
            row["Source"] = source;
            row["KeyWords"] = "login";
            row["StackTrace"] = "at X.Y()";
            row["Description"] = "Timeout " + hash;
            row["XmlDescription"] = "<e/>";
            row["EventHash"] = hash;
            row["FirstEvent"] = First;
            row["LastEvent"] = First;
            row["dt_created"] = First;
            row["TimesNumber"] = times;
            return row;
        }

        private static string Tag()
        {
            return "ev" + Db.Unique();
        }

        [Fact]
        public void InsertedEntryIsFoundByIdByIdLogByHashAndInTheList()
        {
            string tag = Tag();
            try
            {
                EventLog log = new EventLog();
                DataRow row = NewRow(tag, tag + "h", 1);
                // Insert returns the very row it was given, with Id and IdLog written into it.
                Assert.Same(row, log.Insert(row));
                Assert.Null(log.Result.Exception);
                string id = (string)row["Id"];
                long idLog = (long)row["IdLog"];
                Assert.Equal(tag, Db.Scalar("SELECT Source FROM tb_core_eventlog WHERE Id = @p0 AND IdLog = @p1", id, idLog));

                DataTable byId = log.Select(id);
                Assert.Equal(idLog, Convert.ToInt64(byId.Rows.Cast<DataRow>().Single()["IdLog"]));
                DataTable byIdLog = log.Select(idLog);
                Assert.Equal(id, byIdLog.Rows.Cast<DataRow>().Single()["Id"]);
                Assert.Equal(First, byIdLog.Rows[0]["FirstEvent"]);
                DataTable byHash = log.SelectByHash(tag + "h");
                Assert.Equal(id, byHash.Rows.Cast<DataRow>().Single()["Id"]);
                // Other tests' rows share this list, so only presence is checked.
                Assert.Contains(log.SelectAll().Rows.Cast<DataRow>(), r => (string)r["Id"] == id);
                Assert.Null(log.Result.Exception);
            }
            finally
            {
                Db.Execute("DELETE FROM tb_core_eventlog WHERE Source = @p0", tag);
            }
        }

        [Fact]
        public void PageIsSearchedOrderedAndCut()
        {
            string tag = Tag();
            try
            {
                EventLog log = new EventLog();
                // Inserted out of order, each with its own hash of tag plus count.
                foreach (int times in new[] { 2, 3, 1 })
                    log.Insert(NewRow(tag, tag + times, times));
                // Source is other plus the same unique part, so the tag with its ev prefix occurs
                // nowhere in this row, and it must stay out of both pages.
                log.Insert(NewRow("other" + tag.Substring(2), "x", 9));

                // Sorted desc, the tagged rows are 3, 2, 1; skipping 1 and taking 2 leaves 2, 1,
                // so the second and third arguments act as offset and page size.
                DataTable page = log.SelectAll_Paginado(1, 1, 2, "desc", "TimesNumber", tag);
                Assert.Null(log.Result.Exception);
                Assert.Equal(new[] { 2, 1 }, page.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["TimesNumber"])));

                page = log.SelectAll_Paginado(1, 0, 10, "asc", "TimesNumber", tag);
                Assert.Equal(new[] { 1, 2, 3 }, page.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["TimesNumber"])));
            }
            finally
            {
                Db.Execute("DELETE FROM tb_core_eventlog WHERE Source IN (@p0, @p1)", tag, "other" + tag.Substring(2));
            }
        }

        [Fact]
        public void LastEventIsUpdated()
        {
            string tag = Tag();
            try
            {
                EventLog log = new EventLog();
                long idLog = (long)log.Insert(NewRow(tag, tag, 1))["IdLog"];
                DateTime last = new DateTime(2026, 5, 6, 7, 8, 9);
                // Only LastEvent should change; FirstEvent keeps what Insert wrote.
                log.UpdateLastEvent(idLog, last);
                Assert.Null(log.Result.Exception);
                Assert.Equal(last, Db.Scalar("SELECT LastEvent FROM tb_core_eventlog WHERE IdLog = @p0", idLog));
                Assert.Equal(First, Db.Scalar("SELECT FirstEvent FROM tb_core_eventlog WHERE IdLog = @p0", idLog));
            }
            finally
            {
                Db.Execute("DELETE FROM tb_core_eventlog WHERE Source = @p0", tag);
            }
        }

        [Fact]
        public void RowWithoutAColumnGivesNullWithTheExceptionAndInsertsNothing()
        {
            string tag = Tag();
            DataRow row = NewRow(tag, tag, 1);
            // Insert then meets a missing column, which DataRow reports with ArgumentException;
            // the COUNT below, read as a long, shows that no row was written.
            row.Table.Columns.Remove("KeyWords");
            EventLog log = new EventLog();
            Assert.Null(log.Insert(row));
            Assert.IsType<ArgumentException>(log.Result.Exception);
            Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM tb_core_eventlog WHERE Source = @p0", tag));
        }
    }
}
