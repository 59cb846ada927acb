/*
 * Records one UWP package found by deployment tracking: its registry tracking key, linked product
 * codes and products, package identity, version, and install and cache paths. Instances get value
 * equality through a single static Equals, which both operators and both Equals overloads use, and
 * GetHashCode combines the fields that equality compares. What gets compared depends on
 * TrackingVersion: only SecureDeployment_v1_1 has a member comparison. The v1_0 family throws
 * ArgumentException and any other version throws NotImplementedException, so == or Equals on such
 * entries can throw once the earlier checks pass.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Intel.Deployment.Framework
{
    public class UwpApplicationTrackingEntry : IEquatable<UwpApplicationTrackingEntry>
    {
        public TrackingVersion TrackingVersion { get; set; } = TrackingVersion.Unknown;
        public TrackingEntryKey TrackingKey { get; set; }
        /// <summary>
        /// TrackedProducts and ProductCodeStrings are not read by Equals or GetHashCode, so entries
        /// that differ only there compare equal.
        /// </summary>
        public List<ProductTrackingEntry> TrackedProducts { get; set; } = new List<ProductTrackingEntry>();
        public List<Guid> ProductCodes { get; set; } = new List<Guid>();
        public List<string> ProductCodeStrings { get; set; } = new List<string>();
        public string Name { get; set; }
        public string PackageFullName { get; set; }
        public string PackageFamilyName { get; set; }
        public string Version { get; set; }
        public string InstallLocation { get; set; }
        public string PackageCacheLocation { get; set; }

        #region Operator Overloads

        public static bool operator ==(UwpApplicationTrackingEntry object1, UwpApplicationTrackingEntry object2)
        {
            return Equals(object1, object2);
        }

        public static bool operator !=(UwpApplicationTrackingEntry object1, UwpApplicationTrackingEntry object2)
        {
            return !Equals(object1, object2);
        }

        #endregion Operator Overloads

        #region Equality Comparison Functions

        public override bool Equals(object other)
        {
            return other is UwpApplicationTrackingEntry && Equals(this, other as UwpApplicationTrackingEntry);
        }

        public bool Equals(UwpApplicationTrackingEntry other)
        {
            return Equals(this, other);
        }

        public static bool Equals(UwpApplicationTrackingEntry object1, UwpApplicationTrackingEntry object2)
        {
            if (ReferenceEquals(object1, object2))
            {
                return true;
            }

            if (ReferenceEquals(object1, null) || ReferenceEquals(object2, null))
            {
                return false;
            }

            // Runtime types must match exactly, so a derived instance never equals a base one.
            if (!object1.GetType().Equals(object2.GetType()))
            {
                return false;
            }

            return MembersAreEquivalent(object1, object2);
        }

        private static bool MembersAreEquivalent(UwpApplicationTrackingEntry object1, UwpApplicationTrackingEntry object2)
        {
            // This check comes first, so entries of different versions return false before the
            // version switch below can throw.
            if (object1.TrackingVersion != object2.TrackingVersion)
            {
                return false;
            }

            // XOR is true when exactly one list is null; two null lists pass and skip the code
            // comparison.
            if (object1.ProductCodes == null ^ object2.ProductCodes == null)
            {
                return false;
            }

            if (object1.ProductCodes != null && object2.ProductCodes != null)
            {
                // Order is ignored and duplicates are not paired. [A, A, B] equals [A, B, B],
                // because the counts match and every code of each appears in the other.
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

            // Reached only when the versions and product codes already match, so the throwing
            // cases fire only for entries that are otherwise comparable.
            switch (object1.TrackingVersion)
            {
                case TrackingVersion.SecureDeployment_v1_0_D:
                case TrackingVersion.SecureDeployment_v1_0_E:
                case TrackingVersion.SecureDeployment_v1_0:
                    throw new ArgumentException("Member comparison not supported for Tracking version: " + object1.TrackingVersion.ToString());

                case TrackingVersion.SecureDeployment_v1_1:
                    // TrackingKey uses TrackingEntryKey equality, the four identity strings
                    // compare case-sensitively with ordinal ==, and the two locations go through
                    // PathComparer.
                    return object1.TrackingKey == object2.TrackingKey
                        && object1.Name == object2.Name
                        && object1.PackageFullName == object2.PackageFullName
                        && object1.PackageFamilyName == object2.PackageFamilyName
                        && object1.Version == object2.Version
                        && PathComparer.IsEqual(object1.InstallLocation, object2.InstallLocation)
                        && PathComparer.IsEqual(object1.PackageCacheLocation, object2.PackageCacheLocation);
            }

            // Covers Unknown and any version not listed in the switch above.
            throw new NotImplementedException("Member comparison not yet implement for Tracking version: " + object1.TrackingVersion.ToString());
        }

        #endregion Equality Comparison Functions

        #region Get Hash Code

        public override int GetHashCode()
        {
            int hash = GetType().GetHashCode();

            if (ProductCodes != null)
            {
                // Distinct keeps duplicates from cancelling each other out under XOR, so [A, A, B]
                // and [A, B, B] both hash as A ^ B, matching how Equals treats them; order never
                // changes the result.
                foreach (var productCode in ProductCodes.Distinct())
                {
                    hash ^= productCode.GetHashCode();
                }
            }

            if (TrackingKey != null)
            {
                hash ^= TrackingKey.GetHashCode();
            }

            if (Name != null)
            {
                // Identity strings are hashed as they are, because Equals compares them
                // case-sensitively.
                hash ^= Name.GetHashCode();
            }

            if (PackageFullName != null)
            {
                hash ^= PackageFullName.GetHashCode();
            }

            if (PackageFamilyName != null)
            {
                hash ^= PackageFamilyName.GetHashCode();
            }

            if (Version != null)
            {
                hash ^= Version.GetHashCode();
            }

            if (InstallLocation != null)
            {
                // Locations are lowercased before hashing, so paths that differ only in case hash
                // alike.
                hash ^= InstallLocation.ToLowerInvariant().GetHashCode();
            }

            if (PackageCacheLocation != null)
            {
                hash ^= PackageCacheLocation.ToLowerInvariant().GetHashCode();
            }

            hash ^= TrackingVersion.GetHashCode();

            return hash;
        }

        #endregion Get Hash Code
    }
}
