/*
 * Holds one site map node row: key and order, title and description, image, URL and canonical
 * settings, routing targets, visibility and roles, and sitemap metadata, plus creation and update
 * stamps.
 */
using System;

namespace MIROLIX.Core.Entities
{
    /// <summary>
    /// A node of the site map; the names are the procedure's columns.
    /// </summary>
    public class CoreSiteMapNode
    {
        public string key { get; set; }
        /// <summary>
        /// A plain int, so a new node starts at order 0.
        /// </summary>
        public int order { get; set; }
        public string httpmethod { get; set; }
        public string resourcekey { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string targetframe { get; set; }
        public string imageurl { get; set; }
        public string imageurlprotocol { get; set; }
        public string imageurlhostname { get; set; }
        public string roles { get; set; }
        public string visibility { get; set; }
        public string visibilityprovider { get; set; }
        public string dynamicnodeprovider { get; set; }
        /// <summary>
        /// clickable, cacheresolvedurl and includeambientvaluesinurl are plain bool and start as
        /// false on a new node.
        /// </summary>
        public bool clickable { get; set; }
        public string urlresolver { get; set; }
        public string url { get; set; }
        public bool cacheresolvedurl { get; set; }
        public bool includeambientvaluesinurl { get; set; }
        public string protocol { get; set; }
        public string hostName { get; set; }
        public string canonicalkey { get; set; }
        public string canonicalurl { get; set; }
        public string canonicalurlprotocol { get; set; }
        public string canonicalurlhostname { get; set; }
        /// <summary>
        /// metarobotsvalueid, changefrequencyid and updatepriorityid are nullable ints, so a node
        /// may carry none of them.
        /// </summary>
        public int? metarobotsvalueid { get; set; }
        public string route { get; set; }
        public string inheritedrouteparameters { get; set; }
        public string preservedrouteparameters { get; set; }
        public string area { get; set; }
        public string controller { get; set; }
        public string action { get; set; }
        public string provider { get; set; }
        public string sitemapfile { get; set; }
        public DateTime? lastmodifieddate { get; set; }
        public int? changefrequencyid { get; set; }
        public int? updatepriorityid { get; set; }
        /// <summary>
        /// CreatedAt is required while UpdatedAt is nullable; these two and hostName are the only
        /// members not written all in lowercase.
        /// </summary>
        public DateTime CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; }
    }
}
