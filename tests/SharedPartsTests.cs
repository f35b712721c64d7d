using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DorbeVex.Common;
using Integration.QrCode;
using Xunit;

namespace VALSAFEN.Tests
{
    public class SharedPartsTests
    {
        // 037: a text encoded into a QR module matrix that a reader decodes back to the same text.
        [Fact]
        public void QrCodeEncodesTextThatAReaderDecodes()
        {
            const string text = "https://backup.example.test/recovery-key/7F3A-19C2-55D0";
            bool[,] matrix = QrCodeEncoder.EncodeBytes(Encoding.UTF8.GetBytes(text));

            int size = matrix.GetLength(0);
            Assert.Equal(size, matrix.GetLength(1));
            Assert.Equal(0, (size - 17) % 4);
            var rows = Enumerable.Range(0, size).Select(y => Enumerable.Range(0, size).Select(x => matrix[y, x]).ToArray()).ToArray();
            var decoded = new ZXing.QrCode.Internal.Decoder().decode(rows, null);
            Assert.Equal(text, decoded.Text);
            Assert.Equal("M", decoded.ECLevel);
        }

        [Fact]
        public void QrCodeRefusesAPayloadBeyondItsLargestVersion()
        {
            Assert.Throws<ArgumentException>(() => QrCodeEncoder.EncodeBytes(new byte[4000]));
        }

        // 017: the error dialog shown for an exception chain, under Xvfb.
        [Fact]
        public void ExceptionFormShowsTheMessageChainAndTheType()
        {
            var error = new InvalidOperationException("Save failed", new UnauthorizedAccessException("Access denied"));
            using (var form = new ShowException(error))
            {
                form.Show();
                Application.DoEvents();
                var texts = AllControls(form).Select(c => c.Text).ToList();
                Assert.Contains("Save failed -> Access denied", texts);
                Assert.Contains(typeof(InvalidOperationException).ToString(), texts);
                Assert.Contains("OK", texts);
                form.Close();
            }
        }

        private static Control[] AllControls(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c))).ToArray();
        }
    }
}
