namespace Jalderia.Common
{
    using System;
    using System.Runtime.Serialization;
    using System.Security.Permissions;
    using TimeZones;

    /// <summary>
    /// Portable time-zone description. Across hosts only the Id and its naming flag carry weight.
    /// The receiver translates the Id between Windows and Linux naming when needed, then rebuilds
    /// every other field from its own time-zone database.
    /// </summary>
    [Serializable]
    /// <summary>
    /// Сведения о часовом поясе компьютера.
    /// </summary>
    /// <returns>
    /// Объект, описывающий часовой пояс.
    ///   </returns>
    public class ComputerTimeZoneInfo : ISerializable
    {
        #region Nested classes

        /// <summary>
        /// Serializable mirror of TimeZoneInfo.AdjustmentRule. The key names in GetObjectData and
        /// in the deserialization constructor must match.
        /// </summary>
        [Serializable]
        public sealed class JalderiaAdjustmentRule : ISerializable
        {
            #region Private Fields

            private DateTime m_dateEnd;

            private DateTime m_dateStart;

            private TimeSpan m_daylightDelta;

            private ComputerTimeZoneInfo.JalderiaTransitionTime m_daylightTransitionEnd;

            private ComputerTimeZoneInfo.JalderiaTransitionTime m_daylightTransitionStart;

            #endregion Private Fields

            #region Constructors and Destructors

            /// <summary>
            /// Deserialization is the only way to build an instance.
            /// </summary>
            private JalderiaAdjustmentRule()
            {
            }

            public JalderiaAdjustmentRule(SerializationInfo info, StreamingContext context)
                : this()
            {
                if (info == null)
                    throw new ArgumentNullException("info");

                // Keys and types must match those written in GetObjectData. SerializationInfo
                // looks entries up by name, so the read order need not follow the write order.
                m_dateStart = (DateTime)info.GetValue("DateStart", typeof(DateTime));

                m_dateEnd = (DateTime)info.GetValue("DateEnd", typeof(DateTime));

                m_daylightDelta = (TimeSpan)info.GetValue("DaylightDelta", typeof(TimeSpan));

                m_daylightTransitionStart = (ComputerTimeZoneInfo.JalderiaTransitionTime)info.GetValue("DaylightTransitionStart", typeof(ComputerTimeZoneInfo.JalderiaTransitionTime));

                m_daylightTransitionEnd = (ComputerTimeZoneInfo.JalderiaTransitionTime)info.GetValue("DaylightTransitionEnd", typeof(ComputerTimeZoneInfo.JalderiaTransitionTime));
            }

            #endregion Constructors and Destructors

            #region Methods and Operators

            /// <summary>
            /// Получает сериализованные данные для <see cref="T:System.TimeZoneInfo+AdjustmentRule" /> объект.
            /// </summary>
            /// <exception cref="T:System.ArgumentNullException">
            ///   <paramref name="info" /> is null. </exception>
            void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
            {
                if (info == null)
                {
                    throw new ArgumentNullException("info");
                }
                info.AddValue("DateStart", m_dateStart);
                info.AddValue("DateEnd", m_dateEnd);
                info.AddValue("DaylightDelta", m_daylightDelta);
                info.AddValue("DaylightTransitionStart", m_daylightTransitionStart);
                info.AddValue("DaylightTransitionEnd", m_daylightTransitionEnd);
            }

            #endregion Methods and Operators

            #region Public Properties

            /// <summary>
            /// Возвращает дату, когда заканчивается правило вступления в действие.
            /// </summary>
            /// <returns>
            /// Дата правила вступило в силу.
            ///   </returns>
            public DateTime DateEnd
            {
                get
                {
                    return m_dateEnd;
                }
            }

            /// <summary>
            /// Возвращает дату, когда вступает в силу правило.
            /// </summary>
            /// <returns>
            /// Дата правила вступило в силу.
            ///   </returns>
            public DateTime DateStart
            {
                get
                {
                    return m_dateStart;
                }
            }

            /// <summary>
            /// Возвращает корректировка правилам смещение.
            /// </summary>
            /// <returns>
            /// Смещение.
            ///   </returns>
            public TimeSpan DaylightDelta
            {
                get
                {
                    return m_daylightDelta;
                }
            }

