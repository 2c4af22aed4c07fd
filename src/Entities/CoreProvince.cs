/*
 * Holds one province row with its own id and those of its country and region, plus a region
 * object.
 */
namespace MIROLIX.Core.Entities
{
    /// <summary>
    /// A province of a region.
    /// </summary>
    public class CoreProvince
    {
        public string IdProvince { get; set; }
        public string IdCountry { get; set; }
        public string IdRegion { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public CoreRegion CoreRegion { get; set; }
    }
}
