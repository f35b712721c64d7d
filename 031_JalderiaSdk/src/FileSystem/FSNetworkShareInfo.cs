/*
 * Models a network share under a server container and lists its subdirectories through an
 * INetworkLocationBrowser. The constructor copies the item's fields and builds a UNC-style Path
 * from the parent's Name and the share's own Name. Each EnumerateDirectories overload passes that
 * path as a single address to EnumItems and hands the result to Enumerate. Enumerate keeps only
 * DirectoryInfo items and wraps them as FSDirectoryInfo objects.
 */
namespace Jalderia.Sdk.FileSystem
{
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using Jalderia.ObjectModel.ComputerEnvironment;

    public sealed class FSNetworkShareInfo : INetworkShareInfo
    {
        public FSNetworkShareInfo(NetworkItemInfo networkInfo, INetworkLocationBrowser locationBrowser, INetworkContainerInfo parent)
        {
            this.LocationBrowser = locationBrowser;

            // Unlike in the container class, the name is kept as given, without trimming
            // backslashes.
            this.Name = networkInfo.Name;

            // The path uses only the parent's Name, not its Path, so a parent named host and a
            // share named docs give \\host\docs. The parent is dereferenced here, so a null parent
            // throws.
            this.Path = @"\\" + parent.Name + @"\" + this.Name; ;

            this.ChildCount = networkInfo.ChildCount;

            this.Comment = networkInfo.Comment;

            this.LocalName = networkInfo.LocalName;

            this.IsAddressable = networkInfo.IsAddressable;

            this.ItemType = networkInfo.ItemType;
        }

        #region INetworkItemInfo Members

        public INetworkLocationBrowser LocationBrowser
        {
            get;
            set;
        }

        public string Name
        {
            get;
            private set;
        }

        public string Path
        {
            get;
            private set;
        }

        public int ChildCount
        {
            get;
            private set;
        }

        public string Comment
        {
            get;
            private set;
        }

        public string LocalName
        {
            get;
            private set;
        }

        public bool IsAddressable
        {
            get;
            private set;
        }

        public NetworkItemType ItemType
        {
            get;
            private set;
        }
        #endregion

        #region INetworkShareInfo Members

        /// <summary>
        /// Enumerates the sub-directories of the specified directory.
        /// </summary>
        public IEnumerable<IDirectoryInfo> EnumerateDirectories()
        {
            return this.Enumerate(this.LocationBrowser.EnumItems(new string[] { this.Path }));
            
        }

        /// <summary>
        /// Enumerates the sub-directories that match he specified search pattern in the specified directory.
        /// </summary>
        public IEnumerable<IDirectoryInfo> EnumerateDirectories(string searchPattern)
        {
            return this.Enumerate(this.LocationBrowser.EnumItems(new string[] { this.Path }, searchPattern));
        }

        /// <summary>
        /// Enumerates the sub-directories that match he specified search pattern and search subdirectory option.
        /// </summary>
        public IEnumerable<IDirectoryInfo> EnumerateDirectories(string searchPattern, SearchOption searchOption)
        {
            return this.Enumerate(this.LocationBrowser.EnumItems(new string[] { this.Path }, searchPattern, searchOption));
        }
        #endregion

        public IEnumerable<IDirectoryInfo> Enumerate(IEnumerable<LocationItemInfo> items)
        {
            // The wrapped directories get a null parent because the two-argument FSDirectoryInfo
            // constructor is used. The filter is lazy and runs on enumeration.
            return items.Where((LocationItemInfo item) => { return item is Jalderia.ObjectModel.ComputerEnvironment.DirectoryInfo; }).Select<LocationItemInfo, FSDirectoryInfo>((LocationItemInfo item) => { return new FSDirectoryInfo(item as Jalderia.ObjectModel.ComputerEnvironment.DirectoryInfo, this.LocationBrowser); });

        }
    }
}
