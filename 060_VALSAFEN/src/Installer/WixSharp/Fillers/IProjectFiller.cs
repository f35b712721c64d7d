using WixSharp;

namespace VALSAFEN.Installer.WixSharp.Fillers
{
    /// <summary>
    /// Defines an instance that fills a Wix Sharp project.
    /// </summary>
    public interface IProjectFiller
    {
        /// <summary>
        /// Fills provided project with needed data.
        /// </summary>
        /// <param name="project">The initial project.</param>
        void Fill(Project project);
    }
}
