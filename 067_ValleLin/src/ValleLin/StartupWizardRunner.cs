using System;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.AccountManagement.User;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Views;
using DorbeVex.Client.Library.Tools;
using DorbeVex.Client.Library.Wizards;

namespace ValleLin
{
	/// <summary>
	/// Runs the start-up wizards of the edition build and holds the account context that the
	/// sign-in window and the set-up wizards sign in with (the build's own context, so sign-up offers
	/// the build's application types). A wizard started while nobody is signed in signs in itself:
	/// when it completes, the runner hands the account back through AuthorizationRequired, and the
	/// client then opens the home view as after a sign-in.
	/// </summary>
	internal sealed class StartupWizardRunner
	{
		private IWizardView _view;
		private bool _handsBackAccount;

		public StartupWizardRunner(ValleLinArgs args)
		{
		}

		public event EventHandler<AuthorizationRequiredEventArgs> AuthorizationRequired;

		public OnlineBackupWizardContext AccountContext { get; private set; }

		/// <summary>
		/// True while a wizard that signs in by itself is open: it, not the sign-in window, hands the
		/// account on.
		/// </summary>
		public bool IsInitialized => _view != null && _handsBackAccount;

		public void CreateAccountContext()
		{
			AccountContext = Global.BuildLoader.BuildUi().Context;
		}

		/// <summary>
		/// Closes the open start-up wizard without waiting for the user (the Windows session ends).
		/// </summary>
		public void ForceClose()
		{
			_view?.CloseView();
		}

		/// <summary>
		/// Easy Backup and Advanced have a set-up wizard; a mode without one gives no view.
		/// </summary>
		public bool TryToGetWizardView(StartupModes mode, out IWizardView view)
		{
			view = null;
			var buildUi = Global.BuildLoader.BuildUi();
			if (AccountContext == null)
				CreateAccountContext();

			Wizard wizard;
			switch (mode)
			{
				case StartupModes.EasyBackup:
					wizard = buildUi.WizardBuilder.BuildEasySetupWizard(AccountContext);
					break;
				case StartupModes.Advanced:
					wizard = buildUi.WizardBuilder.BuildSetupWizard(AccountContext);
					break;
				default:
					return false;
			}

			if (wizard == null)
				return false;

			var presenter = buildUi.PresenterLoader.GetPresenter(wizard, RedrawSuspendMode.UseWindowsLowLevelRedrawSuspend);
			view = (IWizardView)presenter.GetView();
			_view = view;
			_handsBackAccount = Global.Account == null;

			view.Completed += completed =>
			{
				bool handBack = _handsBackAccount;
				_view = null;
				_handsBackAccount = false;
				presenter.Dispose();

				if (handBack && completed == true && AccountContext.Account != null)
					AuthorizationRequired?.Invoke(this, new AuthorizationRequiredEventArgs(AccountContext.Account));
			};

			return true;
		}
	}

	/// <summary>
	/// The account a start-up wizard signed in with; the handler sets Result to whether the home view
	/// was opened for it.
	/// </summary>
	internal sealed class AuthorizationRequiredEventArgs : EventArgs
	{
		public AuthorizationRequiredEventArgs(Account account)
		{
			Account = account;
		}

		public Account Account { get; }

		public bool Result { get; set; }
	}
}
