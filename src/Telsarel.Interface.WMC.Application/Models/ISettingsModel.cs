using System;
using System.Collections.Generic;

namespace Telsarel.Interface.WMC.Application.Models
{
    /// <summary>
    /// Defines the product group (GroupType) item
    /// </summary>
    public interface IProductGroupSettingItem
    {
        /// <summary>
        /// Gets the group type Id.
        /// </summary>
        /// <value>
        /// The group type Id.
        /// </value>
        int ProductGroupId { get; }

        /// <summary>
        /// Gets the name of the group type.
        /// </summary>
        /// <value>
        /// The name of the group type.
        /// </value>
        string Name { get; }

    }

    /// <summary>
    /// Settings user model interface
    /// </summary>
    public interface ISettingsModel
    {
        /// <summary>
        /// Gets the product group setting items which contains the top
        /// level product group types.
        /// </summary>
        /// <returns>Returns the list of the <see cref="IProductGroupSettingItem"/></returns>
        List<IProductGroupSettingItem> GetProductTopGroupSettingItems();

        /// <summary>
        /// Gets all the product group setting items which contains the top and sub level product group types
        /// </summary>
        /// <returns>Returns the list of the <see cref="IProductGroupSettingItem"/></returns>
        List<IProductGroupSettingItem> GetProductGroupSettingItems();

        /// <summary>
        /// Gets the product group setting items for concrete product group identified by productTopGroup selection
        /// </summary>
        /// <returns>Returns the list of the <see cref="IProductGroupSettingItem"/></returns>
        List<IProductGroupSettingItem> GetProductGroupSettingItems(int productTopGroup);

        /// <summary>
        /// Gets the product sub group setting items for concrete product group selection
        /// </summary>
        /// <returns>Returns the list of the <see cref="IProductGroupSettingItem"/></returns>
        List<IProductGroupSettingItem> GetProductSubGroupSettingItems(int productGroup);

        /// <summary>
        /// Gets or sets the export is saved as action.
        /// </summary>
        /// <value>
        /// The action which is called when "Save as" action is performed.
        /// </value>
        Action ExportSaveAsAction { get; set; }

    }
}
