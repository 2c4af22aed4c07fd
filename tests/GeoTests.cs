/*
 * Tests the Country, Region, Province and District data classes against the test database, each by
 * a full round of insert, read, list, update and delete, with every step checked through the class
 * and through direct SQL. Failures show up in Result.Exception rather than as throws. A lookup of
 * an unknown id or code returns null and leaves an InvalidOperationException there. A duplicate
 * insert returns null and leaves the first row as it was. Codes and ids come from Db.Unique, so
 * tests running at once use distinct rows.
 */
using System;
using System.Data;
using System.Linq;
using MIROLIX.Core.Entities;
using Xunit;

namespace MIROLIX.Core.DataAccess.Tests
{
    public class GeoTests
    {
        [Fact]
        public void CountryInsertFindListEnableUpdateDelete()
        {
            Country country = new Country();
            string code = Db.Unique();
            // No IdCountry is given, so InsertOne must create one and hand it back on the returned
            // entity; the next lines check that it is not empty.
            CoreCountry created = country.InsertOne(new CoreCountry { Code = code, Description = "Land " + code, IsEnabled = true });
            Assert.Null(country.Result.Exception);
            string id = created.IdCountry;
            Assert.False(string.IsNullOrEmpty(id));
            Assert.Equal("Land " + code, Db.Scalar("SELECT Description FROM core_country WHERE IdCountry = @p0", id));

            CoreCountry byId = country.SelectOne(id);
            Assert.Equal(code, byId.Code);
            Assert.True(byId.IsEnabled);
            Assert.Equal(id, country.SelectByCode(code).IdCountry);
            Assert.True(Db.Has(country.SelectAllFormatExcel(), "Code", code));

            // The two-argument UpdateOne sets IsEnabled. After disabling, the row stays in
            // SelectAll but drops out of SelectAllEnabled, and the full UpdateOne below brings it
            // back.
            Assert.True(country.UpdateOne(id, false));
            Assert.False(country.SelectOne(id).IsEnabled);
            Assert.True(Db.Has(country.SelectAll(), "IdCountry", id));
            Assert.False(Db.Has(country.SelectAllEnabled(), "IdCountry", id));

            // The entity overload rewrites Description and IsEnabled together, re-enabling the
            // country the step above disabled.
            Assert.True(country.UpdateOne(new CoreCountry { IdCountry = id, Code = code, Description = "Renamed", IsEnabled = true }));
            Assert.Equal("Renamed", Db.Scalar("SELECT Description FROM core_country WHERE IdCountry = @p0", id));
            Assert.True(Db.Has(country.SelectAllEnabled(), "IdCountry", id));

            // DeleteOne reports success as true; the COUNT, read as a long, confirms the row is
            // gone.
            Assert.True(country.DeleteOne(id));
            Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM core_country WHERE IdCountry = @p0", id));
        }

        [Fact]
        public void RegionInsertFindByCountryAndCodeUpdateDelete()
        {
            Region region = new Region();
            // The parent country id is made up from the code and no country row is created for it,
            // so the insert and SelectByCountry are expected to work with an id that exists only
            // on the region row.
            string code = Db.Unique(), idCountry = "c-" + code;
            string id = region.InsertOne(new CoreRegion { IdCountry = idCountry, Code = code, Description = "North" }).IdRegion;
            Assert.Null(region.Result.Exception);
            Assert.Equal("North", Db.Scalar("SELECT Description FROM core_region WHERE IdRegion = @p0", id));

            CoreRegion read = region.SelectOne(id);
            Assert.Equal(idCountry, read.IdCountry);
            Assert.Equal(code, read.Code);
            Assert.Equal(id, region.SelectByCode(code).IdRegion);
            Assert.True(Db.Has(region.SelectByCountry(idCountry), "IdRegion", id));
            Assert.True(Db.Has(region.SelectAll(), "IdRegion", id));
            Assert.True(Db.Has(region.SelectAllFormatExcel(), "Code", code));

            // Edits the entity that was read back, so UpdateOne receives every other field as
            // stored and only Description changes.
            read.Description = "South";
            Assert.True(region.UpdateOne(read));
            Assert.Equal("South", Db.Scalar("SELECT Description FROM core_region WHERE IdRegion = @p0", id));

            Assert.True(region.DeleteOne(id));
            Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM core_region WHERE IdRegion = @p0", id));
        }

