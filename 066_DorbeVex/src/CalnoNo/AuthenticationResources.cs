/*
 * Looks up four display strings from the "CalnoNo.Authentication" resources embedded in this
 * assembly. Each string property passes a fixed key to one helper, which reads through a
 * ResourceManager created on first use, with the culture captured when the class is first used.
 */
namespace CalnoNo
{
    using System.Globalization;
    using System.Resources;
    
    
   internal class AuthenticationResources
    {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// Culture is read only once, here, so later changes to AppSettings.Culture do not change
        /// which culture the lookups use.
        /// </summary>
        static AuthenticationResources() {
            resourceCulture = Culture;
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // The manager is built on the first access and that same instance is returned
                // afterwards.
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CalnoNo.Authentication", typeof(AuthenticationResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return VALSAFENTools.AppSettings.Culture;
            }
           
        }

        /// <summary>
        /// Uses the stored resourceCulture rather than the Culture property. ResourceManager falls
        /// back to the neutral resources when the culture has no entry, and returns null if no
        /// entry exists anywhere.
        /// </summary>
        private static string GetLocalizedString(string key)
        {
            return ResourceManager.GetString(key, resourceCulture);
        }
        
        /// <summary>
        /// Keys have the form element-name.property, e.g. "lblDesc.Text"; "this.Text" holds the
        /// container's own Text value.
        /// </summary>
        internal static string Authentication_LabelDescriptionText {
            get {
                return GetLocalizedString("lblDesc.Text");
            }
        }
        
        internal static string Authentication_Text {
            get {
                return GetLocalizedString("this.Text");
            }
        }
      
        internal static string Authentication_CancelText {
            get {
                return GetLocalizedString("btnCancel.Text");
            }
        }

        internal static string Authentication_OkText {
            get {
                return GetLocalizedString("btnOk.Text");
            }
        }
    }
}
