/*
 * Combines file filters with logical AND or OR, or inverts one with NOT, so simple filters can be
 * nested into larger conditions. Each composite passes the same FileEntry to its operands and
 * combines their answers.
 */
namespace VALSAFEN.Client.Core.Engine.Filters
{
    internal class AndFilter : Filter
    {
        private readonly IFileFilter first;
        private readonly IFileFilter second;

        public AndFilter(IFileFilter first, IFileFilter second)
        {
            this.first = first;
            this.second = second;
        }

        public override bool SatisfiedWith(FileEntry entry)
        {
            // Short-circuits: the second filter is not evaluated when the first rejects the entry.
            return this.first.SatisfiedWith(entry) && this.second.SatisfiedWith(entry);
        }
    }

    internal class OrFilter : Filter
    {
        private readonly IFileFilter first;
        private readonly IFileFilter second;

        public OrFilter(IFileFilter first, IFileFilter second)
        {
            this.first = first;
            this.second = second;
        }

        public override bool SatisfiedWith(FileEntry entry)
        {
            // Short-circuits: the second filter is evaluated only when the first rejects the
            // entry.
            return this.first.SatisfiedWith(entry) || this.second.SatisfiedWith(entry);
        }
    }

    internal class NotFilter : Filter
    {
        private readonly IFileFilter filter;

        public NotFilter(IFileFilter filter)
        {
            this.filter = filter;
        }

        public override bool SatisfiedWith(FileEntry entry)
        {
            return !this.filter.SatisfiedWith(entry);
        }
    }
}
