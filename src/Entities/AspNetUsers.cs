namespace MIROLIX.Core.Entities
{
    /// <summary>
    /// A user account.
    /// </summary>
    public class AspNetUsers
    {
        public string Id { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
    }
}
