using System;
using Jalderia.Common;

namespace Jalderia.Common
{
    /// <summary>
    /// Bit flags stored in an int and combined with bitwise OR. Tests against them should mask the
    /// bits, not compare for equality.
    /// </summary>
    [Serializable]
    [Flags]
    public enum JalderiaPolicyTaskOptions : int
    {
        /// <summary>
        /// None (0) means no options are set. A HasFlag(None) test is always true.
        /// </summary>
        None = 0x0,
        /// <summary>
        /// Hidden is bit 0 (0x1).
        /// </summary>
        Hidden = 0x1,
        /// <summary>
        /// NeverRun is bit 1 (0x2).
        /// </summary>
        NeverRun = 0x2,
        /// <summary>
        /// CanPaused is bit 2 (0x4).
        /// </summary>
        CanPaused = 0x4,
        /// <summary>
        /// CanCanceled is bit 3 (0x8).
        /// </summary>
        CanCanceled = 0x8,
        /// <summary>
        /// 0x12 is binary 10010, which is bit 1 plus bit 4. A value that contains Configure
        /// therefore also tests true for NeverRun.
        /// </summary>
        Configure = 0x12,
    }

    /// <summary>
    /// Keys for task parameters. Each member takes an implicit value from 0 upward in declaration
    /// order, so add new members at the end.
    /// </summary>
    [Serializable]
    public enum JalderiaPolicyTaskParameterType
    {
        /// <summary>
        /// Тип создаваемой резервной копии <see cref="Jalderia.Base.Storage.BackupType"/>.
        /// </summary>
        BackupType,
        /// <summary>
        /// Параметры проверки целостности <see cref="Jalderia.Base.Storage.ValidationTaskParams"/>.
        /// </summary>
        Validation,
        /// <summary>
        /// Этап восстановления системы <see cref="Jalderia.Base.Storage.BareMetalRecoveryTaskStage"/> (Valid only for <see cref="Jalderia.Base.Storage.StorageRestoreTaskInfo"/>!).
        /// </summary>
        BareMetalRecoveryStage,
        /// <summary>
        /// <c>Time</c> объект, указывающий время эмуляции.
        /// </summary>
        EmulationTime,
        /// <summary>
        /// Путь для каталога, в который складывается результат этой и последующих задач.
        /// </summary>
        StorageCatalogPath,
        /// <summary>
        /// <see cref="Jalderia.Base.Storage.StorageInfo"/> объект требуемый для импорта и регистрации в поисковых сервисах.
        /// </summary>
        StorageInfo,
        /// <summary>
        /// Диагностическая информация для задачи типа Support.
        /// </summary>
        Troubleshooting,
        /// <summary>
        /// Параметры задачи типа Support.
        /// </summary>
        TechSupportParams,
        /// <summary>
        /// Путь в локальной файловой системе () для сохранения файлов отчета в error log 
        /// (файл отчета, параметры отчета, зависимости отчета).
        /// Кроме этого, книги отчетов также записываются на .
        /// </summary>
        ReportFilesLocationPath,
        /// <summary>
        /// Параметры повторных попыток открытия диска во время восстановления.
        /// К примеру, <see cref="Jalderia.Base.Storage.DiskOpenRetryParamsParser"/>.
        /// </summary>
        DiskOpenRetryParams,
        /// <summary>
        /// Параметры создания снимка. 
        /// Если <see cref="Jalderia.Base.Storage.CreateSnapshotParams.RetryCount"/> = 0, то повторных попыток создания снимка НЕ будет. 
        /// Если <see cref="Jalderia.Base.Storage.CreateSnapshotParams.FailOnError"/> = false, то задача завершится успешно, даже если все попытки создания снимка окажутся неудачными. 
        /// </summary>
        CreateSnapshotParams,
        /// <summary>
        /// AutonomousTaskInfo has no documented parameter type.
        /// </summary>
        AutonomousTaskInfo,
        /// <summary>
        /// Параметры кросс-площадок. Для каждой пары площадок(на каждый сторадж из площадки А слать реплику на каждый сторадж на площадке Б - правила распределения и все остальное - после) - указывается правило
        /// <see cref="Jalderia.Base.CrossSite.CrossSiteCalculator"/>
        /// </summary>
        CrossSiteParameters,
        /// <summary>
        /// Параметры, переданные в действие тестового сценария
        /// </summary>
        TestActionParams,
        ValidationType = 14,
        ActionTable = 15,
    }
}
