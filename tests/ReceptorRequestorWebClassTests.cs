/*
 * Tests the Receptor, Requestor and WebClass data classes against the test database. Receptor and
 * Requestor run through one theory, once per table. Their methods are bound to delegates so the
 * same assertions cover both, and their rows are written by direct SQL. WebClass gets a round of
 * insert, read, update, list and delete, with an id the database assigns.
 */
using System;
using System.Data;
using System.Linq;
using MIROLIX.Core.Entities;
using Xunit;

namespace MIROLIX.Core.DataAccess.Tests
{
    public class ReceptorRequestorWebClassTests
    {
        /// <summary>
        /// Ids of a result table, in the order the rows came back.
        /// </summary>
        private static string[] Ids(DataTable table)
        {
            return table.Rows.Cast<DataRow>().Select(r => (string)r["Id"]).ToArray();
        }

        // Three rows: two of company A (one matching the text), one of company B matching it.
        [Theory]
        [InlineData("core_receptor")]
        [InlineData("core_requestor")]
        public void FilteredByTextAndCompanyAndSelectedById(string table)
        {
            string tag = Db.Unique();
            string companyA = "A-" + tag, companyB = "B-" + tag;
            // The table name comes from InlineData and is joined into the SQL, because parameters
            // carry values, not names.
            string insert = "INSERT INTO " + table + " (Id, IdCompany, Rut, Name) VALUES (@p0, @p1, @p2, @p3)";
            Db.Execute(insert, "1-" + tag, companyA, "11" + tag, "Acme " + tag);
            Db.Execute(insert, "2-" + tag, companyA, "22" + tag, "Other " + tag);
            // Rows 1 and 3 share a name, so only the company argument separates them in the first
            // and third checks.
            Db.Execute(insert, "3-" + tag, companyB, "33" + tag, "Acme " + tag);
            try
            {
                Func<string, string, DataTable> filtered;
                Func<string, DataTable> one;
                Func<Exception> error;
                if (table == "core_receptor")
                {
                    Receptor receptor = new Receptor();
                    // Method groups bound to the delegates; filtered takes the search text first
                    // and the company second.
                    filtered = receptor.SelectAllFiltered;
                    one = receptor.SelectOne;
                    // A lambda, so Result is read when error() runs, after the call it checks.
                    error = () => receptor.Result.Exception;
                }
                else
                {
                    Requestor requestor = new Requestor();
                    filtered = requestor.SelectAllFiltered;
                    one = requestor.SelectOne;
                    error = () => requestor.Result.Exception;
                }

                Assert.Equal(new[] { "1-" + tag }, Ids(filtered("Acme " + tag, companyA)));
                Assert.Null(error());
                // Text 22 plus the tag matches row 2 only by its Rut, so the text filter reaches
                // Rut as well as Name.
                Assert.Equal(new[] { "2-" + tag }, Ids(filtered("22" + tag, companyA)));
                Assert.Equal(new[] { "3-" + tag }, Ids(filtered("Acme " + tag, companyB)));

                DataTable row = one("2-" + tag);
                Assert.Equal("Other " + tag, row.Rows.Cast<DataRow>().Single()["Name"]);
                // An unknown id gives an empty table, not an error.
                Assert.Empty(one("no-such-id").Rows);
                Assert.Null(error());
            }
            finally
            {
                Db.Execute("DELETE FROM " + table + " WHERE IdCompany IN (@p0, @p1)", companyA, companyB);
            }
        }

        [Fact]
        public void WebClassInsertSelectUpdateListDelete()
        {
            string tag = Db.Unique();
            WebClass webClass = new WebClass();
            DateTime created = new DateTime(2026, 1, 2, 3, 4, 5);
            CoreWebClass inserted = webClass.InsertOne(new CoreWebClass { WebClass = "wc-" + tag, Name = "Class " + tag, CreatedRecord = created, UserRecord = "u1" });
            Assert.Null(webClass.Result.Exception);
            // Id is left unset on the new entity and comes back positive, filled from the stored
            // row.
            Assert.True(inserted.Id > 0);
            Assert.Equal("Class " + tag, Db.Scalar("SELECT Name FROM core_webclass WHERE Id = @p0", inserted.Id));

            CoreWebClass read = webClass.SelectOne(inserted.Id);
            Assert.Equal("wc-" + tag, read.WebClass);
            Assert.Equal(created, read.CreatedRecord);
            // A fresh row has no update time.
            Assert.Null(read.UpdatedRecord);

            read.Name = "Class2 " + tag;
            read.LastUserRecord = "u2";
            Assert.True(webClass.UpdateOne(read));
            Assert.Equal("Class2 " + tag, Db.Scalar("SELECT Name FROM core_webclass WHERE Id = @p0", inserted.Id));
            Assert.Equal("u2", Db.Scalar("SELECT LastUserRecord FROM core_webclass WHERE Id = @p0", inserted.Id));

            DataTable all = webClass.SelectAll();
            // Convert.ToInt32 accepts the Id column whatever integer type it is read as.
            Assert.Contains(all.Rows.Cast<DataRow>(), r => Convert.ToInt32(r["Id"]) == inserted.Id && (string)r["Name"] == "Class2 " + tag);

            Assert.True(webClass.DeleteOne(inserted.Id));
            Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM core_webclass WHERE Id = @p0", inserted.Id));
        }

        [Fact]
        public void WebClassSelectOneOfUnknownIdGivesNullWithTheException()
        {
            WebClass webClass = new WebClass();
            // -1 matches no row, which gives null with an InvalidOperationException, unlike the
            // empty table that Receptor and Requestor give.
            Assert.Null(webClass.SelectOne(-1));
            Assert.IsType<InvalidOperationException>(webClass.Result.Exception);
        }
    }
}
