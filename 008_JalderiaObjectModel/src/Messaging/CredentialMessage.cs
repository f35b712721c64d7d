/*
 * A message carrying a credential. It counts as replaceable only when the runtime type, component,
 * host and credential type all match, so a credential for another host or of another type never
 * counts as a replacement.
 */
using System;
using Jalderia.Common;
using Jalderia.Common.Security;

namespace Jalderia.ObjectModel.Messaging
{
    [Serializable]
    public class CredentialMessage : Message
    {
        public CredentialMessage(JalderiaComponentFlag component, MessageOrigin origin, JalderiaCredential credential)
            : base(component, origin)
        {
            Credential = credential;
        }

        protected CredentialMessage(CredentialMessage message)
            : base(message)
        {
            Credential = message.Credential;
        }

        public JalderiaCredential Credential{ get; set; }

        public override bool ReplaceableBy(Message message)
        {
            // The && chain stops before the casts whenever the base check fails, so the casts only
            // run on a CredentialMessage. Credential members other than host and credentialType
            // play no part in the match.
            return base.ReplaceableBy(message) && Credential.host == ((CredentialMessage) message).Credential.host && Credential.credentialType == ((CredentialMessage) message).Credential.credentialType;
        }

        public override object Clone()
        {
            return new CredentialMessage(this);
        }
    }
}
