/*
 * Drives a dialog for choosing an account's security type: it builds three selectable cards and,
 * for the selected card, a detail view model that decides which buttons the view shows. The
 * constructor sets the starting state, either locked at once for SSO accounts or resolved in the
 * background from the current type and a backed-up-files check. That state controls which cards
 * can be picked and which locked message is shown. OK can run an optional type-change delegate
 * before raising CloseRequested. When the UltraSafeMax card shows the migration detail, that
 * detail's progress locks card selection, and its completion switches the dialog to the Prime
 * state in place.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using VALSAFEN.Client.Core.Secure.Container;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;

namespace PresentationLibW.ViewModel.AccountTypeSelection
{
    public sealed class AccountTypeSelectionViewModel : NotificationObject, IDisposable
    {
        private readonly IRecoveryPhraseGenerator _phraseGenerator;
        /// <summary>
        /// Handed to the migration detail built for the UltraSafeMax card; it is not called
        /// directly here.
        /// </summary>
        private readonly Func<PrimeAccountSetup, IProgress<string>, CancellationToken, Task> _dataMigrationAction;
        /// <summary>
        /// Optional; when null, OK closes the dialog with the chosen type and changes nothing
        /// itself.
        /// </summary>
        private readonly Func<SecurityTypeContract, string, CancellationToken, Task> _typeChangeAction;
        private readonly IPrimeKeyDeliverySink _deliverySink;
        private readonly string _accountEmail;

        private AccountTypeCardViewModel _selectedCard;
        private object _detailViewModel;
        private bool _isLocked;
        private bool _isLoading;
        private ICommand _okCommand;
        private ICommand _cancelCommand;
        private ICommand _selectCardCommand;
        /// <summary>
        /// Re-entrancy guard so that notifications raised while finalizing cannot start a second
        /// finalization.
        /// </summary>
        private bool _isPrimeFinalizeInProgress;
        /// <summary>
        /// Holds the one migration detail carrying our PropertyChanged handler, so it can be
        /// unhooked and disposed before another detail replaces it.
        /// </summary>
        private UltraSafePrimeDetailViewModel _subscribedPrimeDetailViewModel;

        private SecurityTypeContract _currentType;
        private AccountState _accountState;
        /// <summary>
        /// Shown while IsLoading is true; ExecuteOkAsync swaps in the changing-type text and
        /// restores this value afterwards.
        /// </summary>
        private string _busyMessage = Properties.Resources.AccountTypeSelection_BusyMessage_CheckingStatus;

        public ObservableCollection<AccountTypeCardViewModel> Cards { get; } =
            new ObservableCollection<AccountTypeCardViewModel>();

        /// <summary>
        /// Throws for a null phrase generator or migration action; the other delegates and the sink
        /// may be null.
        /// </summary>
        public AccountTypeSelectionViewModel(
            SecurityTypeContract currentType,
            bool isSsoAccount,
            Func<CancellationToken, Task<bool>> hasBackedUpFiles,
            IRecoveryPhraseGenerator phraseGenerator,
            Func<PrimeAccountSetup, IProgress<string>, CancellationToken, Task> dataMigrationAction,
            Func<SecurityTypeContract, string, CancellationToken, Task> typeChangeAction = null,
            IPrimeKeyDeliverySink deliverySink = null,
            string accountEmail = null)
        {
            _phraseGenerator = phraseGenerator ?? throw new ArgumentNullException(nameof(phraseGenerator));
            _dataMigrationAction = dataMigrationAction ?? throw new ArgumentNullException(nameof(dataMigrationAction));
            _typeChangeAction = typeChangeAction;
            _deliverySink = deliverySink;
            _accountEmail = accountEmail;

            CurrentType = currentType;

            if (isSsoAccount)
            {
                // Assigned to the field first, so the setter call inside Initialize sees no change
                // and raises no notifications during construction.
                _accountState = AccountState.SsoLocked;
                Initialize(AccountState.SsoLocked);
                return;
            }

            _accountState = AccountState.Empty;
            IsLoading = true;
            // Fire-and-forget: the constructor returns with IsLoading true and empty Cards, and
            // they fill in after the check completes.
            _ = InitializeAsync(currentType, hasBackedUpFiles);
        }

        private async Task InitializeAsync(
            SecurityTypeContract currentType,
            Func<CancellationToken, Task<bool>> hasBackedUpFiles)
        {
            AccountState state;

            try
            {
                // Max and Prime accounts never query backed-up files; only other types do, and a
                // null delegate counts as no data, giving Empty.
                if (currentType == SecurityTypeContract.UltraSafeMax)
                    state = AccountState.IsMax;
                else if (currentType == SecurityTypeContract.UltraSafePrime)
                    state = AccountState.IsPrime;
                else
                {
                    bool hasData = hasBackedUpFiles != null && await hasBackedUpFiles(CancellationToken.None);
                    state = hasData ? AccountState.HasData : AccountState.Empty;
                }
            }
            catch
            {
                // A failed check is treated as having data, so Regular and UltraSafe become
                // unavailable while UltraSafeMax stays available.
                state = AccountState.HasData;
            }
            finally
            {
                IsLoading = false;
            }

            // Runs after the finally block, so the loading overlay is already cleared when the
            // cards appear.
            Initialize(state);
        }

        /// <summary>
        /// Rebuilds the whole card list for the given state and reselects. The card for the current
        /// type is preferred even when it is unavailable; otherwise the first available card is
        /// chosen. If neither exists, nothing is selected.
        /// </summary>
        private void Initialize(AccountState state)
        {
            AccountState = state;

            var cards = BuildCards(CurrentType, state);
            Cards.Clear();
            foreach (var card in cards)
                Cards.Add(card);

            var initial = FindCard(CurrentType) ?? FindFirstAvailable();
            if (initial != null)
                SelectCard(initial);
        }

        public event EventHandler<AccountTypeSelectionResult> CloseRequested;

        public SecurityTypeContract CurrentType
        {
            get { return _currentType; }
            private set
            {
                if (_currentType == value) return;
                _currentType = value;
                OnPropertyChanged(nameof(CurrentType));
            }
        }

        public AccountState AccountState
        {
            get { return _accountState; }
            private set
            {
                if (_accountState == value) return;
                _accountState = value;
                OnPropertyChanged(nameof(AccountState));
                // These derived properties read AccountState, so they must be re-announced
                // whenever it changes.
                OnPropertyChanged(nameof(AllTypesLocked));
                OnPropertyChanged(nameof(LockedMessage));
                OnPropertyChanged(nameof(ShowLockedMessage));
            }
        }

        public AccountTypeCardViewModel SelectedCard
        {
            get { return _selectedCard; }
            private set
            {
                if (ReferenceEquals(_selectedCard, value)) return;
                // Only the selected card carries IsSelected = true; the previous card is cleared
                // before the new one is set.
                if (_selectedCard != null) _selectedCard.IsSelected = false;
                _selectedCard = value;
                if (_selectedCard != null) _selectedCard.IsSelected = true;
                OnPropertyChanged(nameof(SelectedCard));
                OnPropertyChanged(nameof(ShowMigrateCommit));
            }
        }

        public object DetailViewModel
        {
            get { return _detailViewModel; }
            private set
            {
                if (_detailViewModel == value) return;
                _detailViewModel = value;
                OnPropertyChanged(nameof(DetailViewModel));
                OnPropertyChanged(nameof(ShowOkCancel));
                OnPropertyChanged(nameof(ShowMigrateCommit));
                OnPropertyChanged(nameof(ShowCloseOnly));
                // OkCommand is re-announced with the detail so the view re-queries the command
                // when the detail changes.
                OnPropertyChanged(nameof(OkCommand));
            }
        }

        /// <summary>
        /// Regular and UltraSafe details use OK/Cancel. Migrate/commit wording is additionally
        /// limited to a card that is not the current type.
        /// </summary>
        public bool ShowOkCancel => DetailViewModel is RegularDetailViewModel || DetailViewModel is UltraSafeDetailViewModel;
        public bool ShowMigrateCommit => ShowOkCancel && SelectedCard != null && !SelectedCard.IsCurrent;
        /// <summary>
        /// Details for an account that is already Max or Prime offer only a Close button.
        /// </summary>
        public bool ShowCloseOnly => DetailViewModel is CurrentPrimeInfoViewModel || DetailViewModel is UltraSafeMaxDetailViewModel;

        public bool AllTypesLocked =>
            AccountState == AccountState.IsMax || AccountState == AccountState.IsPrime || AccountState == AccountState.SsoLocked;

        public string LockedMessage
        {
            get
            {
                if (AccountState == AccountState.SsoLocked)
                    return Properties.Resources.AccountTypeSelection_LockedMessage_Sso;
                if (AccountState == AccountState.IsMax)
                    return Properties.Resources.AccountTypeSelection_LockedMessage_IsMax;
                if (AccountState == AccountState.IsPrime)
                    return Properties.Resources.AccountTypeSelection_LockedMessage_IsPrime;
                if (AccountState == AccountState.HasData)
                    return Properties.Resources.AccountTypeSelection_LockedMessage_HasData;
                // Empty state has no message, which makes ShowLockedMessage false.
                return null;
            }
        }

        public bool ShowLockedMessage => !string.IsNullOrEmpty(LockedMessage);

        public bool IsLoading
        {
            get { return _isLoading; }
            private set
            {
                if (_isLoading == value) return;
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
                OnPropertyChanged(nameof(ContentVisibility));
            }
        }

        /// <summary>
        /// Hidden rather than Collapsed keeps the content's layout space reserved while the busy
        /// overlay is up.
        /// </summary>
        public Visibility ContentVisibility => IsLoading ? Visibility.Hidden : Visibility.Visible;

        public string BusyMessage
        {
            get { return _busyMessage; }
            private set
            {
                if (_busyMessage == value) return;
                _busyMessage = value;
                OnPropertyChanged(nameof(BusyMessage));
            }
        }

        public bool IsLocked
        {
            get { return _isLocked; }
            private set
            {
                if (_isLocked == value) return;
                _isLocked = value;
                OnPropertyChanged(nameof(IsLocked));
            }
        }

        public ICommand SelectCardCommand
        {
            get
            {
                // Created once on first access and cached, so the view always binds to the same
                // instance.
                return _selectCardCommand ?? (_selectCardCommand = new DelegateCommand<AccountTypeCardViewModel>(card =>
                {
                    // Clicks are ignored while a migration or type change holds IsLocked, and on
                    // cards that are neither available nor current.
                    if (card == null || IsLocked) return;
                    if (!card.IsAvailable && !card.IsCurrent) return;
                    SelectCard(card);
                }));
            }
        }

        public ICommand OkCommand
        {
            get
            {
                // The async lambda is awaited inside the delegate, so Execute returns to the
                // caller before the type change finishes.
                return _okCommand ?? (_okCommand = new DelegateCommand(
                    async () => await ExecuteOkAsync(),
                    CanExecuteOk));
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return _cancelCommand ?? (_cancelCommand = new DelegateCommand(() =>
                {
                    CloseRequested?.Invoke(this, new AccountTypeSelectionResult { Confirmed = false });
                }));
            }
        }

        /// <summary>
        /// Order matters: the old migration detail is unhooked and disposed first, then the new
        /// detail is built for the new card. Re-evaluating OK afterwards enables or disables the
        /// button for the new card.
        /// </summary>
        private void SelectCard(AccountTypeCardViewModel card)
        {
            UnsubscribeDetailHandlers();
            SelectedCard = card;
            DetailViewModel = BuildDetail(card.Type);
            ((DelegateCommand)OkCommand).RaiseCanExecuteChanged();

            if (DetailViewModel is UltraSafePrimeDetailViewModel prime)
            {
                _subscribedPrimeDetailViewModel = prime;
                _subscribedPrimeDetailViewModel.PropertyChanged += OnPrimeDetailPropertyChanged;
            }
        }

        private void UnsubscribeDetailHandlers()
        {
            if (_subscribedPrimeDetailViewModel != null)
            {
                _subscribedPrimeDetailViewModel.PropertyChanged -= OnPrimeDetailPropertyChanged;
                // The detail is disposed here, not only unhooked, because switching cards discards
                // it.
                _subscribedPrimeDetailViewModel.Dispose();
                _subscribedPrimeDetailViewModel = null;
            }
        }

        public void Dispose()
        {
            UnsubscribeDetailHandlers();
            (_detailViewModel as IDisposable)?.Dispose();
        }

        private void OnPrimeDetailPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Guards against events that arrive after the detail has been unhooked.
            if (_subscribedPrimeDetailViewModel == null) return;

            if (args.PropertyName == nameof(UltraSafePrimeDetailViewModel.IsInProgress))
                IsLocked = _subscribedPrimeDetailViewModel.IsInProgress;

            if (args.PropertyName == nameof(UltraSafePrimeDetailViewModel.IsCompleted) &&
                _subscribedPrimeDetailViewModel.IsCompleted)
                _ = FinalizePrimeMigrationAsync();
        }

        private bool CanExecuteOk()
        {
            if (SelectedCard == null) return false;
            // The current card stays confirmable even when the state makes it unavailable, for
            // example Regular in HasData state.
            return SelectedCard.IsAvailable || SelectedCard.IsCurrent;
        }

        /// <summary>
        /// With a type-change delegate, the UI is locked and shows the busy overlay until the
        /// delegate finishes; the delegate receives a null pass phrase. A failure restores the UI
        /// and leaves the dialog open. Success restores it too and then falls through to the close
        /// request.
        /// </summary>
        private async Task ExecuteOkAsync()
        {
            var type = SelectedCard.Type;

            if (_typeChangeAction != null)
            {
                IsLocked = true;
                BusyMessage = Properties.Resources.AccountTypeSelection_BusyMessage_ChangingType;
                IsLoading = true;

                try
                {
                    await _typeChangeAction(type, null, CancellationToken.None);
                }
                catch
                {
                    IsLoading = false;
                    IsLocked = false;
                    BusyMessage = Properties.Resources.AccountTypeSelection_BusyMessage_CheckingStatus;
                    return;
                }

                IsLoading = false;
                IsLocked = false;
                BusyMessage = Properties.Resources.AccountTypeSelection_BusyMessage_CheckingStatus;
            }

            CloseRequested?.Invoke(this, new AccountTypeSelectionResult
            {
                Confirmed = true,
                SelectedType = type,
                PassPhrase = null
            });
        }

        /// <summary>
        /// Rebuilds the cards for the stored state without re-querying anything, and unlocks
        /// selection.
        /// </summary>
        private void ReinitializeToCurrentCloudState()
        {
            IsLocked = false;
            Initialize(AccountState);
        }

        /// <summary>
        /// Runs synchronously and returns a completed task. Setting IsPrime locks every card, and
        /// the flag is cleared in finally so a thrown exception cannot block a later finalization.
        /// </summary>
        private Task FinalizePrimeMigrationAsync()
        {
            if (_isPrimeFinalizeInProgress)
                return Task.CompletedTask;

            _isPrimeFinalizeInProgress = true;

            try
            {
                CurrentType = SecurityTypeContract.UltraSafePrime;
                AccountState = AccountState.IsPrime;
                IsLocked = false;
                BusyMessage = Properties.Resources.AccountTypeSelection_BusyMessage_CheckingStatus;

                // Uses the card-only refresh rather than SelectCard, so the finished migration
                // detail stays on screen instead of being rebuilt.
                RefreshCardsKeepingDetail();
            }
            finally
            {
                _isPrimeFinalizeInProgress = false;
            }

            return Task.CompletedTask;
        }

        private void RefreshCardsKeepingDetail()
        {
            var cards = BuildCards(CurrentType, AccountState);
            Cards.Clear();
            foreach (var card in cards)
                Cards.Add(card);

            // With CurrentType now UltraSafePrime, FindCard maps it to the UltraSafeMax card.
            var primeCard = FindCard(CurrentType);
            if (primeCard == null) return;

            if (_selectedCard != null)
                _selectedCard.IsSelected = false;

            // The backing field is set directly to skip the setter's detail-related notifications;
            // only SelectedCard is re-announced.
            _selectedCard = primeCard;
            _selectedCard.IsSelected = true;
            OnPropertyChanged(nameof(SelectedCard));
        }

        private AccountTypeCardViewModel FindCard(SecurityTypeContract type)
        {
            // No Prime card exists, so Prime accounts are matched to the UltraSafeMax card.
            var normalized = type == SecurityTypeContract.UltraSafePrime
                ? SecurityTypeContract.UltraSafeMax
                : type;

            foreach (var card in Cards)
            {
                if (card.Type == normalized)
                    return card;
            }

            return null;
        }

        private AccountTypeCardViewModel FindFirstAvailable()
        {
            // Cards are checked in build order (Regular, UltraSafe, UltraSafeMax), so in HasData
            // state this returns UltraSafeMax.
            foreach (var card in Cards)
            {
                if (card.IsAvailable)
                    return card;
            }

            return null;
        }

        /// <summary>
        /// Always builds the same three cards, with the last two arguments of each derived from the
        /// current type and state. The Regular and UltraSafe values are true only in Empty state;
        /// the UltraSafeMax value is true unless the state is IsMax, IsPrime or SsoLocked. For
        /// example, HasData gives false, false and true.
        /// </summary>
        private static ObservableCollection<AccountTypeCardViewModel> BuildCards(
            SecurityTypeContract current,
            AccountState state)
        {
            bool locked = state == AccountState.IsMax || state == AccountState.IsPrime || state == AccountState.SsoLocked;

            return new ObservableCollection<AccountTypeCardViewModel>
            {
                new AccountTypeCardViewModel(
                    SecurityTypeContract.Regular,
                    Properties.Resources.AccountTypeSelection_Card_Regular_Title,
                    Properties.Resources.AccountTypeSelection_Card_Regular_Description,
                    current == SecurityTypeContract.Regular,
                    !locked && state == AccountState.Empty),
                new AccountTypeCardViewModel(
                    SecurityTypeContract.UltraSafe,
                    Properties.Resources.AccountTypeSelection_Card_UltraSafe_Title,
                    Properties.Resources.AccountTypeSelection_Card_UltraSafe_Description,
                    current == SecurityTypeContract.UltraSafe,
                    !locked && state == AccountState.Empty),
                new AccountTypeCardViewModel(
                    SecurityTypeContract.UltraSafeMax,
                    Properties.Resources.AccountTypeSelection_Card_UltraSafeMax_Title,
                    Properties.Resources.AccountTypeSelection_Card_UltraSafeMax_Description,
                    current == SecurityTypeContract.UltraSafeMax || current == SecurityTypeContract.UltraSafePrime,
                    !locked)
            };
        }

        /// <summary>
        /// The UltraSafeMax card gives a close-only info detail when the account is already Max or
        /// Prime, and otherwise the migration detail. That detail gets a default delivery sink when
        /// none was supplied.
        /// </summary>
        private object BuildDetail(SecurityTypeContract type)
        {
            switch (type)
            {
                case SecurityTypeContract.Regular:
                    return new RegularDetailViewModel();

                case SecurityTypeContract.UltraSafe:
                    return new UltraSafeDetailViewModel();

                case SecurityTypeContract.UltraSafeMax:
                    if (AccountState == AccountState.IsMax)
                        return new UltraSafeMaxDetailViewModel();

                    if (AccountState == AccountState.IsPrime)
                        return new CurrentPrimeInfoViewModel();

                    return new UltraSafePrimeDetailViewModel(
                        _phraseGenerator,
                        _deliverySink ?? new DefaultPrimeKeyDeliverySink(),
                        _accountEmail,
                        _dataMigrationAction);

                default:
                    // Any type not matched above falls back to the Regular detail, which shows
                    // OK/Cancel.
                    return new RegularDetailViewModel();
            }
        }
    }
}
