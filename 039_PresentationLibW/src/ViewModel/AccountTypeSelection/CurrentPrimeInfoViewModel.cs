using PresentationLibW.Properties;

namespace PresentationLibW.ViewModel.AccountTypeSelection
{
    /// <summary>
    /// Read-only copy bundle for the current (non-Ultra-Safe) Prime view: a "Prime key"
    /// section and a "Recovery data" section. Carries no state; the view binds for display only.
    /// </summary>
    public sealed class CurrentPrimeInfoViewModel
    {
        /// <summary>Section heading.</summary>
        public string Heading => Resources.AccountTypeSelection_CurrentPrime_Heading;

        /// <summary>Caption above the mode-name line.</summary>
        public string StatusLabel => Resources.AccountTypeSelection_CurrentPrime_StatusLabel;

        /// <summary>Description text below the mode-name line.</summary>
        public string Description => Resources.AccountTypeSelection_CurrentPrime_Description;

        /// <summary>Prime-key sub-section heading.</summary>
        public string KeySectionHeading => Resources.AccountTypeSelection_CurrentPrime_KeySectionHeading;

        /// <summary>Prime-key sub-section body.</summary>
        public string KeyDescription => Resources.AccountTypeSelection_CurrentPrime_KeyDescription;

        /// <summary>Recovery sub-section heading.</summary>
        public string RecoverySectionHeading => Resources.AccountTypeSelection_CurrentPrime_RecoverySectionHeading;

        /// <summary>Recovery sub-section body.</summary>
        public string RecoveryDescription => Resources.AccountTypeSelection_CurrentPrime_RecoveryDescription;

        /// <summary>Recovery sub-section warning.</summary>
        public string RecoveryWarning => Resources.AccountTypeSelection_CurrentPrime_RecoveryWarning;
    }
}
