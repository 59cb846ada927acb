/*
 * Identifies one tracked registry value by its tracking version, registry view, hive, key path,
 * value name and value data, and gives it value equality so keys can be compared or used in hashed
 * collections. FullKeyPath puts the hive name chosen from Root in front of Key. The == and !=
 * operators and both Equals overloads route through one static Equals, so each way of comparing
 * gives the same answer.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Microsoft.Deployment.WindowsInstaller;

namespace Intel.Deployment.Framework
{
    public class TrackingEntryKey : IEquatable<TrackingEntryKey>
    {
        public TrackingVersion TrackingVersion { get; set; } = TrackingVersion.Unknown;
        public RegistryView View { get; set; }
        public RegistryRoot Root { get; set; }
        public string Key { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }

        public string FullKeyPath
        {
            get { return GetFullKeyPath(); }
        }

        /// <summary>
        /// Maps Root to its hive name and joins Key under it; for example, Root LocalMachine with
        /// Key SOFTWARE\Foo yields HKEY_LOCAL_MACHINE\SOFTWARE\Foo.
        /// </summary>
        private string GetFullKeyPath()
        {
            string rootKey;

            switch (Root)
            {
                case RegistryRoot.ClassesRoot:
                    rootKey = "HKEY_CLASSES_ROOT";
                    break;

                case RegistryRoot.CurrentUser:
                    rootKey = "HKEY_CURRENT_USER";
                    break;

                case RegistryRoot.LocalMachine:
                    rootKey = "HKEY_LOCAL_MACHINE";
                    break;

                case RegistryRoot.Users:
                    rootKey = "HKEY_USERS";
                    break;

                // Any other RegistryRoot value makes FullKeyPath throw NotSupportedException
                // instead of returning a partial path.
                default:
                    throw new NotSupportedException(string.Format("Registry keys from the {0} system key are not supported.", Root));
            }

            return Path.Combine(rootKey, Key);
        }

        #region Operator Overloads

        /// <summary>
        /// Delegates to the static Equals, so comparing against null with == never dereferences
        /// either operand.
        /// </summary>
        public static bool operator ==(TrackingEntryKey object1, TrackingEntryKey object2)
        {
            return Equals(object1, object2);
        }

        public static bool operator !=(TrackingEntryKey object1, TrackingEntryKey object2)
        {
            return !Equals(object1, object2);
        }

        #endregion Operator Overloads

        #region Equality Comparison Functions

        public override bool Equals(object other)
        {
            // Overload resolution picks the static Equals(TrackingEntryKey, TrackingEntryKey)
            // here, because both arguments are typed TrackingEntryKey.
            return other is TrackingEntryKey && Equals(this, other as TrackingEntryKey);
        }

        public bool Equals(TrackingEntryKey other)
        {
            return Equals(this, other);
        }

        public static bool Equals(TrackingEntryKey object1, TrackingEntryKey object2)
        {
            if (ReferenceEquals(object1, object2))
            {
                return true;
            }

            if (ReferenceEquals(object1, null) || ReferenceEquals(object2, null))
            {
                return false;
            }

            // Runtime types must match exactly, so an instance of a derived class never equals a
            // plain TrackingEntryKey, even with identical members.
            if (!object1.GetType().Equals(object2.GetType()))
            {
                return false;
            }

            return MembersAreEquivalent(object1, object2);
        }

        private static bool MembersAreEquivalent(TrackingEntryKey object1, TrackingEntryKey object2)
        {
            // Enum members must match exactly, Key goes through PathComparer, and Name and Value
            // ignore case under ordinal comparison, so Name "Run" equals "RUN".
            return object1.TrackingVersion == object2.TrackingVersion
                && object1.View == object2.View
                && object1.Root == object2.Root
                && PathComparer.IsEqual(object1.Key, object2.Key)
                && string.Equals(object1.Name, object2.Name, StringComparison.OrdinalIgnoreCase)
                && string.Equals(object1.Value, object2.Value, StringComparison.OrdinalIgnoreCase);
        }

        #endregion Equality Comparison Functions

        #region Get Hash Code

        /// <summary>
        /// Key, Name and Value are lowercased before hashing, so strings that differ only in case
        /// give the same hash; parts are combined with XOR, so their order does not matter.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = GetType().GetHashCode();

            if (Key != null)
            {
                hash ^= Key.ToLowerInvariant().GetHashCode();
            }

            if (Name != null)
            {
                hash ^= Name.ToLowerInvariant().GetHashCode();
            }

            if (Value != null)
            {
                hash ^= Value.ToLowerInvariant().GetHashCode();
            }

            hash ^= TrackingVersion.GetHashCode();
            hash ^= View.GetHashCode();
            hash ^= Root.GetHashCode();

            return hash;
        }

        #endregion Get Hash Code
    }
}
