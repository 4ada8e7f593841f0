/*
 * Turns an EPLAN 3D connection into the rail configurator's IConnection view: up to two terminal
 * pins and a flat, ordered list of named properties. The constructor does all the work once. It
 * reads kind of wire, wire number, length and cross section from the connection and falls back to
 * the project's default setting when a value is empty. It then appends the source-side and
 * target-side stripping length, terminal level and connection category, followed by the cable type
 * when there is a cable definition line. The public collections are new read-only copies on every
 * access, and Equals and GetHashCode compare pins and properties in their stored order.
 */
using Eplan.EplApi.DataModel;
using Eplan.EplApi.DataModel.E3D;
using RailConfiguratorInterface.Model.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telsarel.Interface.WMC.Eplan.Utils;
using Telsarel.Interface.WMC.Framework;
using Telsarel.Interface.WMC.Notifier;
using EplanProperties = Eplan.EplApi.DataModel.Properties;

namespace Telsarel.Interface.WMC.Eplan.ProjectModel
{
    /// <summary>
    /// Introduce a WEI style Connection.
    /// </summary>
    public class WeiConnection3D : IConnection
    {
        /// <summary>
        /// Numeric id for the kind of wire, cast to the Connection property enum and read through
        /// GetProperty.
        /// </summary>
        private const int KindOfWirePropertyId = 31142;

        /// <summary>
        /// Numeric id for the cable type, cast to the Function property enum and read from the
        /// cable definition line.
        /// </summary>
        private const int CableTypePropertyId = 20040;

        /// <summary>
        /// Base id of an indexed per-pin property on the placement; GetStrippingLength sets its
        /// index to the pin's 1-based position.
        /// </summary>
        private const int LocalPinPropertyId = 36096;

        /// <summary>
        /// Resolved once, when the type is first used, and shared by all instances and by the
        /// static helpers for logging.
        /// </summary>
        private static readonly INotifier _notifier = WMC.Framework.ServiceProvider.GetService<INotifier>();

        /// <summary>
        /// Filled in a fixed order by the constructor; the order matters because Equals compares
        /// the list with SequenceEqual.
        /// </summary>
        private readonly List<Property> _properties = new List<Property>();

        private readonly List<Part> _parts = new List<Part>();

        // there are only two pins a connection can have
        private readonly List<TerminalPin> _pins = new List<TerminalPin>();

        /// <summary>
        /// Construct a WeiConnection3D with a given Eplan connection 3D.
        /// </summary>
        /// <param name="connection">The Eplan connection 3d</param>
        public WeiConnection3D(Connection3D connection)
        {
            // Used only to read the current project's defaults when the connection leaves a wire
            // value empty.
            var projectManager = new ProjectManager();
            // read start and end 
            if(connection.StartConnectionPointPosition != null)
            {
                // A missing start or end position is skipped, so the pin list can hold zero, one
                // or two pins.
                _pins.Add(new TerminalPin(connection.StartConnectionPointPosition, "functionName"));
            }
            if(connection.EndConnectionPointPosition != null)
            {
                _pins.Add(new TerminalPin(connection.EndConnectionPointPosition, "functionName"));
            }

            // The "0" start value is always replaced by one of the two branches below; the same
            // pattern repeats for the other three wire values.
            string kindOfWire = "0";
            if (!connection.Properties.CONNECTION_KINDOFWIRE.IsEmpty)
            {
                // The typed property is only checked for emptiness; the value itself is read
                // through the numeric id.
                kindOfWire = connection.GetProperty((AnyPropertyId)(EplanProperties.Connection)KindOfWirePropertyId);
            }
            else
            {
                // Project settings come back as objects and are converted with ToString so that
                // every property value is a string.
                kindOfWire = projectManager.CurrentProject.GetSetting("EsConnection.Electrical.DefaultWireType").ToString();
            }
            _properties.Add(new Property("CONNECTION_KINDOFWIRE", "kind", kindOfWire));

            string wiringNumbers = "0";
            if (!connection.Properties.CONNECTION_WIRENUMBER.IsEmpty)
            {
                wiringNumbers = connection.Properties.CONNECTION_WIRENUMBER;
            }
            else
            {
                wiringNumbers = projectManager.CurrentProject.GetSetting("EsConnection.Electrical.DefaultWireNumber").ToString();
            }
            _properties.Add(new Property("CONNECTION_WIRENUMBER", "color", wiringNumbers));

            string wireLength = "0";
            if(!connection.Properties.CONNECTION_WIRELENGTH.IsEmpty)
            {
                wireLength = connection.Properties.CONNECTION_WIRELENGTH;
            }
            else
            {
                wireLength = projectManager.CurrentProject.GetSetting("EsConnection.Electrical.DefaultWireLength").ToString();
            }
            _properties.Add(new Property("CONNECTION_WIRELENGTH", "length", wireLength));

            string wireCrossSection = "0";
            if(!connection.Properties.CONNECTION_WIRECROSSSECTION.IsEmpty)
            {
                wireCrossSection = connection.Properties.CONNECTION_WIRECROSSSECTION;
            }
            else
            {
                wireCrossSection = projectManager.CurrentProject.GetSetting("EsConnection.Electrical.DefaultWireCrossSection").ToString();
            }
            _properties.Add(new Property("CONNECTION_WIRECROSSSECTION", "diameter", wireCrossSection));

            // Source properties are appended before target properties; swapping the calls would
            // change the order that Equals compares.
            _properties.AddRange(GetPropertiesFromSource(connection));
            _properties.AddRange(GetPropertiesFromTarget(connection));

            // Only connections that belong to a cable definition line get a CABLE_TYPE property,
            // so others have one property fewer.
            if (connection.CableDefinitionLine != null)
            {
                string cableType = connection.CableDefinitionLine.GetProperty((AnyPropertyId)(EplanProperties.Function)CableTypePropertyId);
                _properties.Add(new Property("CABLE_TYPE", "cabletype", cableType));
            }
        }

