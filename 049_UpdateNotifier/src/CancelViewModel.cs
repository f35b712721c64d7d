/*
 * Provides a command object and a progress view model for a cancelable operation. RelayCommand
 * forwards ICommand calls to the delegates it was given, and ProgressModel holds the total,
 * current and indeterminate progress values, raising PropertyChanged when a setter accepts a
 * change. Changing the total or the indeterminate flag first resets the current value to zero, so
 * listeners see CurrentValue change before the other property. Both classes keep their handler
 * lists with lock-free compare-and-swap loops, and ProgressModel hands out one RelayCommand bound
 * to its Cancel method.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Input;

public sealed class RelayCommand : ICommand
{
  private readonly Predicate<object> canExecute;

  private readonly Action<object> execute;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private EventHandler canExecuteChanged;

  public RelayCommand(Action<object> execute) : this(execute, null) {
  }

  public RelayCommand(Action<object> execute, Predicate<object> canExecute) {
    this.execute = execute;
    this.canExecute = canExecute;
  }

  public event EventHandler CanExecuteChanged {
    // Combines onto a snapshot and swaps it in only if the field still holds that snapshot; if
    // another thread changed it meanwhile, CompareExchange returns the newer list and the loop
    // retries on it, so no subscription is lost.
    add {
      EventHandler current = canExecuteChanged;
      EventHandler previous;
      do {
        previous = current;
        EventHandler combined = (EventHandler)Delegate.Combine(previous, (Delegate)value);
        current = Interlocked.CompareExchange<EventHandler>(ref canExecuteChanged, combined, previous);
      }
      while (current != (object)previous);
    }
    // Same retry loop as add, using Delegate.Remove; removing a handler that was never added
    // leaves the list unchanged.
    remove {
      EventHandler current = canExecuteChanged;
      EventHandler previous;
      do {
        previous = current;
        EventHandler remaining = (EventHandler)Delegate.Remove(previous, (Delegate)value);
        current = Interlocked.CompareExchange<EventHandler>(ref canExecuteChanged, remaining, previous);
      }
      while (current != (object)previous);
    }
  }

  /// <summary>
  /// With no predicate, the command can always execute.
  /// </summary>
  public bool CanExecute(object parameter) {
    bool noPredicate = canExecute == null;
    bool result;
    if (noPredicate) {
      result = true;
    } else {
      result = canExecute(parameter);
    }
    return result;
  }

  public void Execute(object parameter) {
    execute(parameter);
  }
}

public sealed partial class ProgressModel : INotifyPropertyChanged
{
  private readonly Action cancelAction;

  private long totalValue;

  private long currentValue;

  private RelayCommand cancelCommand;

  private bool isIndeterminate;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private PropertyChangedEventHandler propertyChanged;

  public ProgressModel(Action cancelAction) {
    this.cancelAction = cancelAction;
  }

  public event PropertyChangedEventHandler PropertyChanged {
    add {
      PropertyChangedEventHandler current = propertyChanged;
      PropertyChangedEventHandler previous;
      do {
        previous = current;
        PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(previous, (Delegate)value);
        current = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref propertyChanged, combined, previous);
      }
      while (current != (object)previous);
    }
    remove {
      PropertyChangedEventHandler current = propertyChanged;
      PropertyChangedEventHandler previous;
      do {
        previous = current;
        PropertyChangedEventHandler remaining = (PropertyChangedEventHandler)Delegate.Remove(previous, (Delegate)value);
        current = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref propertyChanged, remaining, previous);
      }
      while (current != (object)previous);
    }
  }

  public long TotalValue {
    get {
      return totalValue;
    }

    // An equal value is skipped with no notification.
    set {
      bool unchanged = value == totalValue;
      if (unchanged) {
        return;
      }
      // Runs before the new total is stored, so progress counted against the old total never
      // carries over to the new one.
      CurrentValue = 0L;
      totalValue = value;
      OnPropertyChanged("TotalValue");
    }
  }

  public long CurrentValue {
    get {
      return currentValue;
    }

    set {
      // Zero or negative values are always accepted as a reset, and positive values only when they
      // move forward. For example, at 40, setting 30 is ignored, 50 is kept, and 0 is kept and
      // raises a change even when the value is already 0.
      bool ignored = value > 0L && !(value > currentValue);
      if (ignored) {
        return;
      }
      currentValue = value;
      OnPropertyChanged("CurrentValue");
    }
  }

  public bool IsIndeterminate {
    get {
      return isIndeterminate;
    }

    set {
      bool unchanged = value == isIndeterminate;
      if (unchanged) {
        return;
      }
      CurrentValue = 0L;
      isIndeterminate = value;
      OnPropertyChanged("IsIndeterminate");
    }
  }

  /// <summary>
  /// Built on first read and reused after that; it has no predicate, so CanExecute always returns
  /// true.
  /// </summary>
  public ICommand CancelCommand {
    get {
      RelayCommand command = cancelCommand;
      if (command == null) {
        command = (cancelCommand = new RelayCommand(Cancel));
      }
      return command;
    }
  }
}
