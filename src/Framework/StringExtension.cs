/*
 * Small string helpers used to check for blank text, split process output into lines and wrap
 * values in double quotes.
 */
using System.Text.RegularExpressions;

namespace Intel.Deployment.Framework
{
    public static class StringExtension
    {
        public static bool IsBlank(this string str)
        {
            return string.IsNullOrWhiteSpace(str);
        }

        public static string[] SplitLines(this string str)
        {
            // CRLF is tried first, so it counts as a single break.
            return Regex.Split(str, @"\r\n|\r|\n");
        }

        public static string WithQuotes(this string str)
        {
            return "\"" + (str ?? string.Empty) + "\"";
        }
    }
}
