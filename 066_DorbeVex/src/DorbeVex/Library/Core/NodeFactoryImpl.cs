/*
 * Creates each node kind by constructing the matching File, Directory, Volume or System with the
 * given name and storage; nothing else is set.
 */
namespace DorbeVex.Library.Core
{
    public class NodeFactoryImpl : INodeFactory
    {
        public Node NewFile(string name, Storage storage)
        {
            return new File(name, storage);
        }

        public Node NewDirectory(string name, Storage storage)
        {
            return new Directory(name, storage);
        }

        public Node NewVolume(string name, Storage storage)
        {
            return new Volume(name, storage);
        }

        public Node NewSystem(string name, Storage storage)
        {
            return new System(name, storage);
        }
    }
}
