namespace Alrenix.Framework.Saving
{
    /// <summary>
    /// The type of value a save key holds.
    /// </summary>
    public enum SaveObjectType
    {
        Integer,
        Float,
        Boolean
    }
}
