namespace MIROLIX.Core.Entities
{
    /// <summary>
    /// A region of a country.
    /// </summary>
    public class CoreRegion
    {
        public string IdRegion { get; set; }
        public string IdCountry { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public CoreCountry CoreCountry { get; set; }
    }
}
