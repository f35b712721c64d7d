/*
 * Imports, exports and removes X509 certificates in a given store name and location; export and
 * remove find the certificate by thumbprint.
 */
using System.Security.Cryptography.X509Certificates;

namespace Jalderia.ObjectModel
{
    public interface IX509CertificateStorage
    {
        void Import(StoreName name, StoreLocation location, X509Certificate2 cert);

        bool Export(StoreName name, StoreLocation location, string thumbprint, out X509Certificate2 cert);

        void Remove(StoreName name, StoreLocation location, string thumbprint);
    }
}
