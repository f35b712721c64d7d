using VALSAFEN.SharedContext;

namespace System
{
    /// <summary>
    /// The shared context of the process (log manager, application folder). SharedContext stores
    /// itself here when it is built; the first read of I builds it.
    /// </summary>
    public static class Context
    {
        static ISharedContext _context;

        public static ISharedContext I
        {
            get => _context ?? VALSAFEN.SharedContext.SharedContext.I;
            set => _context = value;
        }
    }
}
