/*
 * Callbacks, one per node kind (directory, file, volume, system, storage), plus a read-only Break
 * flag.
 */
using System;
using DorbeVex.Library.Core;

namespace DorbeVex.Library.FileSystem
{
    public interface INodeEnumerator
    {
        void OnDirectory(Node directory);
        void OnFile(Node file);
        void OnVolume(DorbeVex.Client.Library.Core.FileSystem.Volume volume);
        void OnSystem(Node system);
        void OnStorage(Node storage);
        Boolean Break { get;}
    }
}
