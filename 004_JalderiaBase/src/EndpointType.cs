/*
 * Endpoint kinds: Unknown as zero, then ESX and offsite backup server.
 */
using System;

namespace Jalderia.Base
{
  [Serializable]
  public enum EndpointType
  {
    Unknown,
    Esx,
    OffsiteBackupServer,
  }
}
