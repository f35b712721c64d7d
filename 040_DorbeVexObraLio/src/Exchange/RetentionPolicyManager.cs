/*
 * Chooses which backup data units under a database have passed their retention period, going by
 * dates parsed from the start of their names. The newest unit is never returned, so at least one
 * backup remains.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DorbeVex.Client.Library.Core;
using DorbeVex.Common.Logging;
using Operations.Logger;
using VALSAFEN.Client.Core.Engines.Domain;

namespace DorbeVex.ObraLio.Exchange
{
    public class RetentionPolicyManager
    {
        static readonly ILog log = LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The cutoff is today's midnight minus retentionDays; for 7 it is midnight seven days ago.
        /// A unit dated before the cutoff is selected only if every child is also before it, and a
        /// unit with no children qualifies. Any exception, including a badly formed name, is logged
        /// and turns the result into null.
        /// </summary>
        public IList<DataUnit> GetExpiredData(DataUnit database, long retentionDays)
        {
            if (database == null)
            {
                throw new ArgumentNullException("database");
            }

            try
            {
                DateTime retentionDate = DateTime.Now.AddDays(-retentionDays).Date;

                List<DataUnit> allDataUnits     = database.Children(true).ToList();
                List<DataUnit> dataToDeleteList = new List<DataUnit>();

                DataUnit        lastValidDataUnit = null;
                // Starts at DateTime.MinValue, so the first unit with any later date becomes the
                // newest.
                DateTime        lastValidDate     = new DateTime();

                for (int i = 0; i < allDataUnits.Count; i++)
                {
                    var    dataUnit       = allDataUnits[i];
                    string dataUnitName   = dataUnit.Name;
                    var    dataUnitDate   = ParseDateTimeFromDataUnitName(dataUnitName);

                    // A strict comparison means that among units with the same date, the first one
                    // seen stays the newest.
                    if (dataUnitDate > lastValidDate)
                    {
                        lastValidDataUnit = dataUnit;
                        lastValidDate     = dataUnitDate;
                    }

                    if (dataUnitDate < retentionDate)
                    {
                        // If all the child datasources are < retention days, remove the whole bundle
                        if (dataUnit.Children(true).All(c => ParseDateTimeFromDataUnitName(c.Name) < retentionDate))
                        {
                            dataToDeleteList.Add(dataUnit);
                        }
                    }
                }

                // Keeps the newest unit even when it is expired. Remove does nothing when that
                // unit was never selected.
                dataToDeleteList.Remove(lastValidDataUnit);

                return dataToDeleteList;
            }
            catch (Exception exception)
            {
                log.Error(exception, "Retention purge failed.");

                return null;
            }
        }

        /// <summary>
        /// Names must begin with a 20-character timestamp; shorter names throw, and only the date
        /// part is kept.
        /// </summary>
        private static DateTime ParseDateTimeFromDataUnitName(string dataUnitName)
        {
            string dateString = dataUnitName.Substring(0, 20);

            // A 20-character prefix that does not match the format throws a FormatException, which
            // GetExpiredData catches.
            return DateTime.ParseExact(dateString, "yyyy-MM-dd HHmmssfff", CultureInfo.InvariantCulture).Date;
        }
    }
}
