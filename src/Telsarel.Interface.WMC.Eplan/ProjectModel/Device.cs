/*
 * Builds an exportable view of one EPLAN device from a merged function. The first winner, if it is
 * a Function, supplies the category that selects either the device mapping or the Dorsadex
 * mapping. Each mapped property is read and then filtered by the location settings in ExportInfo.
 * Each article reference then becomes a Part, which is kept only if it has something to export and
 * is numbered in order. Properties and Parts return fresh read-only copies of the collected lists.
 */
using RailConfiguratorInterface.Model.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telsarel.Interface.WMC.Application;
using Telsarel.Interface.WMC.Application.Mapping;
using Telsarel.Interface.WMC.Application.ProjectModelInterface;
using RailConfiguratorInterface.Model;

namespace Telsarel.Interface.WMC.Eplan.ProjectModel
{
    using Eplan = global::Eplan.EplApi.DataModel;

    internal class Device : IDevice
    {
        private readonly IList<Part> _parts = new List<Part>();
        private readonly List<Property> _properties = new List<Property>();

        public Device(Eplan.MergedFunction mFunc, bool isDorsadexDevice, ExportInfo exportInfo)
        {
            var device = mFunc.FirstWinner as Eplan.Function;

            // When the first winner is not a Function, nothing is read and both collections stay
            // empty.
            if (device != null)
            {
                // The category enum is passed as its integer value in string form, so the mapping
                // lookup is keyed by number rather than by enum name.
                var mappingDict = !isDorsadexDevice ? DataMapping.Instance().GetDeviceMapping(((int)device.Category).ToString()) : DataMapping.Instance().GetDorsadexDeviceMapping(((int)device.Category).ToString());
                if (mappingDict != null)
                {
                    foreach (var p in mappingDict.Properties)
                    {
                        var value = EplPropertiesReader.GetProperty(p.Key, device, exportInfo, isReferenceDesignation: false);

                        if (exportInfo.IsLocationActive())
                        {
                            // With locations active, any mapping entry whose id is the default
                            // value is skipped, whether or not it is a location property.
                            if (p.Key.MappingPropertyId == default(MappingPropertyId))
                            {
                                continue;
                            }
                            // A location property is blanked when its matching export option is
                            // not selected, then added here without the null check used further
                            // down. A selected option with a null value therefore still produces
                            // an entry.
                            if (Locations.LocationProperties.Contains(p.Key.MappingPropertyId)) { 
                                if (p.Key.MappingPropertyId == MappingPropertyId.LocationFactoryBuidling && !exportInfo.FunctionalAssigment.IsSelected) { value = string.Empty; }
                                if (p.Key.MappingPropertyId == MappingPropertyId.LocationLocation && !exportInfo.HigherLevelFunction.IsSelected) { value = string.Empty; }
                                if (p.Key.MappingPropertyId == MappingPropertyId.LocationCraneRunway && !exportInfo.InstalationSite.IsSelected){ value = string.Empty; }
                                if (p.Key.MappingPropertyId == MappingPropertyId.LocationCabinet && !exportInfo.MountingLocation.IsSelected) { value = string.Empty; }
                                if (p.Key.MappingPropertyId == MappingPropertyId.DeviceCompleteDesignation && !exportInfo.UserDefinedStructure.IsSelected) { value = string.Empty; }
                                if (p.Key.MappingPropertyId == MappingPropertyId.AssemblyReferenceDesignationSort && !exportInfo.DeviceTag.IsSelected) { value = string.Empty; }
                                _properties.Add(new Property(p.Key.MappingPropertyName, p.Value, value));
                                continue;
                            }
                        }
                        else if (Locations.LocationProperties.Contains(p.Key.MappingPropertyId))
                        {
                            continue;
                        }

                        if (value != null)
                        {
                            _properties.Add(new Property(p.Key.MappingPropertyName, p.Value, value));
                        }
                    }
                }

                // Numbering starts at 1 and advances only for kept parts. For three article
                // references where the second has nothing to export, the kept parts get 1 and 2.
                Int32 i = 1;
                foreach (Eplan.ArticleReference ar in device.ArticleReferences)
                {
                    var part = new Part(ar);
                    if (part.IsSthToExport())
                    {

                        // UpdatePropertyValue only changes a property that the part's mapping
                        // already produced under this name. Otherwise the number is not recorded,
                        // and no error is raised.
                        part.UpdatePropertyValue(Attribiutes.SortingOfPartOnTerminalStrip, i.ToString());
                        _parts.Add(part);
                        i++;
                    }
                }
                

            }
        }

        /// <summary>
        /// Each access copies the list into a new read-only wrapper, so callers never reach the
        /// internal list.
        /// </summary>
        public ReadOnlyCollection<IProperty> Properties => new ReadOnlyCollection<IProperty>(_properties.Cast<IProperty>().ToList());
        public ReadOnlyCollection<IPart> Parts => new ReadOnlyCollection<IPart>(_parts.Cast<IPart>().ToList());
    }
}
