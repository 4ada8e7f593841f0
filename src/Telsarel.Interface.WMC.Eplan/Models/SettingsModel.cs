using System;
using System.Collections.Generic;
using Telsarel.Interface.WMC.Application.Models;
using EplanWrapper = Eplan.EplApi.MasterData.MDPartsDatabaseItem;

namespace Telsarel.Interface.WMC.Eplan.Models
{
    internal class SettingsModel : ISettingsModel
    {
        public System.Action ExportSaveAsAction { get; set; }

        public List<IProductGroupSettingItem> GetProductTopGroupSettingItems()
        {
            return new List<IProductGroupSettingItem>
            {
                new ProductTopGroupSettingItem((EplanWrapper.Enums.ProductTopGroup)0),
                new ProductTopGroupSettingItem((EplanWrapper.Enums.ProductTopGroup)1),
                new ProductTopGroupSettingItem((EplanWrapper.Enums.ProductTopGroup)2),
                new ProductTopGroupSettingItem((EplanWrapper.Enums.ProductTopGroup)3),
                new ProductTopGroupSettingItem((EplanWrapper.Enums.ProductTopGroup)4)
            };
        }
        public List<IProductGroupSettingItem> GetProductGroupSettingItems()
        {
            var items = new List<IProductGroupSettingItem>();
            foreach (EplanWrapper.Enums.ProductGroup productGroup
                in EplanWrapper.GetAvailableProductGroups((EplanWrapper.Enums.ProductTopGroup)0))
            {
                items.Add(new ProductGroupSettingItem(productGroup));
            }
            return items;
        }
        public List<IProductGroupSettingItem> GetProductGroupSettingItems(int productTopGroup)
        {
            if (productTopGroup == -1)
            {
                return GetProductGroupSettingItems();
            }
            if (!Enum.IsDefined(typeof(EplanWrapper.Enums.ProductTopGroup), productTopGroup))
            {
                throw new Exception("Unknown Product Top Group id!");
            }

            var items = new List<IProductGroupSettingItem>();
            foreach (EplanWrapper.Enums.ProductGroup productGroup 
                in EplanWrapper.GetAvailableProductGroups((EplanWrapper.Enums.ProductTopGroup)productTopGroup))
            {
                items.Add(new ProductGroupSettingItem(productGroup));
            }
            return items;
        }

        public List<IProductGroupSettingItem> GetProductSubGroupSettingItems(int productGroup)
        {
            if (!Enum.IsDefined(typeof(EplanWrapper.Enums.ProductGroup), productGroup))
            {
                throw new Exception("Unknown Product Group id!");
            }

            var items = new List<IProductGroupSettingItem>();
            foreach (EplanWrapper.Enums.ProductSubGroup productSubGroup 
                in EplanWrapper.GetAvailableProductSubGroups((EplanWrapper.Enums.ProductGroup)productGroup))
            {
                items.Add(new ProductSubGroupSettingItem(productSubGroup));
            }
            return items;
        }
    }
}
