/*
 * Keeps the set of policies linked to one computer in step with the policy manager. Add, Remove
 * and Clear change the server link first and then the local list, and mark the collection dirty.
 * Refresh rebuilds the list from the server's linked ids and clears the flag. All of this work
 * runs under Latch, and the first access to List loads it through Refresh.
 */
namespace Jalderia.Sdk.Directory
{
  using System;
  using System.Diagnostics;
  using System.Linq;
  using System.Collections.Generic;
  using Policies;
  using Jalderia.Base.Tracing;
  using Jalderia.Common;

  public sealed class ComputerPolicyCollection : InfrastructureCollection<Policy>
  {
    #region Interface
    public Computer Computer
    {
      get
      {
        return computer;
      }
    }

    /// <summary>
    /// True after an Add, a Clear or a Remove that removed something; false after Refresh.
    /// </summary>
    public bool IsDirty
    {
      get;
      private set;
    }

    public override void Add(Policy policy)
    {
      if (policy == null)
        throw new ArgumentNullException("policy");
      if (policy.Id == Guid.Empty)
        throw new ArgumentException("The adding policy must be registered in JALDERIA", "policy");

      lock (Latch)
      {
        // A policy already in the list is neither linked again nor added twice, but it still marks
        // the collection dirty.
        if (!List.Contains(policy))
        {
          Infrastructure.PolicyManager.LinkPolicy(policy.Id, Computer.Id);
          List.Add(policy);
        }
        IsDirty = true;
      }
    }

    public override void Clear()
    {
      lock (Latch)
      {
        foreach (var policy in List.ToList())         
             Infrastructure.PolicyManager.UnlinkPolicy(policy.Id, Computer.Id);
        List.Clear();
        IsDirty = true;
      }
    }

    public override void Refresh()
    {
      lock (Latch)
      {
        // Example: the list holds A and B and the server links B and C; B's PolicyInfo is updated
        // in place, C is added from Infrastructure.Policies, and A is dropped below.
        var policiesId = Infrastructure.PolicyManager.EnumComputerPolicies(Computer.Id, JalderiaPolicyLinkType.Each).Select(policyInfo => policyInfo.id).ToList();
        
        foreach (var policyId in policiesId)
        {
          var computerPolicy = Infrastructure.Policies.FirstOrDefault(policy => policy.Id == policyId);
          // An id that Infrastructure.Policies does not know is traced as an error and left out of
          // the list.
          if (computerPolicy != null)
            if (List.Any(pol => pol.Id == computerPolicy.Id))
              List.First(pol => pol.Id == computerPolicy.Id).PolicyInfo = computerPolicy.PolicyInfo;
            else
            List.Add(computerPolicy);
          else
            Infrastructure.TraceSource.TraceMessage(
              TraceEventType.Error,
              "cannot parse linked computer policies, linked policy id:{0} is not found",
              policyId);
        }
        var toRemove = List.Where(el => policiesId.All(p => p != el.Id)).ToList();
        foreach (var remPol in toRemove)
           List.Remove(remPol);
        
        IsDirty = false;
      }
    }

    public override bool Remove(Policy policy)
    {
      if (policy == null)
        throw new ArgumentNullException("policy");

      lock (Latch)
      {
        // The policy is unlinked on the server even when it is not in the local list; only an
        // actual local removal sets IsDirty.
        Infrastructure.PolicyManager.UnlinkPolicy(policy.Id, Computer.Id);
        
        var removed = List.Remove(policy);

        if (removed)
          IsDirty = true;

        return removed;
      }
    }
    #endregion

    #region Implementation
    private readonly Computer computer;

    public ComputerPolicyCollection(Computer computer)
      : base(computer.Infrastructure)
    {
      this.computer = computer;
    }

    #endregion
  }
}
