namespace MIROLIX.Core.Entities
{
    /// <summary>
    /// A type of user.
    /// </summary>
    public class CoreUserType
    {
        public string IdUserType { get; set; }
        public string Name { get; set; }
        public bool IsEnabled { get; set; }
    }
}
