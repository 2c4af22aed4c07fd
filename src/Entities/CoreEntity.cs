/*
 * Holds one organisation row: branch office and tax fields, an effective period, names, contact
 * and address fields with four place ids, and objects for those places and the organisation type.
 */
using System;

namespace MIROLIX.Core.Entities
{
    /// <summary>
    /// An organisation.
    /// </summary>
    public class CoreEntity
    {
        public string IdEntity { get; set; }
        public string IdBranchOffice { get; set; }
        public string BranchOfficeName { get; set; }
        public string RutBranchOffice { get; set; }
        public string FictionalRut { get; set; }
        /// <summary>
        /// Non-nullable, while EffectiveDateEnd is nullable; the entity test reads back a null end
        /// after insert and the value it sets on update.
        /// </summary>
        public DateTime EffectiveDateStart { get; set; }
        public DateTime? EffectiveDateEnd { get; set; }
        public string IdEntityType { get; set; }
        public string BusinessName { get; set; }
        public string Alias { get; set; }
        public string PhoneNumber { get; set; }
        public string CommercialBusiness { get; set; }
        public string Address { get; set; }
        public string SecondAddress { get; set; }
        public string PostalCode { get; set; }
        /// <summary>
        /// These place ids carry a Core prefix, unlike the IdCountry-style names of CoreCompany.
        /// </summary>
        public string IdCoreCountry { get; set; }
        public string IdCoreRegion { get; set; }
        public string IdCoreProvince { get; set; }
        public string IdCoreDistrict { get; set; }
        public string FaxNumber { get; set; }
        public string Personality { get; set; }
        public string Nacionality { get; set; }
        public string IdUserCreator { get; set; }
        public CoreCountry CoreCountry { get; set; }
        public CoreRegion CoreRegion { get; set; }
        public CoreDistrict CoreDistrict { get; set; }
        public CoreProvince CoreProvince { get; set; }
        public CoreEntityType CoreEntityType { get; set; }
    }
}
