/*
 * Marks a type as carrying a settable expiry time through one ExpiresAt property.
 */
using System;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Auth
{
    public interface IHasExpiredDate
    {
        DateTime ExpiresAt { get; set; }
    }
}
