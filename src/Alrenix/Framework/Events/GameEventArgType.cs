namespace Alrenix.Framework.Events
{
    /// <summary>
    /// Names an argument position in GameEventArgs.
    /// </summary>
    public enum GameEventArgType
    {
        Default = 0
    }
}
