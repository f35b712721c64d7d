using System;

namespace Jalderia.Common
{
    /// <summary>
    /// Placed on a JalderiaPolicyType member; JalderiaPolicyInfo.GetPolicyTaskOptions reads it, giving None
    /// when it is absent.
    /// </summary>
    [AttributeUsage( AttributeTargets.Field, Inherited = false )]
    public sealed class JalderiaPolicyTaskOptionsAttribute : Attribute
    {
        public JalderiaPolicyTaskOptions TaskOptions { get; private set; }
        public JalderiaPolicyTaskOptionsAttribute( JalderiaPolicyTaskOptions taskOptions )
        {
            this.TaskOptions = taskOptions;
        }
    }
}
