using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Galvitec.EplAddin.RailConfiguratorInterface.Utils
{
    public class SemiNumericComparer : IComparer<string>
    {
        #region IComparer<string> Members
        /// <summary>
        /// Compares two parts of an order designation:
        /// 1. If both strings are numbers, just the integer differences are compared (23 < 115)
        /// 2. If a number is compared to a string, the number is always smaller (1A > 110)
        /// 3. If both strings are no numbers, they are compared case-insensitively using the invariant culture.
        /// </summary>
        /// <param name="s1"></param>
        /// <param name="s2"></param>
        /// <returns></returns>
        public int Compare(string s1, string s2)
        {
            // Values outside the int range fail TryParse and sort as text after all numbers.
            bool isNumeric1 = IsNumeric(s1);
            bool isNumeric2 = IsNumeric(s2);

            if (isNumeric1 && isNumeric2)
            {
                // Conversion uses the current culture like TryParse, so any value that passed
                // IsNumeric converts here; "007" and "7" compare equal.
                int a = Convert.ToInt32(s1);
                int b = Convert.ToInt32(s2);

                // Explicit comparison instead of a - b, which could overflow for large values of
                // opposite sign.
                if (a > b)
                {
                    return 1;
                }
                else if (a < b)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }                
            }
            if (isNumeric1)
            {
                return -1;
            }
            else if (isNumeric2)
            {
                return 1;
            }
            else
            {
                return String.Compare(s1, s2, true, CultureInfo.InvariantCulture);
            }
        }
        #endregion

        private static bool IsNumeric(string value)
        {
            int i;

            // Accepts a sign and surrounding white space; null yields false.
            return int.TryParse(value, out i);
        }        
    }
}
