namespace MIROLIX.Core.Entities
{
    /// <summary>
    /// A prefix; AspNetUsers is its creator and AspNetUsers1 its editor.
    /// </summary>
    public class CorePrefix
    {
        public string IdPrefix { get; set; }
        public string Name { get; set; }
        public string IdUserCreator { get; set; }
        public string IdUserEditor { get; set; }
        public bool IsDisabled { get; set; }
        public AspNetUsers AspNetUsers { get; set; }
        public AspNetUsers AspNetUsers1 { get; set; }
    }
}
