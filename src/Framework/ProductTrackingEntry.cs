/*
 * Holds one installed product's tracking record and gives it value equality, so records from
 * separate reads can be matched, deduplicated or used as dictionary and set keys. The == and !=
 * operators, the Equals override and the IEquatable method all lead into the static Equals. That
 * method settles identity and null, then requires the exact same runtime type before
 * MembersAreEquivalent compares the fields. GetHashCode mixes in the same fields and lowercases
 * the three paths, so entries that differ only in path case hash alike.
 */
using System;
using System.Collections.Generic;

namespace Intel.Deployment.Framework
{
    /// <summary>
    /// An installed product the installer recorded. Equality covers the version and the record's
    /// own fields. TrackingKey, LaunchApplications, TrackedDrivers and TrackedUwpApplications take
    /// no part in equality or hashing, so the same record read in another registry view is equal.
    /// </summary>
    public class ProductTrackingEntry : IEquatable<ProductTrackingEntry>
    {
        /// <summary>
        /// Starts as Unknown, so an entry built without a version still compares on that value;
        /// MembersAreEquivalent checks the version before anything else.
        /// </summary>
        public TrackingVersion TrackingVersion { get; set; } = TrackingVersion.Unknown;
        public TrackingEntryKey TrackingKey { get; set; }
        /// <summary>
        /// Each collection starts empty rather than null, so callers can Add to it directly without
        /// a null check.
        /// </summary>
        public List<DriverTrackingEntry> TrackedDrivers { get; set; } = new List<DriverTrackingEntry>();
        public List<UwpApplicationTrackingEntry> TrackedUwpApplications { get; set; } = new List<UwpApplicationTrackingEntry>();
        public Dictionary<string, string> LaunchApplications { get; set; } = new Dictionary<string, string>();
        public Guid UpgradeCode { get; set; }
        public Guid ProductCode { get; set; }
        public Guid PackageCode { get; set; }
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
        public string SetupFrameworkVersion { get; set; }
        public string CustomSetupVersion { get; set; }
        public string InstallFolder { get; set; }
        public string BundleProviderKey { get; set; }
        public string BundleArpPath { get; set; }
        public string MsiArpPath { get; set; }

        #region Operator Overloads

        /// <summary>
        /// Equals(object1, object2) binds to the static ProductTrackingEntry overload below, not
        /// object.Equals, because both arguments have this type. That overload handles null on
        /// either side, so == and != never throw on null.
        /// </summary>
        public static bool operator ==(ProductTrackingEntry object1, ProductTrackingEntry object2)
        {
            return Equals(object1, object2);
        }

        public static bool operator !=(ProductTrackingEntry object1, ProductTrackingEntry object2)
        {
            return !Equals(object1, object2);
        }

        #endregion Operator Overloads

        #region Equality Comparison Functions

        public override bool Equals(object other)
        {
            // A null or non-entry argument fails the is test and returns false before the typed
            // comparison runs.
            return other is ProductTrackingEntry && Equals(this, other as ProductTrackingEntry);
        }

        public bool Equals(ProductTrackingEntry other)
        {
            return Equals(this, other);
        }

        public static bool Equals(ProductTrackingEntry object1, ProductTrackingEntry object2)
        {
            // The same reference, including both sides null, is equal without looking at any
            // field; after the next check exactly one side can be null.
            if (ReferenceEquals(object1, object2))
            {
                return true;
            }

            if (ReferenceEquals(object1, null) || ReferenceEquals(object2, null))
            {
                return false;
            }

            // Requires identical runtime types, so an instance of a derived class never equals a
            // plain ProductTrackingEntry, even with the same fields. GetHashCode starts from
            // GetType for the same reason.
            if (!object1.GetType().Equals(object2.GetType()))
            {
                return false;
            }

            return MembersAreEquivalent(object1, object2);
        }

        private static bool MembersAreEquivalent(ProductTrackingEntry object1, ProductTrackingEntry object2)
        {
            // A different TrackingVersion ends the comparison before any code or string is looked
            // at.
            if (object1.TrackingVersion != object2.TrackingVersion)
            {
                return false;
            }

            // Names, versions and the provider key are compared ordinally, with case. Paths are
            // compared through PathComparer.
            return object1.UpgradeCode == object2.UpgradeCode
                && object1.ProductCode == object2.ProductCode
                && object1.PackageCode == object2.PackageCode
                && object1.ProductName == object2.ProductName
                && object1.ProductVersion == object2.ProductVersion
                && object1.SetupFrameworkVersion == object2.SetupFrameworkVersion
                && object1.CustomSetupVersion == object2.CustomSetupVersion
                && object1.BundleProviderKey == object2.BundleProviderKey
                && PathComparer.IsEqual(object1.InstallFolder, object2.InstallFolder)
                && PathComparer.IsEqual(object1.BundleArpPath, object2.BundleArpPath)
                && PathComparer.IsEqual(object1.MsiArpPath, object2.MsiArpPath);
        }

        #endregion Equality Comparison Functions

        #region Get Hash Code

        public override int GetHashCode()
        {
            // This must stay in step with MembersAreEquivalent.
            int hash = GetType().GetHashCode();

            // The Guids are value types and always contribute; each string below contributes only
            // when non-null, so a null field leaves the hash unchanged.
            hash ^= UpgradeCode.GetHashCode();
            hash ^= ProductCode.GetHashCode();
            hash ^= PackageCode.GetHashCode();

            if (ProductName != null)
            {
                hash ^= ProductName.GetHashCode();
            }

            if (ProductVersion != null)
            {
                hash ^= ProductVersion.GetHashCode();
            }

            if (SetupFrameworkVersion != null)
            {
                hash ^= SetupFrameworkVersion.GetHashCode();
            }

            if (CustomSetupVersion != null)
            {
                hash ^= CustomSetupVersion.GetHashCode();
            }

            if (BundleProviderKey != null)
            {
                hash ^= BundleProviderKey.GetHashCode();
            }

            // Paths are lowercased because they are compared through PathComparer.
            if (InstallFolder != null)
            {
                // Example: the InstallFolder values C:\Product and c:\product both hash as
                // c:\product, and PathComparer treats them as equal, so the two entries share a
                // hash as the tracking tests require.
                hash ^= InstallFolder.ToLowerInvariant().GetHashCode();
            }

            if (BundleArpPath != null)
            {
                hash ^= BundleArpPath.ToLowerInvariant().GetHashCode();
            }

            if (MsiArpPath != null)
            {
                hash ^= MsiArpPath.ToLowerInvariant().GetHashCode();
            }

            hash ^= TrackingVersion.GetHashCode();

            return hash;
        }

        #endregion Get Hash Code
    }
}
