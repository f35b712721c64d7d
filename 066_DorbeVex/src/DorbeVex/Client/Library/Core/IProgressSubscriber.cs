using VALSAFEN.Client.Core.Engines.Domain;
namespace DorbeVex.Client.Library.Core
{
	/// <summary>
	/// Handles backup progress statuses.
	/// </summary>
	public interface IProgressSubscriber
	{
		/// <summary>
		/// Reports back to the shell that progress has occured.
		/// </summary>
		/// <param name="unit">Value indicating the <see cref="DataUnit"/>.</param>
		/// <param name="status">Human-readable status message.</param>
		/// <param name="current">Current progress value.</param>
		/// <param name="total">Total progress value.</param>	
		void Progress(DataUnit unit, string status, long current = -1, long total = -1);

		/// <summary>
		/// Issues a shell notification to the caller.
		/// </summary>
		/// <param name="message">Requested notification.</param>
		/// <param name="type">Message type.</param>
		void Notify(string message, DorbeVex.ObraLio.Contracts.MessageType type);
	}
}
