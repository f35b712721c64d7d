/*
 * Lists directory object kinds; unknown is the zero member, so a default or unset value reads as
 * unknown.
 */
using System;

namespace Jalderia.ObjectModel.Ad
{
    [Serializable]
    public enum AdObjectClass
    {
        unknown,
        principal,
        contact,
        user,
        computer,
        group,
        organizationalUnit,
        container,
        builtinDomain,
        serviceConnectionPoint,
        domain,
        domainDNS
    }
}
