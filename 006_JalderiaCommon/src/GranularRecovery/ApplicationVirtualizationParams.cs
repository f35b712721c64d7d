/*
 * Abstract serializable base that only records which application type the parameters target.
 */
namespace Jalderia.Common.GranularRecovery
{
    using System;

    [Serializable]
    public abstract class ApplicationVirtualizationParams
    {
        public ApplicationType Type;
    }
}
