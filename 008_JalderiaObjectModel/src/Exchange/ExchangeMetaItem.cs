namespace Jalderia.ObjectModel.Exchange
{
    /// <summary>
    /// Field ids of Exchange meta items (JalderiaMetaItemInfo fields). Ids 1 to 5 are the common
    /// fields and the SDK reads mailboxes at 31 and database states at 33 to 35, so these take
    /// other ids.
    /// </summary>
    public static class ExchangeMetaItem
    {
        public const long MI_FIELD_AGENTAPP_VERSION = 11;
        public const long MI_FIELD_AGENTAPP_INSTALLATION_PATH = 12;
        public const long MI_FIELD_DATABASE_PATH = 21;
        public const long MI_FIELD_DATABASE_LOG_PATH = 22;
        public const long MI_FIELD_DATABASE_IS_MAILBOXDATABASE = 23;
    }
}
