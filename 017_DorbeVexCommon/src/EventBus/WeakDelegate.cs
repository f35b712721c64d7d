using System;
using System.Reflection;

namespace DorbeVex.Common.EventBus {
	/// <summary>
	/// Holds the delegate's target only weakly, so subscribing does not keep the subscriber alive.
	/// </summary>
	public class WeakDelegate {
		readonly Type _delegateType;
		readonly MethodInfo _method;
		readonly WeakReference _reference;

		public WeakDelegate(Delegate deleg) {
			if (deleg == null) {
				throw new ArgumentNullException("delegate is null");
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
