/*
 * Three small adapters wrap one EPLAN parts-database enum value each (a product top group, product
 * group or product sub group) as an IProductGroupSettingItem. Each constructor stores the enum,
 * its integer value and the display name looked up through MDPartsDatabaseItem. Callers can then
 * list and pick items from all three levels through the one shared interface. The properties stay
 * settable after construction, so the three values agree only until one of them is overwritten.
 */
using Eplan.EplApi.MasterData;
using Telsarel.Interface.WMC.Application.Models;

namespace Telsarel.Interface.WMC.Eplan.Models
{
    /// <summary>
    /// Wraps a product group; SettingsModel builds these for the groups available under a chosen
    /// top group.
    /// </summary>
    internal class ProductGroupSettingItem : IProductGroupSettingItem
    {
        public ProductGroupSettingItem(MDPartsDatabaseItem.Enums.ProductGroup productGroup)
        {
            ProductGroup = productGroup;
            // The id is the raw enum number, so it can be cast back to the enum to ask for the sub
            // groups below it.
            ProductGroupId = (int)productGroup;
            Name = MDPartsDatabaseItem.GetProductGroupName(productGroup);
        }

        public MDPartsDatabaseItem.Enums.ProductGroup ProductGroup { get; set; }
        public int ProductGroupId { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Wraps a sub group; ProductGroupId here holds the sub group's own enum number, so ids are
    /// only unique within one level.
    /// </summary>
    internal class ProductSubGroupSettingItem : IProductGroupSettingItem
    {
        public ProductSubGroupSettingItem(MDPartsDatabaseItem.Enums.ProductSubGroup productSubGroup)
        {
            ProductSubGroup = productSubGroup;
            ProductGroupId = (int)productSubGroup;
            Name = MDPartsDatabaseItem.GetProductSubGroupName(productSubGroup);
        }

        public MDPartsDatabaseItem.Enums.ProductSubGroup ProductSubGroup { get; set; }
        public int ProductGroupId { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Wraps a top group; its ProductGroupId is the top group number that SettingsModel accepts to
    /// list that top group's groups.
    /// </summary>
    internal class ProductTopGroupSettingItem : IProductGroupSettingItem
    {
        public ProductTopGroupSettingItem(MDPartsDatabaseItem.Enums.ProductTopGroup productTopGroup)
        {
            ProductTopGroup = productTopGroup;
            ProductGroupId = (int)productTopGroup;
            Name = MDPartsDatabaseItem.GetProductTopGroupName(productTopGroup);
        }

        public MDPartsDatabaseItem.Enums.ProductTopGroup ProductTopGroup { get; set; }
        public int ProductGroupId { get; set; }
        public string Name { get; set; }
    }
}