            /// <summary>
            /// Возвращает время окончания экономии дневного времени в пределах календарного года для дат, к которым применяется данное корректирующее правило.
            /// </summary>
            /// <returns>Временная метка.</returns>
            /// <filterpriority>1</filterpriority>
            public JalderiaTransitionTime DaylightTransitionEnd
            {
                get
                {
                    return m_daylightTransitionEnd;
                }
            }

            /// <summary>
            /// Возвращает время запуска экономии дневного времени в пределах года для дат, в которые применяется корректирующее правило.
            /// </summary>
            /// <returns>
            /// Информацию о начальном времени.
            ///   </returns>
            public JalderiaTransitionTime DaylightTransitionStart
            {
                get
                {
                    return m_daylightTransitionStart;
                }
            }
            #endregion

            public static implicit operator TimeZoneInfo.AdjustmentRule (JalderiaAdjustmentRule value)
            {
                return null;
            }
        }

        /// <summary>
        /// Serializable mirror of TimeZoneInfo.TransitionTime. Month, Week and Day are stored as
        /// Byte and widened to Int32 on read, so stored values are limited to 0 to 255.
        /// </summary>
        [Serializable]
        public struct JalderiaTransitionTime : ISerializable
        {
            private DateTime m_timeOfDay;
            private Byte m_month;
            private Byte m_week;
            private Byte m_day;
            private DayOfWeek m_dayOfWeek;
            private Boolean m_isFixedDateRule;

            /// <summary>
            /// Возвращает время суток, в которое происходит изменение времени.
            /// </summary>
            /// <returns>
            /// Время суток, в которое происходит изменение времени.
            /// </returns>
            /// <filterpriority>1</filterpriority>
            public DateTime TimeOfDay
            {
                get { return m_timeOfDay; }
            }

            /// <summary>
            /// Возвращает месяц, в котором происходит очередное изменение времени.
            /// </summary>
            /// <returns>
            /// Месяц переходной.
            ///   </returns>
            /// <filterpriority>1</filterpriority>
            public Int32 Month
            {
                get { return m_month; }
            }

            /// <summary>
            /// Возвращает порядковый номер недели в течение месяца, когда происходит изменение времени.
            /// </summary>
            /// <returns>
            /// Неделя месяца, когда переходной.
            ///   </returns>
            /// <filterpriority>1</filterpriority>
            public Int32 Week
            {
                get { return m_week; }
            }

            /// <summary>
            /// Возвращает день месяца, который представляет дату переходной.
            /// </summary>
            /// <returns>
            /// День месяца, дата которых представляет переходной.
            ///   </returns>
            /// <filterpriority>1</filterpriority>
            public Int32 Day
            {
                get { return m_day; }
            }

            /// <summary>
            /// Получает день недели, в котором происходит очередное изменение времени.
            /// </summary>
            /// <returns>
            /// Значение, соответствующее дню, на который приходится момент изменения времени. Значение определяется перечислением <see cref="T:System.DayOfWeek" />.
            ///   </returns>
            /// <filterpriority>1</filterpriority>
            public DayOfWeek DayOfWeek
            {
                get { return m_dayOfWeek; }
            }

            /// <summary>
            /// Получает значение, которое указывает, является ли время окончания фиксированного правила даты, правило даты, которое не меняется от года до года.
            /// </summary>
            /// <returns>
            /// Значение, которое показывает, исправлено ли окончание времени экономии дневного времени в пределах календарного года на определенную дату.
            ///   </returns>
            /// <filterpriority>1</filterpriority>
            public Boolean IsFixedDateRule
            {
                get { return m_isFixedDateRule; }
            }

            /// <summary>
            /// Получает сериализованные данные для <see cref="T:System.TimeZoneInfo+TransitionTime" /> объект.
            /// </summary>
            /// <exception cref="T:System.ArgumentNullException">
            ///   <paramref name="info" /> is null. </exception>
            /// <filterpriority>1</filterpriority>
            void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
            {
                if (info == null)
                {
                    throw new ArgumentNullException("info");
                }
                info.AddValue("TimeOfDay", m_timeOfDay);
                info.AddValue("Month", m_month);
                info.AddValue("Week", m_week);
                info.AddValue("Day", m_day);
                info.AddValue("DayOfWeek", m_dayOfWeek);
                info.AddValue("IsFixedDateRule", m_isFixedDateRule);
            }

