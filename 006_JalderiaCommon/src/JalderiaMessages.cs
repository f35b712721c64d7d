using System;
using Jalderia.Base;

namespace Jalderia.Common
{
    //
    // Registration of a new component message 
    //

    #region JalderiaWorkerRegistrationRequest

    public struct JalderiaWorkerRegistrationResult
    {
        /// <summary>
        /// Identity given to a worker at registration, with the time it was registered.
        /// </summary>
        public Guid computerGuid;
        public DateTime componentRegistrationTime;
    }

    #endregion

    #region JalderiaServerRegistrationRequest

    public struct JalderiaServerRegistrationResult
    {
        public Guid computerGuid;
        public DateTime componentRegistrationTime;
    }
    #endregion

    #region JalderiaUiRegistrationRequest
    /// <summary>
    /// Same shape as the worker and server registration results.
    /// </summary>
    public struct JalderiaUiRegistrationResult
    {
        public Guid computerGuid;
        public DateTime componentRegistrationTime;
    }
    #endregion

    //
    // Execution messages
    //

    #region JalderiaTaskExecutionOptions

    [Serializable]
    public struct JalderiaTaskExecutionOptions
    {
        /// <summary>
        /// Server-side options for starting a policy task.
        /// </summary>
        public DateTime taskTiming;
        public JalderiaComponentFlag components;
        public JalderiaTaskExecutionTrigger trigger;
        public Boolean testRunPolicy;
        public String testRunStorageName;
        public Int32 extTimeout;
    }

    #endregion
    #region JalderiaTaskCancellationOptions

    [Serializable]
    public struct JalderiaTaskCancellationOptions
    {
        public JalderiaComponentFlag components;
        public JalderiaTaskCancellationTrigger trigger;
    }

    #endregion

    #region JalderiaTaskCancelRequest

    /// <summary>
    /// Options for cancelling a running task.
    /// </summary>
    [Serializable]
    public struct JalderiaTaskCancelRequest
    {
        /// <summary>
        /// Если true, банкует/восстанавливает сессию при удачной отмене/неудачном запуске задачи.
        /// Этот параметр не влияет на запуск задачи хранилища.
        /// </summary>
        public bool burryOnCancel;
    }
    #endregion

    #region JalderiaTaskExecutionResult

    public struct JalderiaTaskExecutionResult
    {
        /// <summary>
        /// Время, в выводимом формате (локальное время сервера), когда политика будет выполнена.
        /// </summary>
        public DateTime taskTiming;
        /// <summary>
        /// Идентификтор новосозданной задачи.
        /// </summary>
        public Guid taskId;
    }

    #endregion

    #region JalderiaTaskStateResponse

    /// <summary>
    /// Progress counters of a running task.
    /// </summary>
    public struct JalderiaTaskStateResponse
    {
        /// <summary>
        /// Сумма подсчитанных файлов, доступных для резервного тиражирования.
        /// </summary>
        public Int64 totalFilesCount;
        /// <summary>
        /// Суммарный размер всех файлов, доступных для резервного тиражирования.
        /// </summary>
        public Int64 totalFilesSize;
        /// <summary>
        /// Полученные в данный момент времени данные.
        /// </summary>
        public Int64 acquiredData;
        /// <summary>
        /// Количество обработанных файлов.
        /// </summary>
        public Int64 processedFilesCount;
        /// <summary>
        /// Размер обработанных данных.
        /// </summary>
        public Int64 processedDataSize;
    }
    #endregion
}
