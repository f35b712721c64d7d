namespace Jalderia.Base
{
  public enum SecurityMode
  {
 	  /// <summary>
 	  /// Off is zero, the default for an unset mode.
 	  /// </summary>
 	  Off = 0,
    MicrosoftBased = 1,
    JalderiaNative = 2
  }
}
