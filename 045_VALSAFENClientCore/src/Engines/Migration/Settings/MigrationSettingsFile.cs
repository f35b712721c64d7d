/*
 * Serialises settings documents to indented JSON with camelCase property names, ISO dates that
 * keep their DateTimeKind, enums as their names, and null properties written out. One shared
 * settings object serves every call.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;


namespace VALSAFEN.Client.Core.Engines.Migration.Settings
{
    /// <summary>
    /// Writes a settings document in the JSON format its reader expects.
    /// </summary>
    public static class MigrationSettingsFile
    {
        private static readonly JsonSerializerSettings _format = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            Formatting = Formatting.Indented,
            DateFormatHandling = DateFormatHandling.IsoDateFormat,
            DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind,
            NullValueHandling = NullValueHandling.Include,
            Converters = { new StringEnumConverter() },
        };

        public static string Serialize<TDocument>(TDocument document) where TDocument : class, IMigrationSettingsDocument
        {
            // A null document throws before any serialisation.
            Guard.AgainstNull(document, nameof(document));

            return JsonConvert.SerializeObject(document, _format);
        }
    }
}
