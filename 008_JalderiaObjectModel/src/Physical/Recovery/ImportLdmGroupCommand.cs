/*
 * Command of type ImportLdmGroup that carries the group to import. Equality needs the same type
 * and equal ImportLdmGroupInfo values, and ToString appends the info to the base type fragment.
 */
using System;

#pragma warning disable 1591

namespace Jalderia.ObjectModel.Physical.Recovery
{
    [Serializable]
    public sealed class ImportLdmGroupCommand : RecoveryCommand
    {
        public ImportLdmGroupCommand(ImportLdmGroupInfo ldmGroupInfo) : base(RecoveryCommandType.ImportLdmGroup)
        {
            ImportLdmGroupInfo = ldmGroupInfo;
        }

        public ImportLdmGroupInfo ImportLdmGroupInfo { get; private set; }

        public override string ToString()
        {
            return String.Format("{0}{2}, \"ImportLdmGroupInfo\":{3}{1}",
                "{", "}", base.ToString(), ImportLdmGroupInfo);
        }

        protected override bool EqualsCommand(RecoveryCommand other)
        {
            // The cast runs only once base.EqualsCommand has matched the ImportLdmGroup type.
            return base.EqualsCommand(other) && ImportLdmGroupInfo.Equals(((ImportLdmGroupCommand)other).ImportLdmGroupInfo);
        }
    }
}
