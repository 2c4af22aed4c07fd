namespace MIROLIX.Core.Entities
{
    /// <summary>
    /// A type of organisation.
    /// </summary>
    public class CoreEntityType
    {
    }
}
