using System;
using Jalderia.Base;
using System.Collections;
using Jalderia.Common.Security;

namespace Jalderia.Common
{
    [AttributeUsage(AttributeTargets.Field, Inherited = false)]
    public sealed class JalderiaComputerRoleNeverSleepAttribute : Attribute
    {
    }

    /// <summary>
    /// Names the computer role that a field requires.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Field, AllowMultiple = false)]
    public class ComputerRoleAttribue : Attribute
    {
        public JalderiaComputerRole RequiredRole;

        public ComputerRoleAttribue(JalderiaComputerRole requiredRole)
        {
            RequiredRole = requiredRole;
        }
    }

    /// <summary>
    /// Состояние проверок сессии
    /// </summary>
    [Flags]
    public enum SessionCheckState
    {
        /// <summary>
        /// Проверки отключены
        /// </summary>
        Disabled,

        /// <summary>
        /// Проверки включены
        /// </summary>
        Enabled,

        /// <summary>
        /// Проверки выполняются для новых сессий
        /// </summary>
        CheckNewSessions
    }

    /// <summary>
    /// Структура с информацией о событии системы
    /// </summary>
    [Serializable]
    [Jalderia.Common.Security.AllowedRole(DefaultPermission.ClientActivated)]
    public struct JalderiaEventInfo
    {
        /// <summary>
        /// Идентификатор события
        /// </summary>
        public long eventOid;
        /// <summary>
        /// Идентификатор типа события
        /// </summary>
        public int eventId;
        /// <summary>
        /// Основной вид события
        /// </summary>
        public JalderiaEventType type;
        /// <summary>
        /// Степень серьезности
        /// </summary>
        public JalderiaEventSeverity severity;
        /// <summary>
        /// Время создания
        /// </summary>
        public DateTime creationTime;
        /// <summary>
        /// Имя компьютера-приемника события
        /// </summary>
        public string targetComputerName;
        /// <summary>
        /// Идентификатор компьютера-приемника события
        /// </summary>
        public Guid targetComputerId;
        /// <summary>
        /// Имя компьютера-оригинатора события
        /// </summary>
        public String sourceComputerName;
        /// <summary>
        /// Идентификатор компьютера-оригинатора события
        /// </summary>
        public Guid sourceComputerId;
        /// <summary>
        /// Имя политики
        /// </summary>
        public string policyName;
        /// <summary>
        /// Идентификатор политики
        /// </summary>
        public Guid policyId;
        /// <summary>
        /// Идентификатор задачи
        /// </summary>
        public Guid taskId;
        /// <summary>
        /// Имя хранилища
        /// </summary>
        public string storageName;
        /// <summary>
        /// Идентификатор хранилища
        /// </summary>
        public Guid storageId;
        /// <summary>
        /// Компонент-источник
        /// </summary>
        public JalderiaComponentFlag componentFlag;
        /// <summary>
        /// Компонент-источник
        /// </summary>
        public JalderiaComponentSource componentSource;
        /// <summary>
        /// Идентификатор потока
        /// </summary>
        public int threadId;
        /// <summary>
        /// Есть ли аттач
        /// </summary>
        public bool hasAttachment;
        /// <summary>
        /// Текстовое сообщение (краткая информация)
        /// </summary>
        public string message;
        
        /// <summary>
        /// Вызвавишее событие имя (пользователь в случае аудита или прав на разные действия)
        /// </summary>
        public string identityName;

        /// <summary>
        /// Данные
        /// </summary>
        public Hashtable data;

        /// <summary>
        /// Время задачи (местное время сервера).
        /// Может быть равно 0, в этом случае, свойство будет возвращать значение null.
        /// </summary>
        public long TaskTimingBinary;

        /// <summary>
        /// Cache for the decoded TaskTimingBinary.
        /// </summary>
        private DateTime? taskTiming;
        /// <summary>
        /// Время задачи (местное время сервера).
        /// Может возвращать null.
        /// </summary>
        public DateTime? TaskTiming
        {
            // The getter fills the cache only on a variable. On a struct read through a readonly
            // field or a property copy, it decodes again each time.
            get
            {
                // Zero means no task time. A value of zero is never decoded as a DateTime.
                if (TaskTimingBinary == 0)
                    return null;

                if (taskTiming == null)
                    taskTiming = DateTime.FromBinary(TaskTimingBinary);

                return taskTiming;
            }
        }
    }    
}
