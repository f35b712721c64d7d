/*
 * Declares a browser for searching a datastore's files and summing their sizes. Each call takes
 * the datastore it works on as an argument.
 */
using System.Xml.Serialization;



using System.Diagnostics.CodeAnalysis;
using Jalderia.Common;
using Jalderia.Base;

using Jalderia.ObjectModel.Esx.Autotest.Managers;


namespace Jalderia.ObjectModel.Esx.Autotest.Common
{
    public interface IDatastoreBrowser : IBaseObject
    {
        string[] FindFiles(IDatastore datastore, string pattern, bool recoursively, bool directoriesOnly);

        long GetDirectorySize(IDatastore datastore, IDatastoreBrowser datastoreBrowser);

        long GetFilesSize(IDatastore datastore, string[] matchPatterns);
    }

}
