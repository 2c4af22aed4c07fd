/*
 * Runs the Users data class against a live database, covering user profiles in core_usersdata and
 * their accounts in AspNetUsers, plus company, group, role, environment and log tables. Each test
 * makes its own ids and values from Db.Unique, inserts what it needs through Users or direct SQL,
 * and checks results through Users reads and direct SQL. A finally block removes everything the
 * test made. Users methods report failure through Result.Exception together with a null, false or
 * empty return instead of throwing. The tests check Result right after the call they care about,
 * because each later call replaces it.
 */
using System;
using System.Data;
using System.Linq;
using MIROLIX.Core.Entities;
using Xunit;

namespace MIROLIX.Core.DataAccess.Tests
{
    public class UsersTests
    {
        /// <summary>
        /// The mail address, Rut and IdUserType are built from u, so lookups by mail or user type
        /// find only this user. IdUser is left unset for InserOne to fill.
        /// </summary>
        private static CoreUsersData NewUser(string u)
        {
            return new CoreUsersData { MailAddress = u + "@mail.cl", PhoneNumber = "+56 1", Rut = "11-" + u, Name = "Ana",
                MidleName = "María", LastName = "Soto", Address = "Calle 1", IdUserType = "type-" + u, IsEnabled = true, ImageProfile = "img.png" };
        }

        /// <summary>
        /// For each id, the profile row is deleted before the account row.
        /// </summary>
        private static void DeleteUsers(params string[] ids)
        {
            foreach (string id in ids)
            {
                Db.Execute("DELETE FROM core_usersdata WHERE IdUser = @p0", id);
                Db.Execute("DELETE FROM AspNetUsers WHERE Id = @p0", id);
            }
        }

        [Fact]
        public void ProfileInsertedReadUpdatedDisabledAndDeleted()
        {
            Users users = new Users();
            string u = Db.Unique();
            // InserOne returns the profile with IdUser filled in. The asserts below show the
            // password is stored in PasswordHash exactly as given, and the mail address becomes
            // the account's UserName.
            CoreUsersData user = users.InserOne(NewUser(u), "secret-" + u);
            Assert.Null(users.Result.Exception);
            try
            {
                Assert.False(string.IsNullOrEmpty(user.IdUser));
                Assert.Equal("secret-" + u, Db.Scalar("SELECT PasswordHash FROM AspNetUsers WHERE Id = @p0", user.IdUser));
                Assert.Equal(u + "@mail.cl", Db.Scalar("SELECT UserName FROM AspNetUsers WHERE Id = @p0", user.IdUser));

                CoreUsersData read = users.SelectOneEntity(user.IdUser);
                Assert.Equal("María", read.MidleName);
                Assert.Equal("+56 1", read.PhoneNumber);
                Assert.Equal("type-" + u, read.IdUserType);
                Assert.True(read.IsEnabled);
                Assert.Equal("Calle 1", users.SelectOne(user.IdUser).Rows[0]["Address"]);
                Assert.Equal("11-" + u, users.SelectToCreateDocument(user.IdUser).Rows[0]["Rut"]);

                read.Name = "Beatriz";
                read.PhoneNumber = "+56 2";
                // SecurityStamp and EmailConfirmed are set by direct SQL before UpdateOne. The
                // asserts then show that UpdateOne rewrites Name and PhoneNumber but leaves these
                // columns and PasswordHash as they were.
                Db.Execute("UPDATE AspNetUsers SET EmailConfirmed = 1, SecurityStamp = 'stamp' WHERE Id = @p0", user.IdUser);
                Assert.True(users.UpdateOne(read));
                Assert.Equal("stamp", Db.Scalar("SELECT SecurityStamp FROM AspNetUsers WHERE Id = @p0", user.IdUser));
                Assert.Equal(true, Db.Scalar("SELECT EmailConfirmed FROM AspNetUsers WHERE Id = @p0", user.IdUser));
                read = users.SelectOneEntity(user.IdUser);
                Assert.Equal("Beatriz", read.Name);
                Assert.Equal("+56 2", read.PhoneNumber);
                Assert.Equal("secret-" + u, Db.Scalar("SELECT PasswordHash FROM AspNetUsers WHERE Id = @p0", user.IdUser));

                // ChangeStatus returns the id it changed and sets IsEnabled to the value given.
                Assert.Equal(user.IdUser, users.ChangeStatus(user.IdUser, false));
                Assert.False(users.SelectOneEntity(user.IdUser).IsEnabled);

                // DeleteAccount returns nothing, so success shows only as a null Result.Exception.
                // The counts below show it removes both the account row and the profile row.
                users.DeleteAccount(user.IdUser);
                Assert.Null(users.Result.Exception);
                Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM AspNetUsers WHERE Id = @p0", user.IdUser));
                Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM core_usersdata WHERE IdUser = @p0", user.IdUser));
            }
            finally { DeleteUsers(user.IdUser); }
        }

