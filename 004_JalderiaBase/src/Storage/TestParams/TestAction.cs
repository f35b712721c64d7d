/*
 * Serializable base for actions tied to a numeric stage, fixed at construction; each subclass
 * defines what DoAction performs.
 */
using System;

namespace Jalderia.Base.Storage.TestParams
{
	[Serializable]
	public abstract class TestAction
	{
		public int Stage { get; private set; }

		protected TestAction(int stage)
		{
			Stage = stage;
		}

		public abstract void DoAction();
	}
}
