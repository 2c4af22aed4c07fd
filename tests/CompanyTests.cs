/*
 * Exercises the Company data-access class on a real database through a full insert, read, update,
 * list and delete cycle, search by name or Rut with the id/text lookup, linking companies to a
 * user, and the failures of an unknown id and a reused key. Each test appends the Db.Unique string
 * to its Rut and Name values and finds its rows by them. Outcomes are checked through Company's
 * readers and Result and through SQL on core_company and core_company_user. The last three tests
 * remove their rows in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MIROLIX.Core.Entities;
using Xunit;

namespace MIROLIX.Core.DataAccess.Tests
{
    public class CompanyTests
    {
        /// <summary>
        /// Has no fractional seconds, so a stored and re-read timestamp can be compared exactly
        /// with Assert.Equal.
        /// </summary>
        private static readonly DateTime Created = new DateTime(2026, 1, 2, 3, 4, 5);

        /// <summary>
        /// Inserts a company with only Rut, Name and the two creation stamps, and fails the test at
        /// once if Result holds an exception.
        /// </summary>
        private static CoreCompany Insert(Company company, string rut, string name)
        {
            CoreCompany created = company.InsertOne(new CoreCompany { Rut = rut, Name = name, CreatedAt = Created, CreatedAtUtc = Created.AddHours(3) });
            Assert.Null(company.Result.Exception);
            return created;
        }

        /// <summary>
        /// Turns one column into strings in row order, so a table can be compared with an expected
        /// array; a DBNull cell becomes an empty string.
        /// </summary>
        private static List<string> Column(DataTable table, string column)
        {
            return table.Rows.Cast<DataRow>().Select(r => r[column].ToString()).ToList();
        }

        [Fact]
        public void InsertSelectUpdateListDelete()
        {
            string tag = Db.Unique();
            Company company = new Company();
            CoreCompany created = company.InsertOne(new CoreCompany { Rut = "76" + tag, Name = "Co " + tag, Address = "Street 1", CreatedAt = Created, CreatedAtUtc = Created.AddHours(3) });
            Assert.Null(company.Result.Exception);
            Assert.False(string.IsNullOrEmpty(created.IdCompany));
            // Fields left unset on the input, such as IdCountry, stay null on the returned
            // company; only IdCompany is asserted to be filled.
            Assert.Null(created.IdCountry);
            Assert.Equal("Co " + tag, Db.Scalar("SELECT Name FROM core_company WHERE IdCompany = @p0", created.IdCompany));

            CoreCompany read = company.SelectOne(created.IdCompany);
            Assert.Equal("76" + tag, read.Rut);
            Assert.Equal("Street 1", read.Address);
            // CreatedAtUtc went in as Created plus three hours and must come back unchanged, which
            // shows it is stored apart from CreatedAt.
            Assert.Equal(Created.AddHours(3), read.CreatedAtUtc);
            Assert.Null(read.UpdatedAt);

            DataTable one = company.SelectdtOne(created.IdCompany);
            Assert.Equal(new[] { "Co " + tag }, Column(one, "Name"));

            read.Name = "Co2 " + tag;
            read.Phone = "555";
            read.UpdatedAt = Created.AddDays(1);
            Assert.True(company.UpdateOne(read));
            Assert.Null(company.Result.Exception);
            Assert.Equal("Co2 " + tag, Db.Scalar("SELECT Name FROM core_company WHERE IdCompany = @p0", created.IdCompany));
            Assert.Equal(Created.AddDays(1), Db.Scalar("SELECT UpdatedAt FROM core_company WHERE IdCompany = @p0", created.IdCompany));

            DataTable all = company.SelectAll();
            Assert.Contains(all.Rows.Cast<DataRow>(), r => (string)r["IdCompany"] == created.IdCompany && (string)r["Phone"] == "555");
            DataTable excel = company.SelectAllFormatExcel();
            Assert.Contains(excel.Rows.Cast<DataRow>(), r => (string)r["Rut"] == "76" + tag && (string)r["Name"] == "Co2 " + tag);

            Assert.True(company.DeleteOne(created.IdCompany));
            // The expected value is 0L, not 0, because COUNT(*) comes back boxed as a long, and a
            // boxed int would not be equal to it.
            Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM core_company WHERE IdCompany = @p0", created.IdCompany));
        }

        [Fact]
        public void SearchByNameOrRutAndSelect2MatchTheText()
        {
            string tag = Db.Unique();
            Company company = new Company();
            CoreCompany alpha = Insert(company, "11" + tag, "Alpha " + tag);
            CoreCompany beta = Insert(company, "22" + tag, "Beta " + tag);
            try
            {
                // Alpha is found by its name and Beta by its Rut, and each search gives exactly
                // that one id.
                Assert.Equal(new[] { alpha.IdCompany }, Column(company.SelectByNameOrRut("Alpha " + tag), "IdCompany"));
                Assert.Equal(new[] { beta.IdCompany }, Column(company.SelectByNameOrRut("22" + tag), "IdCompany"));

                DataTable select2 = company.GetSelect2("Beta " + tag);
                Assert.Equal(new[] { beta.IdCompany }, Column(select2, "id"));
                Assert.Equal(new[] { "Beta " + tag }, Column(select2, "text"));
            }
            finally
            {
                Db.Execute("DELETE FROM core_company WHERE IdCompany IN (@p0, @p1)", alpha.IdCompany, beta.IdCompany);
            }
        }

        [Fact]
        public void UsersAreLinkedFoundAndUnlinked()
        {
            string tag = Db.Unique();
            string userId = "u-" + tag, userName = "user" + tag;
            // The user row is added with plain SQL because the link checks need it by Id and the
            // name lookup needs it by UserName.
            Db.Execute("INSERT INTO AspNetUsers (Id, Email, UserName) VALUES (@p0, @p1, @p2)", userId, userName + "@example.com", userName);
            Company company = new Company();
            CoreCompany alpha = Insert(company, "11" + tag, "Alpha " + tag);
            CoreCompany beta = Insert(company, "22" + tag, "Beta " + tag);
            try
            {
                Assert.True(company.AssociateUser(alpha.IdCompany, userId));
                Assert.True(company.AssociateUser(beta.IdCompany, userId));
                Assert.Equal(2L, Db.Scalar("SELECT COUNT(*) FROM core_company_user WHERE IdUser = @p0", userId));

                List<CoreCompany> mapped = company.SelectByUser(userId).ToList();
                // Both the names and the insert order put Alpha first, so this order check does
                // not show which of the two, if either, sets the order.
                Assert.Equal(new[] { "Alpha " + tag, "Beta " + tag }, mapped.Select(c => c.Name));
                Assert.Equal(alpha.IdCompany, mapped[0].IdCompany);
                Assert.Equal(new[] { alpha.IdCompany, beta.IdCompany }, Column(company.SelectByUserDataTable(userId), "IdCompany"));
                Assert.Equal(new[] { alpha.IdCompany, beta.IdCompany }, Column(company.SelectByUserNameDataTable(userName), "IdCompany"));

                // A link that already exists breaks the link table's key.
                Assert.False(company.AssociateUser(alpha.IdCompany, userId));
                Assert.NotNull(company.Result.Exception);

                Assert.True(company.DisassociateUser(alpha.IdCompany, userId));
                Assert.Equal(new[] { beta.IdCompany }, company.SelectByUser(userId).Select(c => c.IdCompany));

                // Its return value is not asserted; success is judged by Result and by the link
                // count dropping to zero.
                company.DisassociateByCompany(beta.IdCompany);
                Assert.Null(company.Result.Exception);
                Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM core_company_user WHERE IdUser = @p0", userId));
            }
            finally
            {
                // Links go before the companies and the user, so no core_company_user row is left
                // naming a deleted row.
                Db.Execute("DELETE FROM core_company_user WHERE IdUser = @p0", userId);
                Db.Execute("DELETE FROM core_company WHERE IdCompany IN (@p0, @p1)", alpha.IdCompany, beta.IdCompany);
                Db.Execute("DELETE FROM AspNetUsers WHERE Id = @p0", userId);
            }
        }

        [Fact]
        public void UnknownIdAndDuplicateIdGiveNullWithTheException()
        {
            Company company = new Company();
            // An unknown id gives null with an InvalidOperationException in Result, whereas
            // Contributor.SelectOne returns an empty table with no exception.
            Assert.Null(company.SelectOne("no-such-company"));
            Assert.IsType<InvalidOperationException>(company.Result.Exception);

            string tag = Db.Unique();
            CoreCompany created = Insert(company, "33" + tag, "Gamma " + tag);
            try
            {
                // Reusing Gamma's IdCompany makes the insert return null with an exception, and
                // the check below shows that Gamma's row still holds its own name.
                Assert.Null(company.InsertOne(new CoreCompany { IdCompany = created.IdCompany, Rut = "44" + tag, Name = "Delta " + tag, CreatedAt = Created, CreatedAtUtc = Created }));
                Assert.NotNull(company.Result.Exception);
                Assert.Equal("Gamma " + tag, Db.Scalar("SELECT Name FROM core_company WHERE IdCompany = @p0", created.IdCompany));
            }
            finally
            {
                Db.Execute("DELETE FROM core_company WHERE IdCompany = @p0", created.IdCompany);
            }
        }
    }
}
