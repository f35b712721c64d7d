namespace Jalderia.ObjectModel.Exchange
{
    /// <summary>
    /// Field ids of Exchange meta items (JalderiaMetaItemInfo fields), as
    /// Jalderia.Common.JalderiaMetaItemSearchFieldId gives them.
    /// </summary>
    public static class ExchangeMetaItem
    {
        public const long MI_FIELD_DATABASE_PATH = 1408;
        public const long MI_FIELD_DATABASE_LOG_PATH = 1409;
        public const long MI_FIELD_DATABASE_IS_MAILBOXDATABASE = 1410;
        public const long MI_FIELD_AGENTAPP_VERSION = 1411;
        public const long MI_FIELD_AGENTAPP_INSTALLATION_PATH = 1415;
    }
}
