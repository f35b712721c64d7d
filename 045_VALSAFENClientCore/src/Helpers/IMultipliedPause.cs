using System;

namespace VALSAFEN.Client.Core.Helpers
{
    public interface IMultipliedPause
    {
        /// <summary>
        /// Отсюда можно получить величину, взятую изнутри как таймаут для запрошенного в последний раз
        /// паузного периода (после вызова WaitNextPeriod()).
        /// </summary>
        TimeSpan NextRetryTimeout { get; }

        /// <summary>
        /// WebExecutor тоже содержит эту функцию.
        /// Стоит только отметить что данная функция спит ровно столько же, сколько выдает свойство NextRetryTimeout.
        /// </summary>
        void WaitNextPeriod();
    }
}
