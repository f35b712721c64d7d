using System;

namespace DorbeVex.Client.Library.Core.Recovery
{
    /// <summary>
    /// The restore process event arguments.
    /// </summary>
    /// <seealso cref="System.EventArgs"/>
    public class RecoveryProgressEventArgs : EventArgs
    {
        #region Fields

        /// <summary>
        /// Bytes and steps are carried as separate processed and total pairs, so a handler can show
        /// byte progress and step progress independently.
        /// </summary>
        private readonly long byteProcessed;

        private readonly long byteTotal;

        private readonly RecoveryItemType itemType;

        private readonly RecoveryProgressStep step;

        /// <summary>
        /// Step counts are int while byte counts are long, because byte totals of large restores
        /// can exceed the int range.
        /// </summary>
        private readonly int stepProcessed;

        private readonly int stepTotal;

        #endregion

        #region  Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RecoveryProgressEventArgs" /> class.
        /// </summary>
        /// <param name="step">The step.</param>
        /// <param name="itemType">Type of the item.</param>
        /// <param name="byteProcessed">The byte processed.</param>
        /// <param name="byteTotal">The byte total.</param>
        /// <param name="stepProcessed">The step processed.</param>
        /// <param name="stepTotal">The step total.</param>
        public RecoveryProgressEventArgs(RecoveryProgressStep step, RecoveryItemType itemType, long byteProcessed, long byteTotal, int stepProcessed, int stepTotal)
        {
            // All values are fixed at construction and the fields are readonly, so a handler
            // receiving these arguments cannot change what other handlers see.
            this.step = step;
            this.itemType = itemType;
            this.byteProcessed = byteProcessed;
            this.byteTotal = byteTotal;
            this.stepProcessed = stepProcessed;
            this.stepTotal = stepTotal;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the progress step.
        /// </summary>
        /// <value>The progress step.</value>
        public RecoveryProgressStep Step
        {
            get { return step; }
        }

        /// <summary>
        /// Gets the type of the restore item.
        /// </summary>
        /// <value>The type of the restore item.</value>
        public RecoveryItemType ItemType
        {
            get { return itemType; }
        }

        /// <summary>
        /// Gets the number of bytes processed.
        /// </summary>
        /// <value>The byte processed.</value>
        public long ByteProcessed
        {
            // Nothing here checks that processed stays within total; a handler computing a
            // percentage should guard against a zero ByteTotal before dividing.
            get { return byteProcessed; }
        }

        /// <summary>
        /// Gets the byte total.
        /// </summary>
        /// <value>The byte total.</value>
        public long ByteTotal
        {
            get { return byteTotal; }
        }

        /// <summary>
        /// Gets the step of the recovery.
        /// </summary>
        /// <value>The step processed.</value>
        public int StepProcessed
        {
            // Nothing here checks that StepProcessed stays within StepTotal, and a zero StepTotal
            // must be handled before dividing.
            get { return stepProcessed; }
        }

        /// <summary>
        /// Gets the total number of recovery steps.
        /// </summary>
        /// <value>The step total.</value>
        public int StepTotal
        {
            get { return stepTotal; }
        }

        #endregion
    }
}
