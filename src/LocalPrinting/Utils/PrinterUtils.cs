/*
 * String helpers for printer output: padding, accent stripping with character filtering,
 * truncation and numeric checks. Accented letters are decomposed and their marks dropped before
 * filtering, so "é" survives as "e" instead of being removed. Blank input is mostly returned
 * unchanged.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;

namespace LocalPrinting.Utils
{
    public static class PrinterUtils
    {

        public static String LeftPadding(this String text, int length, char padd)
        {
            return text.PadLeft(length, padd);
        }

        public static String RightPadding(String text, int length, char padd)
        {
            return text.PadRight(length, padd);
        }

        /// <summary>
        /// Builds a composite format such as "{0,5}", or "{0,-5}" for right padding, then turns
        /// every space into padd, including spaces inside text. For example, "A B", 5, "0", left
        /// gives "  A B" and then "00A0B". Text longer than length is returned unpadded.
        /// </summary>
        public static String AddPadding(String text, int length, String padd, bool left)
        {
            if (text == null || padd == null)
                return text;
            String leftOrReight = "{0,";
            if (!left)
                leftOrReight = "{0,-";

            String padded = String.Format(leftOrReight + length + "}", text);
            return padded.Replace(" ", padd);
        }

        public static String GetOnlyAlphanumeric(String value)
        {

            if (value == null || value.Trim().Length == 0)
                return value;

            String normalizedString = value.Normalize(NormalizationForm.FormD);

            var result = new String(
                normalizedString.Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    .ToArray());
            return Regex.Replace(result, "[^a-zA-Z0-9]", string.Empty);
        }
        /// <summary>
        /// In the class, " -." is a range from space to period. Besides letters and digits it keeps
        /// the space and !"#$%&amp;'()*+,-. but drops others such as "/", so "José / C.A." becomes
        /// "Jose  C.A.".
        /// </summary>
        public static String GetOnlyValueAndName(this String value)
        {
            if (value == null || value.Trim().Length == 0)
                return value;

            String normalizedString = value.Normalize(NormalizationForm.FormD);

            var result = new String(
                normalizedString.Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    .ToArray());
            return Regex.Replace(result, "[^a-zA-Z0-9 -.]", string.Empty);
        }

        /// <summary>
        /// Keeps the first length characters, so ("ABCDE", 3) gives "ABC", and shorter text is
        /// returned whole. A negative length makes Substring throw ArgumentOutOfRangeException.
        /// </summary>
        public static String CutString(this String text, int length)
        {
            if (text == null)
                return text;
            int newLength = (text.Length >= length) ? length : text.Length;
            return text.Substring(0, newLength);
        }

        /// <summary>
        /// Accepts an optional sign followed by digits, or by a decimal with digits after the
        /// point, on trimmed input. "-.5" and "+12" pass, while "5." and "1,000" do not.
        /// </summary>
        public static Boolean IsNumeric(String value)
        {
            if (value == null || value.Trim().Length == 0)
                return false;

            Regex re = new Regex(@"^[+-]?(\d+|\d*\.\d+)$");
            MatchCollection ms = re.Matches(value.Trim());
            Boolean numeric = false;
            if (ms.Count > 0)
            {
                numeric = true;
            }

            return numeric;
        }
        /// <summary>
        /// Keeps only digits, so "COM3" gives "3", and blank input is returned as it is.
        /// </summary>
        public static String GetNumericOnly(String value)
        {
            if (value == null || value.Trim().Length == 0)
                return value;
            return Regex.Replace(value, "[^0-9]", string.Empty);
        }

        public static bool IsEmpty(string value)
        {
            return value == null || value.Trim().Length == 0;
        }
    }
}
