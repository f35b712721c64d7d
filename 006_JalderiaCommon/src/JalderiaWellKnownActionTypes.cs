/*
 * Gives fixed Guid identifiers for several block read-write action types and one plugin action
 * type.
 */
using System;

namespace Jalderia.Common
{
    public static class JalderiaWellKnownActionTypes
    {
        /// <summary>
        /// Each value is parsed once, when the type is initialized. Guids compare by value, so the
        /// literal text must stay unchanged for stored or exchanged identifiers to keep matching.
        /// </summary>
        public static readonly Guid fdiskRWBlockAction = new Guid("FD4DAE10-5F6E-4ABD-9D7D-316259382761");
        public static readonly Guid fileRWBlockAction = new Guid("E8EE3137-8D66-4BB7-98E8-4F0988535A7B");
        public static readonly Guid pdiskRWBlockAction = new Guid("847ADD2B-F620-4D7C-B9F6-69EBA0553E61");
        public static readonly Guid vdiskRWBlockAction = new Guid("C7FDA167-D07E-49E2-ADA2-7F89F021DCAE");
        public static readonly Guid vddkRWBlockAction = new Guid("FD0322CA-3C94-4503-9F96-8AC50E32FF4E");
        public static readonly Guid vddkPluginAction = new Guid("B19AEC50-2F0A-4B10-9D89-D48017F955FE");
    }
}
