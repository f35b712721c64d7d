/*
 * Serializable rule pairing an event id with policy, source and target ids and a component mask.
 */
using System;

namespace Jalderia.Common
{
    [Serializable]
    public struct JalderiaActivationEventRule
    {
        public JalderiaEventId eventId;
        public Guid policyId;
        public Guid sourceId;
        public Guid targetId;
        /// <summary>
        /// OptionalField lets data serialized without componentMask still deserialize, with
        /// componentMask left at its default.
        /// </summary>
        [System.Runtime.Serialization.OptionalField]
        public JalderiaComponentFlag componentMask;
    }
}
