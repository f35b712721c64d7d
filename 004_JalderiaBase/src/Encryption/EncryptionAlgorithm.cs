/*
 * Encryption choice: None as zero, or AES with value 1.
 */
using System;

namespace Jalderia.Base.Encryption
{
  [Serializable]
  public enum EncryptionAlgorithm
  {
    None = 0,
    AES
  }
}
