using System;
using System.Collections.Generic;
using VALSAFEN.Client.Core.Tools;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
	/// <summary>
	/// The current ("flash") transfer speed: Notify is given the running totals, and the speed is
	/// the growth of the byte total over the last window of time.
	/// </summary>
	public class FlashSpeedCalculator
	{
		private readonly TimeSpan _window;
		private readonly Queue<Tuple<DateTime, long>> _samples = new Queue<Tuple<DateTime, long>>();

		public FlashSpeedCalculator(TimeSpan window)
		{
			_window = window;
		}

		public double BytesPerSecond { get; private set; }

		public void Notify(long totalBytes, int totalCount)
		{
			var now = SystemClock.UtcNow;
			_samples.Enqueue(Tuple.Create(now, totalBytes));
			while (now - _samples.Peek().Item1 > _window)
			{
				_samples.Dequeue();
			}

			var first = _samples.Peek();
			var seconds = (now - first.Item1).TotalSeconds;
			BytesPerSecond = seconds > 0 ? (totalBytes - first.Item2) / seconds : 0;
		}
	}
}
