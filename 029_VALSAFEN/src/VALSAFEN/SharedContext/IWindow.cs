namespace VALSAFEN.SharedContext
{
    /// <summary>
    /// A window that registers itself with the WindowManager of the shared context.
    /// </summary>
    public interface IWindow
    {
    }
}
