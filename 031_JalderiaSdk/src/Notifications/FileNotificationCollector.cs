/*
 * Wraps a file-type notification collector that keeps its target path in the base Host field and
 * adds a Delay value. Records read from the directory come in through the internal constructor.
 * New collectors are pushed with Add, local edits are written with Update, and Refresh pulls the
 * stored Pathname and Delay back. Path and Delay changes set IsDirty, which Update checks before
 * writing anything.
 */
using System;
using System.IO;
using Jalderia.Base.Tracing;
using Jalderia.Sdk.Messaging;
using P=Jalderia.ObjectModel.Notifications;

namespace Jalderia.Sdk.Notifications
{
    public sealed class FileNotificationCollector : NotificationCollector
    {
        /// <summary>
        /// Backing store for Delay; the internal constructor writes it directly, so loading a
        /// record raises no Delay change event.
        /// </summary>
        private int delay;

        public FileNotificationCollector(Infrastructure infrastructure, String name, String path)
            : base(infrastructure, Jalderia.Base.NotificationCollectorType.File, name)
        {
            Path = path;
        }

        internal FileNotificationCollector(
            Infrastructure                                  infrastructure,
            P.NotificationCollector                         collector
		) : base(infrastructure, collector)
        {
            // The assignment goes through the Path setter, so a stored Pathname that is blank or
            // holds an invalid path character throws here.
            Path = ((P.FileNotificationCollector) collector).Pathname;
            delay = ((P.FileNotificationCollector) collector).Delay;
        }

        public String Path
        {
            get
            {
                return Host;
            }
            set
            {
                // A null value throws NullReferenceException at Trim before any check runs;
                // surrounding spaces are dropped, so "  logs  " is stored as "logs".
                var trimmedValue = value.Trim();

                var isValueValid =
                    !String.IsNullOrEmpty(trimmedValue)
                    && trimmedValue.IndexOfAny(System.IO.Path.GetInvalidPathChars()) == -1;

                // Empty or all-space input, or any character from GetInvalidPathChars, rejects the
                // value and leaves Host unchanged.
                if (!isValueValid)
                    throw new Exception("Path for FileCollector is invalid");

                Host = trimmedValue;
            }
        }

        [RaisedProperty]
        public int Delay
        {
          set
          {
                delay = value;

            IsDirty = true;

            NotifyPropertyChanged("Delay");
          }
          get
          {
                return delay;
          }
        }

        public override void Refresh()
        {
            lock (Latch)
            {
                // A ModificationTime of DateTime.MinValue means the object was never loaded from
                // or added to the directory, so there is no record to read.
                if (ModificationTime == DateTime.MinValue)
                {
                    throw new InvalidOperationException(
                        string.Format("Cannot read collector, object is disconnected, host:{0}, type:{1}", Host,
                                      CollectorType));
                }

                var collector =
                    (P.FileNotificationCollector)Infrastructure.NotificationCollectorManager.GetCollector(CollectorId);

                if (collector == null)
                {
                    throw new InvalidOperationException(
                        string.Format("Cannot read collector from directory, object is not found, host:{0}, type:{1}",
                                      Host, CollectorType));
                }

                // The directory's Pathname and Delay replace the local values; Refresh then copies
                // the shared fields and marks the object clean.
                Path = collector.Pathname;
                Delay = collector.Delay;

                // Both assignments above set IsDirty, so the shared Refresh finds the object
                // dirty, traces that changes were discarded and clears the flag.
                Refresh(collector);
            }
        }

        protected override void RefreshCollectorInternal(P.NotificationCollector collector)
        {
            base.RefreshCollectorInternal(collector);

            // Goes through the Delay setter, so the object is left dirty and a Delay change event
            // is raised.
            Delay = ((P.FileNotificationCollector) collector).Delay;
        }

        public override bool Update()
        {
            // The record is fetched before the dirty check, so even an unchanged object costs one
            // directory read.
            var collector   = Infrastructure.NotificationCollectorManager.GetCollector(CollectorId);

            if (!IsDirty)
            {
                Infrastructure.TraceSource.TraceMessage(
                    System.Diagnostics.TraceEventType.Information,
                    "collector has not been written because the object is not changed, host:{0}, type:{1}",
                    Host, CollectorType
                );

                return true;
            }

            if (collector == null)
                throw new ApplicationException("Collector cannot be updated, because it isn't registered at infrastructure");

            // The local Path and Delay go onto the fetched record, which Update then sends.
            ((P.FileNotificationCollector) collector).Pathname = Path;
            ((P.FileNotificationCollector) collector).Delay = Delay;
            
            return Update(collector);
        }

        internal override void Add()
        {
            // Only Delay is set here; the base Add fills Name, Host, Port and Description and
            // copies back the id and times the directory assigns.
            var collector = new P.FileNotificationCollector { Delay = Delay };

            Add(collector);
        }
    }
}
