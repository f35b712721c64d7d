namespace Rmb2.Interop.PublicTypes
{
    /// <summary>
    /// A group of rmb2lib settings; Save hands the current values to the engine.
    /// </summary>
    public abstract class RmbObject
    {
        public abstract void Save();
    }
}
