/*
 * Serializable, long-backed vSphere task states, with explicit values zero to three.
 */
#region using

using System;

#endregion

namespace Jalderia.ObjectModel.VirtualFramework.Esx
{
	[Serializable]
	public enum VsphereTaskState : long
	{
		Queued = 0,
		Running = 1,
		Success = 2,
		Error = 3
	}
}