        [Fact]
        public void FailuresGiveNullOrFalseWithTheException()
        {
            Users users = new Users();
            // An unknown id gives null, and Result holds an InvalidOperationException.
            Assert.Null(users.SelectOneEntity("no-such-user-" + Db.Unique()));
            Assert.IsType<InvalidOperationException>(users.Result.Exception);

            string u = Db.Unique();
            CoreUsersData user = users.InserOne(NewUser(u), "pw");
            try
            {
                // A copy of the same user with the same IdUser cannot be inserted again. InserOne
                // returns null and records the exception.
                CoreUsersData twin = NewUser(u);
                twin.IdUser = user.IdUser;
                Assert.Null(users.InserOne(twin, "pw"));
                Assert.NotNull(users.Result.Exception);

                // The account's UserName is the mail address, which may not be missing.
                twin.MailAddress = null;
                Assert.False(users.UpdateOne(twin));
                Assert.NotNull(users.Result.Exception);
                // The failed UpdateOne leaves the account's Email as it was.
                Assert.Equal(u + "@mail.cl", Db.Scalar("SELECT Email FROM AspNetUsers WHERE Id = @p0", user.IdUser));
            }
            finally { DeleteUsers(user.IdUser); }
        }

        [Fact]
        public void ListsAndLookupsFindTheUser()
        {
            Users users = new Users();
            // The company id exists only in the core_company_user row inserted below, and that row
            // links only the active user.
            string u = Db.Unique(), company = "company-" + u;
            CoreUsersData active = users.InserOne(NewUser(u), "pw");
            // Prefixing u with "x" gives this user the mail "x…@mail.cl" and the type "type-x…".
            // As a result, the lookups by "type-" + u and by u + "@mail.cl" return the active user
            // alone.
            CoreUsersData disabled = NewUser("x" + u);
            disabled.IsEnabled = false;
            disabled = users.InserOne(disabled, "pw");
            Db.Execute("INSERT INTO core_company_user (IdCompany, IdUser) VALUES (@p0, @p1)", company, active.IdUser);
            try
            {
                // SelectTodos lists accounts under an Id column. The Excel-shaped list uses
                // UserName as its key column.
                Assert.True(Db.Has(users.SelectTodos(), "Id", active.IdUser));
                Assert.True(Db.Has(users.SelectAllFormatExcel(), "UserName", u + "@mail.cl"));
                // SelectAllActive leaves out the user whose IsEnabled is false.
                DataTable enabled = users.SelectAllActive();
                Assert.True(Db.Has(enabled, "Id", active.IdUser));
                Assert.False(Db.Has(enabled, "Id", disabled.IdUser));
                Assert.Equal(active.IdUser, users.SelectByUserType("type-" + u).Rows.Cast<DataRow>().Single()["Id"]);
                Assert.Equal(active.IdUser, users.SelectByEmail(u + "@mail.cl").Rows.Cast<DataRow>().Single()["Id"]);
                Assert.Equal(active.IdUser, users.SelectByUserName(u + "@mail.cl").Rows.Cast<DataRow>().Single()["Id"]);

                // The two DataTable lookups and the entity lookup by company each find exactly the
                // one linked user. SelectUserByCompanyDataTable also carries the profile's Name.
                Assert.Equal(active.IdUser, users.SelectByCompanyDataTable(company).Rows.Cast<DataRow>().Single()["Id"]);
                Assert.Equal("Ana", users.SelectUserByCompanyDataTable(company).Rows.Cast<DataRow>().Single()["Name"]);
                AspNetUsers member = users.SelectByCompany(company).Single();
                Assert.Null(users.Result.Exception);
                Assert.Equal(active.IdUser, member.Id);
                Assert.Equal(u + "@mail.cl", member.Email);
            }
            finally
            {
                Db.Execute("DELETE FROM core_company_user WHERE IdCompany = @p0", company);
                DeleteUsers(active.IdUser, disabled.IdUser);
            }
        }

