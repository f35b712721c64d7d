namespace Operations
{
    using Caliburn.Micro;

    /// <summary>
    /// An MVC model to represent a specific progress task.
    /// </summary>
    public abstract class ProgressMessage : PropertyChangedBase
    {
        private long currentCount;
        private string message;
        private long totalCount;

        protected ProgressMessage(string message)
        {
            this.message = message;
        }

        /// <summary>
        /// Gets or sets the iterator current count.
        /// </summary>
        public long CurrentCount
        {
            get
            {
                return this.currentCount;
            }

            set
            {
                // Unchanged values return early, so bound views get no redundant notifications.
                if (value == this.currentCount)
                {
                    return;
                }

                this.currentCount = value;
                this.OnPropertyChanged(() => this.CurrentCount);
                // The percentage depends on the count too, so it is re-announced here.
                this.OnPropertyChanged(() => this.ProgressPercentage);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is indeterminate.
        /// </summary>
        public bool IsIndeterminate
        {
            get
            {
                return this.TotalCount == 0;
            }
        }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        public string Message
        {
            get
            {
                return this.message;
            }

            set
            {
                if (value == this.message)
                {
                    return;
                }

                this.message = value;
                this.OnPropertyChanged(() => this.Message);
            }
        }

        /// <summary>
        /// Gets the progress percentage.
        /// </summary>
        public double ProgressPercentage
        {
            get
            {
                var progressTotal = this.TotalCount;

                // A zero total means the total is unknown (see IsIndeterminate), so report 0
                // rather than divide by zero.
                if (progressTotal == 0)
                {
                    return 0;
                }

                // Cast before dividing, because long division would truncate: 25 of 200 gives
                // 0.125 here but 0 without the cast. The result is a fraction, not a percent.
                return (double)this.CurrentCount / progressTotal;
            }
        }

        /// <summary>
        /// Gets or sets the iterator total count.
        /// </summary>
        public long TotalCount
        {
            get
            {
                return this.totalCount;
            }

            set
            {
                if (value == this.totalCount)
                {
                    return;
                }

                this.totalCount = value;
                this.OnPropertyChanged(() => this.TotalCount);
                // Derived properties have no setters, so this setter must announce them whenever
                // the total changes.
                this.OnPropertyChanged(() => this.IsIndeterminate);
                this.OnPropertyChanged(() => this.ProgressPercentage);
            }
        }
    }
}
