/*
 * Holds one web icon row; the example fills CreatedRecord and UserRecord before inserting and
 * UpdatedRecord and LastUserRecord before updating.
 */
using System;

namespace MIROLIX.Core.Entities
{
    /// <summary>
    /// A web icon.
    /// </summary>
    public class CoreWebIcon
    {
        public int Id { get; set; }
        public string WebIcon { get; set; }
        public string Name { get; set; }
        public DateTime? CreatedRecord { get; set; }
        public string UserRecord { get; set; }
        public DateTime? UpdatedRecord { get; set; }
        public string LastUserRecord { get; set; }
    }
}
