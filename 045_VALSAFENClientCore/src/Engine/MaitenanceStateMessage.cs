/*
 * Immutable message that carries whether maintenance has started or completed. The state is fixed
 * when the message is constructed.
 */
namespace VALSAFEN.Client.Core.Engine
{
    public class MaitenanceStateMessage
    {
        private readonly States state;

        public MaitenanceStateMessage(States state)
        {
            this.state = state;
        }

        public States State
        {
            get { return state; }
        }

        public enum States
        {
            Started, Completed
        }
    }
}