            /// <summary>
            /// A struct constructor must assign every field before it returns, so every entry is
            /// read here. Each entry must be present in the stream with the type GetObjectData
            /// wrote, or GetValue throws.
            /// </summary>
            public JalderiaTransitionTime(SerializationInfo info, StreamingContext context)
            {
                if (info == null)
                {
                    throw new ArgumentNullException("info");
                }

                m_timeOfDay = (DateTime)info.GetValue("TimeOfDay", typeof(DateTime));
                m_month = (Byte)info.GetValue("Month", typeof(Byte));
                m_week = (Byte)info.GetValue("Week", typeof(Byte));
                m_day = (Byte)info.GetValue("Day", typeof(Byte));
                m_dayOfWeek = (DayOfWeek)info.GetValue("DayOfWeek", typeof(DayOfWeek));
                m_isFixedDateRule = (Boolean)info.GetValue("IsFixedDateRule", typeof(Boolean));
            }

            public static implicit operator TimeZoneInfo.TransitionTime (JalderiaTransitionTime value)
            {
                return new TimeZoneInfo.TransitionTime ();
            }
        }
        #endregion

        /// <summary>
        /// Caches for Utc and Local, filled on first access and never reset.
        /// </summary>
        private static ComputerTimeZoneInfo utc;
        /// <summary>
        /// Local is taken once, so a later change to the machine's zone is not seen through it.
        /// </summary>
        private static ComputerTimeZoneInfo local;
        /// <summary>
        /// Not serialized; on the receiving side it comes from the local system instead.
        /// </summary>
        private TimeZoneInfo.AdjustmentRule[] adjustmentRules;

        /// <summary>
        /// The values read here are provisional. FillThisFromSystem later overwrites all of them
        /// from the local database, keeping only the Id.
        /// </summary>
        public ComputerTimeZoneInfo(SerializationInfo info, StreamingContext context)
            : this()
        {
            Id = (string) info.GetValue("Id", typeof (string));
            DisplayName = (string) info.GetValue("DisplayName", typeof (string));
            StandardName = (string) info.GetValue("StandardName", typeof (string));
            DaylightName = (string) info.GetValue("DaylightName", typeof (string));
            BaseUtcOffset = (TimeSpan) info.GetValue("BaseUtcOffset", typeof (TimeSpan));
            SupportsDaylightSavingTime = (bool) info.GetValue("SupportsDaylightSavingTime", typeof (bool));
            // A stream without this entry leaves the false set by the private constructor, so its
            // Id is treated as a Windows id.
            try
            {
                IsLinuxTimeZone = (bool) info.GetValue("IsLinuxTimeZone", typeof (bool));
            }
            catch
            {
                
            }
            // Translate only when sender and receiver use different naming. A Linux id received on
            // Windows becomes a Windows id, and the other way round.
            if (IsLinuxTimeZone != IsLinuxRuntime)
            {
                if (IsLinuxRuntime == false)
                {
                    Id = TimeZoneConverter.ConvertToWindowsTimeZoneId(Id);
                }
                else
                {
                    Id = TimeZoneConverter.ConverToLinuxTimeZoneId(Id);
                }
            }
            // Must run after the translation, because the lookup uses the translated Id.
            FillThisFromSystem();
        }

        /// <summary>
        /// Rebuilds every field from this host's database. FindSystemTimeZoneById throws
        /// TimeZoneNotFoundException when the Id is unknown here, which makes deserialization fail.
        /// </summary>
        private void FillThisFromSystem()
        {
            
            var systemInstance = TimeZoneInfo.FindSystemTimeZoneById(Id);
            DisplayName = systemInstance.DisplayName;
            StandardName = systemInstance.StandardName;
            DaylightName = systemInstance.DaylightName;
            BaseUtcOffset = systemInstance.BaseUtcOffset;
            SupportsDaylightSavingTime = systemInstance.SupportsDaylightSavingTime;
            adjustmentRules = systemInstance.GetAdjustmentRules();
            // Tags the instance with this host's naming, matching the Id just used for the lookup.
            IsLinuxTimeZone = IsLinuxRuntime;
        }

