using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

[assembly: TestCollectionOrderer("VALSAFEN.Tests.ByNameCollectionOrderer", "VALSAFEN.Tests")]

namespace VALSAFEN.Tests
{
    // Test classes run in name order, so every run is alike: some process-wide settings (054's Urls)
    // are read once, by whichever test comes first.
    public class ByNameCollectionOrderer : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
            => testCollections.OrderBy(c => c.DisplayName, StringComparer.Ordinal);
    }
}
