/*
 * Extension methods that read and copy the attributes of a CAEdexEntry. Product types are the
 * values of every attribute named ".productType", and IsProductType tests whether a given value is
 * among them.
 */
using System;
using System.Linq;
using Windmill.DataExchange.CAEdex;

namespace Telsarel.Interface.WMC.Eplan.Models
{
    public static class CAEdexEntryExtension
    {
        private const string ATTRIBUTE_NAMES_PRODUCT_TYPE = ".productType";

        public const string PRODUCT_TYPE_END_BRACKET = "End bracket";
        public const string PRODUCT_TYPE_END_PLATE = "End plate";

        /// <summary>
        /// Yields an empty array when nothing matches; name matching is exact and case-sensitive,
        /// and duplicate values are kept.
        /// </summary>
        public static string[] TryGetProductTypes(this CAEdexEntry self)
        {
            return self.Attributes
                .Where(a => a.name.Equals(ATTRIBUTE_NAMES_PRODUCT_TYPE))
                .Select(a => a.value)
                .ToArray();
        }

        public static bool IsProductType(this CAEdexEntry self, string productType)
        {
            // Default string equality applies, so "end plate" does not match
            // PRODUCT_TYPE_END_PLATE.
            return TryGetProductTypes(self).Contains(productType);
        }

        public static void CopyAttributes(this CAEdexEntry self, CAEdexEntry source)
        {
            // Passes each source attribute's name, value and tokenId to AddAttribute in source
            // order.
            foreach (var a in source.Attributes)
            {
                self.AddAttribute(a.name, a.value, a.tokenId);
            }
        }
    }
}
