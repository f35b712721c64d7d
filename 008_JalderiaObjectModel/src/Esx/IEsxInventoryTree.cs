/*
 * Declares a disposable inventory tree navigated by node name: Expand and Collapse work on one
 * node, while Get fetches several named items into a dictionary.
 */
using System;
using System.Collections.Generic;
using Jalderia.Base;
using Jalderia.Common;


namespace Jalderia.ObjectModel.Esx
{

    [RemotingShareInterface]
    public interface IEsxInventoryTree : IDisposable
    {
	    EsxMetaItemInfo Expand(string nodeName, EnumOptions options);
	    void Collapse(string nodeName);

        HostMetaItemInfo FindHostByDnsName(string hostDnsName);

        IDictionary<string, EsxMetaItemInfo> Get(IEnumerable<string> metaitemNames, EnumOptions options);
    }
}
