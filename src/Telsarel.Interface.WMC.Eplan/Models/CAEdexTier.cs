using System.Collections.Generic;
using System.Linq;

namespace Telsarel.Interface.WMC.Eplan.Models
{
    /// <summary>
    /// CAEdex layer model.
    /// </summary>
    public class CAEdexTier
    {
        /// <summary>
        /// Name of the tier
        /// </summary>
        public string Tier { get; set; }

        /// <summary>
        /// List of token ids belonging to the specific tier.
        /// </summary>
        public List<string> TokenIds { get; set; }

        /// <summary>
        /// Name of the tier (not the ID)
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Get a list of tiers found in the entry.
        /// </summary>
        /// <param name="entry">CAEdex entry which should be searched for available tiers.</param>
        /// <returns>List of tiers with their token ids.</returns>
        public static List<CAEdexTier> GetTiers(Windmill.DataExchange.CAEdex.CAEdexEntry entry)
        {
            // Only Tier and TokenIds are filled here; Name stays null.
            List<CAEdexTier> CAEdexTiers = new List<CAEdexTier>();

            var attributeTreeLevelAttr = entry.Attributes.Where(a => a.name == Windmill.DataExchange.CAEdex.AttributeNames.Tier); // Attributes with "Tag" (Tree level) are used for grouping
            foreach (var attribute in attributeTreeLevelAttr)
            {
                // Check if the tier is already present
                var tier = CAEdexTiers.FirstOrDefault(t => t.Tier == attribute.value);
                // Tiers keep first-seen order, and a repeated value appends its token id to the
                // existing tier; e.g. the values X, Y, X give two tiers, with X holding two token
                // ids.
                if (tier == null)
                {
                    tier = new CAEdexTier() { Tier = attribute.value, TokenIds = new List<string> { attribute.tokenId } };
                    CAEdexTiers.Add(tier);
                }
                else
                {
                    tier.TokenIds.Add(attribute.tokenId);
                }
            }

            return CAEdexTiers;
        }
    }
}
