using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace DorbeVex.Client.Library.EventBus
{
	/// <summary> Class to hold weak delegates to allow garbage collection </summary>
	public class WeakDelegate
	{
		private readonly Type delType;
		private readonly MethodInfo method;
		private readonly WeakReference reference;
		private readonly object closureTarget;
		
		public WeakDelegate(Delegate deleg)
		{
			if (deleg == null)
				throw new ArgumentNullException("Target");

			// Closure objects made by the compiler have no other owner, so they are kept alive here.
			if (deleg.Target != null && deleg.Target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false))
				closureTarget = deleg.Target;
			reference = new WeakReference(deleg.Target);
			method = deleg.Method;
			delType = deleg.GetType();
		}

		/// <summary> Recreates strong references to target object </summary>
		public Delegate Target
		{
			get { 
				// Static handlers have no target to lose, so they never return null and are never
				// pruned.
				if (method.IsStatic)
					return Delegate.CreateDelegate(
						delType,
						null,
						method);
				
				// Only the target is held weakly; method and delegate type are kept to rebuild the
				// delegate.
				var target = reference.Target;

				// If user has forgot to unsubscribe and did not hold reference
				// to the target object he subscribed to we are handling state
				// properly and not creating delegate to dead object
				if (target == null)
					return null;

				return Delegate.CreateDelegate(
					delType,
					target,
					method);
			}
		}
	}
}
