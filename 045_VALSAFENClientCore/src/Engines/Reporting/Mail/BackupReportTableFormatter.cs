/*
 * Builds an indented HTML table as text for mailed backup reports, one fluent call at a time. The
 * Add methods write opening tags into one shared StringBuilder. The open element is tracked in
 * _currentElement plus the _isInBody and _isInHead flags. Before opening anything new, the methods
 * close whatever is still open (cell, then row, then tbody or thead), so the tags stay properly
 * nested. GetString closes everything left open, appends </table> and returns the text.
 * Indentation comes from each element's nesting depth plus the padding given to the constructor.
 */
using System.Text;
using System;

namespace VALSAFEN.Client.Core.Engines.Reporting.Mail
{
    public class BackupReportTableFormatter
    {
        private readonly string _cellStyleDefault;
        private readonly StringBuilder _body = new StringBuilder();
        private readonly string _paragraphStyleDefault;
        private readonly int _padding;

        /// <summary>
        /// True while a tbody is open. Together with _isInHead it adds one indentation level to
        /// rows, cells and paragraphs, and tells CloseTo which section tag to close.
        /// </summary>
        private bool _isInBody;
        private bool _isInHead;
        /// <summary>
        /// Deepest element currently open. Only Table, Row, Cell and Paragraph are ever assigned
        /// here, and the close methods compare it against the ordering of Elements.
        /// </summary>
        private Elements _currentElement;

        /// <summary>
        /// Declaration order is nesting depth: the &lt; and &gt;= comparisons in CloseRow,
        /// CloseCell, CloseTo, AddCell and AddCellContent rely on it, so any new member must keep
        /// that order.
        /// </summary>
        private enum Elements
        {
            Table,
            Body,
            Head,
            Row,
            Cell,
            Paragraph,
            ParagraphContent
        }

        /// <summary>
        /// tableStyle is written verbatim inside the opening table tag. The default styles apply to
        /// cells and paragraphs whose own style argument is null.
        /// </summary>
        public BackupReportTableFormatter(string tableStyle, string cellStyleDefault, string paragraphStyleDefault, int padding)
        {
            _cellStyleDefault = cellStyleDefault;
            _paragraphStyleDefault = paragraphStyleDefault;
            _padding = padding;
            _body.AppendLine();
            _body.Append(GetPadString(Elements.Table));
            _body.Append("<table ");
            _body.Append(tableStyle);
            _body.AppendLine(">");
            _currentElement = Elements.Table;
        }

        private string GetPadString(Elements padElement)
        {
            var cols = 0;
            switch (padElement)
            {
                case Elements.Table:
                    cols = 0;
                    break;
                case Elements.Head:
                case Elements.Body:
                case Elements.Row:
                    cols = 1;
                    break;
                case Elements.Cell:
                    cols = 2;
                    break;
                case Elements.Paragraph:
                    cols = 3;
                    break;
                case Elements.ParagraphContent:
                    cols = 4;
                    break;
            }

            // Inside a tbody or thead, rows and everything below them sit one level deeper, but
            // the section tags themselves are not shifted. Example: with padding 1, a cell in a
            // tbody gets cols 2+1=3, giving (3+1)*4 = 16 spaces.
            if (padElement != Elements.Table && padElement != Elements.Body && padElement != Elements.Head)
            {
                if (_isInBody || _isInHead)
                {
                    cols++;
                }
            }

            return new string(' ', GetPad(cols));
        }

        /// <summary>
        /// Each level is four spaces, and _padding shifts the whole table right by that many
        /// levels.
        /// </summary>
        private int GetPad(int columns) { return (columns + _padding) * 4; }

        private void CloseRow()
        {
            // Does nothing when no row is open. Otherwise it writes </tr> and drops back to table
            // level; callers close the cell first.
            if (_currentElement < Elements.Row) { return; }
            _body.Append(GetPadString(Elements.Row));
            _body.AppendLine("</tr>");
            _currentElement = Elements.Table;
        }

        private void CloseCell()
        {
            // Also closes a cell whose state was moved to Paragraph, since Paragraph sorts after
            // Cell. The </td> follows the cell content on the same line.
            if (_currentElement < Elements.Cell) { return; }
            _body.AppendLine("</td>");
            _currentElement = Elements.Row;
        }

        private void CloseTo(Elements element)
        {
            // Closes from the inside out: the cell first, which leaves Row, then the row. Any open
            // tbody or thead is closed after that, whatever element was passed.
            if (_currentElement > element && _currentElement >= Elements.Cell) { CloseCell(); }
            if (_currentElement > element && _currentElement == Elements.Row) { CloseRow(); }
            if (_isInBody) { CloseBody(); }
            else if (_isInHead) { CloseHead(); }
        }
        //HEAD
        private void CloseHead()
        {
            var exists = _isInHead;
            // The flag is cleared before calling CloseTo, so CloseTo does not call back into
            // CloseHead.
            _isInHead = false;
            CloseTo(Elements.Table);
            if (exists)
            {
                _body.Append(GetPadString(Elements.Head));
                _body.AppendLine("</thead>");
            }
            _currentElement = Elements.Table;
        }
        
