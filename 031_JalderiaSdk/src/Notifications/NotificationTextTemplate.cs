/*
 * Holds one text template: an event id, its text, and the search fields it uses, both id kinds
 * being value types.
 */
namespace Jalderia.Sdk.Notifications
{
    public class NotificationTextTemplate<TSearchFieldId, TFieldId> 
        where TSearchFieldId:struct
        where TFieldId:struct
    {
        public TFieldId EventId { get; set; }

        public string Text { get; set; }

        public TSearchFieldId[] Fields { get; set; }
    }
}
