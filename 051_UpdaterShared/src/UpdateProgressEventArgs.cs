/*
 * Carries update progress across the process boundary. The updater writes one stdout line made of
 * a fixed header and this object serialized as XML, and the parent recognizes and parses such
 * lines back into event arguments.
 */
using System;
using System.IO;

using System.Xml.Serialization;

namespace Updater.Shared
{
    public class UpdateProgressEventArgs : EventArgs
    {
        const string ConsoleLineHeader = "Updater:Progress ";

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to deserialize.
        /// </summary>
        public UpdateProgressEventArgs()
        {
        }

        public UpdateProgressEventArgs(int progress, UpdaterStages currentStage, bool isIndeterminate = false)
        {
            this.Progress = progress;
            this.CurrentStage = currentStage;
            IsIndeterminate = isIndeterminate;
        }

        public int Progress { get; set; }

        public UpdaterStages CurrentStage { get; set; }

        /// <summary>
        /// Looks up a resource named, for example, "UpdaterStages_Downloading". A stage with no
        /// resource entry gives null.
        /// </summary>
        public string CurrentStageString => Properties.Resources.ResourceManager.GetString($"UpdaterStages_{CurrentStage}");

        public bool IsIndeterminate { get; set; }

        /// <summary>
        /// Produces one line: the header followed by the XML form with line breaks (Environment.NewLine) removed, so it survives
        /// line-based output reading.
        /// </summary>
        public string ToConsoleLine()
        {
            var stringBuilder = new System.Text.StringBuilder();
            using (var writer = new StringWriter(stringBuilder))
            {
                writer.Write(ConsoleLineHeader);
                var xmlSerializer = new XmlSerializer(typeof(UpdateProgressEventArgs));
                xmlSerializer.Serialize(writer, this);
            }

            return stringBuilder.ToString().Replace(Environment.NewLine, "");
        }

        public static UpdateProgressEventArgs GetProgress(string consoleLine)
        {
            // The header's only space is its last character, so the text after the first space is
            // the XML document. Malformed XML makes Deserialize throw.
            using (var reader = new StringReader(consoleLine.Substring(consoleLine.IndexOf(' ')).Trim()))
            {
                var xmlSerializer = new XmlSerializer(typeof(UpdateProgressEventArgs));
                return (UpdateProgressEventArgs)xmlSerializer.Deserialize(reader);
            }
        }

        public static bool IsProgressEvent(string consoleLine)
        {
            return !string.IsNullOrEmpty(consoleLine) && consoleLine.StartsWith(ConsoleLineHeader);
        }

        /// <summary>
        /// Lines without the header return false without parsing. A header line whose XML is
        /// invalid still throws from GetProgress.
        /// </summary>
        public static bool TryGetProgress(string consoleLine, out UpdateProgressEventArgs eventArgs)
        {
            eventArgs = null;
            if (!IsProgressEvent(consoleLine))
            {
                return false;
            }

            eventArgs = GetProgress(consoleLine);
            return true;
        }
    }
}
