/*
 * Turns one EPLAN article reference into an exportable part. Its article number, manufacturer name
 * and part number select a terminal part mapping, and each mapped property with a non-null value
 * is stored. Callers use IsSthToExport to drop parts with no values, and may later overwrite a
 * stored value by name.
 */
using RailConfiguratorInterface.Model.Interfaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telsarel.Interface.WMC.Eplan.Utils;
using Telsarel.Interface.WMC.Application.Mapping;


namespace Telsarel.Interface.WMC.Eplan.ProjectModel
{
    using Eplan = global::Eplan.EplApi.DataModel;

    internal class Part : IPart
    {
        private readonly List<Property> _properties = new List<Property>();

        public Part(Eplan.ArticleReference articleReference)
        {
            var articleNumber = P8Utils.GetProperty(articleReference, Eplan.Properties.ArticleReference.ARTICLE_REF_ARTICLE_NO);
            var manufacturerName = P8Utils.GetProperty(articleReference, Eplan.Properties.ArticleReference.ARTICLE_REF_MANUFACTURER_NAME);
            var partNumber = P8Utils.GetProperty(articleReference, Eplan.Properties.ArticleReference.ARTICLE_REF_PART_NO);

            // A null mapping leaves the part with no properties, which makes IsSthToExport return
            // false.
            var mapping = DataMapping.Instance().GetTerminalPartMapping(articleNumber, manufacturerName, partNumber);
            if (mapping != null)
            {
                foreach (var p in mapping.Properties)
                {
                    // Entries whose value reads as null are left out, so a part can hold fewer
                    // properties than its mapping lists.
                    var value = EplPropertiesReader.GetProperty(p.Key, articleReference);
                    if (value != null)
                    {
                        _properties.Add(new Property(p.Key.MappingPropertyName, p.Value, value));
                    }
                }
            }
        }

        /// <summary>
        /// Works like the single-argument constructor, except for the flag. When
        /// withSortingOfPartOnTerminalStrip is true, the looked-up mapping is passed to
        /// AddAdditionalPartPropertiesMapping before its properties are iterated.
        /// </summary>
        public Part(Eplan.ArticleReference articleReference, bool withSortingOfPartOnTerminalStrip)
        {
            var articleNumber = P8Utils.GetProperty(articleReference, Eplan.Properties.ArticleReference.ARTICLE_REF_ARTICLE_NO);
            var manufacturerName = P8Utils.GetProperty(articleReference, Eplan.Properties.ArticleReference.ARTICLE_REF_MANUFACTURER_NAME);
            var partNumber = P8Utils.GetProperty(articleReference, Eplan.Properties.ArticleReference.ARTICLE_REF_PART_NO);

            CategoryMapping mapping = null;
            mapping = DataMapping.Instance().GetTerminalPartMapping(articleNumber, manufacturerName, partNumber);
            if (withSortingOfPartOnTerminalStrip)
                DataMapping.Instance().AddAdditionalPartPropertiesMapping(mapping);

            if (mapping != null)
            {
                foreach (var p in mapping.Properties)
                {
                    var value = EplPropertiesReader.GetProperty(p.Key, articleReference);
                    if (value != null)
                    {
                        _properties.Add(new Property(p.Key.MappingPropertyName, p.Value, value));
                    }
                }
            }
        }

        /// <summary>
        /// True when at least one mapped property had a non-null value.
        /// </summary>
        public bool IsSthToExport() => _properties.Any();

        public void UpdatePropertyValue(string propertyName, string newValue)
        {
            // Matches on either EplName or Name and updates only the first match. When nothing
            // matches, the call does nothing.
            _properties.FirstOrDefault(x => x.EplName == propertyName || x.Name == propertyName)?.UpdateValue(newValue);
        }

        public ReadOnlyCollection<IProperty> Properties => new ReadOnlyCollection<IProperty>(_properties.Cast<IProperty>().ToList());
    }
}
