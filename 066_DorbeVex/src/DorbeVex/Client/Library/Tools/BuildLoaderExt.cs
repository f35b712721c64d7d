using VALSAFEN.Client.Core.Settings;

namespace DorbeVex.Client.Library.Tools {
    public static class BuildLoaderExt {
        public static Core.BuildUi BuildUi(this IBuildLoader buildLoader) {
            // Assumes the loader is a BuildLoaderUi; any other implementation throws
            // InvalidCastException.
            return ((BuildLoaderUi) buildLoader).BuildUi;
        }
    }
}
