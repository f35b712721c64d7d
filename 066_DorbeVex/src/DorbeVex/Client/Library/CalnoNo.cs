/*
 * A factory returns AuthServiceUi instances, whose Initialize sets up the global build with the
 * entity name, then initializes its UI part, then reloads the icon when a rebranded path is set.
 */
using VALSAFEN.Client.Core.AccountManagement;
using DorbeVex.Client.Library.Tools;
using Global = VALSAFEN.Client.Core.Global;

namespace DorbeVex.Client.Library
{
    public class AuthServiceFactoryUi : IAuthServiceFactory
    {
        public IAuth Create()
        {
            return new AuthServiceUi();
        }
    }

    public class AuthServiceUi : AuthService
    {
        protected override void Initialize(string entityName)
        {
            Global.BuildLoader.Build.Initialize(entityName);
            BuildLoaderExt.BuildUi(Global.BuildLoader).Initialize();
            // With no rebranded icon path, the current icon is left unchanged.
            if (Global.RebrandingHolder.ApplicationRebrandedIconPath != null)
            {
                ImageResource.ReloadIconFromFile(Global.RebrandingHolder.ApplicationRebrandedIconPath);
            }
        }
    }
}