        /// <summary>
        /// Mono is recognised by the presence of the Mono.Runtime type and is treated as Linux. The
        /// answer is computed once and then cached.
        /// </summary>
        static private bool IsLinuxRuntime
        {
            get
            {
                if (isLinuxRuntime.HasValue == false)
                {
                    isLinuxRuntime = Type.GetType("Mono.Runtime") != null;
                }
                return isLinuxRuntime.Value;
            }
        }

        static private bool? isLinuxRuntime;

        /// <summary>
        /// Naming defaults to Windows until the stream or a conversion sets it.
        /// </summary>
        private ComputerTimeZoneInfo()
            : base()
        {
            IsLinuxTimeZone = false;
        }

        #region Public static properties
        /// <summary>
        /// Получает объект, представляющий стандартное время по Гринвичу (GMT).
        /// </summary>
        /// <returns>
        /// Стандартное время по Гринвичу (GMT).
        ///   </returns>
        /// <filterpriority>1</filterpriority>
        public static ComputerTimeZoneInfo Utc { get { return utc ?? (utc = (ComputerTimeZoneInfo)TimeZoneInfo.Utc); } }

        /// <summary>
        /// Получает объект, представляющий принятый для данного компьютера местный часовой пояс.
        /// </summary>
        /// <returns>
        /// Местный часовой пояс.
        ///   </returns>
        /// <filterpriority>1</filterpriority>
        public static ComputerTimeZoneInfo Local { get { return local ?? (local = (ComputerTimeZoneInfo)TimeZoneInfo.Local); } }

        #endregion

        #region Private Property accessors
        /// <summary>
        /// Records whether Id uses Linux naming. The deserialization constructor compares it with
        /// the runtime to decide on translation.
        /// </summary>
        private bool IsLinuxTimeZone { get; set; }
        #endregion
        #region Public properties
        /// <summary>
        /// Получает смещение времени текущего часового пояса относительно всемирного координированного времени (UTC), измеряемое в минутах.
        /// </summary>
        /// <returns>
        /// Объект, описывающий временной интервал между текущим часовым поясом и UTC.
        ///   </returns>
        /// <filterpriority>1</filterpriority>
        public TimeSpan BaseUtcOffset { get; private set; }

        /// <summary>
        /// Возвращает отображаемое имя летнего времени, принятого в текущем часовом поясе.
        /// </summary>
        /// <returns>
        /// Отображаемое имя летнего времени, принятого в данном часовом поясе.
        ///   </returns>
        /// <filterpriority>1</filterpriority>
        public string DaylightName { get; private set; }

        /// <summary>
        /// Возвращает отображаемое имя текущего часового пояса.
        /// </summary>
        /// <returns>
        /// Отображаемое имя текущего часового пояса.
        ///   </returns>
        /// <filterpriority>1</filterpriority>
        public string DisplayName { get; private set; }

        /// <summary>
        /// Возвращает идентификатор категории текущего часового пояса.
        /// </summary>
        /// <returns>
        /// Идентификатор категории текущего часового пояса.
        ///   </returns>
        /// <filterpriority>1</filterpriority>
        public string Id { get; private set; }

        /// <summary>
        /// Возвращает отображаемое имя стандартного времени, принятого в текущем часовом поясе.
        /// </summary>
        /// <returns>
        /// Отображаемое имя стандартного времени, принятого в текущем часовом поясе.
        ///   </returns>
        /// <filterpriority>1</filterpriority>
        public string StandardName { get; private set; }

        /// <summary>
        /// Возвращает значение, показывающее, есть ли в текущем часовом поясе переход с экономии дневного времени на стандартное.
        /// </summary>
        /// <returns>
        /// Если вы в качестве текущего часового пояса выбрали часовой пояс, в котором произвести переход с экономии дневного времени на стандартное, - значение true; если такового перехода в текущем часовом поясе нет, - false.
        ///   </returns>
        /// <filterpriority>1</filterpriority>
        public bool SupportsDaylightSavingTime { get; private set; }

