/*
 * A task collection limited to the tasks under one root id; Dispose just clears the local list.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Jalderia.Base.Tracing;
using Jalderia.ObjectModel;

namespace Jalderia.Sdk.Tasks
{
    public class SubtaskCollection:TaskCollection,IDisposable
    {
        /// <summary>
        /// The root goes to the TaskCollection constructor that sets rootId, so Refresh enumerates
        /// by that root.
        /// </summary>
        internal SubtaskCollection(Infrastructure infrastructure, TaskId root)
            : base(infrastructure, root)
        {

        }


        public void Dispose()
        {
            List.Clear();
        }
    }
}
