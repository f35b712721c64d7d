using System;
using System.Diagnostics.CodeAnalysis;

namespace Jalderia.ObjectModel.HyperV
{
    /// <summary>
    /// Health codes stored as ushort; the values are spaced apart rather than consecutive.
    /// </summary>
    [Serializable()]
    public enum HealthState : ushort
    {
        OK = 5,   // The element is fully functional and operating within normal operational parameters. The OK value should be used regardless of whether or not there are sufficient redundant elements remaining instead of using Degraded.
        MajorFailure = 20,   // The element has failed. User/operator intervention might be required for recovery.
        CriticalFailure = 25  //The element has completely failed, and recovery is not possible
    }
}
