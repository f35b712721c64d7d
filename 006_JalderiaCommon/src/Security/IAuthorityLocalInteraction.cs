/*
 * Local lifecycle hooks for an authority; HealthCare reports its exception through an out
 * parameter.
 */
using System;
using Jalderia.Base;

namespace Jalderia.Common.Security
{
    public interface IAuthorityLocalInteraction
    {
        bool HealthCare(out Exception error);

        void Configure();

        void Configure(bool manualMode);

        void OnStart();

        void Unconfigure();
    }
}
