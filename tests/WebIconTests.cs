/*
 * Runs the WebIcon data class through one full cycle against the core_webicon table. Each step is
 * checked with direct SQL or a read back. A second test checks that an unknown id gives null and
 * records the error in Result.
 */
using System;
using System.Data;
using System.Linq;
using MIROLIX.Core.Entities;
using Xunit;

namespace MIROLIX.Core.DataAccess.Tests
{
    public class WebIconTests
    {
        [Fact]
        public void InsertSelectUpdateListDelete()
        {
            WebIcon webIcon = new WebIcon();
            DateTime created = new DateTime(2026, 1, 2, 3, 4, 5);
            // InsertOne returns the icon with its new Id filled in.
            CoreWebIcon icon = webIcon.InsertOne(new CoreWebIcon { WebIcon = "fa-star", Name = "Star", CreatedRecord = created, UserRecord = "u1" });
            Assert.Null(webIcon.Result.Exception);
            Assert.True(icon.Id > 0);
            Assert.Equal("Star", Db.Scalar("SELECT Name FROM core_webicon WHERE Id = @p0", icon.Id));

            CoreWebIcon read = webIcon.SelectOne(icon.Id);
            Assert.Equal("fa-star", read.WebIcon);
            Assert.Equal(created, read.CreatedRecord);
            // UpdatedRecord stays null after an insert.
            Assert.Null(read.UpdatedRecord);

            read.Name = "Big star";
            read.LastUserRecord = "u2";
            // UpdateOne returns true, and the new Name and LastUserRecord can be read from the
            // table.
            Assert.True(webIcon.UpdateOne(read));
            Assert.Equal("Big star", Db.Scalar("SELECT Name FROM core_webicon WHERE Id = @p0", icon.Id));
            Assert.Equal("u2", Db.Scalar("SELECT LastUserRecord FROM core_webicon WHERE Id = @p0", icon.Id));

            DataTable all = webIcon.SelectAll();
            Assert.Contains(all.Rows.Cast<DataRow>(), r => Convert.ToInt32(r["Id"]) == icon.Id && (string)r["Name"] == "Big star");

            // DeleteOne returns true, and the row is gone.
            Assert.True(webIcon.DeleteOne(icon.Id));
            Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM core_webicon WHERE Id = @p0", icon.Id));
        }

        [Fact]
        public void SelectOneOfUnknownIdGivesNullWithTheException()
        {
            WebIcon webIcon = new WebIcon();
            // An id of -1 matches no row, so SelectOne returns null and Result holds an
            // InvalidOperationException.
            Assert.Null(webIcon.SelectOne(-1));
            Assert.IsType<InvalidOperationException>(webIcon.Result.Exception);
        }
    }
}
