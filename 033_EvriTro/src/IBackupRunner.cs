namespace EvriTro
{
    /// <summary>
    /// Told after each processing tick whether the watched items changed.
    /// </summary>
    public interface IBackupRunner
    {
        void TickProcessResult(bool processed);
    }
}
