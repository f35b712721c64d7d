/*
 * Keeps registered commands in order and refuses a command if any of its aliases is already
 * answered by an earlier one. A verb is dispatched to the first command answering to it. Help is
 * each command's entry in registration order, joined by CRLF.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALSAFEN.SDK.ConsoleApp
{
    public class ConsoleCommandManager
    {
        private readonly List<ConsoleCommand> _commands = new List<ConsoleCommand>();

        public void Register(ConsoleCommand consoleCommand)
        {
            ConsoleCommand existedCommand;
            // Every alias of the new command is checked, so registering one with alias "h" fails
            // if any registered command answers to "H".
            if (consoleCommand.Aliases.Any(item => TryGetCommandByName(item, out existedCommand)))
                throw new Exception("Dupplicated command");
            _commands.Add(consoleCommand);
        }

        public ConsoleCommand Register(string name, string description, Action<string[]> action, params string[] aliases)
        {
            var command = new ConsoleCommand(name, description, action, aliases);
            Register(command);
            return command;
        }

        public bool TryGetCommandByName(string commandName, out ConsoleCommand consoleCommand)
        {
            consoleCommand = _commands.FirstOrDefault(item => item.IsMyCommand(commandName));
            return consoleCommand != null;
        }

        public IEnumerable<ConsoleCommand> EnumerateCommands
        {
            get { return _commands.AsEnumerable(); }
        }

        /// <summary>
        /// Returns false without running anything when no command answers to the name; the caller
        /// prints the error.
        /// </summary>
        public bool Execute(string commandName,params string[] otherArguments)
        {
            ConsoleCommand command;
            if (!TryGetCommandByName(commandName, out command))
                return false;
            command.Execute(otherArguments);
            return true;
        }

        public string GetHelp()
        {
            return String.Join("\r\n",_commands.Select(item => item.GetHelp()));
        }

        public string GetHelp(string commandName)
        {
            ConsoleCommand command;
            // Gives an empty string for an unknown name.
            return TryGetCommandByName(commandName,out command) ? command.GetHelp() : string.Empty;
        }
    }
}
