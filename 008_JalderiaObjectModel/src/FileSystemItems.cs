/*
 * Defines serializable carriers for browsing file systems. FileItem copies one entry out of a
 * JalderiaFileInfo and tags it with its parent id and whether it came from a search. VolumeItem
 * describes a volume, and FileSearchFilter names what to search. FileSearchFilter serializes
 * itself: its dictionary of item ids per Guid is written as a list of key/value pairs and rebuilt
 * into a dictionary when read back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using Jalderia.Base.Storage;
using Jalderia.Common;

namespace Jalderia.ObjectModel
{
    [Serializable]
    public class FileItem
    {
        public readonly ulong ParentId;
        public readonly ulong Id;
        public readonly ulong Size;
        public readonly ulong CreationTime;
        public readonly ulong ModificationTime;
        public readonly JalderiaFileAttributes Attrib;
        public readonly string Name;
        public readonly bool SearchResult;

        /// <summary>
        /// Copies each value at construction, so the item does not follow later changes to
        /// fileInfo. CreationTime and ModificationTime take the raw createTime and changeTime
        /// values without any conversion.
        /// </summary>
        public FileItem(ulong parentId, JalderiaFileInfo fileInfo, bool isResult = false)
        {
            ParentId = parentId;
            Id = fileInfo.id;
            Size = fileInfo.size;
            CreationTime = fileInfo.time.createTime;
            ModificationTime = fileInfo.time.changeTime;
            Attrib = fileInfo.attrib;
            Name = fileInfo.name;
            SearchResult = isResult;
        }
    }

    [Serializable]
    public class VolumeItem
    {
        #region public fields

        public Guid Id { get; set; }
        public string Name { get; set; }
        public char Letter { get; set; }
        public string Label { get; set; }
        public FileSystemType FileSystemType { get; set; }
        public ulong Size { get; set; }
        public ulong FreeSpace { get; set; }

        #endregion
    }

    [Serializable]
    public class FileSearchFilter : ISerializable
    {
        public readonly IDictionary<Guid, IEnumerable<ulong>> SearchingItems;
        public readonly string Mask;
        public readonly bool Recursively;


        /// <summary>
        /// A null searchingItems is kept as null, and it stays null after a serialization round
        /// trip.
        /// </summary>
        public FileSearchFilter(IDictionary<Guid, IEnumerable<ulong>> searchingItems, string mask = null, bool recursively = false)
        {
            SearchingItems = searchingItems;
            Mask = mask;
            Recursively = recursively;
        }


        /// <summary>
        /// Called by the formatter when reading. If "SearchingItems" holds null, SearchingItems
        /// stays null. ToDictionary builds a plain Dictionary with the default key comparer,
        /// whatever dictionary type was serialized.
        /// </summary>
        internal FileSearchFilter(SerializationInfo info, StreamingContext context)
        {
            Mask = (string)info.GetValue("Mask", typeof(string));
            Recursively = (bool)info.GetValue("Recursively", typeof(bool));

            var dictionary = (List<KeyValuePair<Guid, IEnumerable<ulong>>>)info.GetValue("SearchingItems", typeof(List<KeyValuePair<Guid, IEnumerable<ulong>>>));
            if (dictionary != null)
            {
                SearchingItems = dictionary.ToDictionary(c => c.Key, c => c.Value);
            }
        }


        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Mask", Mask, typeof(string));
            info.AddValue("Recursively", Recursively);

            List<KeyValuePair<Guid, IEnumerable<ulong>>> searchingItems = null;
            if (SearchingItems != null)
            {
                // The pairs are copied into a List so the stored form does not depend on the
                // runtime dictionary type. The IEnumerable<ulong> values go in as they are, so
                // their runtime types must be serializable as well.
                searchingItems = SearchingItems.Select(c => new KeyValuePair<Guid, IEnumerable<ulong>>(c.Key, c.Value)).ToList();
            }
            info.AddValue("SearchingItems", searchingItems, typeof(List<KeyValuePair<Guid, IEnumerable<ulong>>>));
        }
    }
}
