/*
 * Exercises the Contributor and Entity data-access classes on a real database, running one insert,
 * read, lookup, update, list and delete cycle for each, plus Entity's failure on an unknown id.
 * The two classes answer differently. Contributor's SelectOne, SelectByContributorCode and
 * FindSelect2 return DataTables, and an unknown id gives an empty table. Entity's SelectOne
 * returns a CoreEntity, and an unknown id gives null with an exception in Result.
 */
using System;
using System.Data;
using System.Linq;
using MIROLIX.Core.Entities;
using Xunit;

namespace MIROLIX.Core.DataAccess.Tests
{
    public class ContributorEntityTests
    {
        private static readonly DateTime Created = new DateTime(2026, 1, 2, 3, 4, 5);

        [Fact]
        public void ContributorInsertSelectFindUpdateDelete()
        {
            string tag = Db.Unique();
            Contributor contributor = new Contributor();
            CoreContributor created = contributor.InsertOne(new CoreContributor { ContributorCode = "C" + tag, Name = "Contrib " + tag, ResolutionDate = Created, CreatedAt = Created, CreatedAtUtc = Created });
            Assert.Null(contributor.Result.Exception);
            // IdContributor was left at 0 on the input, so a value above zero shows that InsertOne
            // wrote a key back.
            Assert.True(created.IdContributor > 0);
            Assert.Equal("Contrib " + tag, Db.Scalar("SELECT Name FROM core_contributor WHERE IdContributor = @p0", created.IdContributor));

            DataTable one = contributor.SelectOne(created.IdContributor);
            Assert.Equal("C" + tag, one.Rows.Cast<DataRow>().Single()["ContributorCode"]);
            Assert.Equal(Created, one.Rows[0]["ResolutionDate"]);
            // Email was never set, so its cell holds DBNull.Value rather than null.
            Assert.Equal(DBNull.Value, one.Rows[0]["Email"]);

            DataTable byCode = contributor.SelectByContributorCode("C" + tag);
            // Convert.ToInt32 accepts the id whatever integer type the column is boxed as, which a
            // direct comparison with the int key would not.
            Assert.Equal(created.IdContributor, Convert.ToInt32(byCode.Rows.Cast<DataRow>().Single()["IdContributor"]));

            // FindSelect2 plays the part that GetSelect2 plays for Company and Entity, with the
            // same id and text columns; text is the name.
            DataTable found = contributor.FindSelect2("Contrib " + tag);
            Assert.Equal(created.IdContributor, Convert.ToInt32(found.Rows.Cast<DataRow>().Single()["id"]));
            Assert.Equal("Contrib " + tag, found.Rows[0]["text"]);

            created.Email = "c@example.com";
            created.UpdatedAt = Created.AddDays(1);
            // The object returned by InsertOne is updated directly, without reading the row back
            // first.
            Assert.True(contributor.UpdateOne(created));
            Assert.Equal("c@example.com", Db.Scalar("SELECT Email FROM core_contributor WHERE IdContributor = @p0", created.IdContributor));
            Assert.Equal(Created.AddDays(1), Db.Scalar("SELECT UpdatedAt FROM core_contributor WHERE IdContributor = @p0", created.IdContributor));

            DataTable all = contributor.SelectAll();
            Assert.Contains(all.Rows.Cast<DataRow>(), r => Convert.ToInt32(r["IdContributor"]) == created.IdContributor && (string)r["Email"] == "c@example.com");

            Assert.True(contributor.DeleteOne(created.IdContributor));
            Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM core_contributor WHERE IdContributor = @p0", created.IdContributor));
            // An id with no row gives an empty table, not an error.
            Assert.Empty(contributor.SelectOne(created.IdContributor).Rows);
            // The empty select leaves no exception in Result, unlike an unknown id in
            // Entity.SelectOne.
            Assert.Null(contributor.Result.Exception);
        }

        [Fact]
        public void EntityInsertSelectFindUpdateDelete()
        {
            string tag = Db.Unique();
            Entity entity = new Entity();
            // IdEntity is left unset and filled by the insert; CoreEntity has no creation stamps,
            // so EffectiveDateStart is the only date given.
            CoreEntity created = entity.InsertOne(new CoreEntity
            {
                BranchOfficeName = "Main", RutBranchOffice = "77" + tag, EffectiveDateStart = Created,
                BusinessName = "Org " + tag, Alias = "Alias " + tag, Address = "Street 2", IdCoreDistrict = "d1",
                Personality = "legal", Nacionality = "CL", IdUserCreator = "u1"
            });
            Assert.Null(entity.Result.Exception);
            Assert.False(string.IsNullOrEmpty(created.IdEntity));
            Assert.Equal("Org " + tag, Db.Scalar("SELECT BusinessName FROM core_entity WHERE IdEntity = @p0", created.IdEntity));

            CoreEntity read = entity.SelectOne(created.IdEntity);
            Assert.Equal("77" + tag, read.RutBranchOffice);
            Assert.Equal(Created, read.EffectiveDateStart);
            // EffectiveDateEnd was not given, so it reads back null until the update below sets it
            // one year after Created.
            Assert.Null(read.EffectiveDateEnd);
            Assert.Equal("d1", read.IdCoreDistrict);

            DataTable select2 = entity.GetSelect2("Alias " + tag);
            // The id is compared as it is, since IdEntity is a string, unlike the integer
            // contributor key.
            Assert.Equal(created.IdEntity, select2.Rows.Cast<DataRow>().Single()["id"]);
            Assert.Equal("Org " + tag, select2.Rows[0]["text"]);

            read.BusinessName = "Org2 " + tag;
            read.EffectiveDateEnd = Created.AddYears(1);
            Assert.True(entity.UpdateOne(read));
            Assert.Equal("Org2 " + tag, Db.Scalar("SELECT BusinessName FROM core_entity WHERE IdEntity = @p0", created.IdEntity));
            Assert.Equal(Created.AddYears(1), Db.Scalar("SELECT EffectiveDateEnd FROM core_entity WHERE IdEntity = @p0", created.IdEntity));

            DataTable all = entity.SelectAll();
            Assert.Contains(all.Rows.Cast<DataRow>(), r => (string)r["IdEntity"] == created.IdEntity && (string)r["BusinessName"] == "Org2 " + tag);

            Assert.True(entity.DeleteOne(created.IdEntity));
            Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM core_entity WHERE IdEntity = @p0", created.IdEntity));
        }

        [Fact]
        public void EntitySelectOneOfUnknownIdGivesNullWithTheException()
        {
            Entity entity = new Entity();
            Assert.Null(entity.SelectOne("no-such-entity"));
            Assert.IsType<InvalidOperationException>(entity.Result.Exception);
        }
    }
}
