/*
 * Policy link kinds on a long base, numbered 0 to 3.
 */
using System;

namespace Jalderia.Common {
    [Serializable]
    public enum JalderiaPolicyLinkType : long {
        All = 0,
        Static = 1,
        Dynamic = 2,
        Each = 3,
    }
}
