using System.Collections.Generic;
using System.Text.RegularExpressions;
namespace Ixvotor.Core.Common
{
    public static class RegexHelper
    {
        /// <summary>
        /// get List of String between 'startstr' and 'endstr'
        /// </summary>      
        /// <param name="source">source string</param>
        /// <param name="startstr">head tag</param>
        /// <param name="endstr">end tag</param>
        public static IList<string> GetItemsBetween(string source, string startstr, string endstr)
        {
            List<string> matchvalue = new List<string>();
            // startstr and endstr are inserted as regex patterns, not literals, so characters such
            // as '(' or '.' have regex meaning. The lazy body returns the shortest text up to the
            // next end marker, and lookarounds leave the markers themselves out of the results.
            Regex rg = new Regex("(?<=(" + startstr + "))[.\\s\\S]*?(?=(" + endstr + "))", RegexOptions.Multiline | RegexOptions.Singleline);
            // A null source throws. No matches gives an empty list.
            var matches = rg.Matches(source);
            foreach (Match match in matches)
            {
                matchvalue.Add(match.Value);
            }
            return matchvalue;
        }

        /// <summary>
        /// get String between 'startstr' and 'endstr'
        /// </summary>      
        /// <param name="source">source string</param>
        /// <param name="startstr">head tag</param>
        /// <param name="endstr">end tag</param>
        public static string GetItemBetween(string source, string startstr, string endstr)
        {
            // This is the same pattern as GetItemsBetween, but only the first match is taken. It
            // returns the empty string when nothing matches.
            Regex rg = new Regex("(?<=(" + startstr + "))[.\\s\\S]*?(?=(" + endstr + "))", RegexOptions.Multiline | RegexOptions.Singleline);
            var match = rg.Match(source);
            return match.Value;
        }

    }
}
