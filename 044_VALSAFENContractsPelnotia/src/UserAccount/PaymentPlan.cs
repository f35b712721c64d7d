using System;
using System.Globalization;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
    /// <summary>
    /// Represent a payment plan of the account
    /// </summary>
    [Serializable]
    public class PaymentPlan
    {
        /// <summary>
        /// Gets or sets the plan Id
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Gets or sets the plan payment frequency
        /// </summary>
        public PaymentFrequency PaymentFrequency { get; set; }

        /// <summary>
        /// Gets or sets the account plan size in MB
        /// </summary>
        public long PlanSizeInMB { get; set; }

        /// <summary>
        /// Gets or sets the cost specified in account currency
        /// </summary>
        public decimal Cost { get; set; }

        /// <summary>
        /// Gets the full formatted text representation of the plan size
        /// </summary>
        public string PlanSizeText
        {
            // Sizes of 1024 MB or more are shown in GB with at most one decimal place; example:
            // 1536 gives "1.5 GB", 2048 gives "2 GB", 500 gives "500 MB".
            get
            {
                string planSizeText;
                if (PlanSizeInMB >= 1024)
                {
                    // The en-US culture keeps the decimal separator a dot, which the ".0" check
                    // below relies on.
                    planSizeText = (PlanSizeInMB / 1024.0).ToString("F01", CultureInfo.CreateSpecificCulture("en-US"));
                    // Strips a trailing ".0" so that whole sizes show without a decimal.
                    if (planSizeText.Substring(planSizeText.Length - 2) == ".0")
                    {
                        planSizeText = planSizeText.Remove(planSizeText.Length - 2);
                    }
                    planSizeText = string.Format("{0} {1}", planSizeText, Strings.GB);
                }
                else
                {
                    planSizeText = string.Format("{0} {1}", PlanSizeInMB, Strings.MB);
                }

                return planSizeText;
            }
        }
    }
}
