/*
 * Memberless data contract; only its type signals the fault.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class NoTrialPaymentPlanFault
    {
    }
}
