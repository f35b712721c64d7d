using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;


namespace Jalderia.Common
{
    /// <summary>
    /// Custom serialization is used so that the tag dictionary travels as a list of key/value pairs
    /// rather than as a dictionary object.
    /// </summary>
    [Serializable]
    public class JalderiaLocationNodeItemInfo : ISerializable
    {
        //If Jalderia.Base.LocationItemOptions.IdValid is not specified, 'name' must be a unique full name of the item
        public String name;
        public String text;

        //Application-defined additional data.
        //This property is manually serialized in the inner methods.
        public IDictionary< String, Object > tag;

        //Flag specifies whether JALDERIA is allowed to send protection commands
        public bool addressable;
        public int itemCount;

        public IEnumerable<JalderiaLocationNodeItemInfo> childItems;

        // Constructors
        public JalderiaLocationNodeItemInfo()
        { }

        // Deserialization function.
        internal JalderiaLocationNodeItemInfo( SerializationInfo info, StreamingContext context )
        {
            this.name = info.GetString( "name" );
            this.text = info.GetString( "text" );
            this.addressable = info.GetBoolean( "addressable" );
            this.itemCount = info.GetInt32( "itemCount" );
            this.childItems = ( IEnumerable<JalderiaLocationNodeItemInfo> )info.GetValue( "childItems", typeof( IEnumerable<JalderiaLocationNodeItemInfo> ) );

            // A null list means the sender had no tag, so tag stays null instead of becoming
            // empty; duplicate keys in the list would make ToDictionary throw.
            List<KeyValuePair<String, Object>> temp = ( List<KeyValuePair<String, Object>> )info.GetValue( "tagInternal", typeof( List<KeyValuePair<String, Object>> ) );
            this.tag = ( temp != null ) ? temp.ToDictionary( key => key.Key, key => key.Value ) : null;
        }

        // Serialization function.
        public void GetObjectData( SerializationInfo info, StreamingContext context )
        {
            // Use the AddValue method to specify serialized values.
            info.AddValue( "name", this.name );
            info.AddValue( "text", this.text );
            info.AddValue( "addressable", this.addressable );
            info.AddValue( "itemCount", this.itemCount );

            // Child items are serialized recursively through the same GetObjectData, so the whole
            // subtree is sent with its root.
            info.AddValue( "childItems", this.childItems, typeof( IEnumerable<JalderiaLocationNodeItemInfo> ) );

            // Stays null when tag is null, so the reader can rebuild a null tag rather than an
            // empty one.
            List<KeyValuePair<String, Object>> temp = null; 
            if ( this.tag != null )
            {
                temp = this.tag.Keys
                    .Select( key => new KeyValuePair<String, Object>( key, this.tag[key] ) ).ToList();
            }
            
            // Stored under "tagInternal", the key the deserializing constructor reads; the two
            // names must match.
            info.AddValue( "tagInternal", temp, typeof( List<KeyValuePair<String, Object>> ) );
        }
    }
}
