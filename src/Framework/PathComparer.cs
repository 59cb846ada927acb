/*
 * Compares strings ordinally while ignoring case, for use as paths in hashed collections.
 * GetHashCode follows the same rule, so keys that differ only in case match.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Intel.Deployment.Framework
{
    public class PathComparer : IEqualityComparer<string>
    {
        public static bool IsEqual(string x, string y)
        {
            // Two references to the same string, or two nulls, are equal; a single null is
            // unequal.
            if (x == y) return true;
            if (x == null || y == null) return false;
            return x.Equals(y, System.StringComparison.OrdinalIgnoreCase);
        }

        public bool Equals(string x, string y)
        {
            if (x == y) return true;
            if (x == null || y == null) return false;
            return IsEqual(x, y);
        }

        public int GetHashCode(string obj)
        {
            return System.StringComparer.OrdinalIgnoreCase.GetHashCode(obj);
        }
    }
}
