namespace VALSAFEN.SharedEverywhere.Exstensions
{
    public static class IfNullExt
    {
        /// <summary>
        /// The value itself, or a new empty instance when it is null, so members of a missing part
        /// can be read without a null check.
        /// </summary>
        public static T IfNull<T>(this T value) where T : class, new()
        {
            return value ?? new T();
        }

        /// <summary>
        /// The value itself, or the given default when it is null.
        /// </summary>
        public static T IfNull<T>(this T value, T defaultValue) where T : class
        {
            return value ?? defaultValue;
        }
    }
}
