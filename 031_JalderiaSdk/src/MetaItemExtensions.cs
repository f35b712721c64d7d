namespace Jalderia.Sdk
{
  /// <summary>
  /// Typed field reads of a meta item from outside its class.
  /// </summary>
  internal static class MetaItemExtensions
  {
    internal static T GetFieldValue<T>(this MetaItem metaItem, long fieldId)
    {
      return metaItem.GetFieldValue<T>(fieldId);
    }
  }
}
