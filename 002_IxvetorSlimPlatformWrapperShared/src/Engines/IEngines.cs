using Ixvetor.SlimPlatform.Wrapper.Shared.Commands;

namespace Ixvetor.SlimPlatform.Wrapper.Shared.Engines
{
    // One engine per command type.
    public interface IBackupEngine : ICommonEngine, ICommonEngine<JalleroCommandBackup>
    {
    }

    public interface IRestoreEngine : ICommonEngine, ICommonEngine<JalleroCommandRestore>
    {
    }

    public interface IRetentionEngine : ICommonEngine, ICommonEngine<JalleroCommandRetention>
    {
    }

    public interface IDataCatalogEnumeratorEngine : ICommonEngine, ICommonEngine<JalleroDataCatalogEnumeratorCommand>
    {
    }
}