        [Fact]
        public void ProvinceInsertFindByRegionUpdateDelete()
        {
            Province province = new Province();
            string code = Db.Unique(), idRegion = "r-" + code;
            // A province carries both parent ids, country and region, each made up from the same
            // code.
            string id = province.InsertOne(new CoreProvince { IdCountry = "c-" + code, IdRegion = idRegion, Code = code, Description = "Hills" }).IdProvince;
            Assert.Null(province.Result.Exception);
            Assert.Equal("Hills", Db.Scalar("SELECT Description FROM core_province WHERE IdProvince = @p0", id));

            CoreProvince read = province.SelectOne(id);
            Assert.Equal("c-" + code, read.IdCountry);
            Assert.Equal(idRegion, read.IdRegion);
            Assert.True(Db.Has(province.SelectByRegion(idRegion), "IdProvince", id));
            Assert.True(Db.Has(province.SelectAll(), "IdProvince", id));
            Assert.True(Db.Has(province.SelectAllFormatExcel(), "Code", code));

            read.Description = "Plains";
            Assert.True(province.UpdateOne(read));
            Assert.Equal("Plains", Db.Scalar("SELECT Description FROM core_province WHERE IdProvince = @p0", id));

            Assert.True(province.DeleteOne(id));
            Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM core_province WHERE IdProvince = @p0", id));
        }

        [Fact]
        public void DistrictInsertFindByRegionAndProvinceUpdateDelete()
        {
            District district = new District();
            string code = Db.Unique(), idRegion = "r-" + code, idProvince = "p-" + code;
            // A district carries all three parent ids and is listed below both by region and by
            // province.
            string id = district.InsertOne(new CoreDistrict { IdProvince = idProvince, IdRegion = idRegion, IdCountry = "c-" + code, Code = code, Description = "Centre" }).IdDistrict;
            Assert.Null(district.Result.Exception);
            Assert.Equal("Centre", Db.Scalar("SELECT Description FROM core_district WHERE IdDistrict = @p0", id));

            CoreDistrict read = district.SelectOne(id);
            Assert.Equal(idProvince, read.IdProvince);
            Assert.Equal(idRegion, read.IdRegion);
            Assert.Equal("c-" + code, read.IdCountry);
            Assert.True(Db.Has(district.SelectByRegion(idRegion), "IdDistrict", id));
            Assert.True(Db.Has(district.SelectByProvincia(idProvince), "IdDistrict", id));
            Assert.True(Db.Has(district.SelectAll(), "IdDistrict", id));
            Assert.True(Db.Has(district.SelectAllFormatExcel(), "Code", code));

            read.Description = "Harbour";
            Assert.True(district.UpdateOne(read));
            Assert.Equal("Harbour", Db.Scalar("SELECT Description FROM core_district WHERE IdDistrict = @p0", id));

            Assert.True(district.DeleteOne(id));
            Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM core_district WHERE IdDistrict = @p0", id));
        }

        [Fact]
        public void UnknownIdOrCodeGivesNullWithTheException()
        {
            // The none- prefix plus a fresh unique part matches no stored id or code, so each
            // lookup must miss; the same value serves as both id and code.
            string unknown = "none-" + Db.Unique();
            Country country = new Country();
            // A miss returns null rather than throwing, and the cause is an
            // InvalidOperationException in Result.Exception, read right after each call.
            Assert.Null(country.SelectOne(unknown));
            Assert.IsType<InvalidOperationException>(country.Result.Exception);
            Assert.Null(country.SelectByCode(unknown));
            Assert.IsType<InvalidOperationException>(country.Result.Exception);

            Region region = new Region();
            Assert.Null(region.SelectOne(unknown));
            Assert.IsType<InvalidOperationException>(region.Result.Exception);
            Assert.Null(region.SelectByCode(unknown));
            Assert.IsType<InvalidOperationException>(region.Result.Exception);

            Province province = new Province();
            Assert.Null(province.SelectOne(unknown));
            Assert.IsType<InvalidOperationException>(province.Result.Exception);

            District district = new District();
            Assert.Null(district.SelectOne(unknown));
            Assert.IsType<InvalidOperationException>(district.Result.Exception);
        }

        [Fact]
        public void InsertKeepsAGivenIdAndFailsOnADuplicate()
        {
            Country country = new Country();
            string id = "id-" + Db.Unique();
            try
            {
                // An IdCountry set by the caller is stored as given instead of a new one; Code is
                // left unset here.
                Assert.Equal(id, country.InsertOne(new CoreCountry { IdCountry = id, Description = "First", IsEnabled = true }).IdCountry);
                Assert.Equal("First", Db.Scalar("SELECT Description FROM core_country WHERE IdCountry = @p0", id));

                // A second insert with the same id is refused: null comes back, the exception is
                // kept, and the first Description is unchanged.
                Assert.Null(country.InsertOne(new CoreCountry { IdCountry = id, Description = "Second", IsEnabled = true }));
                Assert.NotNull(country.Result.Exception);
                Assert.Equal("First", Db.Scalar("SELECT Description FROM core_country WHERE IdCountry = @p0", id));
            }
            finally
            {
                // Deletes by id, whether one row or none was written.
                Db.Execute("DELETE FROM core_country WHERE IdCountry = @p0", id);
            }
        }
    }
}
