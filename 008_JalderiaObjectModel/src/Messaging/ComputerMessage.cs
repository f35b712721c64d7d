/*
 * A message carrying a JalderiaComputerInfo. It counts as replaceable only by a message with the
 * same runtime type, the same component and the same computer id. Clone keeps the same computer
 * and creation time.
 */
using System;
using Jalderia.Common;

namespace Jalderia.ObjectModel.Messaging
{
    [Serializable]
    public class ComputerMessage : Message
    {
        public ComputerMessage(JalderiaComponentFlag component, MessageOrigin origin, JalderiaComputerInfo computer) : base(component, origin)
        {
            Computer = computer;
        }

        protected ComputerMessage(ComputerMessage message) : base(message)
        {
            Computer = message.Computer;
        }

        public JalderiaComputerInfo Computer { get; private set; }

        public override bool ReplaceableBy(Message message)
        {
            // The cast is reached only after the base check has confirmed the same runtime type.
            return base.ReplaceableBy(message) && ((ComputerMessage) message).Computer.id == Computer.id;
        }

        public override object Clone()
        {
            return new ComputerMessage(this);
        }
    }
}
