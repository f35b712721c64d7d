/*
 * Represents a node of a data-unit tree that keeps its named children in a dictionary and locks on
 * the inherited sync object whenever it reads or changes that dictionary. Child lists and
 * sub-container lists are copied under the lock, so the recursive walks loop over arrays rather
 * than the live dictionary. Three walks exist: a pair of callbacks, a visitor interface, and a
 * lazy sequence of whatever the children's own enumerations yield. Size is a stored value plus an
 * adjustable delta, and version data is not supported.
 */
namespace VALSAFEN.Client.Core.Engines.Domain
{
    using Exceptions;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    [DebuggerDisplay("containerUnit:{Name} [{ChildCount}] [{IsChecked}]")]
    public abstract class ContainerDataUnit : DataUnit
    {
        /// <summary>
        /// Zero-length result shared by every container with no children, so an empty lookup
        /// allocates nothing.
        /// </summary>
        protected static readonly DataUnit[] Empty = Array.Empty<DataUnit>();
        protected readonly Dictionary<string, DataUnit> _children;

        private long _size;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContainerDataUnit"/> class
        /// </summary>
        protected ContainerDataUnit(string name)
            : this(name, true)
        {
        }

        protected ContainerDataUnit(string name, bool ignoreCaseForChildren)
            : base(name)
        {
            // The key comparer is fixed here; with ignore-case, adding "a" after "A" counts as a
            // name collision.
            _children = new Dictionary<string, DataUnit>(ignoreCaseForChildren ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal);
        }

        public override int ChildCount => _children.Count;

        public override long Size
        {
            // Example: a stored 100 with DeltaSize -20 reads as 80; the setter replaces only the
            // stored part, so the delta survives a later set.
            get => _size + DeltaSize;
            set => _size = value;
        }

        public long DeltaSize { get; set; }

        public override bool IsContainer => true;

        public override DataUnit[] Children(bool onlyContainers = false, string pathFilter = null)
        {
            lock (sync)
            {
                if (_children.Count == 0)
                {
                    return Empty;
                }

                IEnumerable<DataUnit> rest = onlyContainers ? _children.Values.Where(value => value.IsContainer) : _children.Values;

                // The filter is a case-sensitive substring match on each child's path, and a null
                // or whitespace filter keeps every child; the result is a fresh array.
                return rest
                    .Where(v => string.IsNullOrWhiteSpace(pathFilter) || v.Path().Contains(pathFilter))
                    .ToArray();
            }
        }

        public IReadOnlyCollection<ContainerDataUnit> GetSubContainers()
        {
            lock (sync)
            {
                // The cast holds only if every child reporting IsContainer derives from
                // ContainerDataUnit.
                return _children.Values.Where(item => item.IsContainer).Cast<ContainerDataUnit>().ToArray();
            }
        }

        public override DataUnit this[string name]
        {
            get
            {
                lock (sync)
                {
                    // An unknown name gives null rather than an exception.
                    return _children.TryGetValue(name, out DataUnit value) ? value : null;
                }
            }
        }

        public void Enumerate(Func<DataUnit, bool> onContainerUnit, Action<DataUnit> onTerminalUnit)
        {
            // Returning false prunes this whole subtree, so none of its terminal units are
            // reported either.
            if (!onContainerUnit(this))
            {
                return;
            }

            foreach (var child in Children())
            {
                if (child is ContainerDataUnit childAsContainer)
                {
                    childAsContainer.Enumerate(onContainerUnit, onTerminalUnit);
                }
                else
                {
                    onTerminalUnit(child);
                }
            }
        }

        public void Enumerate(Func<DataUnit, bool> onContainerUnit)
        {
            if (!onContainerUnit(this))
            {
                return;
            }

            foreach (var child in GetSubContainers())
            {
                child.Enumerate(onContainerUnit);
            }
        }

        public override void Enumerate(IDataUnitEnumerator enumerator)
        {
            if (!enumerator.OnContainerUnit(this))
            {
                return;
            }

            // Kept separate so subclasses can change how children are visited while the pruning
            // check above still applies.
            EnumerateWithChildren(enumerator);
        }

        protected virtual void EnumerateWithChildren(IDataUnitEnumerator enumerator)
        {
            foreach (var child in Children())
            {
                child.Enumerate(enumerator);
            }
        }

        protected override void AddChild(DataUnit child)
        {
            try
            {
                lock (sync)
                {
                    _children.Add(child.Name, child);
                }
            }
            catch (ArgumentException)
            {
                // Dictionary.Add throws ArgumentException for a duplicate key under the chosen
                // comparer; ArgumentNullException derives from it, so a null name also ends up
                // here.
                throw new NameCollisionException(this, child);
            }
        }

        protected override void RemoveChild(DataUnit child)
        {
            lock (sync)
            {
                // Removing a name that is not present does nothing.
                _children.Remove(child.Name);
            }
        }

        public void RemoveChild(string childName)
        {
            lock (sync)
            {
                _children.Remove(childName);
            }
        }

        public override IEnumerable<DataUnit> Enumerate(DataUnitEnumerationExceptionHandler failureHandler = null)
        {
            // The container itself is never yielded, and the child snapshot is taken only when
            // iteration begins.
            foreach (var child in Children())
            {
                foreach (var childSub in child.Enumerate(failureHandler))
                {
                    yield return childSub;
                }
            }
        }

        // Version
        public override DataUnitVersion CurrentVersion
        {
            get => throw new NotSupportedException("Version");

            set => throw new NotSupportedException("Version");
        }

        public override DataUnitVersion[] Versions()
        {
            throw new NotSupportedException("Versions");
        }

        /// <summary>
        /// Reports zero instead of throwing, unlike the other version members.
        /// </summary>
        public override int VersionsCount => 0;

        public virtual int FilesCountRecursive => 0;
    }
}
