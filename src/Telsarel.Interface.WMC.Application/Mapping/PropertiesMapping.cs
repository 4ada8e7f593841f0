using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Telsarel.Interface.WMC.Application.Mapping
{
    /// <summary>
    /// Holds category mappings, keyed either by EPL type or by the generic product group / product
    /// group / subgroup triple. Keys may contain '*' wildcards.
    /// </summary>
    public class PropertiesMapping
    {
        /// <summary>
        /// The function category mapping list
        /// </summary>
        private readonly FunctionCategoryMappingList _functionCategoryMappingList = new FunctionCategoryMappingList();

        /// <summary>
        /// The part category mapping list
        /// </summary>
        private readonly PartCategoryMappingList _partCategoryMappingList = new PartCategoryMappingList();

        /// <summary>
        /// Adds the specified EPL type.
        /// </summary>
        public void Add(string eplType, string wType, CategoryPropertiesMapping mappingProperties)
        {
            _functionCategoryMappingList.Add(eplType, new CategoryMapping(wType, mappingProperties));
        }

        /// <summary>
        /// Adds the specified generic product group.
        /// </summary>
        public void Add(string genericProductGroup, string productGroup, string productSubgroup, string wType, CategoryPropertiesMapping mappingProperties)
        {
            _partCategoryMappingList.Add(genericProductGroup, productGroup, productSubgroup, new CategoryMapping(wType, mappingProperties));
        }

        /// <summary>
        /// Gets the mapping.
        /// </summary>
        /// <param name="eplType">Type of the epl.</param>
        /// <returns></returns>
        public CategoryMapping GetMapping(string eplType)
        {
            // Entries are checked in the order they were added, and the first match wins. Because
            // the lists allow duplicates and overlapping wildcards, registration order decides the
            // result.
            foreach(var funcCategory in _functionCategoryMappingList)
            {
                if (Equals(eplType, funcCategory.Key))
                {
                    return funcCategory.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the mapping.
        /// </summary>
        /// <param name="genericProductGroup">The generic product group.</param>
        /// <param name="productGroup">The product group.</param>
        /// <param name="productSubgroup">The product subgroup.</param>
        /// <returns></returns>
        public CategoryMapping GetMapping(string genericProductGroup, string productGroup, string productSubgroup)
        {
            foreach (var partGroup in _partCategoryMappingList)
            {
                // All three parts must match. Each part is compared with the wildcard-aware Equals
                // below.
                if (Equals(genericProductGroup, partGroup.Key.Item1) && Equals(productGroup, partGroup.Key.Item2) &&
                    Equals(productSubgroup, partGroup.Key.Item3))
                {
                    return partGroup.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Equalses the specified value. Implements also wildcard functonality, where the character * is evaluated as any number of characters.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        private bool Equals(string value, string filter)
        {
            // Calls to Equals with two strings in this class bind here rather than to
            // object.Equals. The filter is the stored key, and the value is the lookup argument.
            // Without '*' the match is exact, ordinal and case-sensitive. A null value is rejected
            // on both paths.
            if (!ContainsWildcard(filter))
            {
                return value.Equals(filter);
            }

            // A new Regex is built on every wildcard comparison.
            Regex rgx = new Regex(ToRegexPattern(filter));
            return rgx.IsMatch(value);
        }

        /// <summary>
        /// Checks whether the filter contains a wildcard
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns>true if the filter contains a wildcard</returns>
        private bool ContainsWildcard(string filter)
        {
            return filter.IndexOf("*", System.StringComparison.Ordinal) != -1;
        }

        private string ToRegexPattern(string filter)
        {
            // Escapes every regex character, then turns each escaped '*' back into ".*". The
            // result is anchored at both ends. For example, "AB*" becomes "^AB.*$", which matches
            // "AB" and "ABC" but not "XAB". '?' and '.' stay literal.
            return string.Format("^{0}$", Regex.Escape(filter).Replace("\\*", ".*"));
        }

        /// <summary>
        /// Gets the count o the mapping dictionary entries.
        /// </summary>
        /// <returns>
        /// The coumt of the mapping dictionary entries.
        /// </returns>
        public int GetMappingsCount()
        {
            // Counts only the part category mappings; function category mappings are not included.
            return _partCategoryMappingList.Count;
        }

        #region Nested Type: PartCategoryMappingList

        /// <summary>
        /// A list rather than a dictionary, so wildcard keys can be matched in order and duplicate
        /// keys are kept.
        /// </summary>
        private class PartCategoryMappingList :
            List<KeyValuePair<System.Tuple<string, string, string>, CategoryMapping>>
        {
            /// <summary>
            /// Adds the specified function type.
            /// </summary>
            public void Add(string genericProductGroup, string productGroup, string productSubgroup, CategoryMapping categoryMapping)
            {
                Add(new KeyValuePair<System.Tuple<string, string, string>, CategoryMapping>(
                        new System.Tuple<string, string, string>(genericProductGroup, productGroup, productSubgroup), categoryMapping));
            }
        }

        #endregion

        #region Nested Type: FunctionCategoryMappingList

        private class FunctionCategoryMappingList : List<KeyValuePair<string, CategoryMapping>>
        {
            /// <summary>
            /// Adds the specified function type.
            /// </summary>
            public void Add(string eplType, CategoryMapping categoryMapping)
            {
                Add(new KeyValuePair<string, CategoryMapping>(eplType, categoryMapping));
            }
        }

        #endregion
    }
}
