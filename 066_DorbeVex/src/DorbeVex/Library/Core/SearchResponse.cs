/*
 * Holds one page of search results with the total count, starting as an empty list with a count of
 * zero.
 */
using System.Collections.Generic;

namespace DorbeVex.Library.Core
{
    public class SearchResponse
    {
        public SearchResponse()
        {
            FilesList = new List<Node>();
            TotalCount = 0;
        }

        public IEnumerable<Node> FilesList { get; set; }

        public int TotalCount { get; set; }
    }
}
