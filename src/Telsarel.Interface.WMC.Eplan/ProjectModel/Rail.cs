/*
 * Builds the export model of one EPLAN terminal strip: mapped strip properties, exportable parts,
 * terminals grouped into top-level entries, levels and distributed terminals, the connections on
 * those terminals, and bridges. All work happens in the constructor, which fills private lists in
 * a fixed order. Bridges are read last because they are used to drop connections they already
 * cover. The public collections hand out read-only copies of those lists, and category mappings
 * and manufacturer definitions come from the shared DataMapping instance.
 */
using Eplan.EplApi.DataModel;
using Eplan.EplApi.DataModel.EObjects;
using RailConfiguratorInterface.Model;
using RailConfiguratorInterface.Model.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telsarel.Interface.WMC.Application.Mapping;
using Telsarel.Interface.WMC.Application.ProjectModelInterface;
using Telsarel.Interface.WMC.Eplan.ProperyReader;
using Telsarel.Interface.WMC.Eplan.Utils;

namespace Telsarel.Interface.WMC.Eplan.ProjectModel
{
    class Rail : IRail
    {
        private readonly List<Terminal> _terminals = new List<Terminal>();
        private readonly List<Part> _parts = new List<Part>();
        private readonly List<Bridge> _bridges = new List<Bridge>();
        private readonly List<Property> _properties = new List<Property>();
        private readonly List<WeiConnection> _connections = new List<WeiConnection>();
        private readonly HashSet<Function> _eplTerminals = new HashSet<Function>();
        /// <summary>
        /// Mapping ids that are never exported as rail properties, even when the strip's category
        /// mapping lists them; they are filtered out before any property is read.
        /// </summary>
        private static readonly List<MappingPropertyId> RailsNotAllowedProperties = new List<MappingPropertyId> { Application.Mapping.MappingPropertyId.STRIP_CPS_NUMBER, Application.Mapping.MappingPropertyId.STRIP_USER_DATA_STRING_1, Application.Mapping.MappingPropertyId.STRIP_USER_DATA_STRING_2, Application.Mapping.MappingPropertyId.STRIP_USER_DATA_STRING_3, Application.Mapping.MappingPropertyId.STRIP_USER_DATA_STRING_4, Application.Mapping.MappingPropertyId.STRIP_WIDTH, MappingPropertyId.FUNC_TERMINALDEVICEASSIGNMENT, MappingPropertyId.FUNC_TERMINALDEVICEPOSITION, MappingPropertyId.FUNC_PRODUCT};

