namespace VALSAFEN.Client.Core
{
    /// <summary>
    /// Provides persistent storage of key/value pairs.
    /// </summary>
    public interface IKeyValueStore
    {
        /// <summary>
        /// Store value by unique key.
        /// </summary>
        /// <typeparam name="T">Value type.</typeparam>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        void SetValue<T>(string key, T value);

        /// <summary>
        /// Retrive value by unique key.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key">Key.</param>
        /// <returns>Value matching specified key.</returns>
        T GetValue<T>(string key);
    }
}