        /// <summary>
        /// Get properties for distribution label, this label is for identifying the diabolo label form.
        /// </summary>
        /// <param name="connection3d">The Eplan connection 3d</param>
        /// <returns>List of properties for distribution</returns>
        private static List<Property> GetPropertiesFromTarget(Connection3D connection3d)
        {
            // If the connection has no end object, the list stays empty and no target properties
            // are added at all.
            var properties = new List<Property>();

            Placement3D endObject = connection3d.EndObject;
            if(endObject != null)
            {
                // Stripping_length
                string strippingLength = GetStrippingLength(endObject, connection3d, false);
                // The value is already a string and is empty when no local pin matched or an error
                // was logged.
                properties.Add(new Property("CONNECTION_STRIPPINGLENGTH_DESIGNATION", "strippingLength_target", strippingLength.ToString()));

                // Level
                if (connection3d.EndConnectionPointPosition != null)
                {
                    string level = connection3d.EndConnectionPointPosition.Level.ToString();
                    properties.Add(new Property("CONNECTION_TERMINAL_LEVEL_TARGET", "level_target", level));
                }
                else
                {
                    // The level entry is still added with an empty value, so the set of target
                    // keys stays the same when the end position is missing.
                    properties.Add(new Property("CONNECTION_TERMINAL_LEVEL_TARGET", "level_target", ""));
                    _notifier.LogInfo($"Connections: {connection3d.ObjectIdentifier} EndConnectionPointPosition is null. => Target level is empty");
                }

                // ConnectionCategory
                string category = GetCategory(connection3d, false);
                properties.Add(new Property("CONNECTION_CATEGORY_TARGET", "category_target", category));
            }
            return properties;
        }

        /// <summary>
        /// Get properties for distribution label, this label is for identifying the 
        /// diabolo label form. 
        /// </summary>
        /// <param name="connection3d">The Eplan connection 3d</param>
        /// <returns>List of properties for distribution</returns>
        private static List<Property> GetPropertiesFromSource(Connection3D connection3d)
        {
            // Mirrors GetPropertiesFromTarget for the start side; a missing start object yields an
            // empty list.
            var properties = new List<Property>();

            Placement3D startObject = connection3d.StartObject;
            if (startObject != null)
            {
                // Stripping_length
                string strippingLength = GetStrippingLength(startObject, connection3d, true);
                properties.Add(new Property("CONNECTION_STRIPPINGLENGTH_SOURCE", "strippingLength_source", strippingLength.ToString()));

                // Level
                if (connection3d.StartConnectionPointPosition != null)
                {
                    string level = connection3d.StartConnectionPointPosition.Level.ToString();
                    properties.Add(new Property("CONNECTION_TERMINAL_LEVEL_SOURCE", "level_source", level));
                }
                else
                {
                    // Keeps the source level key present with an empty value and logs the missing
                    // start position.
                    properties.Add(new Property("CONNECTION_TERMINAL_LEVEL_SOURCE", "level_source", ""));
                    _notifier.LogInfo($"Connections: {connection3d.ObjectIdentifier} StartConnectionPointPosition is null. => Source level is empty");
                }

                // ConnectionCategory
                string category = GetCategory(connection3d, true);
                properties.Add(new Property("CONNECTION_CATEGORY_SOURCE", "category_source", category));
            }
            return properties;
        }