        public Rail(TerminalStrip terminalStrip, ExportInfo exportInfo)
        {
            var dataMapping = DataMapping.Instance();
            // The mapping key is the strip category's numeric value as text. With no mapping for
            // that category the rail gets no properties, but parts, terminals and bridges are
            // still collected.
            CategoryMapping terminalMapping = dataMapping.GetTerminalMapping(((int)terminalStrip.Category).ToString());

            if (terminalMapping != null)
            {
                foreach (var terminalProperty in terminalMapping.Properties)
                {
                    if (!RailsNotAllowedProperties.Contains(terminalProperty.Key.MappingPropertyId))
                    {
                        var property = EplPropertiesReader.GetProperty(terminalProperty.Key, terminalStrip, exportInfo, true); // Rails should exported here no matter wether it has been changed or not.

                        // Location properties are kept only when location export is active, other
                        // properties pass regardless, and a property whose read returns null is
                        // skipped.
                        if (exportInfo.IsLocationActive() || !Locations.LocationProperties.Contains(terminalProperty.Key.MappingPropertyId))
                        {
                            if (property != null)
                            {
                                _properties.Add(new Property(terminalProperty.Key.MappingPropertyName, terminalProperty.Value, property));
                            }
                        }
                    }
                }
            }

            // Only parts with something to export are numbered, so the numbers stay consecutive:
            // with three article references where the second exports nothing, the first and third
            // get 1 and 2.
            int numberingParts = 1;
            foreach (var articleReference in terminalStrip.ArticleReferences)
            {
                var part = new Part(articleReference, true);
                if (part.IsSthToExport())
                {
                    part.UpdatePropertyValue(Application.Attribiutes.SortingOfPartOnTerminalStrip, numberingParts.ToString());
                    numberingParts++;
                    _parts.Add(part);
                }
            }
            // The returned flag picks the key used to spot a repeat terminal: device position when
            // positions are numeric, otherwise name.
            var terminalProbeDevicePositionIsNumber = TerminalHelper.GetInstance.SetDevicePosition(terminalStrip);
            var wcdt = DataMapping.Instance();
            foreach (var terminal in terminalStrip.Terminals)
            {
                FunctionBase terminalFunctionBase = terminal;

                bool isExportTerminal = false;

                // Transient terminals are ignored entirely, including their connections.
                if (!terminal.IsTransient)
                {
                    // The first terminal always becomes a new entry; later ones do only when no
                    // top-level entry has the same key, and sub-levels are not searched here.
                    if (_terminals == null || _terminals.Count == 0)
                    {
                        isExportTerminal = true;
                    }
                    else if (terminalProbeDevicePositionIsNumber)
                    {
                        if (!_terminals.ToList().Exists(a => a.DevicePosition == terminal.Properties.FUNC_TERMINALDEVICEPOSITION))
                        {
                            isExportTerminal = true;
                        }
                    }
                    else
                    {
                        if (!_terminals.ToList().Exists(a => a.Name == terminalFunctionBase.Name))
                        {
                            isExportTerminal = true;
                        }
                    }


                    if (isExportTerminal)
                    {
                        var mapping = wcdt.GetTerminalMapping(((int)terminal.Category).ToString());

                        // A terminal without a category mapping is dropped unless a manufacturer
                        // on it or on any article reference is defined, or an article reference
                        // has a part mapping; a dropped terminal adds no connections either.
                        if (mapping == null && !HasDefinedManufacturer(terminal) && !HasPartMapping(terminal) && !HasDefinedPartManufacturer(terminal))
                            continue;
                        var terminalexport = new Telsarel.Interface.WMC.Eplan.ProjectModel.Terminal(terminal, exportInfo);
                        // Excluding the terminal itself by object identifier keeps it from being
                        // attached as its own distributed terminal.
                        var distributedTerminals = terminal.DistributedTerminals.Where(t => t.ObjectIdentifier != terminal.ObjectIdentifier).ToList();
                        foreach (var dist in distributedTerminals)
                        {
                            terminalexport.AddDistributedTerminal(dist, exportInfo);
                        }
                        _terminals.Add(terminalexport);
                        _eplTerminals.Add(terminal);
                    }
                    else
                    {
                        // A repeat key means this terminal belongs to an existing entry.
                        // Candidates are top-level entries and their direct sub-levels, and a
                        // match needs the same name, level, device position, sort code and
                        // function definition.
                        var allLevels = new List<ITerminal>();

                        allLevels.AddRange(_terminals);
                        foreach (var levelOne in _terminals)
                        {
                            if (levelOne.SubLevels != null)
                            {
                                allLevels.AddRange(levelOne.SubLevels);
                            }
                        }
                        var possibleParent = allLevels.FirstOrDefault(n =>
                        {
                            if (n.Name == terminalFunctionBase.Name)
                            {
                                if (n.Properties.FirstOrDefault(p => p.EplName == "FUNC_TERMINALLEVEL")?.Value.ToString() == terminal.Properties.FUNC_TERMINALLEVEL
                                    && n.DevicePosition == terminal.Properties.FUNC_TERMINALDEVICEPOSITION
                                    && (n as Terminal).GetTerminalSortCode() == terminal.Properties.FUNC_TERMSORTCODE)
                                {
                                    return (n as Terminal).GetFunctionDefinition() == terminal.FunctionDefinition;
                                }
                            }
                            return false;
                        }) as Terminal;

                        if (possibleParent != null)
                        {
                            possibleParent.AddDistributedTerminal(terminal, exportInfo);
                        }
                        else
                        {
                            // Without an exact match the terminal joins the top-level entry with
                            // the same device position; if there is none, in either key mode, the
                            // terminal itself is not added.
                            var otherTerminal = _terminals.FirstOrDefault(a => a.DevicePosition == terminal.Properties.FUNC_TERMINALDEVICEPOSITION) as Terminal;
                            if (otherTerminal != null)
                            {
                                // When the existing entry is not a main terminal but this one is,
                                // this one takes over: it gets the old entry's sub-levels, then
                                // the old entry itself as a level, and replaces it in the list.
                                if (otherTerminal.IsMainTerminal == false && terminal.IsMainTerminal)
                                {
                                    var newTerm = new Terminal(terminal, exportInfo);
                                    if (otherTerminal.SubLevels != null)
                                    {
                                        foreach (var ot in otherTerminal.SubLevels)
                                        {
                                            newTerm.AddTerminalLevel(ot as Terminal);
                                        }
                                    }

                                    newTerm.AddTerminalLevel(otherTerminal);
                                    _terminals.Remove(otherTerminal);
                                    _terminals.Add(newTerm);
                                }
                                else
                                {
                                    otherTerminal.AddTerminalLevel(terminal, exportInfo);
                                }
                            }
                        }
                    }
                    // Connections come from every non-transient terminal that was not dropped,
                    // merged ones included; a connection equal to one already collected is
                    // skipped.
                    foreach (var connection in terminal.Connections)
                    {
                        var connClass = new WeiConnection(connection, exportInfo, false);
                        if (_connections.All(c => !c.Equals(connClass)))
                        {
                            _connections.Add(connClass);
                        }
                    }
                }
            }
            // An exception from TerminalComparer is swallowed so a sorting failure does not abort
            // building the rail.
            try
            {
                _terminals.Sort(new TerminalComparer());
            }
            catch (Exception) { }

            foreach (var bridge in TerminalHelper.GetBridges(terminalStrip))
            {
                _bridges.Add(new Bridge(bridge, exportInfo, false));
            }
            // A connection is removed when each of its pins is a terminal pin of some bridge; one
            // with no pins is removed too, since All is true on an empty sequence.
            _connections.RemoveAll(c => c.Pins.All(p => _bridges.Any(b => b.TerminalPins.Contains(p))));
        }

