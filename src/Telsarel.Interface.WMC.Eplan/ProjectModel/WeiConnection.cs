/*
 * Converts an EPLAN connection into an exported connection with its end pins, wire properties,
 * per-end terminal data and parts. The constructor adds a TerminalPin for each non-null end, then
 * four wire values that fall back to project default settings when empty. It then adds the
 * source-end and target-end properties, an optional cable type, and every article reference that
 * yields exportable data. The end helpers resolve the function at each end and derive stripping
 * length, terminal level, category, pin designation and sleeve cross-section from it. Equality and
 * hashing compare pins and properties in order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RailConfiguratorInterface.Model.Interfaces;
using Telsarel.Interface.WMC.Eplan.Utils;
using IProperty = RailConfiguratorInterface.Model.Interfaces.IProperty;
using Telsarel.Interface.WMC.Notifier;
using Telsarel.Interface.WMC.Framework;
using RailConfiguratorInterface.Model;
namespace Telsarel.Interface.WMC.Eplan.ProjectModel
{
    using Eplan = global::Eplan.EplApi.DataModel;

    internal class WeiConnection : IConnection
    {
        private readonly List<Property> _properties = new List<Property>();
        private readonly List<Part> _parts = new List<Part>();
        private readonly List<TerminalPin> _pins = new List<TerminalPin>();

        public WeiConnection(Eplan.Connection connection, ExportInfo exportInfo, bool objectIdFrom3D = false)
        {
            // Used only to reach the current project for the default-setting fallbacks below.
            var projectManager = new Eplan.ProjectManager();

            if (connection.StartPin != null)
            {
                // A missing end contributes no pin, so Pins can hold zero, one or two entries.
                _pins.Add(new TerminalPin(connection.StartPin, "functionName", exportInfo, objectIdFrom3D));
            }

            if (connection.EndPin != null)
            {
                _pins.Add(new TerminalPin(connection.EndPin, "functionName", exportInfo, objectIdFrom3D));
            }

            // The "0" initialiser is always overwritten. An empty kind of wire takes the project's
            // DefaultWireType setting; otherwise the connection's own value is used.
            var connectionKind = "0";
            if (connection.Properties.CONNECTION_KINDOFWIRE.IsEmpty)
            {
                connectionKind = P8Utils.GetSetting(projectManager.CurrentProject, "EsConnection.Electrical.DefaultWireType").ToString();
            }
            else
            {
                connectionKind = P8Utils.GetProperty(connection, Eplan.Properties.Connection.CONNECTION_KINDOFWIRE);
            }

            _properties.Add(new Property("CONNECTION_KINDOFWIRE", "kind", connectionKind));

            // Uses the same fallback rule with the DefaultWireNumber setting, and the result is
            // exported under the name "color".
            var connectionWireNumber = "0";
            if (connection.Properties.CONNECTION_WIRENUMBER.IsEmpty)
            {
                connectionWireNumber = P8Utils.GetSetting(projectManager.CurrentProject, "EsConnection.Electrical.DefaultWireNumber").ToString();
            }
            else
            {
                connectionWireNumber = (string)connection.Properties.CONNECTION_WIRENUMBER;
            }

            _properties.Add(new Property("CONNECTION_WIRENUMBER", "color", connectionWireNumber));

            var connectionWireLength = "0";
            // Falls back to the DefaultWireLength setting when the connection has no wire length
            // of its own.
            if (connection.Properties.CONNECTION_WIRELENGTH.IsEmpty)
            {
                connectionWireLength = P8Utils.GetSetting(projectManager.CurrentProject, "EsConnection.Electrical.DefaultWireLength").ToString();
            }
            else
            {
                connectionWireLength = connection.Properties.CONNECTION_WIRELENGTH;
            }
            _properties.Add(new Property("CONNECTION_WIRELENGTH", "length", connectionWireLength));

            var crossSection = "0";
            // Falls back to the DefaultWireCrossSection setting when the connection has no
            // cross-section, and the result is exported as "diameter".
            if (connection.Properties.CONNECTION_WIRECROSSSECTION.IsEmpty)
            {
                crossSection = P8Utils.GetSetting(projectManager.CurrentProject, "EsConnection.Electrical.DefaultWireCrossSection").ToString();
            }
            else
            {
                crossSection = connection.Properties.CONNECTION_WIRECROSSSECTION;
            }
            _properties.Add(new Property("CONNECTION_WIRECROSSSECTION", "diameter", crossSection));

            // Source properties are added before target properties. Equals and GetHashCode compare
            // and hash properties in sequence, so this order affects both.
            _properties.AddRange(GetPropertiesFromSource(connection));
            _properties.AddRange(GetPropertiesFromTarget(connection));

            // Cable type is exported only when the connection has a wire type, so the property
            // count can differ between connections.
            if (!connection.Properties.CONNECTION_WIRETYPE.IsEmpty)
            {
                _properties.Add(new Property("CABLE_TYPE", "cabletype", P8Utils.GetProperty(connection, Eplan.Properties.Connection.CONNECTION_WIRETYPE)));
            }

            // Uses the single-argument Part constructor, so connection parts get no terminal-strip
            // sorting number.
            foreach (var ar in connection.ArticleReferences)
            {
                var part = new Part(ar);

                if (part.IsSthToExport())
                {
                    _parts.Add(part);
                }
            }
        }

        /// <summary>
        /// Mirrors GetPropertiesFromSource for the end side. The function comes from EndPin's
        /// parent, or from EndSymbolReference when that is a Function. With neither, the method
        /// logs and returns an empty list.
        /// </summary>
        private static List<Property> GetPropertiesFromTarget(Eplan.Connection connection)
        {
            var properties = new List<Property>();
            Eplan.Function mainFunction = null;
            if (connection.EndPin != null)
            {
                mainFunction = connection.EndPin.ParentFunction;
            }
            else if (connection.EndSymbolReference != null && connection.EndSymbolReference is Eplan.Function)
            {
                mainFunction = connection.EndSymbolReference as Eplan.Function;
            }
            else
            {

                _notifier.LogInfo(string.Format("Connections: {0} EndPin is null", connection.ObjectIdentifier));
            }
            if (mainFunction != null)
            {
                // Stripping Length  
                var strippingLength = GetStrippingLength(mainFunction, connection, false);
                // Stripping length is 0 when no matching connection point position is found; see
                // GetStrippingLength.
                properties.Add(new Property("CONNECTION_STRIPPINGLENGTH_DESIGNATION", "strippingLength_target", strippingLength.ToString()));
                // Terminal Level  
                var terminalLevel = P8Utils.GetTerminalLevel(mainFunction);
                properties.Add(new Property("CONNECTION_TERMINAL_LEVEL_TARGET", "level_target", terminalLevel.ToString()));

                // Connection Category  
                var designatingPropertyValue = GetCategory(mainFunction);
                properties.Add(new Property("CONNECTION_CATEGORY_TARGET", "category_target", designatingPropertyValue));

                // Connection Name   
                try
                {
                    // When the function came from the symbol reference, EndPin is null and reading
                    // its Name throws. The catch then logs and records an empty designation
                    // instead of failing the whole connection. A null Name adds nothing.
                    if (connection.EndPin.Name != null)
                    {
                        properties.Add(new Property("CONNECTION_POINT_DESIGNATION_TARGET", "connectionpoint_designation_target", connection.EndPin.Name));
                    }

                }
                catch (Exception ex)
                {
                    _notifier.LogError(string.Format("{0} -> CONNECTION_POINT_DESIGNATION_TARGET set to Empty", ex.Message));
                    properties.Add(new Property("CONNECTION_POINT_DESIGNATION_TARGET", "connectionpoint_designation_target", ""));
                }

                // Sleeve Cross-section  
                var sleeveCrossSection = P8Utils.GetProperty(connection, Eplan.Properties.Connection.CONNECTION_SLEEVECROSSSECTION_END);
                properties.Add(new Property("CONNECTION_SLEEVECROSSSECTION_TARGET", "sleevecrosssection_target", sleeveCrossSection));

            }

            return properties;
        }

        /// <summary>
        /// Resolves the start-side function from StartPin's parent, or from StartSymbolReference
        /// when that is a Function. It builds the source-end properties in the same order as the
        /// target side.
        /// </summary>
        private static List<Property> GetPropertiesFromSource(Eplan.Connection connection)
        {
            var properties = new List<Property>();
            Eplan.Function mainFunction = null;
            if (connection.StartPin != null)
            {
                mainFunction = connection.StartPin.ParentFunction;
            }
            else if (connection.StartSymbolReference != null && connection.StartSymbolReference is Eplan.Function)
            {
                mainFunction = connection.StartSymbolReference as Eplan.Function;
            }
            else
            {

                _notifier.LogInfo(string.Format("Connections: {0} StartPin is null", connection.ObjectIdentifier));
            }

            if (mainFunction != null)
            {
                // Stripping Length  
                var strippingLength = GetStrippingLength(mainFunction, connection, true);
                properties.Add(new Property("CONNECTION_STRIPPINGLENGTH_SOURCE", "strippingLength_source", strippingLength.ToString()));

                // Terminal Level  
                var terminalLevel = P8Utils.GetTerminalLevel(mainFunction);
                properties.Add(new Property("CONNECTION_TERMINAL_LEVEL_SOURCE", "level_source", terminalLevel.ToString()));

                // Connection Category  
                var designatingPropertyValue = GetCategory(mainFunction);
                properties.Add(new Property("CONNECTION_CATEGORY_SOURCE", "category_source", designatingPropertyValue));



                // Connection name  
                try
                {
                    // Follows the same rule as the target side: an exception yields an empty
                    // designation, and a null Name adds nothing.
                    if (connection.StartPin.Name != null)
                    {
                        properties.Add(new Property("CONNECTION_POINT_DESIGNATION_SOURCE", "connectionpoint_designation_source", connection.StartPin.Name));
                    }
                }
                catch (Exception ex)
                {
                    _notifier.LogError(string.Format("{0} -> CONNECTION_POINT_DESIGNATION_SOURCE set to Empty", ex.Message));
                    properties.Add(new Property("CONNECTION_POINT_DESIGNATION_SOURCE", "connectionpoint_designation_source", ""));
                }

                // Sleeve Cross-section  
                var sleeveCrossSection = P8Utils.GetProperty(connection, Eplan.Properties.Connection.CONNECTION_SLEEVECROSSSECTION_START);
                properties.Add(new Property("CONNECTION_SLEEVECROSSSECTION_SOURCE", "sleevecrosssection_source", sleeveCrossSection));

            }

            return properties;
        }

        /// <summary>
        /// Reads property 22968 from the connection point info of the function's first article.
        /// Without an article reference or a loaded article, it returns an empty string.
        /// </summary>
        private static string GetCategory(Eplan.Function mainFunction)
        {
            var connectionPointInfo = GetConnectionPointInfo(mainFunction);
            if (connectionPointInfo != null)
            {
                return CategoryHelper.GetPropertyValue(connectionPointInfo, 22968).ToString();
            }

            return String.Empty;
        }

        private static Eplan.ConnectionPointsInfo GetConnectionPointInfo(Eplan.Function mainFunction)
        {
            // Only the first article reference is considered, and the Any check keeps an empty
            // array from being indexed.
            if (mainFunction.ArticleReferences.Any() && mainFunction.ArticleReferences[0].Article != null)
            {
                return mainFunction.ArticleReferences[0].Article.ConnectionPointsInfo;
            }

            return null;
        }

        /// <summary>
        /// Looks up the first article's part in the parts database and finds its terminal
        /// connection point definition by terminal name. It returns the stripping length of the
        /// position named like the pin at the requested end. Any missing link in that chain yields
        /// 0.
        /// </summary>
        private static double GetStrippingLength(Eplan.Function mainFunction, Eplan.Connection connection, bool isSource)
        {
            if (mainFunction.ArticleReferences.Length > 0)
            {
                var partFromMdb = MdbHelper.GetInstance.GetPartFromMDB(mainFunction.ArticleReferences[0].PartNr);
                if (partFromMdb != null && !partFromMdb.Properties.ARTICLE_REF_TERMINAL_NAME.IsEmpty)
                {
                    var terminalName = partFromMdb.Properties.ARTICLE_REF_TERMINAL_NAME.ToString();
                    var connectionPoint = MdbHelper.GetInstance.GetConnectionPointInfo(terminalName);
                    if (connectionPoint != null)
                    {
                        // If the pin at that end is null, pinName is null. Equals(null) then
                        // matches no position, and the result is 0.
                        var pinName = isSource ? connection.StartPin?.Name : connection.EndPin?.Name;
                        var connectionPointPosition = connectionPoint.ConnectionPointPositions.FirstOrDefault(c => c.Name.Equals(pinName));
                        if (connectionPointPosition != null)
                        {
                            return connectionPointPosition.StrippingLength;
                        }
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Each access copies the list into a new read-only wrapper, and Equals and GetHashCode
        /// also go through these copies.
        /// </summary>
        public ReadOnlyCollection<IProperty> Properties => new ReadOnlyCollection<IProperty>(_properties.Cast<IProperty>().ToList());

        public ReadOnlyCollection<IPart> Parts => new ReadOnlyCollection<IPart>(_parts.Cast<IPart>().ToList());

        public ReadOnlyCollection<ITerminalPin> Pins => new ReadOnlyCollection<ITerminalPin>(_pins.Cast<ITerminalPin>().ToList());

        /// <summary>
        /// Two connections are equal only if they share the same runtime type and their pins and
        /// properties match element by element in the same order.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || !GetType().Equals(obj.GetType()))
            {
                return false;
            }
            else
            {
                var allConnection = obj as WeiConnection;
                return Pins.SequenceEqual(allConnection.Pins) && Properties.SequenceEqual(allConnection.Properties);
            }
        }

        public override int GetHashCode()
        {
            // Starts at 17 and folds in each pin hash and then each property hash as hash * 31 +
            // itemHash. For two items hashing to 5 and 7, this gives (17*31+5)*31+7 = 16499. Large
            // values wrap around when arithmetic is unchecked, which is the C# default.
            return Pins.Concat<object>(Properties).Aggregate(17, (hash, item) => hash * 31 + item.GetHashCode());
        }

        /// <summary>
        /// Resolved once from ServiceProvider when the type is initialised, and shared by the
        /// static helpers for logging missing ends and failed designations.
        /// </summary>
        private static readonly INotifier _notifier = ServiceProvider.GetService<INotifier>();
    }
}
