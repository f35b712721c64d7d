/*
 * Holds one console command: its name, description, handler and a case-insensitive set of lookup
 * words that includes the name, and it builds the command's help entry. GetHelp writes the name
 * and any further aliases. It starts a new line before an alias when the running count plus the
 * alias length exceeds 35, then hands the description to Tools.Ident with widths 35 and 115.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace VALSAFEN.SDK.ConsoleApp
{
    public class ConsoleCommand
    {
        /// <summary>
        /// Case-insensitive, so a repeated alias, or one differing from the name only in case, is
        /// stored once.
        /// </summary>
        private readonly HashSet<string> _aliases = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
        private const int Identity = 35;
        private readonly Action<string[]> _action;
        private const int MaxLineWidth = 115;
        private readonly string _name;
        private readonly string _description;

        public ConsoleCommand(string name, string description, Action<string[]> action, params string[] aliases)
        {
            _action = action;
            _name = name;
            _description = description;
            _aliases.Add(name.ToLower());
            foreach (var alias in aliases)
            {
                _aliases.Add(alias.ToLower());
            }
        }

        public IEnumerable<string> Aliases { get { return _aliases.AsEnumerable(); } }
        public string Name{ get { return _name; } }
        public string Description { get { return _description; } }

        public bool IsMyCommand(string commandName)
        {
            return _aliases.Contains(commandName);
        }

        public void Execute(string[] otherArguments)
        {
            _action(otherArguments);
        }

        public string GetHelp()
        {
            var sb = new StringBuilder();
            sb.Append(Name);
            // Treats the first enumerated entry as the name, which the constructor adds first.
            var other = _aliases.Skip(1).ToArray();
            if (other.Any())
            {
                var currentLineLength = Name.Length + 2;
                foreach (var alias in other)
                {
                    sb.Append(", ");
                    if (currentLineLength + alias.Length > Identity)
                    {
                        sb.AppendLine();
                        currentLineLength = 0;
                    }
                    sb.Append(alias);
                }
            }
            // The first argument is 35 minus everything written so far, e.g. 25 after "help, h,
            // ?"; it can go negative when the aliases wrapped.
            return sb.Append(Tools.Ident(Description,Identity - sb.Length,Identity,MaxLineWidth)).ToString();
        }
    }
}