        /// <summary>
        /// True when any article reference on the terminal has a part mapping for its product top
        /// group, group and subgroup; false when there are no article references.
        /// </summary>
        private bool HasPartMapping(global::Eplan.EplApi.DataModel.EObjects.Terminal terminal)
        {
            DataMapping wcdt = DataMapping.Instance();

            foreach (var articleReference in ((Function)terminal).ArticleReferences)
            {
                if (wcdt.GetTerminalPartMapping((string)articleReference.Properties.ARTICLE_PRODUCTTOPGROUP, (string)articleReference.Properties.ARTICLE_PRODUCTGROUP, (string)articleReference.Properties.ARTICLE_PRODUCTSUBGROUP) != null) return true;
            }
            return false;
        }

        /// <summary>
        /// Checks the manufacturer on the terminal function itself, while
        /// HasDefinedPartManufacturer checks each article reference.
        /// </summary>
        private bool HasDefinedManufacturer(global::Eplan.EplApi.DataModel.EObjects.Terminal terminal)
        {
            return DataMapping.Instance().IsDefinedTerminalManufacturer((string)terminal.Properties.FUNC_ARTICLE_MANUFACTURER);
        }

        private bool HasDefinedPartManufacturer(global::Eplan.EplApi.DataModel.EObjects.Terminal terminal)
        {
            DataMapping wcdt = DataMapping.Instance();

            foreach (var articleReference in ((Function)terminal).ArticleReferences)
            {
                if (wcdt.IsDefinedTerminalManufacturer((string)articleReference.Properties.ARTICLE_MANUFACTURER)) return true;
            }
            return false;
        }

        /// <summary>
        /// Each getter builds a new read-only copy on every call, so a copy already handed out does
        /// not show later changes to the lists.
        /// </summary>
        public ReadOnlyCollection<IProperty> Properties => _properties.Cast<IProperty>().ToList().AsReadOnly();
        public ReadOnlyCollection<ITerminal> Terminals => _terminals.Cast<ITerminal>().ToList().AsReadOnly();
        public ReadOnlyCollection<IPart> Parts => _parts.Cast<IPart>().ToList().AsReadOnly();
        public ReadOnlyCollection<IBridge> Bridges => _bridges.Cast<IBridge>().ToList().AsReadOnly();
        public ReadOnlyCollection<IConnection> Connections => _connections.Cast<IConnection>().ToList().AsReadOnly();
    }
}
