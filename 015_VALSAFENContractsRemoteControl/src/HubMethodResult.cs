/*
 * Result of one hub method call, with a message and a numeric error code.
 */
using System;

namespace VALSAFEN.Contracts.RemoteControl
{
	public enum ErrorCodes
	{
		Ok = 0,
		UnhandledError = 1,
		IvalidArgument = 2,
		AccountChannelIsDown = 3
	}

	[Serializable]
	public class HubMethodResult
	{
		public string Message {get;set;}
		/// <summary>
		/// Holds an ErrorCodes value as an int, where 0 is Ok.
		/// </summary>
		public int ErrorCode {get;set;}
	}
}
