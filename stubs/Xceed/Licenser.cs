// Stands for Xceed Zip for .NET (Xceed.Zip.ReaderWriter, commercial, not served): the licence
// holder that 045's local-backup and restore downloaders fill before unzipping. It only keeps the
// key; the unzipping itself is DotNetZip's. Nothing here checks or makes a key.
namespace Xceed.Zip.ReaderWriter
{
    public static class Licenser
    {
        public static string LicenseKey { get; set; }
    }
}
