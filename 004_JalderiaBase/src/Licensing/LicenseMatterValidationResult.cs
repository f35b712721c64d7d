using System;

namespace Jalderia.Base.Licensing {
    /// <summary>
    /// Результат проверки лицензии, подтверждающий или опровергающий
    /// возможность работы функционала ACP, связанного с данной лицензией.
    /// значение Restricted соответствует истечению trial version или закончившемуся обновлению
    /// значение PaymentDelay соответствует состоянию лицензии, которая будет закончена (в соответствии с контрактом) через определенный период
    /// </summary>
    [Serializable]
    public enum LicenseMatterValidationResult
    {
        /// <summary>
        /// There are no explicit values, so Unknown is 0 and is the default. A serialized value is
        /// the position in this list, so new members go only at the end.
        /// </summary>
        Unknown,

        Absent,

        Demo,

        Expired,

        Valid,

        Corrupted,

        Restricted,

        /// <summary>
        /// PaymentDelay is 7. Inserting a member before it changes the value that is stored.
        /// </summary>
        PaymentDelay
    }
}
