/*
 * Supplies the product top groups, groups and sub groups of the EPLAN parts database as
 * IProductGroupSettingItem lists for a settings view that narrows from top group to group to sub
 * group. The caller passes the integer id of the item chosen at one level to get the items of the
 * next level. Every call builds a new list from MDPartsDatabaseItem. Ids are checked against the
 * enum before they are cast, and unknown ids raise a plain Exception. ExportSaveAsAction is a
 * callback slot that this class only stores.
 */
using System;
using System.Collections.Generic;
using Telsarel.Interface.WMC.Application.Models;
using Eplan.EplApi.MasterData;

namespace Telsarel.Interface.WMC.Eplan.Models
{
    internal class SettingsModel : ISettingsModel
    {
        public System.Action ExportSaveAsAction { get; set; }

        public List<IProductGroupSettingItem> GetProductTopGroupSettingItems()
        {
            // Top groups are the five enum values 0 to 4, cast from integers; any other top group
            // value is never offered here.
            return new List<IProductGroupSettingItem>
            {
                new ProductTopGroupSettingItem((MDPartsDatabaseItem.Enums.ProductTopGroup)0),
                new ProductTopGroupSettingItem((MDPartsDatabaseItem.Enums.ProductTopGroup)1),
                new ProductTopGroupSettingItem((MDPartsDatabaseItem.Enums.ProductTopGroup)2),
                new ProductTopGroupSettingItem((MDPartsDatabaseItem.Enums.ProductTopGroup)3),
                new ProductTopGroupSettingItem((MDPartsDatabaseItem.Enums.ProductTopGroup)4)
            };
        }
        /// <summary>
        /// This overload always lists the groups of top group 0 and also serves as the fallback for
        /// the id -1.
        /// </summary>
        public List<IProductGroupSettingItem> GetProductGroupSettingItems()
        {
            var items = new List<IProductGroupSettingItem>();
            foreach (MDPartsDatabaseItem.Enums.ProductGroup productGroup
                in MDPartsDatabaseItem.GetAvailableProductGroups((MDPartsDatabaseItem.Enums.ProductTopGroup)0))
            {
                items.Add(new ProductGroupSettingItem(productGroup));
            }
            return items;
        }
        public List<IProductGroupSettingItem> GetProductGroupSettingItems(int productTopGroup)
        {
            // -1 means no top group is chosen, so the caller gets the groups of top group 0
            // instead of an error.
            if (productTopGroup == -1)
            {
                return GetProductGroupSettingItems();
            }
            // Enum.IsDefined rejects a number such as 99 that matches no declared member, before
            // it can be cast and passed to the parts database.
            if (!Enum.IsDefined(typeof(MDPartsDatabaseItem.Enums.ProductTopGroup), productTopGroup))
            {
                throw new Exception("Unknown Product Top Group id!");
            }

            var items = new List<IProductGroupSettingItem>();
            foreach (MDPartsDatabaseItem.Enums.ProductGroup productGroup 
                in MDPartsDatabaseItem.GetAvailableProductGroups((MDPartsDatabaseItem.Enums.ProductTopGroup)productTopGroup))
            {
                items.Add(new ProductGroupSettingItem(productGroup));
            }
            return items;
        }

        public List<IProductGroupSettingItem> GetProductSubGroupSettingItems(int productGroup)
        {
            // Group ids have no -1 shortcut, so -1 is rejected here unless the enum declares it.
            if (!Enum.IsDefined(typeof(MDPartsDatabaseItem.Enums.ProductGroup), productGroup))
            {
                throw new Exception("Unknown Product Group id!");
            }

            var items = new List<IProductGroupSettingItem>();
            foreach (MDPartsDatabaseItem.Enums.ProductSubGroup productSubGroup 
                in MDPartsDatabaseItem.GetAvailableProductSubGroups((MDPartsDatabaseItem.Enums.ProductGroup)productGroup))
            {
                items.Add(new ProductSubGroupSettingItem(productSubGroup));
            }
            return items;
        }
    }
}
