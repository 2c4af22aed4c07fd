/*
 * Runs the SiteMap data class against a live database and checks each result twice, once through
 * SiteMap's own reads and once through direct SQL on core_sitemapnode and
 * core_sitemapnode_relation. Each test gets a fresh value from Tag and uses it as the area of
 * every node it builds with Node. A finally block passes that value to Clean, so rows are removed
 * even when an assertion fails. SiteMap methods do not throw on failure. The tests read
 * siteMap.Result.Exception after a call to see whether it worked.
 */
using System;
using System.Data;
using System.Linq;
using MIROLIX.Core.Entities;
using Xunit;

namespace MIROLIX.Core.DataAccess.Tests
{
    public class SiteMapTests
    {
        /// <summary>
        /// A fixed timestamp, so a node's CreatedAt can be compared exactly after it has been
        /// written and read back.
        /// </summary>
        private static readonly DateTime Created = new DateTime(2026, 2, 3, 4, 5, 6);

        /// <summary>
        /// Only key, title, area and action vary. The url is "/" plus the action, so action "About"
        /// gives "/About". The controller is always "Home", which GetSubNodesTitle is later queried
        /// with. A null key makes InsertOne generate one and return it.
        /// </summary>
        private static CoreSiteMapNode Node(string key, string title, string site, string action)
        {
            return new CoreSiteMapNode
            {
                key = key, order = 2, title = title, url = "/" + action, area = site, controller = "Home",
                action = action, clickable = true, metarobotsvalueid = 3, CreatedAt = Created
            };
        }

        /// <summary>
        /// Relation rows are deleted first because they are found through the area of their parent
        /// node. Once the nodes are gone, the subquery would match nothing and the relation rows
        /// would stay behind.
        /// </summary>
        private static void Clean(string tag)
        {
            Db.Execute("DELETE FROM core_sitemapnode_relation WHERE ParentNodeId IN (SELECT `key` FROM core_sitemapnode WHERE area = @p0)", tag);
            Db.Execute("DELETE FROM core_sitemapnode WHERE area = @p0", tag);
        }

        /// <summary>
        /// The value is both the area and the prefix of every explicit key, so keys such as tag +
        /// "p" do not clash between tests. It also means Clean's area filter catches every node a
        /// test made.
        /// </summary>
        private static string Tag()
        {
            return "sm" + Db.Unique();
        }

        [Fact]
        public void InsertedNodesAreFoundByKeyAsEntityAndInTheLists()
        {
            string tag = Tag();
            try
            {
                SiteMap siteMap = new SiteMap();
                // InsertOne returns the key it stored. When a key is supplied, that same key comes
                // back.
                Assert.Equal(tag + "k", siteMap.InsertOne(Node(tag + "k", "Home", tag, "Index"), null));
                // With a null key, the returned key is the generated one. The SQL below proves a
                // row with that key and this area holds the title "About".
                string generated = siteMap.InsertOne(Node(null, "About", tag, "About"), null);
                Assert.Null(siteMap.Result.Exception);
                Assert.Equal("About", Db.Scalar("SELECT title FROM core_sitemapnode WHERE `key` = @p0 AND area = @p1", generated, tag));

                Assert.Equal("Home", siteMap.SelectOne(tag + "k").Rows.Cast<DataRow>().Single()["title"]);
                CoreSiteMapNode entity = siteMap.SelectOneEntity(generated);
                Assert.Null(siteMap.Result.Exception);
                // Seven fields are compared at once as arrays. UpdatedAt stays null because Node
                // never sets it.
                Assert.Equal(new object[] { generated, "About", "/About", true, 3, Created, null },
                    new object[] { entity.key, entity.title, entity.url, entity.clickable, entity.metarobotsvalueid, entity.CreatedAt, entity.UpdatedAt });

                // SelectAll returns nodes of every area, so the count is limited to this test's
                // area, which must hold exactly the two inserted nodes.
                Assert.Equal(2, siteMap.SelectAll().Rows.Cast<DataRow>().Count(r => r["area"] as string == tag));
                // The Excel-shaped table names its key column "Key", not "key".
                Assert.Contains(siteMap.SelectAllFormatExcel().Rows.Cast<DataRow>(), r => (string)r["Key"] == generated);
                Assert.Null(siteMap.Result.Exception);
            }
            finally
            {
                Clean(tag);
            }
        }

