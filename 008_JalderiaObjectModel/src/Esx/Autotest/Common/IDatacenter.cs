namespace Jalderia.ObjectModel.Esx.Autotest.Common
{
    /// <summary>
    /// A datacenter in the test inventory.
    /// </summary>
    public interface IDatacenter : IBaseObject
    {
    }
}
