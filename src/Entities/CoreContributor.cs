/*
 * Holds one contributor row: code, name, contact fields, an optional resolution number and date,
 * and creation and update stamps.
 */
using System;

namespace MIROLIX.Core.Entities
{
    /// <summary>
    /// A contributor.
    /// </summary>
    public class CoreContributor
    {
        /// <summary>
        /// Integer key; the contributor test reads it above zero after InsertOne.
        /// </summary>
        public int IdContributor { get; set; }
        public string ContributorCode { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Url { get; set; }
        public string ResolutionNumber { get; set; }
        public DateTime? ResolutionDate { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime CreatedAtUtc { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public DateTime? UpdatedAtUtc { get; set; }
    }
}
