/*
 * Turns any object into a tree of labelled name/value nodes by reading its public properties
 * through reflection, for display. GetProperties walks the source. A collection becomes indexed
 * children, or is flattened into the parent when it holds exactly one element. Any other object
 * gets one child per browsable readable property, recursing into values up to a depth cap. Values
 * pass through GetValue for masking and placeholder text, names through DisplayName or a
 * capital-letter split, and finished trees can be flattened breadth-first to expand or collapse
 * every node or saved and loaded as XML.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;

namespace PresentationLibW.ViewModel
{
    public class PropertyTreeItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Shown for null values and for ToString text caught by the IsNullOrEmpty check; the N/A
        /// text is used only for zero int or byte properties.
        /// </summary>
        public const string EmptyValueString = "NOT SET";
        public const string EmptyIntValueString = "N/A";
        public string PropertyName { get; set; }
        public string PropertyValue { get; set; }

        private bool _isExpanded = false;

        /// <summary>
        /// Expansion is left out of the XML, so an imported tree starts with every node collapsed.
        /// </summary>
        [XmlIgnore]
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (value == _isExpanded)
                    return;

                _isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
            }
        }

        /// <summary>
        /// Though get-only, XmlSerializer fills it on import by adding items to the existing
        /// collection.
        /// </summary>
        public ObservableCollection<PropertyTreeItem> Children { get; } = new ObservableCollection<PropertyTreeItem>();

        // Required for serialization
        public PropertyTreeItem() { }

        public PropertyTreeItem(string propertyName, string propertyValue)
        {
            PropertyName = propertyName;
            PropertyValue = propertyValue;
        }

        public PropertyTreeItem AddChild(string name, string value)
        {
            var child = new PropertyTreeItem(name, value);
            Children.Add(child);
            return child;
        }

        public PropertyTreeItem this[int index]
        {
            get
            {
                return Children[index];
            }
        }
        public PropertyTreeItem this[string propertyName]
        {
            get
            {
                // Throws when no child has that name and returns the first when several share it;
                // property children carry a trailing colon, so lookups must include it.
                return Children.First(item => item.PropertyName == propertyName);
            }
        }

        #region PropertiesToTreeItemCollection
        /// <summary>
        /// Starts at level 0. With a null root, a new unnamed root holding the source's display
        /// value is created and returned; otherwise the given root is filled and returned.
        /// </summary>
        public static PropertyTreeItem GetProperties(PropertyTreeItem root, object source)
        {
            return GetPropertiesInternal(root, source, 0);
        }

        static PropertyTreeItem GetPropertiesInternal(PropertyTreeItem root, object source, int level = 0)
        {
            if (root == null)
                root = new PropertyTreeItem(null, GetValue(source)); // Root item will be hidden

            if (source is IEnumerable enumerable)
                GetPropertiesIEnumerable(root, level, enumerable);
            else
                GetPropertiesSingle(root, source, level);

            return root;
        }

        static void GetPropertiesIEnumerable(PropertyTreeItem root, int level, IEnumerable enumerable)
        {
            // Items are copied first so the count is known and the sequence is walked only once.
            var sourceItems = new List<object>();
            foreach (var item in enumerable)
                sourceItems.Add(item);

            // Don't create a list of a single item
            if (sourceItems.Count == 1 && CanGoInside(sourceItems.First(), level))
                GetPropertiesInternal(root, sourceItems.First(), level + 1);
            else
            {
                // Display each item of the list with an index
                var itemIndex = 0;
                foreach (var item in sourceItems)
                {
                    // Collection items get no name; an item whose text is Order becomes Order №1,
                    // then the next Order №2, since the index is incremented before use.
                    var child = root.AddChild(null, $"{GetValue(item)} №{++itemIndex}");
                    if (CanGoInside(item, level))
                        GetPropertiesInternal(child, item, level + 1);
                }
            }
        }

        static void GetPropertiesSingle(PropertyTreeItem root, object source, int level)
        {
            // Grab all Public and Instance (non-static) properties
            foreach (var propertyInfo in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(item => item.CanRead && item.GetIndexParameters().Length == 0))
            {
                // Hide properties that marked as not Browsable
                if (!IsBrowsable(propertyInfo))
                    continue;

                // Grab source value for current property
                var sourcePropertyValue = propertyInfo.GetValue(source);

                // Apply special reformat rules for specific values (like DateTime.MinValue for example)
                var formattedValue = GetValue(sourcePropertyValue, propertyInfo);

                // Create a child item for the current properties
                var child = root.AddChild(GetPropertyName(propertyInfo) + ":", formattedValue);

                // If child item has its own properties then go inside
                // This will populate its properties as a children
                // Note: even if property type is List var sourcePropertyValue will be IEnumerable so it will be treated as a list too
                if (CanGoInside(sourcePropertyValue, level))
                    GetPropertiesInternal(child, sourcePropertyValue, level + 1);
            }
        }

        /// <summary>
        /// Checks run in a fixed order. Null gives NOT SET, an array gives null, and a property
        /// whose name contains password in any case gives asterisks. A DisplayNameAttribute on the
        /// value's type gives its name, and a zero in an int or byte property gives N/A; otherwise
        /// ToString is used. Masking and the zero rule need propertyInfo, so collection items and
        /// the root are never affected by them.
        /// </summary>
        static string GetValue(object source, PropertyInfo propertyInfo = null)
        {
            if (source == null)
                return EmptyValueString;

            // Don't handle arrays
            if (source.GetType().IsArray)
                return null;

            // Mask password value
            if (propertyInfo?.Name.Contains("password", StringComparison.OrdinalIgnoreCase) == true)
                return "******";

            // Explicit value like enum has
            var displayAttribute = source.GetType().GetCustomAttribute<DisplayNameAttribute>();
            if (displayAttribute != null)
                return displayAttribute.DisplayName;

            // Reformat Int equal to 0 to N/A.
            if (propertyInfo?.PropertyType == typeof(int) || propertyInfo?.PropertyType == typeof(byte))
                if (Convert.ToInt32(source) == 0)
                    return EmptyIntValueString;

            // Try Formatter with a string result
            var value = source.ToString();
            if (value.IsNullOrEmpty())
                return EmptyValueString;

            return value;
        }

        /// <summary>
        /// The property's own DisplayNameAttribute wins over its split name.
        /// </summary>
        private static string GetPropertyName(PropertyInfo propertyInfo)
        {
            // Use DisplayName attribute if property has one
            var customAttribute = propertyInfo.GetCustomAttribute<DisplayNameAttribute>();
            if (customAttribute != null)
                return customAttribute.DisplayName;

            // If no DisplayName attribute set name using property name
            return SplitByCapitalLetters(propertyInfo.Name);
        }

        public static string SplitByCapitalLetters(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            return _splitByCapitalLettersRegex.Replace(value, " ");
        }
        /// <summary>
        /// Inserts a space at three zero-width points. One is before an uppercase letter that
        /// starts a lowercase run after another uppercase letter. Another is before any uppercase
        /// letter that follows a non-uppercase character. The last is between a letter and a
        /// non-letter. So IPAddress2 becomes IP Address 2 and userName becomes user Name.
        /// </summary>
        static Regex _splitByCapitalLettersRegex = new Regex(@"
                (?<=[A-Z])(?=[A-Z][a-z]) |
                 (?<=[^A-Z])(?=[A-Z]) |
                 (?<=[A-Za-z])(?=[^A-Za-z])", RegexOptions.IgnorePatternWhitespace);
        #endregion

        #region FlattenItemCollection
        /// <summary>
        /// Breadth-first with a queue instead of recursion: this item first, then its children,
        /// then theirs, returned as an array copy.
        /// </summary>
        public IReadOnlyCollection<PropertyTreeItem> GetAllItemsRecurs()
        {
            var items = new List<PropertyTreeItem>();

            var toDo = new Queue<PropertyTreeItem>();
            toDo.Enqueue(this);

            while (toDo.Any())
            {
                var item = toDo.Dequeue();

                items.Add(item);

                foreach (var child in item.Children)
                    toDo.Enqueue(child);
            }

            return items.ToArray();
        }
        #endregion FlattenItemCollection

        #region LocalUtils
        static bool CanGoInside(object source, int level)
        {
            // Null has nothing to expand, and nothing expands above level 10 either, so objects
            // that refer back to themselves stop at a fixed depth instead of looping.
            if (source == null)
                return false;

            // Protect from infinite loop
            if (level > 10)
                return false;

            var sourceType = source.GetType();

            // A string would otherwise be split into characters as an IEnumerable, and a DateTime
            // would list its properties; both keep only their text.
            if (sourceType == typeof(string))
                return false;

            if (sourceType == typeof(DateTime))
                return false;

            return true;
        }

        static bool IsBrowsable(PropertyInfo propertyInfo)
        {
            var customAttribute = propertyInfo.GetCustomAttribute<BrowsableAttribute>();

            // A property without BrowsableAttribute is shown; one marked Browsable(false) is
            // hidden.
            if (customAttribute == null)
                return true;

            return customAttribute.Browsable;
        }
        #endregion LocalUtils

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion INotifyPropertyChanged

        #region SupportingMethods

        public void Export(Stream targetStream)
        {
            var serializer = new XmlSerializer(typeof(PropertyTreeItem));
            serializer.Serialize(targetStream, this);
        }

        /// <summary>
        /// Works on the flattened list, so this node and every descendant get the value; only nodes
        /// whose state actually changes raise PropertyChanged.
        /// </summary>
        public void SetExpandedRecurs(bool isExpanded)
        {
            // Flatten all children and set IsExpanded for each one
            foreach (var item in GetAllItemsRecurs())
            {
                item.IsExpanded = isExpanded;
            }
        }

        /// <summary>
        /// Reads a tree written by Export; the parameterless constructor is what lets XmlSerializer
        /// build each node.
        /// </summary>
        public static PropertyTreeItem Import(Stream sourceStream)
        {
            var serializer = new XmlSerializer(typeof(PropertyTreeItem));
            return (PropertyTreeItem)serializer.Deserialize(sourceStream);
        }
        #endregion
    }
}
