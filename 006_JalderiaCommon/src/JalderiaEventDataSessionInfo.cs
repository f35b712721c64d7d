/*
 * Copies a JalderiaDataSessionInfo (policy, timing, backup type, completion) into a serializable
 * struct for event data, with one-line text forms.
 */
using System;
using Jalderia.Base.Storage;

namespace Jalderia.Common
{
    [Serializable]
    public struct JalderiaEventDataSessionInfo : IFormattable
    {
        public Guid id;
        public Guid policyId;
        public string policyName;
        public DateTime taskTiming;
        public BackupType backupType;
        public bool completed;

        /// <summary>
        /// Copies field by field, so later changes to the source are not seen here.
        /// </summary>
        public JalderiaEventDataSessionInfo(JalderiaDataSessionInfo sessionInfo)
        {
            this.id = sessionInfo.id;
            this.policyId = sessionInfo.policyId;
            this.policyName = sessionInfo.policyName;
            this.taskTiming = sessionInfo.taskTiming;
            this.backupType = sessionInfo.backupType;
            this.completed = sessionInfo.completed;
        }

        public override string ToString()
        {
            return string.Format("id={0}; policyId={1}; policyName={2}; taskTiming={3}; backupType={4}; completed={5}", this.id, this.policyId, this.policyName, this.taskTiming, this.backupType, this.completed);
        }

        #region IFormattable Members

        /// <summary>
        /// The format argument is ignored. With no provider the result equals ToString(). Otherwise
        /// the same fields are formatted with the given provider, which decides how taskTiming is
        /// rendered, for example its date order.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (formatProvider == null)
            {
                return this.ToString();
            }
            else
            {
                return string.Format(formatProvider, "id={0}; policyId={1}; policyName={2}; taskTiming={3}; backupType={4}; completed={5}", this.id, this.policyId, this.policyName, this.taskTiming, this.backupType, this.completed);
            }
        }

        #endregion
    }
}
