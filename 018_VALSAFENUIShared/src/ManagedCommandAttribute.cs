using System;

namespace VALSAFEN.UI.Shared
{
    /// <summary>
    /// Marks a command property whose CanExecute depends on the named properties of its view model.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ManagedCommandAttribute : Attribute
    {
        public ManagedCommandAttribute(params string[] propertyNames)
        {
            PropertyNames = propertyNames ?? new string[0];
        }

        public string[] PropertyNames { get; }
    }
}
