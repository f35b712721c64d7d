/*
 * Marker attribute, allowed once per property, with no members.
 */
namespace Jalderia.Sdk.Messaging
{
    using System;

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class RaisedProperty : Attribute
    {
    }
}
