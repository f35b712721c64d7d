using System;

namespace Jalderia.ObjectModel.Physical.Recovery
{
    /// <summary>
    /// Encapsulates remove layout command.
    /// </summary>
    [Serializable]
    public sealed class RemoveLayoutCommand : RecoveryCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveLayoutCommand"/> class.
        /// </summary>
        /// <param name="removeLayoutInfo">The remove layout info.</param>
        public RemoveLayoutCommand(RemoveLayoutInfo removeLayoutInfo)
            : base(RecoveryCommandType.RemoveLayout)
        {
            // The info object is stored by reference and is not copied.
            this.RemoveLayoutInfo = removeLayoutInfo;
        }

        /// <summary>
        /// Gets the remove layout info.
        /// </summary>
        /// <value>The remove layout info.</value>
        public RemoveLayoutInfo RemoveLayoutInfo { get; private set; }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return String.Format("{{{0}, \"RemoveLayoutInfo\":{1}}}", base.ToString(), this.RemoveLayoutInfo);
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:Jalderia.ObjectModel.Physical.Recovery.RecoveryCommand"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <param name="other">The <see cref="T:Jalderia.ObjectModel.Physical.Recovery.RecoveryCommand"/> to compare with the current <see cref="T:System.Object"/>.</param>
        /// <returns>
        /// true if the specified <see cref="T:Jalderia.ObjectModel.Physical.Recovery.RecoveryCommand"/> is equal to the current
        /// <see cref="T:System.Object"/>; otherwise, false.
        /// </returns>
        protected override bool EqualsCommand(RecoveryCommand other)
        {
            // The cast is valid only if base.EqualsCommand has already confirmed that other is a
            // RemoveLayoutCommand. The && operator guarantees the cast runs only after the base
            // check passes. RemoveLayoutInfo must be non-null here, or this call throws.
            return 
                base.EqualsCommand(other) &&
                this.RemoveLayoutInfo.Equals(((RemoveLayoutCommand)other).RemoveLayoutInfo);
        }
    }

    /// <summary>
    /// Carries the target disk for a remove-layout command. Equality depends only on TargetDisk.
    /// </summary>
    [Serializable]
    public sealed class RemoveLayoutInfo
    {
        /// <summary>
        /// Gets or sets the target disk EFI.
        /// </summary>
        /// <value>The target disk EFI.</value>
        public PhysicalTargetDiskInfo TargetDisk { get; set; }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        /// true if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            var other = obj as RemoveLayoutInfo;

            if (object.ReferenceEquals(other, null))
            {
                return false;
            }

            if (object.ReferenceEquals(this, other))
            {
                return true;
            }

            // TargetDisk must be non-null on this side. A null TargetDisk on the other side simply
            // compares unequal.
            return this.TargetDisk.Equals(other.TargetDisk);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // The hash depends only on TargetDisk, matching Equals.
            return this.TargetDisk == null ? 0 : this.TargetDisk.GetHashCode();
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // The trailing comma before the closing brace is part of the output format.
            return String.Format("{{\"TargetDisk\":{0}, }}", this.TargetDisk);
        }
    }
}
