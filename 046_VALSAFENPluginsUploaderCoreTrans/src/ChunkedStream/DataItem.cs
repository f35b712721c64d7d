namespace VALSAFEN.Plugins.Uploader.Core.Transfer.ChunkedStream
{
    using System.Runtime.CompilerServices;

    /// <summary>
    /// The data item.
    /// </summary>
    public class DataItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataItem"/> class.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <param name="length">
        /// The length.
        /// </param>
        private DataItem(byte[] data, int length)
        {
            // The array is held, not copied, and can be longer than Length; only the first Length
            // bytes are data.
            Data = data;
            Length = length;
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        public byte[] Data { get; }

        /// <summary>
        /// Gets the length.
        /// </summary>
        public int Length { get; }

        /// <summary>
        /// The create.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <param name="length">
        /// The length.
        /// </param>
        /// <returns>
        /// The <see cref="DataItem"/>.
        /// </returns>
        public static DataItem Create(byte[] data, int length)
        {
            return new DataItem(data, length);
        }
    }
}