        [Fact]
        public void AccountsInsertedByEachFormEditedAndPasswordRecovered()
        {
            Users users = new Users();
            string u = Db.Unique();
            // update_UserAccount creates a new account and returns its id. Its arguments are the
            // user name, name, password, mail, observation and phone. Insert_UserAccount2 takes
            // the same arguments with a code after the name.
            string first = users.update_UserAccount("first-" + u, "Ana", "pw1", u + "@one.cl", "note 1", "+56 3");
            Assert.Null(users.Result.Exception);
            string second = users.Insert_UserAccount2("second-" + u, "Bea", "CODE-" + u, "pw2", u + "@two.cl", "note 2", "+56 4");
            Assert.Null(users.Result.Exception);
            try
            {
                Assert.Equal("first-" + u, Db.Scalar("SELECT UserName FROM AspNetUsers WHERE Id = @p0", first));
                Assert.Equal("pw1", Db.Scalar("SELECT PasswordHash FROM AspNetUsers WHERE Id = @p0", first));
                Assert.Equal("note 1", users.SelectOne(first).Rows[0]["Observation"]);
                Assert.Equal("+56 4", Db.Scalar("SELECT PhoneNumber FROM AspNetUsers WHERE Id = @p0", second));
                Assert.Equal("CODE-" + u, users.SelectOne(second).Rows[0]["Code"]);

                // The eight-argument EditAccount takes the mail, two passwords (equal here), the
                // name, the phone, the observation, the account id and a TeamViewer id. It
                // rewrites all of them, and the new password goes into PasswordHash as given.
                users.EditAccount(u + "@uno.cl", "pw3", "pw3", "Ana Edit", "+56 5", "note 3", first, "tv-" + u);
                Assert.Null(users.Result.Exception);
                DataRow row = users.SelectOne(first).Rows[0];
                Assert.Equal(u + "@uno.cl", row["Email"]);
                Assert.Equal("Ana Edit", row["Name"]);
                Assert.Equal("+56 5", row["PhoneNumber"]);
                Assert.Equal("tv-" + u, row["TeamViewerId"]);
                Assert.Equal("pw3", Db.Scalar("SELECT PasswordHash FROM AspNetUsers WHERE Id = @p0", first));

                // The nine-argument form adds a Rut after the name. The Rut and observation are
                // then read back from SelectOne.
                users.EditAccount(u + "@dos.cl", "pw4", "pw4", "Bea Edit", "22-" + u, "+56 6", "note 4", second, "tv2");
                Assert.Null(users.Result.Exception);
                row = users.SelectOne(second).Rows[0];
                Assert.Equal("22-" + u, row["Rut"]);
                Assert.Equal("note 4", row["Observation"]);

                // passwordRecovery looks up the account by mail, sets its PasswordHash, and
                // returns that account's id. The other account keeps "pw3".
                Assert.Equal(second, users.passwordRecovery(u + "@dos.cl", "recovered"));
                Assert.Equal("recovered", Db.Scalar("SELECT PasswordHash FROM AspNetUsers WHERE Id = @p0", second));
                Assert.Equal("pw3", Db.Scalar("SELECT PasswordHash FROM AspNetUsers WHERE Id = @p0", first));
                // An unknown mail changes nothing and gives back an empty id.
                Assert.Equal("", users.passwordRecovery("nobody-" + u + "@mail.cl", "x"));
                Assert.Null(users.Result.Exception);
            }
            finally { DeleteUsers(first, second); }
        }

