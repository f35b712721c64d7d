/*
 * Pushes credentials into the Properties dictionary of every sink in a client channel chain. When
 * a user name is present, it sets explicit domain, user and password, plus a connection group name
 * hashed from host and credentials. Otherwise it switches the sinks to default credentials with no
 * authenticated connection sharing.
 */
using System.Collections;
using System.Net;
using System.Runtime.Remoting.Channels;

namespace Jalderia.Common.Security.Helpers
{
    internal static class ClientChannelSinkHelper
    {
        /// <summary>
        /// Walks from the given sink through NextChannelSink until it reaches null. Sinks that
        /// expose no Properties are skipped.
        /// </summary>
        internal static void FillMicrosoftBasedProperties(this IClientChannelSink clientChannelSink,
            NetworkCredential networkCredential, string host)
        {
            for (var sink = clientChannelSink; sink != null; sink = sink.NextChannelSink)
            {
                var channelProperties = sink.Properties;
                if (channelProperties != null)
                {
                    FillMicrosoftBasedProperties(channelProperties, networkCredential, host);
                }

            }
        }

        private static void FillMicrosoftBasedProperties(IDictionary properties, NetworkCredential networkCredential,
            string host)
        {
            // A null credential or a blank user name falls through to the default-credentials
            // branch.
            if (networkCredential != null &&
                !string.IsNullOrWhiteSpace(networkCredential.UserName))
            {
                properties["domain"] = networkCredential.Domain;
                properties["username"] = networkCredential.UserName;
                properties["password"] = networkCredential.Password;
                var secureGroupName = GetSecureGroupName(networkCredential, host);
                // The group name is derived from host and credentials, so each distinct host and
                // credential combination gets its own group name.
                properties["connectiongroupname"] = secureGroupName;
            }
            else
            {
                properties["useAuthenticatedConnectionSharing"] = false;
                properties["useDefaultCredentials"] = true;
            }
        }

        private static string GetSecureGroupName(NetworkCredential networkCredential, string host)
        {
            using (var sha1 = new System.Security.Cryptography.SHA1Managed())
            {
                // The four values are joined with no separator before hashing with SHA-1.
                var bytes = System.Text.Encoding.UTF8.GetBytes(host + networkCredential.Domain + networkCredential.UserName + networkCredential.Password);
               
                var res = sha1.ComputeHash(bytes);
                // The 20 hash bytes are turned into a string with the default text encoding and
                // used directly as the group name.
                var str = System.Text.Encoding.Default.GetString(res);
                return str;
            }
        }
    }
}
