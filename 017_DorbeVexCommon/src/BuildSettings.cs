/*
 * Holds build and branding switches as static properties, so any code in the process can read
 * feature toggles, colour strings and names without creating an object. Most getters return a
 * fixed literal, so their values change only when this code is edited and rebuilt. The
 * auto-properties with public setters are the only mutable state here. They start as false and
 * keep whatever value a caller last assigned, so readers depend on that assignment happening
 * before they check.
 */
using System;

namespace DorbeVex.Common
{
    public static class BuildSettings
    {
        public static bool FirstRunSignUp
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returned in the hash-prefixed six-digit hex form, so callers need a colour parser that
        /// accepts that notation.
        /// </summary>
        public static string BackupReportHeaderColor
        {
            get
            {
                return "#0A3F94";
            }
        }

        /// <summary>
        /// Use BuildSettings.CompanyName in your code. For properties based on operations etc use BrandingVariables.CompanyName.
        /// </summary>
        public static string CompanyName
        {
            get
            {
                return "";
            }
        }

        public static string ProductLandingPage
        {
            get
            {
                return "";
            }
        }

        public static string CustomVersion
        {
            get
            {
                return "";
            }
        }


        /// <summary>
        /// Each flag below is a constant getter, so a check against it always takes the same branch
        /// in every run of a given build.
        /// </summary>
        public static bool TrayUIEnabled
        {
            get
            {
                return true;
            }
        }

        public static bool LocalBackupEnabled
        {
            get
            {
                return true;
            }
        }

        public static bool ShowGoToWebPortal
        {
            get
            {
                return true;
            }
        }


        public static bool ShowLogout
        {
            get
            {
                return true;
            }
        }
        public static bool ShowClassicView
        {
            get
            {
                return true;
            }
        }
        public static bool ShowSupportLink
        {
            get
            {
                return true;
            }
        }


        public static bool ShowLogoInWizardHeader
        {
            get
            {
                return true;
            }
        }

        public static bool ShowTextInWizardHeader
        {
            get
            {
                return true;
            }
        }


        public static bool BackupReportsEnabled
        {
            get
            {
                return true;
            }
        }

        public static bool ShowLogInAutomatically
        {
            get
            {
                return true;
            }
        }
        public static bool ShowForgotPassword
        {
            get
            {
                return true;
            }
        }

        public static bool PollRemotePolicy
        {
            get
            {
                return true;
            }
        }

        public static bool ShowChangePassword
        {
            get
            {
                return true;
            }
        }

        public static bool UseMessaging
        {
            get
            {
                return true;
            }
        }


        /// <summary>
        /// Fixed at false, unlike most of the neighbouring flags, so code gated on it stays off.
        /// </summary>
        public static bool IsPmu
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// This is a writable auto-property, not a constant. It starts as false and holds one value
        /// shared by every thread, with no synchronization around reads or writes.
        /// </summary>
        public static bool SkipScannerStep { get; set; }

        public static string HomePageTabHeaderTextColor
        {
            get
            {
                return "#6B6B6B";
            }
        }

        public static bool LoginAsAdminAllowed
        {
            get
            {
                return true;
            }
        }

        public static bool ReduceFlickering
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The name is a literal here, so changing the text shown in messages means editing this
        /// getter and rebuilding.
        /// </summary>
        public static string WindowsServiceNameForMessages
        {
            get { return "VALSAFEN Online Backup"; }
        }


        /// <summary>
        /// Both of these are settable at run time and read false until some caller assigns them, so
        /// the order of startup code decides what readers see.
        /// </summary>
        public static bool HideChangeAccountType { get; set; }
        public static bool ShowPhoneOnSignUp { get; set; }
        public static bool HideUpdateNotifierPopup
        {
            get
            {
                return false;
            }
        }
        public static bool PollAdvRemoteSettings
        {
            get
            {
                return false;
            }
        }
        public static bool AllowIgnorePolicy
        {
            get
            {
                return false;
            }
        }
        public static bool HideCreateUltrasafeAccont
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// This is run-time mutable and false by default. A caller must set it before any code that
        /// reads it, or that code sees false.
        /// </summary>
        public static bool SwitchOffVellaDorSdkAuthorization { get; set; }
        public static bool HideAccountSize
        {
            get
            {
                return false;
            }
        }

        public static string ProviderId
        {
            get
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// With a constant false, any caller that tests this flag before an SDK query takes the
        /// branch that skips the query.
        /// </summary>
        public static bool CheckIfBackupAllowedThroughSDK
        {
            get
            {
                // check if backup for infected files are blocked via SDK when they are installed
                return false;
            }
        }

        public static bool CheckIfFileInfectedThroughSDK
        {
            get
            {
                // check if the file is infected when it is installed
                return false;
            }
        }

        /// <summary>
        /// This is writable and false until assigned. Any reader shares the single static value
        /// with every other caller in the process.
        /// </summary>
        public static bool UseExternalLibraryCommunicator { get; set; }
    }
}
