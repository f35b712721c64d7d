/*
 * Console sink for buffered logging that prints each queued message as one line, colored by its
 * level.
 */
using System;
using System.Collections.Generic;
using Operations.Logger;

namespace VALSAFEN.Client.Core.Logging
{
	public class ConsoleLogger : BufferedLogger
	{
		public ConsoleLogger(LogLevel logLevel) : base(logLevel, 50)
		{
		}

		/// <summary>
		/// Drains the whole queue. For example, a Warn entry at 14:05:09 with number 7 and text "x"
		/// prints as "14:05:09 [7] Warn  x". A number of 0 prints as "[]", because the "###" format
		/// writes no digits for zero.
		/// </summary>
		protected override void Flush(Queue<Tuple<LogLevel, string, int, DateTime>> messages)
		{
			while (messages.Count > 0)
			{
				var message = messages.Dequeue();
				var item = message.Item1;
				string output = string.Format("{0} [{1:###}] {2} {3}",
					message.Item4.ToString("HH:mm:ss"),
					message.Item3,
					item.ToString().PadRight(5),
					message.Item2);
				try
				{
					switch (item)
					{
						case LogLevel.Debug:
							{
								break;
							}
						case LogLevel.Info:
							{
								Console.ForegroundColor = ConsoleColor.Cyan;
								break;
							}
						case LogLevel.Warn:
							{
								Console.ForegroundColor = ConsoleColor.Yellow;
								break;
							}
						case LogLevel.Error:
							{
								Console.ForegroundColor = ConsoleColor.Red;
								break;
							}
						case LogLevel.Fatal:
							{
								Console.ForegroundColor = ConsoleColor.White;
								Console.BackgroundColor = ConsoleColor.Red;
								break;
							}
					}
					Console.WriteLine(output);
				}
				finally
				{
					if (item != LogLevel.Debug)
					{
						Console.ResetColor();
					}
				}
			}
		}
	}
}