        [Fact]
        public void RelatedChildGivesTheSubNodeTitlesAndItsParent()
        {
            string tag = Tag();
            try
            {
                SiteMap siteMap = new SiteMap();
                siteMap.InsertOne(Node(tag + "p", "Parent", tag, "Index"), null);
                siteMap.InsertOne(Node(tag + "c", "Child", tag, "List"), null);
                // InsertOneRelation takes the parent key first and the child key second, and
                // returns true when the row is stored.
                Assert.True(siteMap.InsertOneRelation(tag + "p", tag + "c"));
                Assert.Equal(1L, Db.Scalar("SELECT COUNT(*) FROM core_sitemapnode_relation WHERE ParentNodeId = @p0 AND ChildNodeId = @p1", tag + "p", tag + "c"));

                // The lookup goes by area, controller and the parent's action "Index" and returns
                // the child's title. The child's own action "List" gives no rows because it has no
                // children.
                DataTable titles = siteMap.GetSubNodesTitle(tag, "Home", "Index");
                Assert.Equal("Child", titles.Rows.Cast<DataRow>().Single()["title"]);
                Assert.Empty(siteMap.GetSubNodesTitle(tag, "Home", "List").Rows);

                // Given the child's key, Is_Node_Parent returns its relation row, whose
                // ParentNodeId is the parent. A top node gives an empty table.
                Assert.Equal(tag + "p", siteMap.Is_Node_Parent(tag + "c").Rows.Cast<DataRow>().Single()["ParentNodeId"]);
                Assert.Empty(siteMap.Is_Node_Parent(tag + "p").Rows);
                Assert.Null(siteMap.Result.Exception);
            }
            finally
            {
                Clean(tag);
            }
        }

        [Fact]
        public void NodeIsUpdatedThenDeletedWithItsRelation()
        {
            string tag = Tag();
            try
            {
                SiteMap siteMap = new SiteMap();
                siteMap.InsertOne(Node(tag + "p", "Parent", tag, "Index"), null);
                siteMap.InsertOne(Node(tag + "c", "Child", tag, "List"), null);
                siteMap.InsertOneRelation(tag + "p", tag + "c");

                // The entity is read back before editing, so UpdateOne writes the stored values
                // for every field the test does not change.
                CoreSiteMapNode child = siteMap.SelectOneEntity(tag + "c");
                child.title = "Renamed";
                child.UpdatedAt = new DateTime(2026, 4, 5, 6, 7, 8);
                // The second argument is the parent key tag + "p". UpdateOne returns true on
                // success.
                Assert.True(siteMap.UpdateOne(child, tag + "p"));
                Assert.Equal("Renamed", Db.Scalar("SELECT title FROM core_sitemapnode WHERE `key` = @p0", tag + "c"));
                Assert.Equal(child.UpdatedAt, Db.Scalar("SELECT UpdatedAt FROM core_sitemapnode WHERE `key` = @p0", tag + "c"));

                // DeleteOne returns the string "0" here. It also removes the node's relation row
                // as a child and leaves the parent node in place.
                Assert.Equal("0", siteMap.DeleteOne(tag + "c"));
                Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM core_sitemapnode WHERE `key` = @p0", tag + "c"));
                Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM core_sitemapnode_relation WHERE ChildNodeId = @p0", tag + "c"));
                Assert.Equal(1L, Db.Scalar("SELECT COUNT(*) FROM core_sitemapnode WHERE `key` = @p0", tag + "p"));
            }
            finally
            {
                Clean(tag);
            }
        }

        [Fact]
        public void UnknownKeyGivesNullAndAnExistingKeyIsNotInsertedTwice()
        {
            string tag = Tag();
            try
            {
                SiteMap siteMap = new SiteMap();
                // An unknown key gives null, and Result holds an InvalidOperationException.
                Assert.Null(siteMap.SelectOneEntity(tag));
                Assert.IsType<InvalidOperationException>(siteMap.Result.Exception);

                siteMap.InsertOne(Node(tag + "k", "Home", tag, "Index"), null);
                // A second insert with an existing key returns an empty string and records an
                // exception. The first row keeps its title "Home".
                Assert.Equal("", siteMap.InsertOne(Node(tag + "k", "Again", tag, "Index"), null));
                Assert.NotNull(siteMap.Result.Exception);
                Assert.Equal("Home", Db.Scalar("SELECT title FROM core_sitemapnode WHERE `key` = @p0", tag + "k"));
            }
            finally
            {
                Clean(tag);
            }
        }
    }
}
