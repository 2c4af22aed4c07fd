/*
 * Holds one company row: identity and tax fields, an address with four place ids, contact and logo
 * strings, and creation and update stamps in local and UTC form.
 */
using System;

namespace MIROLIX.Core.Entities
{
    /// <summary>
    /// A company; the navigation objects are not mapped from rows.
    /// </summary>
    public class CoreCompany
    {
        /// <summary>
        /// String key; the company tests see InsertOne fill it, and an insert that reuses a stored
        /// IdCompany fails.
        /// </summary>
        public string IdCompany { get; set; }
        public string Rut { get; set; }
        public string Name { get; set; }
        public string Sucursal { get; set; }
        public string Address { get; set; }
        public string IdDistrict { get; set; }
        public string IdProvince { get; set; }
        public string IdRegion { get; set; }
        public string IdCountry { get; set; }
        public string Phone { get; set; }
        public string NameContact { get; set; }
        public string PhoneContact { get; set; }
        public string CelContact { get; set; }
        public string Acteco { get; set; }
        public string Logo { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime CreatedAtUtc { get; set; }
        /// <summary>
        /// Nullable, so a freshly inserted company reads back with null here, as the company test
        /// checks for UpdatedAt.
        /// </summary>
        public DateTime? UpdatedAt { get; set; }
        public DateTime? UpdatedAtUtc { get; set; }
        public CoreCountry CoreCountry { get; set; }
        public CoreDistrict CoreDistrict { get; set; }
        public CoreProvince CoreProvince { get; set; }
        public CoreRegion CoreRegion { get; set; }
    }
}
