/*
 * Holds the state a download progress window binds to: a total, a current value and an
 * indeterminate flag, each raising PropertyChanged when it changes, plus a lazily created cancel
 * command that runs the delegate given at construction.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace VALSAFEN.UpdateNotifier
{
	public class DownloadProgressViewModel : INotifyPropertyChanged
	{
		private readonly Action m_CancelDelegate;
		private long m_TotalValue;
		private long m_CurrentValue;
		private DelegateCommand m_CancelCommand;
		private bool m_IsIndeterminate;

		public DownloadProgressViewModel(Action cancelDelegate)
		{
			m_CancelDelegate = cancelDelegate;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public long TotalValue
		{
			get => m_TotalValue;
			set
			{
				if (value == m_TotalValue)
					return;

				// Changing the total, like changing the indeterminate flag, first resets progress
				// to zero, so the reset is announced before the new value.
				CurrentValue = 0;
				m_TotalValue = value;
				OnPropertyChanged("TotalValue");
			}
		}

		public long CurrentValue
		{
			get => m_CurrentValue;
			set
			{
				// Progress only moves forward: with current at 40, setting 30 or 40 is ignored,
				// while 0 or less is always taken as a reset.
				if (value > 0 && value <= m_CurrentValue)
					return;

				m_CurrentValue = value;
				OnPropertyChanged("CurrentValue");
			}
		}

		public bool IsIndeterminate
		{
			get => m_IsIndeterminate;
			set
			{
				if (value == m_IsIndeterminate)
					return;

				CurrentValue = 0;
				m_IsIndeterminate = value;
				OnPropertyChanged("IsIndeterminate");
			}
		}

		public ICommand CancelCommand => m_CancelCommand ??= new DelegateCommand(HandleCancelClickEvent);

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		[SuppressMessage("ReSharper", "UnusedParameter.Local", Justification = "Keep. It's a variable from GUI.")]
		private void HandleCancelClickEvent(object ob)
		{
			m_CancelDelegate();
		}
	}
}
