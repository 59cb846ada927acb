/*
 * Holds the record of one driver the installer tracked, and defines value equality so that two
 * reads of the same record match. The == and != operators and both instance Equals overloads all
 * call the static Equals. That method handles the reference, null and exact-type cases first, then
 * passes to MembersAreEquivalent to compare the fields. GetHashCode combines the same fields with
 * XOR so that any two equal entries get the same hash. A change to one of these methods needs the
 * matching change in the other.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Intel.Deployment.Framework
{
    /// <summary>
    /// A driver the installer recorded. Equality covers the version, the product codes and the
    /// record's own fields. TrackingKey, TrackedProducts and ProductCodeStrings take no part in
    /// equality or hashing, so the same record read in another registry view is equal.
    /// </summary>
    public class DriverTrackingEntry : IEquatable<DriverTrackingEntry>
    {
        /// <summary>
        /// Starts as Unknown. Entries with different versions are never equal, and
        /// MembersAreEquivalent checks this first.
        /// </summary>
        public TrackingVersion TrackingVersion { get; set; } = TrackingVersion.Unknown;
        public TrackingEntryKey TrackingKey { get; set; }
        public List<ProductTrackingEntry> TrackedProducts { get; set; } = new List<ProductTrackingEntry>();
        public List<Guid> ProductCodes { get; set; } = new List<Guid>();
        public List<string> ProductCodeStrings { get; set; } = new List<string>();
        public Guid ComponentGuid { get; set; }
        public string DriverStoreLocation { get; set; }
        public string PublishedLocation { get; set; }
        public string CustomSetupBehavior { get; set; }
        public string DeviceDriverSetupBehavior { get; set; }

        #region Operator Overloads

        public static bool operator ==(DriverTrackingEntry object1, DriverTrackingEntry object2)
        {
            return Equals(object1, object2);
        }

        public static bool operator !=(DriverTrackingEntry object1, DriverTrackingEntry object2)
        {
            return !Equals(object1, object2);
        }

        #endregion Operator Overloads

        #region Equality Comparison Functions

        public override bool Equals(object other)
        {
            // A null argument or one of another type fails the is test and returns false before
            // the static overload is reached.
            return other is DriverTrackingEntry && Equals(this, other as DriverTrackingEntry);
        }

        public bool Equals(DriverTrackingEntry other)
        {
            return Equals(this, other);
        }

        /// <summary>
        /// Calls in this class with two entry arguments bind to this overload, not to
        /// object.Equals. Two nulls are equal, and one null against a non-null is not.
        /// </summary>
        public static bool Equals(DriverTrackingEntry object1, DriverTrackingEntry object2)
        {
            if (ReferenceEquals(object1, object2))
            {
                return true;
            }

            if (ReferenceEquals(object1, null) || ReferenceEquals(object2, null))
            {
                return false;
            }

            // The runtime types must match exactly, so an instance of a derived type never equals
            // a plain DriverTrackingEntry, even with the same fields.
            if (!object1.GetType().Equals(object2.GetType()))
            {
                return false;
            }

            return MembersAreEquivalent(object1, object2);
        }

        private static bool MembersAreEquivalent(DriverTrackingEntry object1, DriverTrackingEntry object2)
        {
            if (object1.TrackingVersion != object2.TrackingVersion)
            {
                return false;
            }

            // Product codes follow the rule of UwpApplicationTrackingEntry: a null list equals only
            // a null list, and order is ignored with duplicates not paired.
            if (object1.ProductCodes == null ^ object2.ProductCodes == null)
            {
                return false;
            }

            if (object1.ProductCodes != null && object2.ProductCodes != null)
            {
                // The count check and both containment passes are all needed. {A,A,B} against
                // {A,B,C} passes the count and the first pass, and only the second pass finds C
                // missing. {A,A,B} against {A,B,B} passes all three checks and is equal.
                if (object1.ProductCodes.Count != object2.ProductCodes.Count)
                {
                    return false;
                }

                foreach (var productCode1 in object1.ProductCodes)
                {
                    if (!object2.ProductCodes.Any(productCode2 => productCode1 == productCode2))
                    {
                        return false;
                    }
                }

                foreach (var productCode2 in object2.ProductCodes)
                {
                    if (!object1.ProductCodes.Any(productCode1 => productCode1 == productCode2))
                    {
                        return false;
                    }
                }
            }

            // Behaviors are compared ordinally, with case. Paths are compared through
            // PathComparer.
            return object1.ComponentGuid == object2.ComponentGuid
                && object1.CustomSetupBehavior == object2.CustomSetupBehavior
                && object1.DeviceDriverSetupBehavior == object2.DeviceDriverSetupBehavior
                && PathComparer.IsEqual(object1.DriverStoreLocation, object2.DriverStoreLocation)
                && PathComparer.IsEqual(object1.PublishedLocation, object2.PublishedLocation);
        }

        #endregion Equality Comparison Functions

        #region Get Hash Code

        /// <summary>
        /// The runtime type seeds the hash, in step with the exact-type test in the static Equals.
        /// </summary>
        public override int GetHashCode()
        {
            // This must stay in step with MembersAreEquivalent.
            int hash = GetType().GetHashCode();

            // Without Distinct, {A,A,B} would add only B's hash, because A cancels itself under
            // XOR. The equal list {A,B,B} would add only A's hash, so the two hashes would differ.
            if (ProductCodes != null)
            {
                // Distinct keeps the hash in step with the containment check in
                // MembersAreEquivalent.
                foreach (var productCode in ProductCodes.Distinct())
                {
                    hash ^= productCode.GetHashCode();
                }
            }

            hash ^= ComponentGuid.GetHashCode();

            if (CustomSetupBehavior != null)
            {
                hash ^= CustomSetupBehavior.GetHashCode();
            }

            if (DeviceDriverSetupBehavior != null)
            {
                hash ^= DeviceDriverSetupBehavior.GetHashCode();
            }

            // Paths are lowercased because they are compared through PathComparer.
            if (DriverStoreLocation != null)
            {
                hash ^= DriverStoreLocation.ToLowerInvariant().GetHashCode();
            }

            if (PublishedLocation != null)
            {
                hash ^= PublishedLocation.ToLowerInvariant().GetHashCode();
            }

            // XOR does not depend on order, so the order of fields here need not follow the order
            // of comparisons in MembersAreEquivalent.
            hash ^= TrackingVersion.GetHashCode();

            return hash;
        }

        #endregion Get Hash Code
    }
}
