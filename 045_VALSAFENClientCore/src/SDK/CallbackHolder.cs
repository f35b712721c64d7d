using System;
using VALSAFEN.SDK.Contracts;

namespace VALSAFEN.Client.Core.SDK
{
  public sealed class CallbackHolder
  {
    public string Token { get; set; }

    public string Login { get; set; }

    public INorvolorSdkCallback Callback { get; set; }

    #region Propertyfood

    /// <summary>
    /// Determines whether the specified <see cref="object"/> is equal to the current <see cref="object"/>.
    /// </summary>
    /// <returns>
    /// true if the specified object  is equal to the current object; otherwise, false.
    /// </returns>
    /// <param name="obj">The object to compare with the current object. </param>
    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;

      if (obj.GetType() != GetType()) return false;

      return Equals((CallbackHolder)obj);
    }

    public bool Equals(CallbackHolder other)
    {
      // Identity is Token plus Login only; Callback is ignored, so holders with different
      // callbacks compare equal. A null other throws.
      return string.Equals(Token, other.Token) && string.Equals(Login, other.Login);
    }

    public override int GetHashCode()
    {
      unchecked
      {
        // Token and Login must both be non-null here, or hashing throws.
        return (Token.GetHashCode() * 397) ^ Login.GetHashCode();
      }
    }
    #endregion
  }
}
