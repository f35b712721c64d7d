/*
 * While types are checked, any type assignable to BuildUi is instantiated and stored, and the
 * BuildUi getter runs InitSpecificBuild with the configured build type string whenever nothing is
 * stored yet.
 */
using System;
using VALSAFEN.Client.Core.Settings;
using DorbeVex.Client.Library.Core;

namespace DorbeVex.Client.Library
{
    public class BuildLoaderUi : BuildLoader
    {
        private BuildUi m_BuildUi;

        public BuildUi BuildUi
        {
            get
            {
                if (m_BuildUi == null)
                {
                    this.InitSpecificBuild(ApplicationSettings.BuildTypeString);
                }
                return m_BuildUi;
            }
        }

        protected override void CheckType(Type type)
        {
            base.CheckType(type);

            if (typeof(BuildUi).IsAssignableFrom(type))
            {
                // If several checked types match, the last one checked replaces earlier instances.
                m_BuildUi = Activator.CreateInstance(type) as BuildUi;
            }
        }
    }
}
