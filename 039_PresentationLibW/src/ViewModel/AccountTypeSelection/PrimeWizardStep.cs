/*
 * Wizard steps; UltraSafePrimeDetailViewModel sets only Intro, its default value, and KeyDelivery,
 * DataMigration and Completed.
 */
namespace PresentationLibW.ViewModel.AccountTypeSelection
{
    public enum PrimeWizardStep
    {
        Intro,
        EndpointModeSelection,
        ConvenientPassphraseEntry,
        EmptyAccountWarning,
        KeyGeneration,
        RecoveryModeSelection,
        RecoveryPassPhrase,
        RecoveryPhrase,
        KeyDelivery,
        DataMigration,
        Completed
    }
}
