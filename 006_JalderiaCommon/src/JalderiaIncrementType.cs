/*
 * Obsolete three-value increment kind; Auto is 0, so a default value means Auto.
 */
using System;

namespace Jalderia.Common
{
	[Obsolete]
	[Serializable]
	public enum JalderiaIncrementType
	{
		Auto		= 0,
		Cbt			= 1,
		Ite			= 2,
	}
}