        /// <summary>
        /// Get Category per end 3d.
        /// </summary>
        /// <param name="connection3d">The current connection 3d</param>
        /// <param name="isSource">Is the connection3d source</param>
        /// <returns>The category as string</returns>
        private static string GetCategory(Connection3D connection3d, bool isSource)
        {
            // isSource chooses the start or end connection point position; the rest of the method
            // is the same for both sides.
            ConnectionPointPosition connectionPointPosition = isSource ? connection3d.StartConnectionPointPosition : connection3d.EndConnectionPointPosition;

            if (connectionPointPosition != null)
            {
                var connectionType = (int)connectionPointPosition.ConnectionCategory;
                // Category numbers 15 and above are resolved through the custom category settings,
                // lower ones as built-in category ids; for example, 3 goes to CategoryHelper and
                // 20 to GetCustomCategoryValueFromSettins.
                if (connectionType >= 15)
                {
                    return connectionType.GetCustomCategoryValueFromSettins();
                }
                return CategoryHelper.GetCategoryNameFromExisitingCategoryIds(connectionType);
            }
            else
            {
                // No position means no category, and an empty string is returned instead of null.
                return string.Empty;
            }         
        }
        /// <summary>
        /// Get the stripping length from the conductor object.
        /// </summary>
        /// <param name="placement3d">Placement3D object</param>
        /// <param name="connection3d">Connection 3D object</param>
        /// <param name="isSource">Is the object source</param>
        /// <returns>Stripping length as a string</returns>
        private static string GetStrippingLength(Placement3D placement3d, Connection3D connection3d, bool isSource)
        {
            try
            {
                // Only placements whose connection point positions are local are searched; for all
                // others the result is an empty string.
                if (placement3d.AreConnectionPointPositionsLocal)
                {
                    // If the side's position is null, pinName stays empty and the search below
                    // looks for a point whose name is empty.
                    var pinName = string.Empty;
                    if(isSource)
                    {
                        if(connection3d.StartConnectionPointPosition != null)
                        {
                            pinName = connection3d.StartConnectionPointPosition.Name;
                        }
                        else
                        {
                            _notifier.LogInfo($"Connections: {connection3d.ObjectIdentifier} StartConnectionPointPosition is null. => Source stripping length is empty");
                        }
                    }
                    if (!isSource)
                    {
                        if (connection3d.EndConnectionPointPosition != null)
                        {
                            pinName = connection3d.EndConnectionPointPosition.Name;
                        }
                        else
                        {
                            _notifier.LogInfo($"Connections: {connection3d.ObjectIdentifier} EndConnectionPointPosition is null. => Target stripping length is empty");
                        }
                    }

                    // Find the position of the pin
                    var index = placement3d.ConnectionPointPositions.ToList().FindIndex(new Predicate<ConnectionPointPosition>(i => { return i.Name.Equals(pinName); }));

                    if (index != -1)
                    {
                        var propertyId = new AnyPropertyId();
                        propertyId.AsInt = LocalPinPropertyId;
                        // The Index is 1 based
                        propertyId.Index = (short)(index = index + 1);
                        return placement3d.GetProperty(propertyId);
                    }
                }
            }
            catch(Exception e)
            {
                // Any exception in the lookup is only logged, and the method falls through to
                // return an empty string.
                _notifier.LogError(e.Message);
            }
            // Reached when positions are not local, no pin name matched, or an exception was
            // caught.
            return string.Empty;
        }

        /// <summary>
        /// Get the wei properties of the connection
        /// </summary>
        public ReadOnlyCollection<IProperty> Properties => new ReadOnlyCollection<IProperty>(_properties.Cast<IProperty>().ToList());

        /// <summary>
        ///Get the wei parts  of the connection
        /// </summary>
        public ReadOnlyCollection<IPart> Parts => new ReadOnlyCollection<IPart>(_parts.Cast<IPart>().ToList());

        /// <summary>
        /// Get both pins of the connection
        /// </summary>
        public ReadOnlyCollection<ITerminalPin> Pins => new ReadOnlyCollection<ITerminalPin>(_pins.Cast<ITerminalPin>().ToList());

        /// <summary>
        /// Override the Equals method, introduce a more specific comparison.
        /// </summary>
        /// <param name="obj">The object to check again</param>
        /// <returns>Is this object equals to the argument</returns>
        public override bool Equals(object obj)
        {
            // An exact runtime type match is required, so an instance of a derived type never
            // equals a WeiConnection3D.
            if (obj == null || !GetType().Equals(obj.GetType()))
            {
                return false;
            }
            var other = obj as WeiConnection3D;
            // Pins and properties must match element by element and in the same order, with
            // element equality left to TerminalPin and Property.
            return Pins.SequenceEqual(other.Pins) && Properties.SequenceEqual(other.Properties);
        }

        /// <summary>
        /// GetHashCode method for resolving the warning.
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode() => Pins.Concat<object>(Properties).Aggregate(17, (hash, item) => hash * 31 + item.GetHashCode());
    }
}
