/*
 * Tests the AspNetRoles and Group data classes against the test database. It covers role and group
 * rounds of insert, read, update and delete, the links between groups and roles in
 * core_rolesgroup, and writes the database refuses. Update, delete and link calls return nothing
 * that is checked, so each step is judged by Result.Exception being null and by direct SQL counts.
 * Names and ids get a readable prefix and a fresh unique part, so parallel tests do not share
 * rows.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace MIROLIX.Core.DataAccess.Tests
{
    public class RolesGroupTests
    {
        /// <summary>
        /// Gives, for example, role- followed by 12 hex characters.
        /// </summary>
        private static string Unique(string prefix)
        {
            return prefix + "-" + Db.Unique();
        }

        /// <summary>
        /// Matches a row only when both Id and Name agree.
        /// </summary>
        private static bool Has(DataTable table, string id, string name)
        {
            return table.Rows.Cast<DataRow>().Any(r => (string)r["Id"] == id && (string)r["Name"] == name);
        }

        [Fact]
        public void RoleInsertSelectUpdateDelete()
        {
            AspNetRoles roles = new AspNetRoles();
            string name = Unique("role");
            // InsertOne takes just the name and returns the new id.
            string id = roles.InsertOne(name);
            Assert.Null(roles.Result.Exception);
            Assert.Equal(name, Db.Scalar("SELECT Name FROM AspNetRoles WHERE Id = @p0", id));

            Assert.True(Has(roles.SelectById(id), id, name));
            Assert.True(Has(roles.SelectByName(name), id, name));
            Assert.True(Has(roles.SelectAll(), id, name));
            Assert.True(Has(roles.SelectAllFormatExcel(), id, name));

            roles.Update(id, name + "-x");
            Assert.Null(roles.Result.Exception);
            Assert.Equal(name + "-x", Db.Scalar("SELECT Name FROM AspNetRoles WHERE Id = @p0", id));

            roles.DeleteOne(id);
            Assert.Null(roles.Result.Exception);
            Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM AspNetRoles WHERE Id = @p0", id));
        }

        [Fact]
        public void GroupInsertSelectSearchUpdateDelete()
        {
            Group group = new Group();
            string name = Unique("group");
            DateTime created = new DateTime(2026, 3, 4, 5, 6, 7);
            // The third argument is the update time; it is null here and reads back as DBNull.
            string id = group.InsertOne(name, created, null);
            Assert.Null(group.Result.Exception);
            Assert.Equal(name, Db.Scalar("SELECT Name FROM core_group WHERE Id = @p0", id));

            DataRow row = group.SelectOne(id).Rows.Cast<DataRow>().Single();
            Assert.Equal(created, row["CreatedAt"]);
            Assert.Equal(DBNull.Value, row["UpdatedAt"]);
            Assert.True(Has(group.SelectAll(), id, name));
            Assert.True(Has(group.SelectAllFormatExcel(), id, name));

            // Null filters are ignored; a part of the name and the day of creation find the group,
            // a day it was not updated on does not.
            Assert.True(Has(group.Search(null, name.Substring(3), created.Date, null), id, name));
            // The group's own id matches, yet the row is not found, so the filters are combined
            // and the update-day filter alone rules it out.
            Assert.Equal(0, group.Search(id, null, null, created).Rows.Count);

            DateTime updated = new DateTime(2026, 5, 6, 7, 8, 9);
            // Sets Name and UpdatedAt; CreatedAt must stay as it was inserted.
            group.UpdateOne(id, name + "-x", updated);
            Assert.Null(group.Result.Exception);
            Assert.Equal(name + "-x", Db.Scalar("SELECT Name FROM core_group WHERE Id = @p0", id));
            Assert.Equal(updated, Db.Scalar("SELECT UpdatedAt FROM core_group WHERE Id = @p0", id));
            Assert.Equal(created, Db.Scalar("SELECT CreatedAt FROM core_group WHERE Id = @p0", id));

            group.DeleteOne(id);
            Assert.Null(group.Result.Exception);
            Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM core_group WHERE Id = @p0", id));
        }

        [Fact]
        public void GroupWithTwoPermissionsLosesOneThenAll()
        {
            Group group = new Group();
            // The group and both role ids are made up and never inserted, so the links are stored
            // without those rows.
            string idGroup = Unique("g");
            string role1 = Unique("r1"), role2 = Unique("r2");
            DateTime created = new DateTime(2026, 7, 8, 9, 10, 11);
            const string count = "SELECT COUNT(*) FROM core_rolesgroup WHERE IdGroup = @p0 AND IdRole = @p1";

            group.AssociatePermissionForGroup(role1, idGroup, created, null);
            Assert.Null(group.Result.Exception);
            // The second link gets an update time as well; only the first link's CreatedAt is
            // checked.
            group.AssociatePermissionForGroup(role2, idGroup, created, created);
            Assert.Equal(created, Db.Scalar("SELECT CreatedAt FROM core_rolesgroup WHERE IdGroup = @p0 AND IdRole = @p1", idGroup, role1));
            Assert.Equal(1L, Db.Scalar(count, idGroup, role2));

            // Removes the one link for role1 and leaves role2 linked.
            group.DessasociateOnePermissionForGroup(role1, idGroup);
            Assert.Null(group.Result.Exception);
            Assert.Equal(0L, Db.Scalar(count, idGroup, role1));
            Assert.Equal(1L, Db.Scalar(count, idGroup, role2));

            group.AssociatePermissionForGroup(role1, idGroup, created, null);
            // Removes every link of the group, including role1, which was re-added just before.
            group.DessasociatePermissionForGroup(idGroup);
            Assert.Null(group.Result.Exception);
            Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM core_rolesgroup WHERE IdGroup = @p0", idGroup));
        }

        [Fact]
        public void WritesTheDatabaseRefusesGiveNullOrNothingWithTheException()
        {
            // Names are NOT NULL, and a role is linked to a group once.
            AspNetRoles roles = new AspNetRoles();
            Assert.Null(roles.InsertOne(null));
            Assert.NotNull(roles.Result.Exception);

            Group group = new Group();
            // A null name stores nothing, returns null and keeps the exception.
            Assert.Null(group.InsertOne(null, DateTime.Now, null));
            Assert.NotNull(group.Result.Exception);

            string idGroup = Unique("g"), idRole = Unique("r");
            DateTime created = new DateTime(2026, 1, 1);
            group.AssociatePermissionForGroup(idRole, idGroup, created, null);
            Assert.Null(group.Result.Exception);
            // Linking the same role to the same group again is refused.
            group.AssociatePermissionForGroup(idRole, idGroup, created, null);
            Assert.NotNull(group.Result.Exception);
            // Clears the one link the first call made.
            Db.Execute("DELETE FROM core_rolesgroup WHERE IdGroup = @p0", idGroup);
        }
    }
}
