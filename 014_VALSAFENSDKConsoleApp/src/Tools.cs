using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace VALSAFEN.SDK.ConsoleApp
{
    /// <summary>
    /// Text helpers of the console: help layout, splitting an input line into verb and arguments,
    /// and printing a service response.
    /// </summary>
    static class Tools
    {
        /// <summary>
        /// Lays out a help text in a column: the first line is moved right by firstLineShift spaces
        /// (a new line at the column when there is no room left), later lines start at column
        /// indent, and no line passes maxLineWidth. Line breaks in the text are kept.
        /// </summary>
        public static string Ident(string text, int firstLineShift, int indent, int maxLineWidth)
        {
            var sb = new StringBuilder();
            if (firstLineShift > 0)
                sb.Append(' ', firstLineShift);
            else
                sb.AppendLine().Append(' ', indent);
            var column = indent;
            var lines = (text ?? string.Empty).Split(new[] {"\r\n", "\n"}, StringSplitOptions.None);
            for (var i = 0; i < lines.Length; i++)
            {
                if (i > 0)
                {
                    sb.AppendLine().Append(' ', indent);
                    column = indent;
                }
                var first = true;
                foreach (var word in lines[i].Split(' '))
                {
                    if (!first && column + 1 + word.Length > maxLineWidth)
                    {
                        sb.AppendLine().Append(' ', indent);
                        column = indent;
                        first = true;
                    }
                    if (!first)
                    {
                        sb.Append(' ');
                        column++;
                    }
                    sb.Append(word);
                    column += word.Length;
                    first = false;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Splits at spaces outside double quotes; the quotes stay in the tokens (the commands trim
        /// them where they need to).
        /// </summary>
        public static IEnumerable<string> SplitCommandLine(this string commandLine)
        {
            var token = new StringBuilder();
            var inQuotes = false;
            foreach (var c in commandLine)
            {
                if (c == '"')
                    inQuotes = !inQuotes;
                if (char.IsWhiteSpace(c) && !inQuotes)
                {
                    if (token.Length > 0)
                        yield return token.ToString();
                    token.Clear();
                    continue;
                }
                token.Append(c);
            }
            if (token.Length > 0)
                yield return token.ToString();
        }

        /// <summary>
        /// The data contract XML of a response, indented.
        /// </summary>
        public static string ToXml(this object instance)
        {
            if (instance == null)
                return string.Empty;
            var serializer = new DataContractSerializer(instance.GetType());
            using (var writer = new StringWriter())
            {
                using (var xmlWriter = XmlWriter.Create(writer, new XmlWriterSettings {Indent = true, OmitXmlDeclaration = true}))
                    serializer.WriteObject(xmlWriter, instance);
                return writer.ToString();
            }
        }
    }
}
