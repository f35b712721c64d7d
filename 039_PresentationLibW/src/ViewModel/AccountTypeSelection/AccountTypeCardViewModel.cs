using Microsoft.Practices.Prism.ViewModel;
using PresentationLibW.Properties;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;

namespace PresentationLibW.ViewModel.AccountTypeSelection;

/// <summary>
/// View model for a single security-model card. The selection state is
/// the only mutable property — everything else is set from the
/// constructor arguments.
/// </summary>
public sealed class AccountTypeCardViewModel : NotificationObject
{
    private bool _isSelected;

    /// <summary>
    /// These values are fixed for the card's lifetime, so only IsSelected raises change
    /// notifications.
    /// </summary>
    public AccountTypeCardViewModel(
        SecurityTypeContract type,
        string title,
        string description,
        bool isCurrent,
        bool isAvailable)
    {
        Type = type;
        Title = title;
        Description = description;
        IsCurrent = isCurrent;
        IsAvailable = isAvailable;
    }

    /// <summary>The security type this card represents.</summary>
    public SecurityTypeContract Type { get; }

    /// <summary>Localized title rendered at the top of the card.</summary>
    public string Title { get; }

    /// <summary>
    /// Localized multi-line description rendered below the title.
    /// </summary>
    public string Description { get; }

    /// <summary>
    /// True when this card represents the account's currently active
    /// security type.
    /// </summary>
    public bool IsCurrent { get; }

    /// <summary>
    /// False when the card is for a mode the account is not allowed to
    /// switch to.
    /// </summary>
    public bool IsAvailable { get; }

    /// <summary>
    /// True when this card is the current selection. Setting it notifies
    /// the change but does not enforce single-selection.
    /// </summary>
    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            if (_isSelected == value)
            {
                return;
            }

            _isSelected = value;
            // Nothing else here depends on selection, so only IsSelected is notified. Keeping a
            // single selection across cards is up to the owner.
            OnPropertyChanged(nameof(IsSelected));
        }
    }

    /// <summary>
    /// User-visible status label: current, available or unavailable,
    /// depending on the card state.
    /// </summary>
    public string StatusLabel
    {
        get
        {
            // Current takes precedence. A current card shows the current label even when
            // IsAvailable is false.
            if (IsCurrent)
            {
                return Resources.AccountTypeSelection_Card_Status_Current;
            }

            return IsAvailable
                ? Resources.AccountTypeSelection_Card_Status_Available
                : Resources.AccountTypeSelection_Card_Status_Unavailable;
        }
    }
}