        [Fact]
        public void UserPutInAGroupWithItsRolesAndTakenOut()
        {
            Users users = new Users();
            // Every id and name is built from u, so the group, company and two roles belong to
            // this test alone.
            string u = Db.Unique(), group = "group-" + u, company = "company-" + u, roleA = "roleA-" + u, roleB = "roleB-" + u;
            CoreUsersData user = users.InserOne(NewUser(u), "pw");
            // The group and the two roles linked to it through core_rolesgroup are inserted by
            // direct SQL, since Users only reads them.
            Db.Execute("INSERT INTO core_group (Id, Name, CreatedAt) VALUES (@p0, @p1, NOW())", group, "Group " + u);
            foreach (string role in new[] { roleA, roleB })
            {
                Db.Execute("INSERT INTO AspNetRoles (Id, Name) VALUES (@p0, @p1)", role, "Name " + role);
                Db.Execute("INSERT INTO core_rolesgroup (IdRole, IdGroup, CreatedAt) VALUES (@p0, @p1, NOW())", role, group);
            }
            try
            {
                // Each returned row carries IdRole and RoleName. The test expects roleA before
                // roleB.
                DataTable roles = users.SelectRolesGroupByGroup(group);
                Assert.Equal(new[] { "Name " + roleA, "Name " + roleB }, roles.Rows.Cast<DataRow>().Select(r => (string)r["RoleName"]));

                // Insert_UsersGroup stores the membership with the given CreatedAt and company.
                // The membership row below returns that timestamp unchanged.
                users.Insert_UsersGroup(user.IdUser, group, new DateTime(2026, 3, 4, 5, 6, 7), company);
                Assert.Null(users.Result.Exception);
                // One Insert_RolesUsers call is made per role of the group, which is how the user
                // gets the group's roles. SelectUserPermission then returns two rows.
                foreach (DataRow role in roles.Rows)
                    users.Insert_RolesUsers(user.IdUser, (string)role["IdRole"], group, company);
                Assert.Null(users.Result.Exception);

                Assert.Equal(2, users.SelectUserPermission(user.IdUser).Rows.Count);
                Assert.True(Db.Has(users.SelectUserPermissionByUserName(u + "@mail.cl"), "RoleName", "Name " + roleB));
                DataRow membership = users.SelectUserGroupByUserId(user.IdUser).Rows.Cast<DataRow>().Single();
                Assert.Equal("Group " + u, membership["GroupName"]);
                Assert.Equal(new DateTime(2026, 3, 4, 5, 6, 7), membership["CreatedAt"]);
                Assert.Equal(company, users.SelectUserGroup(user.IdUser, group).Rows.Cast<DataRow>().Single()["IdCompany"]);
                // Asking for a group the user is not in gives an empty table.
                Assert.Empty(users.SelectUserGroup(user.IdUser, "other-" + u).Rows.Cast<DataRow>());
                Assert.Equal(user.IdUser, users.SelectByGroupName("Group " + u).Rows.Cast<DataRow>().Single()["Id"]);

                // DeleteByPermission takes the role, the user and the company and removes only
                // that role, so roleB is the one row left.
                users.DeleteByPermission(roleA, user.IdUser, company);
                Assert.Equal(roleB, users.SelectUserPermission(user.IdUser).Rows.Cast<DataRow>().Single()["RoleId"]);

                // DeleteByUserAndGroup removes both the membership and the user's roles, as the
                // two zero counts below show.
                users.DeleteByUserAndGroup(group, user.IdUser, company);
                Assert.Null(users.Result.Exception);
                Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM core_usersgroup WHERE IdUser = @p0", user.IdUser));
                Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM AspNetUserRoles WHERE UserId = @p0", user.IdUser));

                users.Insert_UsersGroup(user.IdUser, group, DateTime.Now, company);
                users.Insert_RolesUsers(user.IdUser, roleA, group, company);
                // DeleteAllPermissionsOnUser clears only core_usersgroup and leaves the
                // AspNetUserRoles row, so the count is 1. DeleteAllPermissionsAspNetUsers is
                // needed to clear the roles.
                users.DeleteAllPermissionsOnUser(user.IdUser);
                Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM core_usersgroup WHERE IdUser = @p0", user.IdUser));
                Assert.Equal(1L, Db.Scalar("SELECT COUNT(*) FROM AspNetUserRoles WHERE UserId = @p0", user.IdUser));
                users.DeleteAllPermissionsAspNetUsers(user.IdUser);
                Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM AspNetUserRoles WHERE UserId = @p0", user.IdUser));
            }
            finally
            {
                // The cleanup removes memberships and user roles before the group links, roles,
                // group and users they point to.
                Db.Execute("DELETE FROM core_usersgroup WHERE IdUser = @p0", user.IdUser);
                Db.Execute("DELETE FROM AspNetUserRoles WHERE UserId = @p0", user.IdUser);
                Db.Execute("DELETE FROM core_rolesgroup WHERE IdGroup = @p0", group);
                Db.Execute("DELETE FROM AspNetRoles WHERE Id IN (@p0, @p1)", roleA, roleB);
                Db.Execute("DELETE FROM core_group WHERE Id = @p0", group);
                DeleteUsers(user.IdUser);
            }
        }

