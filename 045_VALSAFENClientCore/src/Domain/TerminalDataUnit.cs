/*
 * Leaf data unit: it reports zero children and is not a container, returns a shared empty array
 * from Children whatever the filters, and returns null for any name. Adding or removing children
 * throws InvalidTerminalNodeOperationException, and both Enumerate forms yield just this unit.
 */
using VALSAFEN.Client.Core.Exceptions;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace VALSAFEN.Client.Core.Domain
{
    [DebuggerDisplay("terminalUnit:{Name} [{IsChecked}]")]
    public abstract class TerminalDataUnit : DataUnit
    {
        private static readonly DataUnit[] Empty = new DataUnit[0];
        public abstract FileAttributes FileAttributes { get; }

        protected TerminalDataUnit(string name)
            : base(name)
        {
        }

        public override int ChildCount
        {
            get
            {
                return 0;
            }
        }

        public override bool IsContainer
        {
            get
            {
                return false;
            }
        }

        public override DataUnit[] Children(bool onlyContainers = false, string pathFilter = null)
        {
            return Empty;
        }

        public override DataUnit this[string name]
        {
            // Returns null rather than throwing, so callers probing a name on a leaf must check
            // the result.
            get
            {
                return null;
            }
        }

        protected override void AddChild(DataUnit child)
        {
            throw new InvalidTerminalNodeOperationException("Can't add child to terminal node");
        }

        protected override void RemoveChild(DataUnit child)
        {
            throw new InvalidTerminalNodeOperationException("Can't remove child from terminal node");
        }

        public override void Enumerate(IDataUnitEnumerator enumerator)
        {
            enumerator.OnTerminalUnit(this);
        }

        /// <summary>
        /// Yields a single item, itself, and does not use failureHandler.
        /// </summary>
        public override IEnumerable<DataUnit> Enumerate(DataUnitEnumerationExceptionHandler failureHandler = null)
        {
            yield return this;
        }
    }
}
