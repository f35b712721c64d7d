namespace Jalderia.Sdk.Notifications
{
    #region Usings

    using System.Collections.Generic;
    using System.Linq;

    using Jalderia.Base;
    using Jalderia.ObjectModel.Notifications;
    using Jalderia.Sdk.Searching;

    #endregion

    /// <summary>
    /// TSearchFieldId and TFieldId must box to long for the template conversions, so enums with a
    /// long underlying type are expected. Any other type fails at run time with
    /// InvalidCastException.
    /// </summary>
    public abstract class NotificationStreamHelper<TSearchFieldId, TFieldId> : NotificationStream
        where TSearchFieldId : struct where TFieldId : struct
    {
        #region Fields

        /// <summary>
        /// Search filter used for event getting.
        /// </summary>
        private SearchFilter<TSearchFieldId> filter;

        /// <summary>
        /// Table of text templates.
        /// </summary>
        private NotificationTextTemplate<TSearchFieldId, TFieldId>[] templates;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationStreamHelper{TSearchFieldId,TFieldId}"/> class.
        /// </summary>
        /// <param name="infrastructure">
        /// Management infrastructure.
        /// </param>
        /// <param name="component">
        /// Component of the stream.
        /// </param>
        internal NotificationStreamHelper(Infrastructure infrastructure, ComponentId component)
            : base(infrastructure, component)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets search filter used for event getting.
        /// </summary>
        /// <value>
        /// A <see cref="SearchFilter"/>.
        /// </value>
        public SearchFilter<TSearchFieldId> Filter
        {
            get
            {
                lock (Locker)
                {
                    return this.filter;
                }
            }

            set
            {
                lock (Locker)
                {
                    this.filter = value;
                    this.IsDirty = true;
                }

                this.NotifyPropertyChanged("Filter");
            }
        }
        
        /// <summary>
        /// Gets or sets table of text templates.
        /// </summary>
        /// <value>
        /// A <see cref="NotificationTextTemplate"/>[].
        /// </value>
        public NotificationTextTemplate<TSearchFieldId, TFieldId>[] Templates
        {
            get
            {
                lock (Locker)
                {
                    return this.templates;
                }
            }

            set
            {
                lock (Locker)
                {
                    this.templates = value;
                    this.IsDirty = true;
                }

                this.NotifyPropertyChanged("Templates");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Performs conversion table notification event templates from SDK to JALDERIA notification event view.
        /// </summary>
        /// <param name="sdkTemplates">Table of notification text templates of SDK.</param>
        /// <returns>Returns table of notification event templates of JALDERIA.</returns>
        public static Jalderia.ObjectModel.Notifications.NotificationTextTemplate[] SdkToObjectModelTemplates(
            NotificationTextTemplate<TSearchFieldId, TFieldId>[] sdkTemplates)
        {
            // Returns null for null input, so "no templates" and "empty templates" stay distinct.
            var templates = new List<Jalderia.ObjectModel.Notifications.NotificationTextTemplate>();
            if (sdkTemplates == null)
            {
                return null;
            }

            foreach (var template in sdkTemplates)
            {
                templates.Add(
                    new Jalderia.ObjectModel.Notifications.NotificationTextTemplate
                        {
                            EventId = (long)(object)template.EventId,
                            Text = template.Text,
                            Fields = template.Fields == null
                                         ? null
                                         : template.Fields.Select(taskNotificationSearchFieldse => (int)(long)(object)taskNotificationSearchFieldse).ToArray()
                        });
            }

            return templates.ToArray();
        }
        
        /// <summary>
        /// Performs conversion table notification event templates from JALDERIA to SDK notification event view.
        /// </summary>
        /// <param name="objectModelTemplates">Table of notification templates of JALDERIA.</param>
        /// <returns>Returns table of notification event templates of SDK.</returns>
        public static NotificationTextTemplate<TSearchFieldId, TFieldId>[] ObjectModelToSdkStreamTemplates(
            IEnumerable<Jalderia.ObjectModel.Notifications.NotificationTextTemplate> objectModelTemplates)
        {
            var templates = new List<NotificationTextTemplate<TSearchFieldId, TFieldId>>();
            if (objectModelTemplates == null)
            {
                return null;
            }

            foreach (var template in objectModelTemplates)
            {
                var filteds = new List<TSearchFieldId>();
                if (template.Fields == null)
                {
                    // A null Fields array becomes a null array, not an empty one. This matches the
                    // null handling of the opposite conversion.
                    filteds = null;
                }
                else
                {
                    foreach (var filtedId in template.Fields)
                    {
                        // The int is widened to long and boxed, then unboxed as TSearchFieldId.
                        // This succeeds only for an enum whose underlying type is long. For
                        // example, 5 becomes (long)5 and then the enum member with value 5.
                        filteds.Add((TSearchFieldId)(object)((long)filtedId));
                    }
                }

                templates.Add(
                    new NotificationTextTemplate<TSearchFieldId, TFieldId>
                        {
                            EventId = (TFieldId)(object)template.EventId,
                            Text = template.Text,
                            Fields = filteds == null ? null : filteds.ToArray()
                        });
            }

            return templates.ToArray();
        }
        
        /// <summary>
        /// Writes stream properties to the JALDERIA SDK object.
        /// </summary>
        /// <param name="stream">JALDERIA stream object.</param>
        protected override void OnUpdateStreamProperties(ObjectModel.Notifications.NotificationStream stream)
        {
            // A null filter is stored as null, and templates go through the same null-preserving
            // conversion.
            stream.Filter = this.filter == null ? null : this.filter.JalderiaSearchFilter;
            stream.Templates = SdkToObjectModelTemplates(this.templates);
        }

        /// <summary>
        ///   Copies object model stream properties to the current object.
        /// </summary>
        /// <param name="stream">Object model stream.</param>
        protected override void OnRefreshStreamProperties(ObjectModel.Notifications.NotificationStream stream)
        {
            // Called by Refresh while Locker is held, so the fields are assigned directly, with no
            // dirty flag and no notifications.
            this.filter = stream.Filter == null 
                ? null 
                : SearchFilterHelper.MapSearchFilter<TSearchFieldId>(stream.Filter);
            this.templates = ObjectModelToSdkStreamTemplates(stream.Templates);
        }

        /// <summary>
        /// For internal purpose fills local instance from object model stream. For inheritor's purpose.
        /// </summary>
        /// <param name="stream">Object model stream.</param>
        protected override void RefreshStreamInternal(ObjectModel.Notifications.NotificationStream stream)
        {
            base.RefreshStreamInternal(stream);
            // If no filter was ever set or read, one is mapped from the stream. Otherwise the
            // existing filter object is changed in place, so anyone
            // holding it sees the new value, and no notification is raised for Filter.
            var currentFilter = Filter;
            if (currentFilter == null)
            {
                lock (Locker)
                {
                    this.filter = stream.Filter == null ? null : SearchFilterHelper.MapSearchFilter<TSearchFieldId>(stream.Filter);
                }
            }
            else
            {
                currentFilter.JalderiaSearchFilter = stream.Filter;
            }
            Templates = ObjectModelToSdkStreamTemplates(stream.Templates);
        }
        #endregion
    }
}
