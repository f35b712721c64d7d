/*
 * Creates file, directory, volume and system nodes by name, each tied to a given Storage.
 */
using System;
using DorbeVex.Library.Core;

namespace DorbeVex.Library.Core
{
    public interface INodeFactory
    {
        Node NewFile(String name, Storage storage);
        Node NewDirectory(String name, Storage storage);
        Node NewVolume(String name, Storage storage);
        Node NewSystem(String name, Storage storage);
    }
}
