/*
 * Supplies the generic build's settings to the client: fixed feature flags, colors and layout
 * offsets, plus factories for its wizard builder, presenter loader, context, home page, about form
 * and wizard container. Only the resource object is cached; every other factory property creates a
 * new instance on each read. It also builds the expired-account link from credentials, checks the
 * image-stream license and points an existing desktop shortcut at the application's icon.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using VALSAFEN.Build.Generic.UI;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.User;
using DorbeVex.Client.Library.Wizards.Sinacor;
using DorbeVex.Common;
using System.IO;
using DorbeVex.Client.Library.AppServices;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.Wizards;
using DorbeVex.Client.Library.UI.OldWizards.Online;
using DorbeVex.Common.Popups;
using DorbeVex.Client.Library.Repositories;
using DorbeVex.Client.Library.Wizards.Sinacor.Wizard;

namespace VALSAFEN.Build.Generic
{
	public class Build : IBuild
	{
		/// <summary>
		/// Backing field for Resource; stays null until that property is first read.
		/// </summary>
		private IBuildResource m__buildResource;

		public IWizardBuilder WizardBuilder
		{
			// A new builder on every read, so callers that need one shared instance must keep
			// their own reference.
			get { return new WizardBuilderGeneric(); }
		}

		public IBuildResource Resource
		{
			get
			{
				// Created on first access, then reused for the rest of this Build instance's life.
				if( m__buildResource == null )
				{
					m__buildResource = new BuildResource();
				}

				return m__buildResource;
			}
		}

		public bool IsRebrandable
		{
			get { return true; }
		}

		public String WizardHomeAppCaption
		{
			get { return ApplicationSettings.ApplicationCaptionBranded; }
		}

		public String GetAccountExpiredLink( UserCredentials credentials )
		{
			// Fills {username} with the plain login and {password} with the password run through
			// CryptoService.EncryptString; if the template lacks a placeholder, that part is left
			// as it is.
			return (ApplicationSettings.UrlMyAccountPage.Replace( "{username}", credentials.Login ).Replace( "{password}",
				new CryptoService().EncryptString( credentials.Password ) ));
		}

		public Boolean CanDelay
		{
			get { return false; }
		}

		public Boolean CanAutoStart
		{
			get { return false; }
		}

		public System.Drawing.Color UpgradeButtonForeColor
		{
			get { return System.Drawing.Color.White; }
		}

		public System.Drawing.Color UpgradeButtonHotColor
		{
			get { return System.Drawing.Color.White; }
		}

		public System.Drawing.Color MenuButtonForeColor
		{
			get { return System.Drawing.Color.Black; }
		}

		public int PromoSignXPosition
		{
			get { return 153; }
		}

		public int MenuButtonYPosition
		{
			get { return 12; }
		}

		#region "Implementation of IBuild"

		public IPresenterLoader PresenterLoader
		{
			// Like the other factory properties here, this hands out a fresh object on each read.
			get { return new PresenterLoader(); }
		}

		public OnlineBackupWizardContext Context
		{
			get { return new OnlineBackupWizardContext(); }
		}

		public FrmWizardHomePage HomePage
		{
			get { return new FrmWizardHomePageGeneric(); }
		}

		public FrmAbout FrmAbout
		{
			get { return new FrmAbout(); }
		}

		/// <summary>
		/// Gets the Old Online Backup wizard container.
		/// </summary>
		/// <value>The Old Online Backup wizard container.</value>
		public VALSAFENWizardContainer WizardContainer
		{
			get { return new VALSAFENWizardContainer(); }
		}

		public Boolean AuthorizedToRun
		{
			get { return true; }
		}

		/// <summary>
		/// Sets the icon of the application shortcut that sits on the all user's desktop.
		/// </summary>
		public void SetApplicationDesktopIcon()
		{
			// Declared outside the try so the catch can log it; it is still empty if the failure
			// comes before the path is combined.
			var desktopShortcutPath = String.Empty;
			try
			{
				var deskShortCut = new Shortcut();
				desktopShortcutPath = Path.Combine( GetAllUsersDesktopFolderPath(), ApplicationSettings.ApplicationCaption + ".url" );
				// An existing shortcut is only updated, never created, so with no file this method
				// does nothing.
				if( File.Exists( desktopShortcutPath ) )
				{
					deskShortCut.Load( desktopShortcutPath );
					deskShortCut.IconPath = ApplicationSettings.DesktopIconPath();
					deskShortCut.Save( desktopShortcutPath );
					deskShortCut.Resolve();
				}
			}
			catch( Exception e )
			{
				// Any failure is logged and swallowed, so callers never get an exception from this
				// method.
				SysLog.Error( e, String.Format( "Unable to set the IconPath for {0}.", desktopShortcutPath ) );
			}
		}

		[DllImport( "shfolder.dll", CharSet = CharSet.Auto )]
		private static extern int SHGetFolderPath( IntPtr hwndOwner, int nFolder, IntPtr hToken, int dwFlags,
			StringBuilder lpszPath );

		public static String GetAllUsersDesktopFolderPath()
		{
			var result = new StringBuilder( 260 ); // MAX_PATH
			// SHGetFolderPath writes the folder path into the buffer, which is then read back with
			// ToString.
			SHGetFolderPath( IntPtr.Zero, 25, IntPtr.Zero, 0, result );
			return (result.ToString());
		}

		#endregion

		#region IBuild Members

		public Boolean ShowSupportTab
		{
			get { return false; }
		}

		public Boolean CanUpgrade
		{
			get { return false; }
		}

		#endregion

		#region IBuild Members


		public bool CanUseImageStream( UserCredentials credentials )
		{
			// The whole decision comes from the repository's license check for these credentials.
			return ImageStreamRepository.HasLicense( credentials );
		}

		#endregion
	}
}