        //BODY
        private void CloseBody()
        {
            var exists = _isInBody;
            // Cleared before CloseTo for the same reason as in CloseHead: it stops CloseTo from
            // re-entering CloseBody.
            _isInBody = false;
            CloseTo(Elements.Table);
            if (exists)
            {
                _body.Append(GetPadString(Elements.Body));
                _body.AppendLine("</tbody>");
            }
            _currentElement = Elements.Table;
        }

        public BackupReportTableFormatter AddTBody()
        {
            // Closes any open cell, row or section first, so a new tbody is never nested inside a
            // previous one.
            CloseTo(Elements.Table);
            _body.Append(GetPadString(Elements.Body));
            _body.AppendLine("<tbody>");
            _isInBody = true;
            return this;
        }
        public BackupReportTableFormatter AddTHead()
        {
            CloseTo(Elements.Table);
            _body.Append(GetPadString(Elements.Head));
            _body.AppendLine("<thead>");
            _isInHead = true;
            return this;
        }

        public BackupReportTableFormatter AddRow()
        {
            CloseCell();
            CloseRow();
            _currentElement = Elements.Row;
            _body.Append(GetPadString(Elements.Row));
            _body.AppendLine("<tr>");
            return this;
        }

        public BackupReportTableFormatter AddCell(string style = null, string additionalHtml = null)
        {
            // A cell added outside a row starts a new row. A cell added after another cell closes
            // the previous </td> first.
            if (_currentElement < Elements.Row)
            {
                AddRow();
            }
            else if (_currentElement >= Elements.Cell)
            {
                CloseCell();
            }
            _body.Append(GetPadString(Elements.Cell));
            // string.Join treats a null additionalHtml as empty, so the default case leaves an
            // extra blank before the style.
            _body.Append("<td " + string.Join(" ", additionalHtml, style ?? _cellStyleDefault) + ">");
            _currentElement = Elements.Cell;
            return this;
        }

        public BackupReportTableFormatter AddCellWithParagraph(object paragraphContent, string cellStyle = null, string cellAdditionalHtml = null, string deeperCellStyle = null)
        {
            AddCell(cellStyle, cellAdditionalHtml);
            AddParagraph(paragraphContent, deeperCellStyle);
            // AddParagraph left the state at Paragraph. CloseCell accepts that and writes </td>,
            // so the cell is complete on return.
            CloseCell();
            return this;
        }

        public BackupReportTableFormatter AddCellWithContent(object content, string style = null, string additionalHtml = null)
        {
            AddCell(style, additionalHtml);
            AddCellContent(content);
            return this;
        }

        public BackupReportTableFormatter AddCellContent(object content)
        {
            if (_currentElement < Elements.Row) { AddRow(); }
            if (_currentElement < Elements.Cell) { AddCell(); }
            // Content is appended as is, with no escaping or line break. The cell stays open until
            // the next cell, row or GetString.
            _body.Append(content);
            return this;
        }

        public BackupReportTableFormatter AddCellContent(object content, string tagName, string style = null, bool closeCell = true)
        {
            if (_currentElement < Elements.Row) { AddRow(); }
            if (_currentElement < Elements.Cell) { AddCell(); }
            _body.AppendLine();
            _body.Append(GetPadString(Elements.Paragraph));
            _body.AppendLine("<" + tagName + " " + style + ">");
            _body.Append(GetPadString(Elements.ParagraphContent));
            _body.AppendLine(content.ToStringOrEmpty());
            _body.Append(GetPadString(Elements.Paragraph));
            _body.AppendLine("</" + tagName + ">");
            // Indents at cell level so that the </td> written by CloseCell, or by a later close,
            // lines up under the opening cell.
            _body.Append(GetPadString(Elements.Cell));
            if (closeCell)
            {
                CloseCell();
            }
            return this;
        }

        private void AddParagraph(object content, string style = null)
        {
            // Written inline right after the opening td tag, with no padding or line break.
            _body.Append("<p {0}>{1}</p>".F(style ?? _paragraphStyleDefault, content));
            _currentElement = Elements.Paragraph;
        }

        public string GetString()
        {
            // Closes any open cell, row, tbody or thead before the final </table>.
            CloseTo(Elements.Table);
            _body.Append(GetPadString(Elements.Table));
            _body.AppendLine("</table>");
            return _body.ToString();
        }
    }
}
