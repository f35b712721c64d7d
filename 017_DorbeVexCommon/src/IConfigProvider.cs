/*
 * Contract whose single method produces a Config object from its source.
 */
using log4net;
using DorbeVex.Common.Rebrand;

namespace DorbeVex.Common
{
    public interface IConfigProvider
    {
        Config LoadConfig();
    }
}
