/*
 * Represents the choices for recovering a file whose original path is undefined: none, skip, skip
 * all, save, and save to all. The base class constructor is protected and every concrete
 * constructor is internal, so outside this assembly instances come only from
 * UndefinedOriginalPathActions. The three argument-free actions are shared singletons. The two
 * save actions carry a recovery path and an include flag, and each factory call builds a new one.
 */
namespace VALSAFEN.Client.Core.Engines.Recovery.UndefinedOriginalPathRecords
{
    public abstract class UndefinedOriginalPathActionBase
    {
        protected UndefinedOriginalPathActionBase() { }
    }

    public sealed class UndefinedOriginalPathActionNone : UndefinedOriginalPathActionBase
    {
        internal UndefinedOriginalPathActionNone() { }
    }


    public static class UndefinedOriginalPathActions
    {
        /// <summary>
        /// These are created once during type initialization, so every read of None, Skip or
        /// SkipAll returns the same instance.
        /// </summary>
        private static readonly UndefinedOriginalPathActionSkip SkipInstance = new UndefinedOriginalPathActionSkip();
        private static readonly UndefinedOriginalPathActionSkipAll SkipAllInstance = new UndefinedOriginalPathActionSkipAll();
        private static readonly UndefinedOriginalPathActionNone NoneInstance = new UndefinedOriginalPathActionNone();

        public static UndefinedOriginalPathActionNone None { get { return NoneInstance; } }
        public static UndefinedOriginalPathActionSkip Skip { get { return SkipInstance; } }
        public static UndefinedOriginalPathActionSkipAll SkipAll { get { return SkipAllInstance; } }

        /// <summary>
        /// The arguments are stored without checks, so a null or empty recovery path is accepted as
        /// given.
        /// </summary>
        public static UndefinedOriginalPathActionSave CreateActionSave(string recoveryPath, bool originalPathInclude)
        {
            return new UndefinedOriginalPathActionSave(recoveryPath, originalPathInclude);
        }

        public static UndefinedOriginalPathActionSaveToAll CreateActionSaveToAll(string recoveryPath, bool originalPathInclude)
        {
            return new UndefinedOriginalPathActionSaveToAll(recoveryPath, originalPathInclude);
        }
    }

    /// <summary>
    /// The private setters fix both values at construction. The matching members satisfy
    /// IUndefinedOriginalPathActionSave.
    /// </summary>
    public sealed class UndefinedOriginalPathActionSave : UndefinedOriginalPathActionBase, IUndefinedOriginalPathActionSave
    {
        internal UndefinedOriginalPathActionSave(string recoveryPath, bool originalPathInclude)
        {
            this.RecoveryPath = recoveryPath;
            this.OriginalPathInclude = originalPathInclude;
        }

        public string RecoveryPath { get; private set; }

        public bool OriginalPathInclude { get; private set; }
    }
    /// <summary>
    /// It has the same shape as UndefinedOriginalPathActionSave and differs only by type.
    /// </summary>
    public sealed class UndefinedOriginalPathActionSaveToAll : UndefinedOriginalPathActionBase, IUndefinedOriginalPathActionSave
    {
        internal UndefinedOriginalPathActionSaveToAll(string recoveryPath, bool originalPathInclude)
        {
            this.RecoveryPath = recoveryPath;
            this.OriginalPathInclude = originalPathInclude;
        }

        public string RecoveryPath { get; private set; }

        public bool OriginalPathInclude { get; private set; }
    }

    public sealed class UndefinedOriginalPathActionSkip : UndefinedOriginalPathActionBase

    {
        internal UndefinedOriginalPathActionSkip() { }
    }

    public sealed class UndefinedOriginalPathActionSkipAll : UndefinedOriginalPathActionBase
    {
        internal UndefinedOriginalPathActionSkipAll() { }
    }
}
