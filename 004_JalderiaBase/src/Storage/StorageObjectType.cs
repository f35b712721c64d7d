namespace Jalderia.Base.Storage
{
   /// <summary>
   /// Enumerates Data object types supported by the VDS service
   /// </summary>
   public enum StorageObjectType
   {
      /// <summary>
      /// Members run from the outermost container to the innermost: Storage, Catalog, Session,
      /// Item, Stream. Values go from 0 to 4.
      /// </summary>
      Storage,     // root of the storage chain, single for the given container.
      Catalog,     // id = Service
      Session,     // id = session GUID
      Item,        // id = Data item GUID
      Stream,      // id = corresponds the item id
   }
}
