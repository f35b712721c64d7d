/*
 * Carries updater progress and round-trips it through one line of console text. The data is a
 * percentage, a stage and an indeterminate flag. ToConsoleLine writes a fixed header followed by
 * the object serialized as XML with its line breaks removed. On the reading side, IsProgressEvent
 * recognises such lines by the header, and TryGetProgress calls GetProgress, which strips the
 * header and deserializes the remainder.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Updater.Shared
{
    public class UpdateProgressEventArgs : EventArgs
    {
        const string ConsoleLineHeader = "Updater:Progress ";

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor when it deserializes.
        /// </summary>
        public UpdateProgressEventArgs() { }

        public UpdateProgressEventArgs(int progress, UpdaterStages currentStage, bool isIndeterminate = false)
        {
            Progress = progress;
            CurrentStage = currentStage;
            IsIndeterminate = isIndeterminate;
        }

        public int Progress { get; set; }

        public UpdaterStages CurrentStage { get; set; }

        public bool IsIndeterminate { get; set; }

        public string ToConsoleLine()
        {
            StringBuilder builder = new StringBuilder();
            using (StringWriter textWriter = new StringWriter(builder))
            {
                textWriter.Write(ConsoleLineHeader);
                XmlSerializer serializer = new XmlSerializer(typeof(UpdateProgressEventArgs));
                serializer.Serialize(textWriter, this);
            }
            // Removing CRLF keeps the whole XML on one line, so a line-based reader receives it as
            // a single message.
            return builder.ToString().Replace("\r\n", "");
        }

        public static UpdateProgressEventArgs GetProgress(string consoleLine)
        {
            // The header's only space is its last character, so cutting at the first space leaves
            // just the XML. Trim then drops that space.
            var command = consoleLine.Substring(consoleLine.IndexOf(' ')).Trim(); //remove the Updater:Progress from the line.
            using (StringReader textReader = new StringReader(command))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(UpdateProgressEventArgs));
                return (UpdateProgressEventArgs)serializer.Deserialize(textReader);
            }
        }

        public static bool IsProgressEvent(string consoleLine)
        {
            return !string.IsNullOrEmpty(consoleLine) && consoleLine.StartsWith(ConsoleLineHeader);
        }

        public static bool TryGetProgress(string consoleLine, out UpdateProgressEventArgs eventArgs)
        {
            eventArgs = null;
            // A line without the header gives false and leaves eventArgs null.
            if (!IsProgressEvent(consoleLine))
            {
                return false;
            }

            eventArgs = GetProgress(consoleLine);
            return true;
        }
    }
}
