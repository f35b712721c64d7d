// Strongly typed access to EvriTro.Properties.Resources (Resources.resx beside this file): the tray
// menu texts LiveProtectApplicationContext reads. Written from its caller; it is not in the first commit.
namespace EvriTro.Properties {

    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("EvriTro.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open {0}.
        /// </summary>
        internal static string miStart_Text {
            get { return ResourceManager.GetString("miStart_Text", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to -.
        /// </summary>
        internal static string miSep_Text {
            get { return ResourceManager.GetString("miSep_Text", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Exit.
        /// </summary>
        internal static string miExit_Text {
            get { return ResourceManager.GetString("miExit_Text", resourceCulture); }
        }
    }
}
