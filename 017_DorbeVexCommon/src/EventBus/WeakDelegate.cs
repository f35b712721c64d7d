using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace DorbeVex.Common.EventBus {
	/// <summary>
	/// Holds the delegate's target only weakly, so subscribing does not keep the subscriber alive;
	/// a closure made by the compiler, which only the delegate holds, is kept.
	/// </summary>
	public class WeakDelegate {
		readonly Type _delegateType;
		readonly MethodInfo _method;
		readonly WeakReference _reference;
		readonly object _closureTarget;

		public WeakDelegate(Delegate deleg) {
			if (deleg == null) {
				throw new ArgumentNullException("delegate is null");
			}
			// Closure objects made by the compiler have no other owner, so they are kept alive here.
			if (deleg.Target != null && deleg.Target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false)) {
				_closureTarget = deleg.Target;
			}
			_reference = new WeakReference(deleg.Target);
			_method = deleg.Method;
			_delegateType = deleg.GetType();
		}

		public Delegate Target {
			get {
				// Static methods have no target to collect, so their delegate is always rebuilt.
				if (_method.IsStatic) {
					return Delegate.CreateDelegate(_delegateType, null, _method);
				}

				object target = _reference.Target;

				// Null here means the target was collected and the handler is gone.
				if (target == null) {
					return null;
				}

				return Delegate.CreateDelegate(_delegateType, target, _method);
			}
		}
	}
}
