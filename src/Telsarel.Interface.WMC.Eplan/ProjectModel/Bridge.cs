/*
 * Wraps an EPLAN terminal bridge as an exportable IBridge. The constructor stores the bridge's
 * kind and type as properties. It reads the terminal level once, from the first segment's bridged
 * terminal, and turns every segment's connection into a start pin and an end pin. Both accessors
 * hand out new read-only copies, so callers cannot change the internal lists.
 */
using RailConfiguratorInterface.Model.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telsarel.Interface.WMC.Application.Mapping;
using Telsarel.Interface.WMC.Eplan.Utils;
using Telsarel.Interface.WMC.Localization;
using Telsarel.Interface.WMC.Notifier;
using IProperty = RailConfiguratorInterface.Model.Interfaces.IProperty;
using Property = Telsarel.Interface.WMC.Eplan.ProjectModel.Property;
using Terminal = Telsarel.Interface.WMC.Eplan.ProjectModel.Terminal;

namespace Telsarel.Interface.WMC.Eplan.ProjectModel
{
    public class Bridge : IBridge
    {
        private readonly List<TerminalPin> _terminalPins = new List<TerminalPin>();
        private readonly List<Property> _properties = new List<Property>();


        public Bridge(global::Eplan.EplApi.DataModel.EObjects.Terminal.Bridge bridge, RailConfiguratorInterface.Model.ExportInfo exportInfo, bool objectIdFrom3d = false)
        {
            _properties.Add(new Property("", "kind", bridge.Kind.ToString()));
            _properties.Add(new Property("", "type", bridge.Type.ToString()));
            // Only the first segment supplies the level. A bridge with no segments therefore gets
            // no "level" property and no pins.
            bool first = true;
            foreach (global::Eplan.EplApi.DataModel.EObjects.Terminal.Bridge.BridgeInfo bridgeInfo in bridge.BridgeSegments)
            {
                if (first)
                {
                    first = false;
                    string level = P8Utils.GetProperty(bridgeInfo.BridgedTerminal, global::Eplan.EplApi.DataModel.Properties.Function.FUNC_TERMINALLEVEL);
                    _properties.Add(new Property("", "level", level));
                }
                // Each segment adds both of its end pins, and the pins are not deduplicated. The
                // pin count is always twice the segment count.
                _terminalPins.Add(new TerminalPin(bridgeInfo.Conn.StartPin, exportInfo, objectIdFrom3d));
                _terminalPins.Add(new TerminalPin(bridgeInfo.Conn.EndPin, exportInfo, objectIdFrom3d));

            }
        }

        /// <summary>
        /// Each read casts and copies the list again, so a returned collection does not reflect
        /// later changes.
        /// </summary>
        public ReadOnlyCollection<ITerminalPin> TerminalPins => new ReadOnlyCollection<ITerminalPin>(_terminalPins.Cast<ITerminalPin>().ToList());
        public ReadOnlyCollection<IProperty> Properties => new ReadOnlyCollection<IProperty>(_properties.Cast<IProperty>().ToList());

    }
}
