namespace Jalderia.Base
{
  public enum SecurityMode
  {
 	  /// <summary>
 	  /// Off is zero, the default for an unset mode.
 	  /// </summary>
 	  Off = 0,
    MicrosoftBased = 1,
    JalderiaNative = 2,

    // The same three modes under the names the Jalderia layer uses.
    None = Off,
    Plain = JalderiaNative,
    Microsoft = MicrosoftBased,
    Ad = MicrosoftBased,
    Integrated = MicrosoftBased,
    Native = JalderiaNative,
    Sc = JalderiaNative,
    Jalderia = JalderiaNative,

    Secure = 3,
    SecureOrInsecure = 4,
  }
}
