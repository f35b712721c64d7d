/*
 * Models an installation policy whose settings all live in one Installation-type rule holding an
 * InstallationParameters object. Options, Targets and Filter read that object through
 * JalderiaInstallationRule. Each setter takes SyncRoot, reads the object or creates one when it is
 * missing, changes one field, then writes it back, which marks the policy dirty. Reads fall back
 * to defaults when no such rule exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalderia.Base;
using Jalderia.Common;
using Jalderia.Sdk.Messaging;
using Jalderia.Sdk.Searching;

namespace Jalderia.Sdk.Directory.Policies
{
    public sealed class InstallationPolicy : Policy
    {
        static InstallationPolicy()
        {
            InfrastructureObservableObject.AddRaisedProperties(typeof(InstallationPolicy));
        }

        public InstallationPolicy(Infrastructure infrastructure)
            : base(infrastructure, JalderiaPolicyType.Installation, true)
        {
            // Every instance, including those built from directory data, is tagged with the
            // InstallService component.
            ComponentId = JalderiaComponentFlag.InstallService;
        }

        internal InstallationPolicy(Infrastructure infrastructure, JalderiaPolicyInfo info)
            : this(infrastructure)
        {
            // Chains to the public constructor first, then takes the directory record.
            PolicyInfo = info;
        }

        [RaisedProperty]
        public InstallationActions Options
        {
            get
            {
                // Zero, meaning no actions, is returned when no installation rule exists yet.
                InstallationActions options = 0;
                InstallationParameters parameters = JalderiaInstallationRule;
                if (parameters != null)
                {
                    options = parameters.behavior;
                }

                return options;
            }

            set
            {
                lock (SyncRoot)
                {
                    // When the rule is missing, a fresh parameters object is created. Otherwise
                    // the existing object is changed and then written back.
                    InstallationParameters parameters = JalderiaInstallationRule ?? new InstallationParameters();
                    parameters.behavior = value;
                    JalderiaInstallationRule = parameters;
                }
            }
        }

        [RaisedProperty]
        public IEnumerable<Computer> Targets
        {
            get
            {
                // Null, not an empty sequence, is returned when no destination ids are stored.
                IEnumerable<Computer> computers = null;

                InstallationParameters parameters = JalderiaInstallationRule ?? new InstallationParameters();
                if (parameters.destination != null && parameters.destination.Length > 0)
                {
                    // The filter is lazy, so computers are matched by Id against
                    // Infrastructure.Computers when the caller enumerates, not at this call.
                    computers = Infrastructure.Computers.Where(computer => parameters.destination.Contains(computer.Id));
                }

                return computers;
            }

            set
            {
                // Every target must already be in Infrastructure.Computers. The check runs before
                // the lock, so a rejected value changes nothing; only the Ids are kept.
                if (value != null && value.FirstOrDefault(computer => !Infrastructure.Computers.Contains(computer)) != null)
                {
                    throw new ArgumentException("all computers - installation targets must be registered in the infrastructure");
                }

                lock (SyncRoot)
                {
                    InstallationParameters parameters = JalderiaInstallationRule ?? new InstallationParameters();
                    if(value != null)
                    {
                        parameters.destination = value.Select(computer => computer.Id).ToArray();
                    }
                    else
                    {
                        parameters.destination = null;
                    }

                    JalderiaInstallationRule = parameters;
                }
            }
        }

        [RaisedProperty]
        public SearchFilter<ComputerSearchFields> Filter
        {
            get
            {
                InstallationParameters parameters = JalderiaInstallationRule ?? new InstallationParameters();
                // A filter with no operator is treated as one condition and wrapped in
                // SingleFilter; any operator gives a MultipleFilter.
                if (parameters.filter.filterOperator == SearchFilterOperator.None)
                {
                    return new SingleFilter<ComputerSearchFields>(parameters.filter);
                }

                return new MultipleFilter<ComputerSearchFields>(parameters.filter);
            }

            set
            {
                lock (SyncRoot)
                {
                    InstallationParameters parameters = JalderiaInstallationRule ?? new InstallationParameters();
                    if (value != null)
                    {
                        parameters.filter = value.JalderiaSearchFilter;
                    }
                    else
                    {
                        // Null resets the filter to a new SearchFilter rather than storing null.
                        parameters.filter = new SearchFilter();
                    }

                    JalderiaInstallationRule = parameters;
                }

                NotifyPropertyChanged("Filter");
            }
        }

        private InstallationParameters JalderiaInstallationRule
        {
            get
            {
                lock (SyncRoot)
                {
                    InstallationParameters rule = null;
                    // Only the first rule of type Installation is used. A rule whose Parameters
                    // aren't InstallationParameters counts as missing, so the getter returns null.
                    PolicyRule ruleSource = Rules.FirstOrDefault(rule1 => rule1.RuleType == JalderiaPolicyRuleType.Installation);
                    if (ruleSource != null && ruleSource.Parameters is InstallationParameters)
                    {
                        rule = ((InstallationParameters)ruleSource.Parameters);
                    }

                    return rule;
                }
            }

            set
            {
                lock (SyncRoot)
                {
                    SetSingleRuleValue(JalderiaPolicyRuleType.Installation, value);
                    // Every write through this property marks the policy dirty, which covers all
                    // three public setters.
                    IsDirty = true;
                }
            }
        }
    }
}
