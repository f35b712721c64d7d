using System;

namespace Jalderia.Common
{
    /// <summary>
    /// Represent file which is filled by client and recive as paclage with task
    /// </summary>
    [Serializable]
    public struct JalderiaVssWriterExclusionRule
    {
        /// <summary>
        /// Writers id collection
        /// </summary>
        public string[] writers;
    }
}
