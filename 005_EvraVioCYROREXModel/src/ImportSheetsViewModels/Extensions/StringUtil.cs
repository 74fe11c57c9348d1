/*
 * String tests used when reading spreadsheet input.
 */
using System.Linq;

namespace EvraVio.CYROREX.Model.ImportSheetsViewModels.Extensions
{
    public static class StringUtil
    {
        /**
         * Method that checks if any given string is found in string
         */
        public static bool ContainsAny(this string @this, params string[] values)
        {
            // Stops at the first value found; an empty values array returns false.
            foreach (string value in values)
            {
                if (@this.IndexOf(value) != -1)
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// True only for a non-empty string made wholly of digits, so "12" passes but "", "-1" and
        /// "1.5" do not.
        /// </summary>
        public static bool IsNumeric(this string @this)
        {
            var isNumeric = false;
            if (string.IsNullOrEmpty(@this))
                return isNumeric;

            if (@this.All(char.IsDigit))
                isNumeric = true;

            return isNumeric;
        }
    }
}
