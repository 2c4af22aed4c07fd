/*
 * Holds one district row with its own id and those of its province, region and country, but
 * objects only for the region and country.
 */
namespace MIROLIX.Core.Entities
{
    /// <summary>
    /// A district of a province.
    /// </summary>
    public class CoreDistrict
    {
        public string IdDistrict { get; set; }
        public string IdProvince { get; set; }
        public string IdRegion { get; set; }
        public string IdCountry { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public CoreRegion CoreRegion { get; set; }
        public CoreCountry CoreCountry { get; set; }
    }
}
