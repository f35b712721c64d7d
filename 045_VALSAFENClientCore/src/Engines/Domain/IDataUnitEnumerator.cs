namespace VALSAFEN.Client.Core.Engines.Domain
{
    public interface IDataUnitEnumerator
    {
        /// <summary>
        /// Event if onContainerUnit returns false - childrens not enumerated.
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        bool OnContainerUnit(DataUnit unit);
        /// <summary>
        /// Called for leaf units that have no children.
        /// </summary>
        void OnTerminalUnit(DataUnit unit);
    }
}
