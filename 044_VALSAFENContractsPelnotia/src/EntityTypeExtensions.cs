/*
 * Classifies EntityType values, mostly by comparing an entity's own type with its parent's type.
 * It also turns them into display names and maps an integer month count to a BillingPeriod. Each
 * method is a pure comparison or switch with no shared state, so the methods can be called in any
 * order.
 */
using System;
using VALSAFEN.Contracts.Pelnotia.Entity;

namespace VALSAFEN.Contracts.Pelnotia
{
    public static class EntityTypeExtensions
    {
        /// <summary>
        /// True only for Company, whatever the parent is; the parent-aware checks below narrow this
        /// by parent type.
        /// </summary>
        public static bool IsAnyCompany(this EntityType @this)
        {
            return (@this == EntityType.Company);
        }

        /// <summary>
        /// A company counts as VALSAFEN-owned only when its direct parent is the VALSAFEN root
        /// entity.
        /// </summary>
        public static bool IsValsafenCompany(this EntityType @this, EntityType parentType)
        {
            return (@this == EntityType.Company) && (parentType == EntityType.VALSAFEN);
        }

        /// <summary>
        /// Complement of IsValsafenCompany among companies; any parent other than the root,
        /// including resellers and distributors, qualifies.
        /// </summary>
        public static bool IsNonValsafenCompany(this EntityType @this, EntityType parentType)
        {
            return (@this == EntityType.Company) && (parentType != EntityType.VALSAFEN);
        }

        /// <summary>
        /// Only Wholesaler counts here, while IsAnyPartner also accepts Distributor, so a
        /// Distributor returns false from this method but true from that one.
        /// </summary>
        public static bool IsPartner(this EntityType @this)
        {
            return (@this == EntityType.Wholesaler);
        }

        public static bool IsAnyPartner(this EntityType @this)
        {
            return ((@this == EntityType.Wholesaler) || (@this == EntityType.Distributor));
        }

        public static bool IsValsafenPartner(this EntityType @this, EntityType parentType)
        {
            return (@this == EntityType.Wholesaler) && (parentType == EntityType.VALSAFEN);
        }

        public static bool IsDistributor(this EntityType @this)
        {
            return (@this == EntityType.Distributor);
        }

        public static bool IsValsafenRoot(this EntityType @this)
        {
            return (@this == EntityType.VALSAFEN);
        }                

        /// <summary>
        /// True for the root itself, whose parentType is then ignored, or for a Company directly
        /// under the root; a Wholesaler under the root returns false.
        /// </summary>
        public static bool IsValsafenOrValsafenCompany(this EntityType @this, EntityType parentType)
        {
            return ((@this == EntityType.VALSAFEN) || ((@this == EntityType.Company) && (parentType == EntityType.VALSAFEN)));
        }

        /// <summary>
        /// parentType only matters for Company: a Company under VALSAFEN yields "VALSAFEN Company",
        /// and under any other parent it yields just "Company". Wholesaler is shown as "Reseller",
        /// and any value not listed falls to "Unknown Entity" instead of throwing.
        /// </summary>
        public static string TypeName(this EntityType @this, EntityType parentType)
        {
            switch (@this)
            {
                case EntityType.VALSAFEN:
                    return "VALSAFEN";
                case EntityType.Wholesaler:
                    return "Reseller";
                case EntityType.Distributor:
                    return "Distributor";
                case EntityType.Company:
                    return ((parentType == EntityType.VALSAFEN)
                        ? "VALSAFEN Company"
                        : "Company");
                default:
                    return "Unknown Entity";
            }
        }

        /// <summary>
        /// Reads the integer as a number of months: 12 gives OneYear, 36 gives ThreeYears and 0
        /// means Trial. Any other count, such as 6 or a negative value, throws
        /// ArgumentOutOfRangeException instead of rounding to a nearby period.
        /// </summary>
        public static BillingPeriod ToBillingPeriod(this int billingperiod)
        {
            switch (billingperiod)
            {
                case 1:
                    return BillingPeriod.Monthly;
                case 12:
                    return BillingPeriod.OneYear;
                case 24:
                    return BillingPeriod.TwoYears;
                case 36:
                    return BillingPeriod.ThreeYears;
                case 0:
                    return BillingPeriod.Trial;
                default:
                    throw new ArgumentOutOfRangeException(nameof(billingperiod));
            }
        }
    }
}
