/*
 * Serializable export settings: a base carrying the application type, and an ExchangeExportParams
 * variant with target location, packaging and retention options.
 */
namespace Jalderia.Common.GranularRecovery
{
    using System;

    [Serializable]
    public class ApplicationExportParams
    {
        public ApplicationType Type;
    }

    [Serializable]
    public class ExchangeExportParams : ApplicationExportParams
    {
        public string TargetDirectory;
        public string TargetFile;
        public Boolean SeparateFiles;
        public Boolean Compress;
        public Boolean IncludeHiddenItems;
        public TimeSpan TargetFilesRetention;

        public ExchangeExportParams()
        {
            // The subclass fixes Type so callers need not set it.
            Type = ApplicationType.Exchange;
        }


        public override string ToString()
        {
            // Single-line summary of all six options in declaration order.
            return
                string.Format(
                    "Directory: {0} TargetFile: {1} SeparateFiles: {2} Compress: {3} IncludeHiddenItems: {4} Retention: {5}",
                    TargetDirectory,
                    TargetFile,
                    SeparateFiles,
                    Compress,
                    IncludeHiddenItems,
                    TargetFilesRetention);
        }
    }
}
