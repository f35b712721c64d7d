/*
 * Keeps a policy's local list of rules in step with the policy's rule data and tracks unsaved
 * local edits. Refresh merges the list with Policy.PolicyInfo and clears the dirty flag. The
 * public Add, Remove and Clear set that flag, while AddInternal and RemoveInternal leave it alone
 * and trace instead. List changes take Latch, and successful edits other than Refresh raise change
 * notifications.
 */
using Jalderia.Base.Tracing;
using Jalderia.Sdk.Directory.Policies;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using PolicyRuleType = Jalderia.Common.JalderiaPolicyRuleType;

namespace Jalderia.Sdk.Directory
{
	public class PolicyRuleCollection : InfrastructureCollection<PolicyRule>
	{
		readonly Policy policy;
		bool isDirty;

		internal PolicyRuleCollection (Policy policy)
			: base (policy.Infrastructure) {
			this.policy = policy;
		}

		/// <summary>
		/// True when the list itself was edited or any contained rule reports IsDirty, so a single
		/// changed rule marks the whole collection dirty.
		/// </summary>
		public bool IsDirty {
			get {
				if (this.isDirty)
					return true;
				lock (this.Latch)
					return this.List.FirstOrDefault ((PolicyRule rule) => rule.IsDirty) != null;
			}
			private set { this.isDirty = value; }
		}

		public Policy Policy
		{
			get { return this.policy; }
		}

		public override void Refresh()
		{
			var policyInfo = this.Policy.PolicyInfo;
			lock (this.Latch) {
				// Merges by id: with local ids {A, B} and server rules {B, C}, B keeps its object
				// and takes the new RuleInfo, C is added and A is removed. A null Rules array
				// empties the list. No change notifications are raised here.
				if (policyInfo.Rules != null) {
					var policyRules = policyInfo.Rules.ToList ();
					foreach (var ruleInfo in policyRules) {
						PolicyRule newRule;
						// Shared media and device access group rules come from the
						// infrastructure's FileGroups by id, and First throws if no group with
						// that id is loaded.
						if (ruleInfo.shared &&
						    ((ruleInfo.type == PolicyRuleType.MediaAccessGroup) || (ruleInfo.type == PolicyRuleType.DeviceAccessGroup)))
							newRule = this.Infrastructure.FileGroups.First ((FileGroup fileGroup) => fileGroup.Id == ruleInfo.id);
						else
							newRule = new PolicyRule (this.Infrastructure, ruleInfo.type) { RuleInfo = ruleInfo };
						if (this.List.Any ((PolicyRule r) => r.Id == ruleInfo.id))
							this.List.First ((PolicyRule r) => r.Id == ruleInfo.id).RuleInfo = newRule.RuleInfo;
						else
							this.List.Add (newRule);
					}

					// Filters over a copy of the list so the removals below do not change the
					// sequence being enumerated.
					var toRemoveRules = this.List.ToList ().Where (
						el => policyRules.All (p => p.id != el.Id)
					);

					foreach (var p in toRemoveRules)
						this.List.Remove (p);
				} else
					this.List.Clear ();
				// Clears only the collection's own flag, so a rule that is still dirty keeps
				// IsDirty true.
				this.IsDirty = false;
			}
		}

		public override void Add(PolicyRule rule)
		{
			lock (this.Latch) {
				this.List.Add (rule);
				this.IsDirty = true;
			}
			this.NotifyCollectionChanged (new NotifyCollectionChangedEventArgs (NotifyCollectionChangedAction.Add, rule));
		}

		public override void Clear()
		{
			lock (this.Latch)
			{
				this.List.Clear ();
				this.IsDirty = true;
			}

			this.NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		public override bool Remove(PolicyRule rule)
		{
			lock (this.Latch)
			{
				var result = this.List.Remove(rule);
				if (result)
				{
					this.NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, rule));
					this.IsDirty = true;
				}
				return result;
			}
		}

		/// <summary>
		/// Used for changes the server already knows about, so the dirty flag is not set. The
		/// change is traced instead.
		/// </summary>
		/// <summary>
		/// Parameters of the rules of one type, in collection order.
		/// </summary>
		internal IEnumerable<object> GetUnsortedGroup(PolicyRuleType ruleType)
		{
			return this.Where(rule => rule.RuleType == ruleType).Select(rule => rule.Parameters);
		}

		internal void AddInternal(PolicyRule rule)
		{
			lock (Latch)
				List.Add(rule);
			Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "new rule has been added to the policy rules local collection, policy id:{0}, rule id:{1}, name {2}", Policy.Id, rule.Id, rule.Name);
			NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, rule));
		}

		internal bool RemoveInternal(PolicyRule rule)
		{
			bool result;
			lock (Latch) result = List.Remove(rule);
			if (result)
			{
				Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "rule has been removed from the policy rules local collection, policy id:{0}, rule id:{1}, name {2}", Policy.Id, rule.Id, rule.Name);
				NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, rule));
			}
			else
			{
				Infrastructure.TraceSource.TraceMessage(TraceEventType.Error, "rule hasn't been removed from the policy rules local collection, policy id:{0}, rule id:{1}, name {2}", Policy.Id, rule.Id, rule.Name);
			}
			return result;
		}
	}
}
