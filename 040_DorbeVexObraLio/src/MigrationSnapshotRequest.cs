/*
 * Builds migration snapshot requests keyed by login and checks a request queue for them: whether a
 * login already has one queued, and whether other work is waiting.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorbeVex.ObraLio
{
    public static class MigrationSnapshotRequest
    {
        public static Contracts.Request For(string login)
        {
            Guard.AgainstNullOrEmpty(login);
            // The login fills both Id and Credo.Login, and IsQueuedFor matches on Credo.Login.
            return new Contracts.Request
            {
                Id = login,
                Type = Contracts.BackupType.CreateAndUploadMigrationSnapshot,
                Credo = new Contracts.Credentials {Login = login},
                CallingProcessName = "MigrationCfsSnapshot"
            };
        }

        public static bool IsSnapshot(Contracts.Request request)
            => request != null && request.Type == Contracts.BackupType.CreateAndUploadMigrationSnapshot;

        public static bool IsQueuedFor(IEnumerable<Contracts.Request> queue, string login)
        {
            Guard.AgainstNull(queue);
            Guard.AgainstNullOrEmpty(login);
            // The login match ignores case, so "Ann" and "ann" count as the same login, and
            // requests with no credentials never match.
            return queue.Any(
                r => IsSnapshot(r) &&
                     r.Credo != null &&
                     string.Equals(r.Credo.Login, login, StringComparison.OrdinalIgnoreCase));
        }

        public static bool HasWorkToGiveWayTo(IEnumerable<Contracts.Request> queue)
        {
            Guard.AgainstNull(queue);
            // Any request that is not a snapshot gives true, and an empty queue gives false.
            return queue.Any(r => !IsSnapshot(r));
        }
    }
}
