namespace Jalderia.ObjectModel.Esx.Autotest.Common
{
    /// <summary>
    /// A compute resource (host or cluster) in the test inventory.
    /// </summary>
    public interface IComputeResource : IBaseObject
    {
    }
}
