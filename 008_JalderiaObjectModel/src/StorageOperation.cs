/*
 * Lists storage operation kinds; Undefined is explicitly zero and the rest count up from one in
 * declared order.
 */
using System;

namespace Jalderia.ObjectModel
{
    [Serializable]
    public enum StorageOperation
    {
        Undefined   = 0x00,
        Archivation,
        DeletedSessions,
        Retention,
        CheckIntegrity,
        CheckConsistency,
        DeletedSessionsByMaxCountCriteria,
        Import,
        Rebuild,
        Retrieve,
    }
}
