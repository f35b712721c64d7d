/*
 * Stages selection changes for the files of a SmartScannerAccumulator. CheckNode changes a node's
 * IsSelected at once but keeps the value it had before its first change. Rollback restores those
 * values; Commit passes to the accumulator only nodes whose value now differs from that original,
 * as Check or Uncheck, and HasChanges tests for any such node. Neither Commit nor Rollback clears
 * the cache.
 */
using System.Collections.Generic;
using DorbeVex.Common;
using DorbeVex.Common.Logging;
using DorbeVex.Library.Core;
using DorbeVex.Library.WSClientService;
using File = DorbeVex.Library.Core.File;

namespace DorbeVex.Library.FileSystem.SmartScanner
{
    public class SmartScannerAccumulatorUnitOfWork
    {
        private readonly SmartScannerAccumulator accumulator;
        /// <summary>
        /// Maps each changed node to its IsSelected value before the first change; the value is
        /// nullable because a selection can be unset.
        /// </summary>
        private readonly Dictionary<Node, bool?> cache = new Dictionary<Node, bool?>();
        private ILog log;

        public SmartScannerAccumulatorUnitOfWork(SmartScannerAccumulator accumulator)
        {
            this.accumulator = accumulator;
            log = LogManager.GetLog<SmartScanner>();
        }

        public void CheckNode(Node node, bool value)
        {
            log.Info("Change [{0}] [IsSelected = {1}] to [{2}]", node.Path, node.IsSelected, value);

            if (value == node.IsSelected)
            {
                return;
            }

            // Only the first change is recorded, so switching true to false and back to true keeps
            // the original true and HasChanges then returns false.
            if (!cache.ContainsKey(node))
            {
                cache.Add(node, node.IsSelected);
            }

            node.IsSelected = value;
        }

        public void CheckAll()
        {
            foreach (Node node in accumulator.TotalFiles)
            {
                CheckNode(node, true);
            }
        }

        public void UncheckAll()
        {
            foreach (Node node in accumulator.TotalFiles)
            {
                CheckNode(node, false);
            }
        }    
    
        public void Rollback()
        {
            foreach (KeyValuePair<Node, bool?> entry in cache)
            {
                entry.Key.IsSelected = entry.Value;
            }
        }

        public void Commit()
        {
            foreach (KeyValuePair<Node, bool?> entry in cache)
            {
                Node node = entry.Key;
                bool? lastValue = entry.Value;

                if (lastValue != node.IsSelected)
                {
                    // A null selection counts as checked.
                    if (node.IsSelected ?? true)
                    {
                        accumulator.Check(node);
                    }
                    else
                    {
                        accumulator.Uncheck(node);
                    }
                }
            }
        }

        public bool HasChanges()
        {
            foreach (KeyValuePair<Node, bool?> entry in cache)
            {
                Node node = entry.Key;
                bool? lastvalue = entry.Value;

                if (lastvalue != node.IsSelected)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
