/*
 * Orders strings so that integers compare by numeric value and come before every non-numeric
 * string. Non-numeric strings compare case-insensitively with the invariant culture.
 */
using System;
using System.Collections.Generic;

namespace Telsarel.Interface.WMC.Eplan.Utils
{
    /// <summary>
    /// A wrapper for using the string.Compare function in a sorting algorithm.
    /// </summary>
    public class SemiNumericComparer : IComparer<string>
    {
        public int Compare(string s1, string s2)
        {
            const int S1_GREATER_THAN_S2 = 1;
            const int S1_LESS_THAN_S2 = -1;
            const int S1_EQUALS_S2 = 0;

            bool isS1Numeric = IsNumeric(s1);
            bool isS2Numeric = IsNumeric(s2);

            // Numeric value, not text, decides here: "9" sorts before "10", and "007" equals "7".
            if (isS1Numeric && isS2Numeric)
            {
                var i1 = Convert.ToInt32(s1);
                var i2 = Convert.ToInt32(s2);

                if (i1 > i2)
                {
                    return S1_GREATER_THAN_S2;
                }

                if (i1 < i2)
                {
                    return S1_LESS_THAN_S2;
                }

                return S1_EQUALS_S2;
            }

            // Only s1 parses as an integer, so it sorts first.
            if (isS1Numeric)
            {
                return S1_LESS_THAN_S2;
            }

            if (isS2Numeric)
            {
                return S1_GREATER_THAN_S2;
            }

            return string.Compare(s1, s2, true, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static bool IsNumeric(string value)
        {
            // Parsing uses the current culture and the int range, so "3000000000" or "1.5" count
            // as non-numeric and fall through to the string comparison.
            return int.TryParse(value, out _);
        }
    }
}
