/*
 * Steps of a prime key setup, from intro through escrow fetching, entry and persisting.
 */
namespace PresentationLibW.ViewModel.AccountTypeSelection
{
    public enum PrimeKeySetupStep
    {
        Intro,
        EscrowFetching,
        KeyEntry,
        EndpointModeSelection,
        ConvenientPassphraseEntry,
        KeyDelivery,
        Persisting,
        Completed
    }
}