        [Fact]
        public void EnvironmentLinkedAndUnlinked()
        {
            Users users = new Users();
            // No account is created for this user id, yet linking it to an environment still
            // succeeds.
            string u = Db.Unique(), user = "user-" + u, active = "env-" + u, inactive = "off-" + u;
            // The two environments share a company. One is active and one is not.
            Db.Execute("INSERT INTO core_environment (Id, IdCompany, Name, IsActive) VALUES (@p0, @p1, @p2, 1), (@p3, @p1, @p4, 0)",
                active, "company-" + u, "Production " + u, inactive, "Old " + u);
            try
            {
                // SelectEnvironmentsForUser takes no user and lists only active environments.
                DataTable all = users.SelectEnvironmentsForUser();
                Assert.True(Db.Has(all, "Id", active));
                Assert.False(Db.Has(all, "Id", inactive));

                users.Insert_UserEnvironment(user, active);
                Assert.Null(users.Result.Exception);
                Assert.Equal("Production " + u, users.SelectUserEnvironment(user).Rows.Cast<DataRow>().Single()["Name"]);
                // A failure of a method that returns nothing shows only in Result.
                users.Insert_UserEnvironment(user, active);
                Assert.NotNull(users.Result.Exception);

                // After the link is deleted, SelectUserEnvironment returns no rows for this user.
                users.DeleteUserEnvironment(user, active);
                Assert.Null(users.Result.Exception);
                Assert.Empty(users.SelectUserEnvironment(user).Rows.Cast<DataRow>());
            }
            finally
            {
                Db.Execute("DELETE FROM core_userenvironment WHERE IdUser = @p0", user);
                Db.Execute("DELETE FROM core_environment WHERE Id IN (@p0, @p1)", active, inactive);
            }
        }

        [Fact]
        public void LogLinesInsertedReadAndPaged()
        {
            Users users = new Users();
            string u = Db.Unique();
            // Holds the three ids returned by InsertLog, used for the single read and the page
            // order checks.
            string[] ids = new string[3];
            try
            {
                for (int i = 0; i < 3; i++)
                {
                    ids[i] = users.InsertLog("Access", "key-" + u, "line " + i, "{\"i\":" + i + "}", "/home/" + i,
                        new DateTime(2026, 5, 3 - i), "Admin", "Users", "Index", "user-" + u, "ana", "hash-" + i);
                    Assert.Null(users.Result.Exception);
                }

                DataRow line = users.SelectUserLog(ids[1]).Rows.Cast<DataRow>().Single();
                Assert.Equal("line 1", line["Description"]);
                Assert.Equal("{\"i\":1}", line["ParamsLog"]);
                Assert.Equal("Users", line["ControllerName"]);
                Assert.Equal(new DateTime(2026, 5, 2), line["AccessDate"]);
                Assert.Equal("hash-1", line["LogHash"]);
                // SelectAllUserLog carries Id as a number, so the string id is parsed before
                // comparing.
                Assert.True(Db.Has(users.SelectAllUserLog(), "Id", long.Parse(ids[2])));

                // Column 0 is Id, column 1 AccessDate (which falls as the Id rises).
                DataTable page = users.SelectAllUserLog_Paginado(1, 0, 2, "desc", "0", "key-" + u);
                // The first page starts at 0 with length 2 and is sorted by Id descending, giving
                // ids[2] and ids[1]. The next page starts at 2 and holds only ids[0].
                Assert.Equal(new[] { ids[2], ids[1] }, page.Rows.Cast<DataRow>().Select(r => r["Id"].ToString()));
                page = users.SelectAllUserLog_Paginado(2, 2, 2, "desc", "0", "key-" + u);
                Assert.Equal(new[] { ids[0] }, page.Rows.Cast<DataRow>().Select(r => r["Id"].ToString()));
                // Sorting ascending on column "1", AccessDate, puts the earliest line first:
                // ids[2], ids[1], ids[0].
                page = users.SelectAllUserLog_Paginado(3, 0, 3, "asc", "1", "key-" + u);
                Assert.Equal(new[] { ids[2], ids[1], ids[0] }, page.Rows.Cast<DataRow>().Select(r => r["Id"].ToString()));

                // The sort column must be a number. "Id" gives null, and Result holds a
                // FormatException.
                Assert.Null(users.SelectAllUserLog_Paginado(4, 0, 2, "asc", "Id", "key-" + u));
                Assert.IsType<FormatException>(users.Result.Exception);
            }
            finally
            {
                // The log lines are removed by the shared keyword, since their ids may not all
                // have been collected.
                Db.Execute("DELETE FROM core_userlog WHERE KeyWords = @p0", "key-" + u);
            }
        }
    }
}
