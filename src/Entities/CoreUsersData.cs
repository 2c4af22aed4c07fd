/*
 * Holds one user profile row: contact and tax fields, name parts, place ids and address, user
 * type, creator, an enabled flag, a name in another system and a profile image, plus navigation
 * objects.
 */
namespace MIROLIX.Core.Entities
{
    /// <summary>
    /// The profile data of a user; the navigation objects are not mapped from rows.
    /// </summary>
    public class CoreUsersData
    {
        public string IdUser { get; set; }
        public string MailAddress { get; set; }
        public string PhoneNumber { get; set; }
        public string Rut { get; set; }
        public string IdPrefix { get; set; }
        public string Name { get; set; }
        public string MidleName { get; set; }
        public string LastName { get; set; }
        public string IdCountry { get; set; }
        public string IdRegion { get; set; }
        public string IdProvince { get; set; }
        public string IdDistrict { get; set; }
        public string Address { get; set; }
        public string MobileNumber { get; set; }
        public string IdUserType { get; set; }
        public string IdUserCreator { get; set; }
        /// <summary>
        /// Nullable bool, unlike the plain IsEnabled of CoreUserType and CoreCountry, so a profile
        /// can leave it unset.
        /// </summary>
        public bool? IsEnabled { get; set; }
        public string UserNameOtherSystem { get; set; }
        public string ImageProfile { get; set; }
        public CoreDistrict CoreDistrict { get; set; }
        /// <summary>
        /// Three AspNetUsers and two CoreUsersData references stand beside only two user ids,
        /// IdUser and IdUserCreator, so the class alone does not tell which user each reference
        /// holds.
        /// </summary>
        public AspNetUsers AspNetUsers { get; set; }
        public CorePrefix CorePrefix { get; set; }
        public AspNetUsers AspNetUsers1 { get; set; }
        public AspNetUsers AspNetUsers2 { get; set; }
        public CoreCountry CoreCountry { get; set; }
        public CoreRegion CoreRegion { get; set; }
        public CoreProvince CoreProvince { get; set; }
        public CoreUsersData CoreUsersData1 { get; set; }
        public CoreUsersData CoreUsersData2 { get; set; }
        public CoreUserType CoreUserType { get; set; }
    }
}
