/*
 * Base class for leaf units in the data-unit tree: they report no children, throw when a child is
 * added or removed, and enumerate as just themselves.
 */
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Client.Core.Engines.Domain
{
    [DebuggerDisplay("terminalUnit:{Name} [{IsChecked}]")]
    public abstract class TerminalDataUnit : DataUnit
    {
        /// <summary>
        /// One shared zero-length array is returned by every Children call, whatever the filters.
        /// </summary>
        private static readonly DataUnit[] Empty = new DataUnit[0];

        protected TerminalDataUnit(string name) : base(name)
        {
        }

        public override int ChildCount => 0;

        public abstract FileAttributes FileAttributes { get; }

        public override bool IsContainer => false;

        public override DataUnit[] Children(bool onlyContainers = false, string pathFilter = null)
        {
            return Empty;
        }

        public override DataUnit this[string name]
        {
            // Looking up a name on a leaf gives null rather than throwing.
            get { return null; }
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
        /// The failure handler is not used, and the sequence holds this unit alone.
        /// </summary>
        public override IEnumerable<DataUnit> Enumerate(DataUnitEnumerationExceptionHandler failureHandler = null)
        {
            yield return this;
        }
    }
}
