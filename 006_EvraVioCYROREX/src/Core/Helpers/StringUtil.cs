/*
 * String helpers for incrementing labels, spacing and capitalising text, and simple character
 * tests. IncrementAlphanumString splits a label into a prefix, a trailing run of digits or
 * letters, and a suffix of trailing non-alphanumerics. It then bumps only that run: digits
 * numerically with their width kept, letters through IncrementStringOfCapitalLetters as a base-26
 * counter. The other methods are independent and share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace EvraVio.CYROREX.Core.Helpers
{
    public static class StringUtil
    {
        public static string IncrementAlphanumString(this string stringToIncriment)
        {
            // Null or empty input yields an empty string rather than an error.
            if (string.IsNullOrEmpty(stringToIncriment))
            {
                return "";
            }

            string prefixChars = "";
            string suffixChars = "";
            string numericPart = stringToIncriment;
            // The last character picks the mode: a digit means a numeric increment, and any
            // letter, lowercase too despite the flag's name, means an alphabetic one.
            bool isStringNumeric = char.IsDigit(stringToIncriment.Last());
            bool isStringCapitalLetters = char.IsLetter(stringToIncriment.Last());

            // When the string ends in neither, trailing non-alphanumerics are split off as the
            // suffix and the mode is re-read from the new last character, so "A1)" keeps ")" and
            // works on "A1".
            if (!isStringNumeric && !isStringCapitalLetters)
            {
                for (int i = stringToIncriment.Length - 1; i >= 0; i--)
                {
                    if (char.IsDigit(stringToIncriment[i]) || char.IsLetter(stringToIncriment[i]))
                    {
                        suffixChars = stringToIncriment.Substring(i + 1);
                        stringToIncriment = stringToIncriment.Substring(0, i + 1);
                        isStringNumeric = char.IsDigit(stringToIncriment.Last());
                        isStringCapitalLetters = char.IsLetter(stringToIncriment.Last());
                        break;
                    }
                }

                // The suffix stays empty only when the scan found no letter or digit at all.
                if (suffixChars.Length == 0)
                {
                    throw new ArgumentException("Given string contains no alphanumeric charecters, and therefore cannot be incrimented", "stringToIncriment");
                }
            }

            // Scans backwards for the first character outside the chosen class. Everything after
            // it is the part to increment, and everything up to it is the prefix; "Room12" gives
            // prefix "Room" and part "12". If the whole string is in the class, the prefix stays
            // empty.
            for (int i = stringToIncriment.Length - 1; i >= 0; i--)
            {
                if ((isStringNumeric && !char.IsDigit(stringToIncriment[i])) || (isStringCapitalLetters && !char.IsLetter(stringToIncriment[i])))
                {
                    numericPart = stringToIncriment.Substring(i + 1);
                    prefixChars = stringToIncriment.Substring(0, i + 1);
                    break;
                }
                else if (i == 0)
                {
                    numericPart = stringToIncriment;
                }
            }
            string incrimentedNumericPart;
            if (isStringNumeric)
            {
                incrimentedNumericPart = (int.Parse(numericPart) + 1).ToString();

                // Leading zeros lost in the parse are restored to the original width, so "007"
                // becomes "8" and then "008". "99" grows to "100" and needs no padding.
                if (incrimentedNumericPart.Length < numericPart.Length)
                {
                    var prependZeroCount = numericPart.Length - incrimentedNumericPart.Length;
                    for (int i = 0; i < prependZeroCount; i++)
                    {
                        incrimentedNumericPart = "0" + incrimentedNumericPart;
                    }
                }
            }
            else
            {
                // Letters are uppercased for the counter and lowercased afterwards if the last
                // original letter was lowercase, so "ab" gives "ac".
                var isOriginalStringLowerCase = char.IsLower(numericPart.Last());
                incrimentedNumericPart = IncrementStringOfCapitalLetters(numericPart.ToUpper());
                if (isOriginalStringLowerCase)
                {
                    incrimentedNumericPart = incrimentedNumericPart.ToLower();
                }
            }

            return prefixChars + incrimentedNumericPart + suffixChars;
        }

        public static bool DoesStringHaveAnyAlphanumChars(string stringToCheck)
        {
            foreach (char c in stringToCheck)
            {
                // Only ASCII letters and digits count here, unlike the char.IsLetter and
                // char.IsDigit checks used when incrementing.
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9'))
                {
                    return true;
                }
            }
            return false;
        }

        public static string IncrementStringOfCapitalLetters(string stringOfCapitalLettersToIncriment)
        {
            foreach (char c in stringOfCapitalLettersToIncriment)
            {
                if (!(char.IsLetter(c) && char.IsUpper(c)))
                {
                    throw new ArgumentException("Input must be string consisting of only capital letters A-Z", "stringOfCapitalLettersToIncriment");
                }
            }

            // A last letter other than Z simply moves to the next character code, so "AB" becomes
            // "AC".
            if (stringOfCapitalLettersToIncriment.Last() != 'Z')
            {
                var incrementedChar = Convert.ToChar(Convert.ToUInt16(stringOfCapitalLettersToIncriment.Last()) + 1);
                return stringOfCapitalLettersToIncriment.Remove(stringOfCapitalLettersToIncriment.Length - 1) + incrementedChar.ToString();
            }

            var charList = new List<char>();

            foreach(char c in stringOfCapitalLettersToIncriment)
            {
                charList.Add(c);
            }

            // Otherwise the carry runs from the right: each Z becomes A and the first non-Z to its
            // left is bumped. If every letter was Z, an A is prepended, so "AZ" gives "BA" and
            // "ZZ" gives "AAA".
            for (int i = charList.Count - 1; i >= 0; i--)
            {
                if (charList[i] != 'Z')
                {
                    charList[i]++;
                    break;
                }
                else
                {
                    charList[i] = 'A';
                    if (i == 0)
                    {
                        charList.Insert(0, 'A');
                    }
                }
            }

            string incrementedString = "";
            foreach (char c in charList)
            {
                incrementedString += c.ToString();
            }
            return incrementedString;
        }

        public static string StringBuilderChars(IEnumerable<char> charSequence)
        {
            var strBuilder = new StringBuilder();
            foreach (var c in charSequence)
            {
                strBuilder.Append(c);
            }
            return strBuilder.ToString();
        }

        public static string DoubleLineBreak()
        {
            var s = new StringBuilder();
            s.Append(Environment.NewLine);
            s.Append(Environment.NewLine);
            return s.ToString();
        }

        public static string AddSpacesToSentence(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return "";
            // A space goes before each uppercase letter not already preceded by a space, so
            // "WallType" becomes "Wall Type". The first character is copied as is, and twice the
            // input length bounds the output.
            StringBuilder newText = new StringBuilder(text.Length * 2);
            newText.Append(text[0]);
            for (int i = 1; i < text.Length; i++)
            {
                if (char.IsUpper(text[i]) && text[i - 1] != ' ')
                    newText.Append(' ');
                newText.Append(text[i]);
            }
            return newText.ToString();
        }

        /// <summary>
        /// Only the first character is uppercased; the rest of the string is kept unchanged.
        /// </summary>
        public static string FirstCharToUpper(this string input) =>
    input switch
    {
        null => throw new ArgumentNullException(nameof(input)),
        "" => throw new ArgumentException($"{nameof(input)} cannot be empty", nameof(input)),
        _ => input[0].ToString().ToUpper() + input.Substring(1)
    };

        public static bool ContainsAny(this string @this, params string[] values)
        {
            // Returns true on the first value found anywhere in the string, and an empty values
            // array yields false.
            foreach (string v in values)
                if (@this.IndexOf(v) != -1)
                    return true;

            return false;
        }

        public static bool IsNumeric(this string @this)
        {
            // Null or empty gives false. A sign or decimal point also makes it false, while
            // char.IsDigit accepts any Unicode decimal digit.
            return !String.IsNullOrEmpty(@this) && @this.All(Char.IsDigit);
        }
    }
}
