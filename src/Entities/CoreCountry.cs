/*
 * Holds one country row: id, code, description and an enabled flag.
 */
namespace MIROLIX.Core.Entities
{
    /// <summary>
    /// A country.
    /// </summary>
    public class CoreCountry
    {
        public string IdCountry { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public bool IsEnabled { get; set; }
    }
}
