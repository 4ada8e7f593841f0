using EplanWrapper = Eplan.EplApi.MasterData.MDPartsDatabaseItem;
using Telsarel.Interface.WMC.Application.Models;

namespace Telsarel.Interface.WMC.Eplan.Models
{
    internal class ProductGroupSettingItem : IProductGroupSettingItem
    {
        public ProductGroupSettingItem(EplanWrapper.Enums.ProductGroup productGroup)
        {
            ProductGroup = productGroup;
            ProductGroupId = (int)productGroup;
            Name = EplanWrapper.GetProductGroupName(productGroup);
        }

        public EplanWrapper.Enums.ProductGroup ProductGroup { get; set; }
        public int ProductGroupId { get; set; }
        public string Name { get; set; }
    }

    internal class ProductSubGroupSettingItem : IProductGroupSettingItem
    {
        public ProductSubGroupSettingItem(EplanWrapper.Enums.ProductSubGroup productSubGroup)
        {
            ProductSubGroup = productSubGroup;
            ProductGroupId = (int)productSubGroup;
            Name = EplanWrapper.GetProductSubGroupName(productSubGroup);
        }

        public EplanWrapper.Enums.ProductSubGroup ProductSubGroup { get; set; }
        public int ProductGroupId { get; set; }
        public string Name { get; set; }
    }

    internal class ProductTopGroupSettingItem : IProductGroupSettingItem
    {
        public ProductTopGroupSettingItem(EplanWrapper.Enums.ProductTopGroup productTopGroup)
        {
            ProductTopGroup = productTopGroup;
            ProductGroupId = (int)productTopGroup;
            Name = EplanWrapper.GetProductTopGroupName(productTopGroup);
        }

        public EplanWrapper.Enums.ProductTopGroup ProductTopGroup { get; set; }
        public int ProductGroupId { get; set; }
        public string Name { get; set; }
    }
}
