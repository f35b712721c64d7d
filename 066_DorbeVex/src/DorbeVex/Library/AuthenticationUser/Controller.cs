/*
 * Declares a callback signature that passes a single status string.
 */
using System.Xml.Serialization;

namespace DorbeVex.Library.AuthenticationUser
{
    public delegate void UpdateInfoDelegate(string status);
}
