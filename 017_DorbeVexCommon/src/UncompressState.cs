namespace DorbeVex.Common
{
    /// <summary>
    /// State of an <see cref="IUncompressable"/> extraction. The extractors of different generations
    /// name the same states differently (034's ACE process: NotStarted/Running/Finished/Error; 066's
    /// Zip64 process: Ready/Processing/Completed/Terminated) while the recovery reads Success, so
    /// each pair of names stands for one value.
    /// </summary>
    public enum UncompressState
    {
        NotStarted,
        Ready = NotStarted,
        Running,
        Processing = Running,
        Finished,
        Completed = Finished,
        Success = Finished,
        Error,
        Terminated = Error
    }
}
