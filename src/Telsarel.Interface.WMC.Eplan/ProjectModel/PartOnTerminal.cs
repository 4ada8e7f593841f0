/*
 * Builds an exportable part from an EPLAN article reference. It reads the id, the reference
 * position and the main-part flag. It then looks up an extended terminal-part mapping by category,
 * manufacturer and article number. For each mapped property whose value reads as non-null, it
 * keeps a property under the mapping's EPLAN name and export name. Lookups and updates later match
 * either name and act on the first match only.
 */
using System.Collections.Generic;
using Telsarel.Interface.WMC.Eplan.Utils;
using Telsarel.Interface.WMC.Notifier;
using System.Linq;
using System.Collections.ObjectModel;
using RailConfiguratorInterface.Model.Interfaces;
using Eplan.EplApi.DataModel;
using IProperty = RailConfiguratorInterface.Model.Interfaces.IProperty;
using System;
using Telsarel.Interface.WMC.Localization;
using Telsarel.Interface.WMC.GUI;
using Telsarel.Interface.WMC.Eplan.ProjectModel;
using Telsarel.Interface.WMC.Application.Mapping;

namespace Telsarel.Interface.WMC.Eplan.ProjectModel
{
    class PartOnTerminal : IPart
    {
        public string PartId { get; }
        public int PartOrder { get; }
        public bool IsMainPart { get; }

        private readonly List<Property> _properties = new List<Property>();

        public PartOnTerminal(ArticleReference articleReference)
        {
            PartId = P8Utils.GetObjectId(articleReference);
            PartOrder = articleReference.ReferencePos;
            // The flag is true only when the property text is exactly "0". Any other text,
            // including an empty one, gives false.
            IsMainPart = P8Utils.GetProperty(articleReference, global::Eplan.EplApi.DataModel.Properties.ArticleReference.ART_MainPart).Equals("0");

            var categoryName = P8Utils.GetProperty(articleReference, global::Eplan.EplApi.DataModel.Properties.ArticleReference.ART_ARTCATEGORY);
            var manufacturerId = P8Utils.GetProperty(articleReference, global::Eplan.EplApi.DataModel.Properties.ArticleReference.CPM_MNFNAME);
            var articleNumber = P8Utils.GetProperty(articleReference, global::Eplan.EplApi.DataModel.Properties.ArticleReference.CPM_IDENTIFIER);

            // If no mapping exists for the category, manufacturer and article combination, the
            // part gets no properties and IsSthToExport returns false.
            var mulitPartMapping = DataMapping.Instance().GetExtendedTerminalPartMapping(categoryName, manufacturerId, articleNumber);
            if (mulitPartMapping != null)
            {
                foreach (var mappingEntry in mulitPartMapping.Properties)
                {

                    string value = EplPropertiesReader.GetProperty(mappingEntry.Key, articleReference);
                    // Null values are skipped, but empty strings are still stored.
                    if(value != null)
                    {
                        _properties.Add(new Property(mappingEntry.Key.MappingPropertyName, mappingEntry.Value, value));
                    }
                }
            }

        }

        /// <summary>
        /// True once at least one mapped property value was read in the constructor.
        /// </summary>
        public bool IsSthToExport()
        {
            return _properties.Any();
        }
        public ReadOnlyCollection<IProperty> Properties => new ReadOnlyCollection<IProperty>(_properties.Cast<IProperty>().ToList());

        public void UpdatePropertyValue(string propertyName, string newValue)
        {
            // If no property matches either name, nothing happens and no error is raised.
            _properties.FirstOrDefault(x => x.EplName == propertyName || x.Name == propertyName)?.UpdateValue(newValue);
        }

        /// <summary>
        /// Returns null when no property matches.
        /// </summary>
        public string GetPropertyValueAsString(string propertyName) => _properties.FirstOrDefault(x => x.EplName == propertyName || x.Name == propertyName)?.Value.ToString();
    }

}
