using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Plugins.Uploader.Core.Transfer.Calculators;
using System;
using System.Collections.Generic;

namespace VALSAFEN.Plugins.Uploader.GCPCloud.Transfer.Packaging;

/// <summary>
/// Creates the cloud package object used throughout the upload process.
/// Its dependencies are fixed at construction.
/// </summary>
public sealed class GcpCloudPackageFactory : ICloudPackageFactory, IDisposable
{
    /// <summary>
    /// Initializes a new factory tied to a concrete backup session and optional services.
    /// </summary>
    /// <param name="session">Backup session the packages belong to.</param>
    /// <param name="uploadSizeLimitCalculator">Optional limit calculator (defaults set if null).</param>
    /// <param name="directUrlProvider">Optional URL provider (defaults to <see cref="DirectUrlProvider"/>).</param>
    public GcpCloudPackageFactory(
        IBackupSession session,
        IUploadSizeLimitCalculator? uploadSizeLimitCalculator = null,
        IDirectUrlProvider? directUrlProvider = null)
    {
        // The session is checked first, so a null session throws before any default calculator or
        // provider is created.
        Session = Guard.AgainstNull(session);

        // Without a calculator, one is created with fixed limits of 5_000, 15_000 and 300_000; a
        // caller-supplied one replaces all three values together.
        UploadSizeLimitCalculator = uploadSizeLimitCalculator
            ?? new UploadSizeLimitCalculator(5_000, 15_000, 300_000);

        // The provider is built from the raw session argument rather than Session, but the check above has
        // already rejected null, so both refer to the same non-null session.
        DirectUrlProvider = directUrlProvider ?? new DirectUrlProvider(session);
    }

    /// <summary>
    /// Limit calculator used for chunking decisions.
    /// </summary>
    public IUploadSizeLimitCalculator UploadSizeLimitCalculator { get; }

    /// <summary>
    /// Provider for direct (regular or resumable) upload URLs.
    /// </summary>
    public IDirectUrlProvider DirectUrlProvider { get; }

    /// <summary>
    /// Backup session the packages are created for.
    /// </summary>
    public IBackupSession Session { get; }

    /// <summary>
    /// Constructs a new cloud package for given data units using configured dependencies.
    /// </summary>
    /// <param name="units">Collection of units to include in the package.</param>
    /// <returns>A new <see cref="GcpCloudPackage"/> instance.</returns>
    public ICloudPackage New(IReadOnlyCollection<Client.Core.Engines.Domain.DataUnit> units) =>
        new GcpCloudPackage(units, DirectUrlProvider, UploadSizeLimitCalculator, Session);

    /// <summary>
    /// Releases resources held by the factory.
    /// </summary>
    public void Dispose() => ((IDisposable)UploadSizeLimitCalculator).Dispose();
}
