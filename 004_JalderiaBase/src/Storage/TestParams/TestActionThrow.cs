/*
 * Test action that throws a stored exception when run. If none is given, it creates a
 * JalderiaException carrying TestDebugException and the stage number. The same instance is thrown
 * on every call.
 */
using System;
using Jalderia.Base.Errors;

namespace Jalderia.Base.Storage.TestParams
{
	[Serializable]
	public class TestActionThrow : TestAction
	{
		readonly Exception ex;

		public TestActionThrow(int stage) : this(stage, null)
		{
		}

		public TestActionThrow(int stage, Exception ex) : base(stage)
		{
			this.ex = ex ?? new JalderiaException(JalderiaErrorId.TestDebugException, stage);
		}

		public override void DoAction()
		{
			throw ex;
		}

		public override string ToString()
		{
			return string.Format("[TestAction] On stage {0} => throw {1}", Stage, ex.Message);
		}
	}
}
