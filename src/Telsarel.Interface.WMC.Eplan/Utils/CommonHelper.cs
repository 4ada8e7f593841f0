/*
 * Parses decimal text whether it uses a dot or a comma, and returns 0 when parsing fails.
 */
using System;
using System.Globalization;

namespace Telsarel.Interface.WMC.Eplan.Utils
{
    internal class CommonHelper
    {
        private static readonly string DecimalSeparator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;

        /// <summary>
        /// convert string to double
        /// </summary>
        /// <returns>converted double</returns>
        public static double StringToDouble(string sValue)
        {
            // Both separators become the current culture's separator, so "2.5" and "2,5" parse
            // alike. "1.000,5" ends up with two separators and yields 0.
            sValue = sValue.Replace(".", DecimalSeparator);
            sValue = sValue.Replace(",", DecimalSeparator);
            try
            {
                return double.Parse(sValue);
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