        #endregion
        #region Public methods
        /// <summary>
        /// Callers must pass a non-null instance; Equals(object) checks for null and exact type
        /// first.
        /// </summary>
        protected bool Equals(ComputerTimeZoneInfo other)
        {
            return RulesEqual(adjustmentRules, other.adjustmentRules) && BaseUtcOffset.Equals(other.BaseUtcOffset) && string.Equals(DaylightName, other.DaylightName) && string.Equals(DisplayName, other.DisplayName) && string.Equals(Id, other.Id) && string.Equals(StandardName, other.StandardName) && SupportsDaylightSavingTime.Equals(other.SupportsDaylightSavingTime);
        }

        private static bool RulesEqual(TimeZoneInfo.AdjustmentRule[] a, TimeZoneInfo.AdjustmentRule[] b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a == null || b == null || a.Length != b.Length) return false;
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] == null ? b[i] != null : !a[i].Equals(b[i])) return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = (adjustmentRules != null ? adjustmentRules.Length : 0);
                hashCode = (hashCode * 397) ^ BaseUtcOffset.GetHashCode();
                hashCode = (hashCode * 397) ^ (DaylightName != null ? DaylightName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (DisplayName != null ? DisplayName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Id != null ? Id.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (StandardName != null ? StandardName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ SupportsDaylightSavingTime.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Copies the given zone as it is and tags it with this host's naming, since its Id comes
        /// from the local runtime.
        /// </summary>
        public static implicit operator ComputerTimeZoneInfo (TimeZoneInfo value)
        {
            if (value == null)
            {
                return null;
            }
            return new ComputerTimeZoneInfo
                       {
                           adjustmentRules = value.GetAdjustmentRules(),
                           BaseUtcOffset = value.BaseUtcOffset,
                           DaylightName = value.DaylightName,
                           DisplayName = value.DisplayName,
                           Id = value.Id,
                           StandardName = value.StandardName,
                           SupportsDaylightSavingTime = value.SupportsDaylightSavingTime,
                           IsLinuxTimeZone = IsLinuxRuntime
                       };
        }

        public static implicit operator TimeZoneInfo (ComputerTimeZoneInfo value)
        {
            if (value == null)
            {
                return null;
            }
            // Looks the Id up in this host's database, so an Id in the other host's naming is not
            // found. An unknown Id throws TimeZoneNotFoundException, and ToString relies on this
            // lookup.
            return TimeZoneInfo.FindSystemTimeZoneById(value.Id);
        }

        public TimeZoneInfo.AdjustmentRule[] GetAdjustmentRules()
        {
            // Returns the stored array itself, so changes a caller makes to it show up in this
            // instance.
            return adjustmentRules;
        }

        /// <summary>
        /// Получает сериализованные данные для текущего <see cref="T:System.TimeZoneInfo" /> объект.
        /// </summary>
        /// <exception cref="T:System.ArgumentNullException">
        ///   <paramref name="info" /> is null. </exception>
        /// <filterpriority>1</filterpriority>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            // On Mono, the Id sent is whatever TimeZoneConverter.ConvertFromLinuxStandartName
            // returns for StandardName, not Id itself.
            if (IsLinuxRuntime)
            {
                info.AddValue("Id", TimeZoneConverter.ConvertFromLinuxStandartName(StandardName));
            }
            else
            {
                info.AddValue("Id", Id);
            }
            // Adjustment rules are not written; the receiver rebuilds them from its own database.
            info.AddValue("DisplayName", DisplayName);
            info.AddValue("StandardName", StandardName);
            info.AddValue("DaylightName", DaylightName);
            info.AddValue("BaseUtcOffset", BaseUtcOffset);
            info.AddValue("SupportsDaylightSavingTime", SupportsDaylightSavingTime);
            // Writes the runtime's naming rather than the instance's flag, so the receiver knows
            // which naming the sent Id uses.
            info.AddValue("IsLinuxTimeZone", IsLinuxRuntime);
        }

        public override string ToString()
        {
            // Goes through the system lookup, so it throws when the Id is unknown on this host.
            return ((TimeZoneInfo) this).ToString();
        }

        #endregion

        public bool Equals(TimeZoneInfo obj)
        {
            // Converts through the implicit operator, which copies the zone and tags it with this
            // host's naming before comparing.
            ComputerTimeZoneInfo computerTimeZoneInfo = (ComputerTimeZoneInfo)obj;
            return Equals(computerTimeZoneInfo);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((ComputerTimeZoneInfo)obj);
        }
    }
}
