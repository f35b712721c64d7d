/*
 * Defines a two-value step direction and a disposable context holding a Wizard.
 */
namespace DorbeVex.Client.Library.Wizards
{
    using System;

    public enum StepType
    {
        Next,
        Previous
    }

    public interface WizardContext : IDisposable
    {
        Wizard Wizard { get; set; }
    }
}
