/*
 * Caches the directory's shared file include and exclude rules as FileGroup objects and keeps that
 * cache in step with directory writes. Add writes a group to the directory before caching it,
 * Remove deletes it from the directory before dropping it, and Refresh rebuilds the whole cache
 * from PolicyManager. Latch guards the list, and Clear calls Remove while holding it, which works
 * because C# locks are reentrant.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Jalderia.Common;
using Jalderia.Base.Tracing;

namespace Jalderia.Sdk.Directory.Policies
{
    public sealed class FileGroupCollection : InfrastructureCollection<FileGroup>
    {
        internal FileGroupCollection(Infrastructure infrastructure)
            : base(infrastructure)
        {
        }

        public override void Add(FileGroup fileGroup)
        {
            lock (Latch)
            {
                try
                {
                    // The duplicate check runs before the directory write, so a group already in
                    // the cache is not created a second time.
                    if (List.Contains(fileGroup))
                    {
                        throw new InvalidOperationException(string.Format("file group has been already added to the infrastructure, file group name:{0}, id:{1}", fileGroup.Name, fileGroup.Id));
                    }

                    // The directory write comes first, so a failed create leaves the list
                    // unchanged. FileGroup is shared, so the policy-less Add succeeds.
                    fileGroup.Add();
                    List.Add(fileGroup);
                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "new file group has been added to the infrastructure, file group name:{0}, id:{1}", fileGroup.Name, fileGroup.Id);
                }
                catch (Exception ex)
                {
                    Infrastructure.TraceSource.TraceException(TraceEventType.Error, ex, "cannot add file group to the infrastructure, file group name:{0}", fileGroup.Name);
                    throw;
                }
            }
        }

        public override void Refresh()
        {
            lock (Latch)
            {
                // EnumSharedRules is called before List.Clear, so if it throws the old cache
                // stays; the Where filter runs lazily during the loop.
                IEnumerable<JalderiaPolicyRuleInfo> rules = Infrastructure.PolicyManager.EnumSharedRules().Where(rule => rule.type == JalderiaPolicyRuleType.IncludeFilesBackup || rule.type == JalderiaPolicyRuleType.ExcludeFilesBackup);

                List.Clear();
                foreach (JalderiaPolicyRuleInfo ruleInfo in rules)
                {
                    // The bool gives the new group the same rule type as the record, so the
                    // RuleInfo type check passes and the group starts with IsDirty cleared.
                    var fileGroup = new FileGroup(Infrastructure, ruleInfo.type == JalderiaPolicyRuleType.ExcludeFilesBackup) { RuleInfo = ruleInfo };
                    List.Add(fileGroup);
                }

                Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "file group collection has been initialized, file groups count:{0}", List.Count);
            }
        }

        /// <summary>
        /// Deletes every group from the directory; a group that fails to delete is still dropped
        /// from the cache.
        /// </summary>
        public override void Clear()
        {
            lock (Latch)
            {
                // Iterates a copy because Remove takes items out of List during the loop.
                foreach (var fileGroup in List.ToList())
                {
                    try
                    {
                        Remove(fileGroup);
                    }
                    catch
                    {
                    }
                }

                List.Clear();
            }
        }

        public override bool Remove(FileGroup fileGroup)
        {
            try
            {
                // DeleteRule runs outside Latch. If it throws, the cached entry stays and the
                // error is rethrown. The result is false when the group was deleted but wasn't in
                // the cache.
                Infrastructure.PolicyManager.DeleteRule(fileGroup.Id);
                Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "file group has been removed from the directory, file group name:{0}, id:{1}", fileGroup.Name, fileGroup.Id);
                lock (Latch)
                {
                    return List.Remove(fileGroup);
                }
            }
            catch (Exception ex)
            {
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, ex, "cannot remove file group name:{0}, id:{1}", fileGroup.Name, fileGroup.Id);
                throw;
            }
        }
    }
}
