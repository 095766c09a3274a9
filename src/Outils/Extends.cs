using System;
using System.Globalization;

namespace eBorne.Outils
{
    /// <summary>
    /// Conversions between text and numbers as the MG server sends them: '.' is the decimal
    /// point whatever the culture, and text that is no number gives 0.
    /// </summary>
    static class Extends
    {
        public static int ToInt(this string value)
        {
            int result;
            return int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        public static decimal ToDecimal(string value)
        {
            decimal result;
            return decimal.TryParse(value.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        public static string ToStr(decimal value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Padded with zeros to the width, e.g. (7, 2) gives "07".
        /// </summary>
        public static string ToStr(int value, int width)
        {
            return value.ToString(CultureInfo.InvariantCulture).PadLeft(width, '0');
        }

        public static string ToShortDateStr(DateTime date)
        {
            return date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
        }
    }
}
