using System.Text;

namespace EvraVio.CYROREX.UI.ViewModel.Helpers
{
    public static class Utils
    {
        /// <summary>
        /// Steps the trailing number or trailing letters of a string by one, keeping leading zeros
        /// and letter case: "A101" gives "A102", "A099" gives "A100", "A-9" gives "A-10",
        /// "B" gives "C" and "AZ" gives "BA". A string ending in neither gets "1" appended.
        /// </summary>
        public static string IncrementAlphanumString(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return "1";
            }

            var last = value[value.Length - 1];
            if (char.IsDigit(last))
            {
                return IncrementRun(value, char.IsDigit, '0', '9', '1');
            }

            if (last >= 'a' && last <= 'z')
            {
                return IncrementRun(value, c => c >= 'a' && c <= 'z', 'a', 'z', 'a');
            }

            if (last >= 'A' && last <= 'Z')
            {
                return IncrementRun(value, c => c >= 'A' && c <= 'Z', 'A', 'Z', 'A');
            }

            return value + "1";
        }

        private static string IncrementRun(string value, System.Func<char, bool> inRun, char first, char lastOfRange, char prefixOnCarry)
        {
            var chars = new StringBuilder(value);
            var i = chars.Length - 1;

            while (i >= 0 && inRun(chars[i]))
            {
                if (chars[i] != lastOfRange)
                {
                    chars[i] = (char)(chars[i] + 1);
                    return chars.ToString();
                }

                chars[i] = first;
                i--;
            }

            chars.Insert(i + 1, prefixOnCarry);
            return chars.ToString();
        }
    }
}
