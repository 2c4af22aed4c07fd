/*
 * Tests the Prefix, UserType and EntityType data classes against the test database, checking each
 * write with direct SQL and reading Result.Exception after the calls. Prefix tracks the creating
 * user, the editing user and a disabled flag, while UserType has an enabled flag. Both have a full
 * UpdateOne and a short one that sets the flag. EntityType is only read, so its test row is
 * written and removed with direct SQL.
 */
using System;
using System.Data;
using System.Linq;
using MIROLIX.Core.Entities;
using Xunit;

namespace MIROLIX.Core.DataAccess.Tests
{
    public class PrefixUserTypeTests
    {
        [Fact]
        public void PrefixInsertFindListUpdateDisableDelete()
        {
            Prefix prefix = new Prefix();
            string name = "Dr-" + Db.Unique();
            // No IdPrefix is given, so one is created and returned; IdUserEditor is left unset.
            string id = prefix.InsertOne(new CorePrefix { Name = name, IdUserCreator = "creator", IsDisabled = false }).IdPrefix;
            Assert.Null(prefix.Result.Exception);
            Assert.Equal(name, Db.Scalar("SELECT Name FROM core_prefix WHERE IdPrefix = @p0", id));

            CorePrefix read = prefix.SelectOne(id);
            Assert.Equal("creator", read.IdUserCreator);
            // A new prefix has no editor yet.
            Assert.Null(read.IdUserEditor);
            Assert.False(read.IsDisabled);
            Assert.True(Db.Has(prefix.SelectAll(), "IdPrefix", id));

            read.Name = name + "x";
            read.IdUserEditor = "editor";
            Assert.True(prefix.UpdateOne(read));
            Assert.Equal(name + "x", Db.Scalar("SELECT Name FROM core_prefix WHERE IdPrefix = @p0", id));
            Assert.Equal("editor", Db.Scalar("SELECT IdUserEditor FROM core_prefix WHERE IdPrefix = @p0", id));

            // The short overload sets IsDisabled and the editor in one call; the read that follows
            // checks both.
            Assert.True(prefix.UpdateOne(id, "editor2", true));
            read = prefix.SelectOne(id);
            Assert.True(read.IsDisabled);
            Assert.Equal("editor2", read.IdUserEditor);

            Assert.True(prefix.DeleteOne(id));
            Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM core_prefix WHERE IdPrefix = @p0", id));
        }

        [Fact]
        public void UserTypeInsertFindListEnableUpdateDelete()
        {
            UserType userType = new UserType();
            string name = "Type-" + Db.Unique();
            string id = userType.InsertOne(new CoreUserType { Name = name, IsEnabled = true }).IdUserType;
            Assert.Null(userType.Result.Exception);
            Assert.Equal(name, Db.Scalar("SELECT Name FROM core_usertype WHERE IdUserType = @p0", id));

            CoreUserType read = userType.SelectOne(id);
            Assert.Equal(name, read.Name);
            Assert.True(read.IsEnabled);
            // The Excel listing is matched on Name, not on the id.
            Assert.True(Db.Has(userType.SelectAllFormatExcel(), "Name", name));

            // Disabling keeps the row in SelectAll but removes it from SelectAllEnabled; the full
            // UpdateOne below re-enables it along with the rename.
            Assert.True(userType.UpdateOne(id, false));
            Assert.False(userType.SelectOne(id).IsEnabled);
            Assert.True(Db.Has(userType.SelectAll(), "IdUserType", id));
            Assert.False(Db.Has(userType.SelectAllEnabled(), "IdUserType", id));

            Assert.True(userType.UpdateOne(new CoreUserType { IdUserType = id, Name = name + "x", IsEnabled = true }));
            Assert.Equal(name + "x", Db.Scalar("SELECT Name FROM core_usertype WHERE IdUserType = @p0", id));
            Assert.True(Db.Has(userType.SelectAllEnabled(), "IdUserType", id));

            Assert.True(userType.DeleteOne(id));
            Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM core_usertype WHERE IdUserType = @p0", id));
        }

        [Fact]
        public void EntityTypeSelectAllListsTheTypes()
        {
            string id = "et-" + Db.Unique();
            // Written with direct SQL because EntityType is only read here; finally removes it.
            Db.Execute("INSERT INTO core_entitytype (IdEntityType, Description) VALUES (@p0, @p1)", id, "Cooperative");
            try
            {
                EntityType entityType = new EntityType();
                DataTable all = entityType.SelectAll();
                Assert.Null(entityType.Result.Exception);
                // as string gives null for any row whose id is not a string, and the && keeps the
                // Description cast from running on rows that do not match.
                Assert.Contains(all.Rows.Cast<DataRow>(), r => r["IdEntityType"] as string == id && (string)r["Description"] == "Cooperative");
            }
            finally
            {
                Db.Execute("DELETE FROM core_entitytype WHERE IdEntityType = @p0", id);
            }
        }

        [Fact]
        public void UnknownIdGivesNullWithTheException()
        {
            string unknown = "none-" + Db.Unique();
            Prefix prefix = new Prefix();
            // Unknown ids give null with an InvalidOperationException instead of a throw.
            Assert.Null(prefix.SelectOne(unknown));
            Assert.IsType<InvalidOperationException>(prefix.Result.Exception);

            UserType userType = new UserType();
            Assert.Null(userType.SelectOne(unknown));
            Assert.IsType<InvalidOperationException>(userType.Result.Exception);
        }

        [Fact]
        public void UserTypeInsertKeepsAGivenIdAndFailsOnADuplicate()
        {
            UserType userType = new UserType();
            string id = "id-" + Db.Unique();
            try
            {
                Assert.Equal(id, userType.InsertOne(new CoreUserType { IdUserType = id, Name = "First", IsEnabled = true }).IdUserType);
                // Same id twice: the second insert returns null with the exception set, and the
                // first row keeps its Name.
                Assert.Null(userType.InsertOne(new CoreUserType { IdUserType = id, Name = "Second", IsEnabled = true }));
                Assert.NotNull(userType.Result.Exception);
                Assert.Equal("First", Db.Scalar("SELECT Name FROM core_usertype WHERE IdUserType = @p0", id));
            }
            finally
            {
                Db.Execute("DELETE FROM core_usertype WHERE IdUserType = @p0", id);
            }
        }
    }
}
