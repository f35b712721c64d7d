using System.Collections.Generic;
using System.Collections;
using System;
using System.Linq;
using Jalderia.Sdk.Tasks;

namespace Jalderia.Sdk.Directory.Policies
{
	/// <summary>
	/// Schedule entry collection representation class.
	/// </summary>
	public class ScheduleEntryCollection<T> : ICollection<T>
		where T : ScheduleEntry, new()
	{
	    internal ScheduleEntryCollection(PeriodicSchedule<T> schedule)
	    {
	        // Entries and Add both dereference the schedule, so it is required up front.
	        if (schedule == null)
	            throw new ArgumentNullException("schedule");

	        this.schedule = schedule;
	    }

	    private readonly PeriodicSchedule<T> schedule;

	    private List<T> entries;
		protected List<T> Entries
		{
			get
			{
				// Entries are built lazily from the schedule rule on first access. The null check
				// happens outside the lock, so two threads may both rebuild the list.
				if (entries == null)
				{
					lock (latch)
					{
						// The list is assigned before it is filled, so a concurrent reader that
						// sees it non-null may observe a partially built list.
						entries = new List<T>();
                        if (schedule.ScheduleRule.times != null)
                        {
                            for (var i = 0; i < schedule.ScheduleRule.times.Length; i++)
                            {
                                TaskParams taskParams = null;

                                // The parameters array may be shorter than times or missing.
                                // Entries without a matching Hashtable get null parameters.
                                if (schedule.ScheduleRule.parameters != null &&
                                    schedule.ScheduleRule.parameters.Length > i)
                                {
								    var hash = schedule.ScheduleRule.parameters[i] as Hashtable;

								    if (hash != null)
									    taskParams = new TaskParams(hash);
								}

                                var entry = new T
								{
                                    Time = schedule.ScheduleRule.times[i],
									Parameters = taskParams
								};

                                entries.Add(entry);
                            }
                        }
					}
				}

				return entries;
			}
		}

		private readonly object latch = new object();
		/// <summary>
		/// Adds new entry to collection.
		/// </summary>
		/// <param name="entry">Entry to add.</param>
		/// <exception cref="ArgumentNullException">Is thrown when entry parameter is null.</exception>
		/// <exception cref="InvalidOperationException">Is thrown when collection has already have entry for appropriate time interval.</exception>
		/// <exception cref="ArgumentOutOfRangeException">Is thrown when entry's time interval exceeds the limit allowed by schedule type. Check MaxEntryTime parameter.</exception>
		public void Add(T entry)
		{
			if (entry == null)
				throw new ArgumentNullException("entry");

			// The offset must be strictly below the schedule's MaxEntryTime. For a monthly
			// schedule, 31.00:00:00 itself is rejected.
			if (entry.Time >= schedule.MaxEntryTime)
				throw new ArgumentOutOfRangeException();

			// Entries are keyed by time, so two entries with the same offset are refused even when
			// their parameters differ. This check runs outside the lock.
			if (Entries.Count(entry1 => entry1.Time == entry.Time) != 0)
			{
                throw new InvalidOperationException($"The collection has already have an entry for time interval:{entry.Time}");
			}

			lock (latch)
			{
				Entries.Add(entry);
				IsDirty = true;
			}
		}

		/// <summary>
		/// Clears collection.
		/// </summary>
		public void Clear()
		{
			lock (latch)
			{
				// The collection is marked dirty even when it was already empty.
				Entries.Clear();
				IsDirty = true;
			}
		}

		/// <summary>
		/// Removes specified task from collection.
		/// </summary>
		/// <param name="entry">Entry to remove.</param>
		/// <returns>True if entry was in collection, False if entry does not exists in collection.</returns>
		public bool Remove(T entry)
		{
			lock (latch)
			{
				var operationResult = Entries.Remove(entry);
				// The collection is marked dirty only when something was actually removed.
				if (operationResult == true)
					IsDirty = true;

				return operationResult;
			}
		}

		/// <summary>
		/// Gets a value indicating whether collection contains entry.
		/// </summary>
		/// <param name="entry">Entry to search.</param>
		/// <returns>True if collection contains entry, False if collection does not contain entry.</returns>
		public bool Contains(T entry)
		{
			lock (latch)
			{
				return Entries.Contains(entry);
			}
		}

		/// <summary>
		/// Gets collection upper or equal to zero.
		/// </summary>
		public int Count
		{
		    get
		    {
                lock (latch)
		            return Entries.Count;
		    }
		}

	    /// <summary>
        /// Gets a value indicating whether the <see cref="T:System.Collections.Generic.ICollection`1"></see> is read-only.
        /// </summary>
        /// <returns>True if the <see cref="T:System.Collections.Generic.ICollection`1"></see> is read-only; otherwise, false.</returns>
		public bool IsReadOnly
		{
			get { return false; }
		}

	    /// <summary>
	    /// Retrieves value that identifies if collection was changed after it was loaded last time.
	    /// </summary>
	    public virtual bool IsDirty { get; protected set; }

	    /// <summary>
		/// Copies the <see cref="T:System.Collections.ObjectModel.Collection`1"></see> to Array elements to a one-dimensional Array starting at a particular Array index.
		/// </summary>
		/// <param name="array">The one-dimensional <see cref="T:System.Array"></see> that is the destination of the elements copied from <see cref="T:System.Collections.ObjectModel.Collection`1"></see>. The Array must have zero-based indexing.</param>
		/// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
		public void CopyTo(T[] array, Int32 arrayIndex)
		{
			lock (latch)
			{
				Entries.CopyTo(array, arrayIndex);
			}
		}

      /// <summary>
      /// Returns an enumerator that iterates through the collection.
      /// </summary>
      /// <returns>A <see cref="T:System.Collections.Generic.IEnumerator`1"></see> that can be used to iterate through the collection.</returns>
	    public IEnumerator<T> GetEnumerator()
		{
		    // The lock covers only creating the enumerator. Changing the list while it is being
		    // iterated makes the List enumerator throw.
		    lock (latch)
		        return Entries.GetEnumerator();
		}

       /// <summary>
       /// Returns an enumerator that iterates through a collection.
       /// </summary>
       /// <returns>An <see cref="T:System.Collections.IEnumerator"></see> object that can be used to iterate through the collection.</returns>
	    IEnumerator IEnumerable.GetEnumerator()
		{
		    lock (latch)
		        return ((IEnumerable)Entries).GetEnumerator();
		}
	}
}
