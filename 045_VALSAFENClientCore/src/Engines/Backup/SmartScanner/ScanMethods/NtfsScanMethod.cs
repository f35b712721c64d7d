/*
 * Builds the in-memory file tree for one volume using NtfsScanner, applies the session's explicit
 * inclusions and exclusions to it, then walks the tree and hands each eligible file to the
 * accumulator registered for its extension. The volume's IsScanCompleted flag is shared state
 * across calls: the scan and marking run only while it is false, and afterwards only the
 * accumulator pass is repeated. Order matters: scan, then mark, then set the flag, then fill.
 */
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Backup.SmartScanner;
using Operations;

namespace VALSAFEN.Client.Core.Engines.Backup.SmartScanner.ScanMethods
{
    public class NtfsScanMethod : ScanMethod
    {
        protected override void ScanImpl(VolumeScanSession session)
        {
            // On later calls for the same volume the tree already exists, so only the accumulator
            // pass below runs.
            if (!session.Volume.IsScanCompleted)
            {
                using (this.Operation("Scanning NTFS"))
                using (NtfsScanner images = new NtfsScanner())
                {
                    images.Scan(session);
                }
                // Marking must come after the scan, because Find can only locate data units the
                // scanner has already put into the tree.
                MarkIncludedAndExcluded(session);

                // The flag is set to true, so the next call reuses the tree instead of scanning
                // the volume again.
                session.Volume.IsScanCompleted = true;
            }

            using (var op = this.Operation("Filling accumulators"))
            {
                long fileCount = 0;
                // The folder handler returns true for every folder, so the whole tree is walked
                // and all filtering happens per file.
                session.Volume.Enumerate(
                            /*foldersHandler*/ folder => true,
                            /*filesHandler*/ file =>
                            {
                                if (session.Cancel.IsCancellationRequested)
                                {
                                    // Throwing instead of returning stops the whole enumeration,
                                    // not just the current file.
                                    throw new TerminateScanningException();
                                }

                                if (file.IsChecked == false)
                                {
                                    return;
                                }

                                SmartScannerAccumulator acc;
                                // Files with no accumulator for their extension are only skipped
                                // and stay in the tree, unlike files that fail the size filter.
                                if (!this.AccumulatorsByExtension.TryGetValue(file.Extension, out acc))
                                {
                                    return;
                                }

                                if (!acc.Enabled)
                                {
                                    return;
                                }

                                // A file that fails the accumulator's size filter is deleted from
                                // the tree, so later passes over the same tree no longer see it;
                                // fileCount counts only files actually added.
                                if (acc.FilterFileSize.IsMatch((ulong)file.Size))
                                {
                                    fileCount++;
                                    acc.Add(file);
                                }
                                else
                                {
                                    file.Delete();
                                }
                            });
                op.ItemsCount = fileCount;
            }


        }

        /// <summary>
        /// Inclusions are applied before exclusions, so a path that is in both lists ends up
        /// deleted; paths that Find cannot locate are ignored.
        /// </summary>
        private void MarkIncludedAndExcluded(VolumeScanSession session)
        {
            using (this.Operation(0, "MarkIncludedAndExcluded"))
            {
                // отмечаем все файлы и папки, которые попадают в круг включения или явные включения
                foreach (var inc in session.Inclusions)
                {
                    DataUnit duInc = session.Volume.Find(inc);
                    if (duInc != null)
                    {
                        duInc.IsChecked = true;
                    }
                }

                // удаляем все файлы и папки которые попадают под явные исключения
                foreach (string excl in session.Exclusions)
                {
                    DataUnit duExcl = session.Volume.Find(excl);
                    if (duExcl != null)
                    {
                        duExcl.Delete();
                    }
                }
            }
        }


    }
}
