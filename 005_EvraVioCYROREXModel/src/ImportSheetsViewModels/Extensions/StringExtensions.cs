/*
 * Adds comparison-aware string helpers and a letter-to-number conversion used when parsing
 * spreadsheet cell references.
 */
using System;

namespace EvraVio.CYROREX.Model.ImportSheetsViewModels.Extensions
{
    public static class StringExtensions
    {
        public static bool Contains(this string source, string toCheck, StringComparison comp)
        {
            // Returns false for a null source instead of throwing.
            return source != null && source.IndexOf(toCheck, comp) >= 0;
        }
        
        // https://stackoverflow.com/a/244938/8766845 and also Autodesk univ example
        public static string Replace(this string source, string find, string replace, bool caseSens)
        {
            if (caseSens)
                return source.Replace(find, replace);

            // The search text is regex-escaped and each $ in the replacement is doubled, so both
            // are matched and inserted literally; for example, a replacement of $1 becomes $$1 and
            // is written out as $1.
            return System.Text.RegularExpressions.Regex.Replace(source, System.Text.RegularExpressions.Regex.Escape(find), replace.Replace("$", "$$"),
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }
        
        public static int LetterToNumber(this char letter)
        {
            // Upper-cases the letter, then subtracts 64 from its character code, so 'A' or 'a'
            // gives 1 and 'Z' gives 26.
            return char.ToUpper(letter) - 64;
        }
    }
}
