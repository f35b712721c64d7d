namespace VALSAFEN.Client.Core.Engines.Domain
{
    public interface IPathBuilder
    {
        /// <summary>
        /// Build a DataUnit-lookalike that is not directly from the collection.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="position"></param>
        /// <param name="last"></param>
        /// <returns></returns>
        DataUnit NewDataUnit(string name, int position, bool last);
    }
}
