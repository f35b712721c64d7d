/*
 * Models a node in a network browse tree on top of an INetworkLocationBrowser. Each instance
 * builds its backslash-separated Path by appending its trimmed name to its parent's Path. The
 * enumeration methods split or prefix that path to ask the browser for children. Non-server items
 * list non-addressable children as containers, and server items list share children as
 * FSNetworkShareInfo objects.
 */
namespace Jalderia.Sdk.FileSystem
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using Jalderia.ObjectModel.ComputerEnvironment;

    public sealed class FSNetworkContainerInfo : INetworkContainerInfo
    {
        #region Constructors

        public FSNetworkContainerInfo(NetworkItemInfo networkInfo, INetworkLocationBrowser locationBrowser, INetworkContainerInfo parent)
        {
            this.LocationBrowser = locationBrowser;

            // Leading and trailing backslashes are stripped, so a name of \\host becomes host;
            // Path starts from the same trimmed text.
            this.Name = networkInfo.Name.Trim('\\');

            this.Path = networkInfo.Name.Trim('\\');

            if (parent != null)
            {
                // Paths accumulate through the parent chain: a parent Path of A plus the name B
                // gives A\B, while a root item keeps just its own name.
                this.Path = parent.Path + @"\" + this.Path;
            }

            this.ChildCount = networkInfo.ChildCount;

            this.Comment = networkInfo.Comment;

            this.LocalName = networkInfo.LocalName;

            this.IsAddressable = networkInfo.IsAddressable;

            this.ItemType = networkInfo.ItemType;
        }

        #endregion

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

        #region INetworkContainerInfo Members

        /// <summary>
        /// Enumerate the sub-containers of current container. 
        /// </summary>
        public IEnumerable<INetworkContainerInfo> EnumerateNetworkContainers()
        {
            // a server container doesn't include sub-containers

            if (this.ItemType == NetworkItemType.Server)
            {
                // An empty array is returned without calling the browser, so server items never
                // list sub-containers.
                return new FSNetworkContainerInfo[] { };
            }

            // The path is split on backslashes, so A\B reaches the browser as the two segments A
            // and B.
            List<LocationItemInfo> items = this.LocationBrowser.EnumItems(this.Path.Split('\\'));

            // Only NetworkItemInfo children whose IsAddressable is false become containers; the
            // query is lazy, so filtering runs when the caller enumerates.
            return items.Where((LocationItemInfo nwItem) => { return nwItem is NetworkItemInfo && !(nwItem as NetworkItemInfo).IsAddressable; }).Select<LocationItemInfo, FSNetworkContainerInfo>((LocationItemInfo nwItem) => { return new FSNetworkContainerInfo(nwItem as NetworkItemInfo, this.LocationBrowser, this); });
            
        }

        /// <summary>
        /// Enumerates the network share type sub-containers of current container.
        /// </summary>
        public IEnumerable<INetworkShareInfo> EnumerateNetworkShares()
        {
            // if current container is not a server type container, it doesn't include the network share sub-container
            if (this.ItemType != NetworkItemType.Server)
            {
                return new FSNetworkShareInfo[] { };
            }

            // Shares are listed from one address made of two backslashes plus the server Name, for
            // example \\host, rather than from the split Path.
            List<LocationItemInfo> items = this.LocationBrowser.EnumItems(new string[] { @"\\" + Name });

            return items.Where((LocationItemInfo nwItem) => { return (nwItem is NetworkItemInfo) && ((nwItem as NetworkItemInfo).ItemType == NetworkItemType.NetworkShare); }).Select<LocationItemInfo, FSNetworkShareInfo>((LocationItemInfo nwItem) => { return new FSNetworkShareInfo(nwItem as NetworkItemInfo, this.LocationBrowser, this); });
            
        }

        #endregion
    }
}
