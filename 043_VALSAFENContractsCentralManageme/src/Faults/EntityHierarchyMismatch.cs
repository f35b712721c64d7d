/*
 * Memberless data contract; receivers can act only on its type.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.Faults
{
    [DataContract]
    public class EntityHierarchyMismatch {}
}
