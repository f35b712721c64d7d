/*
 * Base for one console command: Handle runs it and reports an Error.
 */
namespace OlbConnector
{
    abstract class CommandHandler
    {
        public abstract Error Handle();
    }
}
