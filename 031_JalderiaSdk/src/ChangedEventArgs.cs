namespace Jalderia.Sdk
{
  using System;

  /// <summary>
  /// Event payload that carries the object whose change is being reported; the reference is passed
  /// through as is.
  /// </summary>
  public class ChangedEventArgs<T> : EventArgs
  {
    /// <summary>
    /// Changed data object reference.
    /// </summary>
    public readonly T Data;

    public ChangedEventArgs(T data)
    {
      Data = data;
    }
  }
}
