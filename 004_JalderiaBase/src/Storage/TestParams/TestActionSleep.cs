/*
 * Test action that blocks the calling thread for a fixed number of milliseconds when run; ToString
 * reports its stage and delay.
 */
using System;
using System.Threading;

namespace Jalderia.Base.Storage.TestParams
{
	[Serializable]
	public class TestActionSleep : TestAction
	{
		readonly int sleepTime;

		public TestActionSleep(int stage, int sleepTime) : base(stage)
		{
			this.sleepTime = sleepTime;
		}

		public override void DoAction()
		{
			Thread.Sleep(sleepTime);
		}

		public override string ToString()
		{
			return string.Format("[TestAction] On stage {0} => sleep {1} msec", Stage, sleepTime);
		}
	}
}
