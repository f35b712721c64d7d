namespace Jalderia.ObjectModel.Esx.Autotest.Managers
{
    /// <summary>
    /// Progress callback of a long vSphere task (create, clone, destroy a machine).
    /// </summary>
    public delegate void UpdateTaskProgress(int percentDone);
}
