/*
 * Serializable request to check a catalog's sessions in a given mode, optionally using hashes.
 */
using System;
using System.Collections.Generic;

namespace Jalderia.Common
{
    [Serializable]
    public struct JalderiaCheckIntegrityRule
    {
        public Guid catalogId;
        public IEnumerable<Guid> sessionIds;
        public CheckIntegrityMode mode;
        public bool UseHash;
    }
}
