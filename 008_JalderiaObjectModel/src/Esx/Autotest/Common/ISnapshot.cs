namespace Jalderia.ObjectModel.Esx.Autotest.Common
{
    /// <summary>
    /// A virtual machine snapshot in the test inventory.
    /// </summary>
    public interface ISnapshot : IBaseObject
    {
    }
}
