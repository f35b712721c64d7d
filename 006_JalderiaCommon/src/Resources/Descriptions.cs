using System.Resources;

namespace Jalderia.Common.Resources
{
    /// <summary>
    /// Resource set read by ResourceDescriptionAttribute(name).
    /// </summary>
    public static class Descriptions
    {
        private static ResourceManager resourceMan;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new ResourceManager("Jalderia.Common.Resources.Descriptions", typeof(Descriptions).Assembly);
                }
                return resourceMan;
            }
        }
    }
}
