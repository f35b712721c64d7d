/*
 * Represents the top of the data-unit tree: an unnamed container that enumerates its children only
 * when it has any, and that cannot be checked for existence.
 */
namespace VALSAFEN.Client.Core.Engines.Domain
{
    using System;

    public class Root : ContainerDataUnit
    {
        public Root() : base("root")
        {
            name = string.Empty;
        }

        public override void Enumerate(IDataUnitEnumerator enumerator)
        {
            if (ChildCount <= 0)
            {
                return;
            }

            EnumerateWithChildren(enumerator);
        }

        public override bool Exists()
        {
            throw new NotSupportedException();
        }
    }
}
