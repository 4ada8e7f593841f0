/*
 * Turns a project XML file into an IBaseXmlProject, choosing between two formats by whether the
 * document has any TerminalStrips element. Files without one go through a schema validator and are
 * then deserialized whole into XmlProject3D by XmlSerializer. Files with one are walked by a
 * single forward-only XmlReader through ReadXml overloads, one per model type. Each overload
 * copies its element's attributes and hands child containers to the matching overload. Because all
 * overloads share that reader, each must return with the reader on a node its caller expects,
 * usually the closing tag of the element it was given.
 */
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using RailConfiguratorInterface.Model;
using System.Collections.Generic;
using RailConfiguratorInterface.Model.XmlProjectModel3D;
using RailConfiguratorInterface.Model.XmlProjectModel;
using XmlAttribute = RailConfiguratorInterface.Model.XmlProjectModel.XmlAttribute;

namespace Telsarel.Interface.WMC.Application
{
    /// <summary>
    /// ProjectDeserializer
    /// </summary>
    public class ProjectDeserializer
    {
        #region Public methods

        /// <summary>
        /// Method to deserialize the project template
        /// </summary>
        /// <param name="projectFileName">The project name with path</param>
        /// <returns>Base Xml project</returns>
        public IBaseXmlProject Deserialize(string projectFileName)
        {
            // The whole file is loaded here only to choose the format; whichever branch runs then
            // opens the file again by path.
            var xDocument = XDocument.Load(projectFileName);
            // The string converts to an XName with no namespace, so only TerminalStrips elements
            // outside any namespace count; a document without one takes the 3D route.
            if (!xDocument.Descendants("TerminalStrips").Any())
            {
                // Schema validation of the file comes before the 3D deserialization attempt.
                Import3DValidator.ValidateImport3DFileBySchemeXsd(projectFileName);
                return TryToDeserializeProject3D(projectFileName);
            }
            else
            {
                // Streams the file and stops at the first Project element; any elements before it
                // are read past.
                using (XmlReader xmlReader = XmlReader.Create(projectFileName))
                {
                    while (xmlReader.Read())
                    {
                        switch (xmlReader.NodeType)
                        {
                            case XmlNodeType.Element:
                                // xmlReader.Name is the qualified name, so a prefixed Project
                                // element would not match here.
                                if (xmlReader.Name == "Project")
                                {
                                    var xmlProject = CreateXmlElement<XmlProject>();
                                    // The reader is still on the Project start tag, so the
                                    // locations reader takes its values from Project's own
                                    // attributes before the project reader moves inside the
                                    // element.
                                    ReadXml(xmlProject.Locations, xmlReader);
                                    // Returns after the first Project element, so later Project
                                    // elements are never read.
                                    return ReadXml(xmlProject, xmlReader);
                                }
                                break;
                            case XmlNodeType.EndElement:
                                break;
                        }
                    }
                }
            }
            // Reached when the file has a TerminalStrips element but no Project element, so the
            // caller gets null.
            return null;
        }

        /// <summary>
        /// Deserializes the file as XmlProject3D. Any exception, whether from building the
        /// serializer, opening the file or deserializing, is caught, and null is returned instead.
        /// </summary>
        private static XmlProject3D TryToDeserializeProject3D(string projectFileName)
        {
            XmlProject3D xmlProject3D = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(XmlProject3D));
                using (StreamReader reader = new StreamReader(projectFileName))
                {
                    xmlProject3D = (XmlProject3D)serializer.Deserialize(reader);
                }
            }
            catch
            {
            }
            return xmlProject3D;
        }

        /// <summary>
        /// Walks the children of Project. TerminalStrips, Devices and DorsadexDevices go to their
        /// collection readers, and other elements are read past without being stored. The first end
        /// tag met returns the project, so each collection reader must stop on its own closing tag
        /// for the next Read to step over it.
        /// </summary>
        private XmlProject ReadXml(XmlProject xmlProject, XmlReader xmlReader)
        {
            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        // An empty container such as <Devices/> has no closing tag. It is skipped
                        // here, because dispatching it would make the collection reader read on
                        // into the following siblings.
                        if (!xmlReader.IsEmptyElement)
                        {
                            switch (xmlReader.Name)
                            {
                                case "TerminalStrips":
                                    ReadXml(xmlProject.TerminalStrips, xmlReader);
                                    break;
                                case "Devices":
                                    ReadXml(xmlProject.Devices, xmlReader);
                                    break;
                                case "DorsadexDevices":
                                    ReadXml(xmlProject.DorsadexDevices, xmlReader);
                                    break;
                            }
                        }
                        break;

                    case XmlNodeType.EndElement:
                        return xmlProject;
                }
            }

            return xmlProject;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Adds exactly one location per call, built from the current element's attributes; the
        /// reader is not moved.
        /// </summary>
        private void ReadXml(XmlLocations xmlLocations, XmlReader xmlReader)
        {
            var xmlLocation = ReadXml(CreateXmlElement<XmLocation>(), xmlReader);

            xmlLocations.Add(xmlLocation);
        }

        /// <summary>
        /// Collects Rail elements until &lt;/TerminalStrips&gt;. Any other start tag ends the
        /// collection and leaves the reader on that tag; end tags with other names are read past.
        /// </summary>
        private void ReadXml(XmlTerminalStrips xmlTerminalStrips, XmlReader xmlReader)
        {
            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xmlReader.Name == "Rail")
                        {
                            var xmlRail = ReadXml(CreateXmlElement<XmlRail>(), xmlReader);
                            xmlTerminalStrips.Add(xmlRail);
                        }
                        else
                        {
                            return;
                        }
                        break;

                    case XmlNodeType.EndElement:
                        if (xmlReader.Name == "TerminalStrips")
                        {
                            return;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Same pattern as the TerminalStrips reader, for Device elements up to &lt;/Devices&gt;.
        /// </summary>
        private void ReadXml(XmlDevices xmlDevices, XmlReader xmlReader)
        {
            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xmlReader.Name == "Device")
                        {
                            var xmlDevice = ReadXml(CreateXmlElement<XmlDevice>(), xmlReader);
                            xmlDevices.Add(xmlDevice);
                        }
                        else
                        {
                            return;
                        }
                        break;

                    case XmlNodeType.EndElement:
                        if (xmlReader.Name == "Devices")
                        {
                            return;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Same pattern, for the Device elements inside DorsadexDevices; the element name is the
        /// same as under Devices, but each one becomes an XmlDorsadexDevice.
        /// </summary>
        private void ReadXml(XmlDorsadexDevices xmlDorsadexDevices, XmlReader xmlReader)
        {
            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xmlReader.Name == "Device")
                        {
                            var xmlDorsadexDevice = ReadXml(CreateXmlElement<XmlDorsadexDevice>(), xmlReader);
                            xmlDorsadexDevices.Add(xmlDorsadexDevice);
                        }
                        else
                        {
                            return;
                        }
                        break;

                    case XmlNodeType.EndElement:
                        if (xmlReader.Name == "DorsadexDevices")
                        {
                            return;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Reads terminal elements of several names into one list, recursing through the
        /// XmlTerminal reader for nested terminals.
        /// </summary>
        private void ReadXml(XmlTerminals xmlTerminals, XmlReader xmlReader)
        {
            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlReader.Name)
                        {
                            // Terminal and TerminalLevel both become XmlTerminal. Each may contain
                            // SubLevels or DistributedTerminals containers, which lead back into
                            // this method.
                            case "Terminal":
                            case "TerminalLevel":
                                xmlTerminals.Add(ReadXml(CreateXmlElement<XmlTerminal>(), xmlReader));
                                break;
                            // DistributedTerminal is built the same way as the cases above.
                            case "DistributedTerminal":
                                xmlTerminals.Add(ReadXml(CreateXmlElement<XmlTerminal>(), xmlReader));
                                break;
                            default:
                                return;
                        }
                        break;

                    // Accepting three closing tags lets this one loop end the Terminals, SubLevels
                    // and DistributedTerminals containers. For example, a nested </SubLevels>
                    // returns control to the XmlTerminal reader, which then continues to its own
                    // closing tag.
                    case XmlNodeType.EndElement:
                        switch (xmlReader.Name)
                        {
                            case "Terminals":
                            case "SubLevels":
                            case "DistributedTerminals":
                                return;
                        }

                        break;
                }
            }

        }

        /// <summary>
        /// Collects Part elements until &lt;/Parts&gt;. The part reader takes only attributes, so a
        /// non-empty Part's own &lt;/Part&gt; reaches this loop and is read past.
        /// </summary>
        private void ReadXml(XmlParts xmlParts, XmlReader xmlReader)
        {
            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xmlReader.Name == "Part")
                        {
                            xmlParts.Add(ReadXml(CreateXmlElement<XmlPart>(), xmlReader));
                        }
                        else
                        {
                            return;
                        }
                        break;

                    case XmlNodeType.EndElement:
                        if (xmlReader.Name == "Parts")
                        {
                            return;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Collects Bridge elements until &lt;/Bridges&gt;, returning early on any other start tag
        /// like the other collection loops.
        /// </summary>
        private void ReadXml(XmlBridges xmlBridges, XmlReader xmlReader)
        {
            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xmlReader.Name == "Bridge")
                        {
                            var xmlBridge = ReadXml(CreateXmlElement<XmlBridge>(), xmlReader);
                            xmlBridges.Add(xmlBridge);
                        }
                        else
                        {
                            return;
                        }
                        break;

                    case XmlNodeType.EndElement:
                        if (xmlReader.Name == "Bridges")
                        {
                            return;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Collects both Pin and TerminalPin elements as XmlTerminalPin, stopping at &lt;/Pins&gt;
        /// or &lt;/TerminalPins&gt;.
        /// </summary>
        private void ReadXml(XmlTerminalPins xmlTerminalPins, XmlReader xmlReader)
        {
            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlReader.Name)
                        {
                            case "Pin":
                            case "TerminalPin":
                                xmlTerminalPins.Add(ReadXml(CreateXmlElement<XmlTerminalPin>(), xmlReader));
                                break;
                            default:
                                return;
                        }

                        break;

                    case XmlNodeType.EndElement:
                        switch (xmlReader.Name)
                        {
                            case "Pins":
                            case "TerminalPins":
                                return;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Collects Pin elements as XmlPin until &lt;/Pins&gt;. Unlike the terminal-pin reader, a
        /// TerminalPin start tag ends this collection.
        /// </summary>
        private void ReadXml(XmlPins xmlPins, XmlReader xmlReader)
        {
            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xmlReader.Name == "Pin")
                        {
                            xmlPins.Add(ReadXml(CreateXmlElement<XmlPin>(), xmlReader));
                        }
                        else
                        {
                            return;
                        }
                        break;

                    case XmlNodeType.EndElement:
                        if (xmlReader.Name == "Pins")
                        {
                            return;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Builds the location from the six fixed attribute names in VarLocations and always adds
        /// all six, in the same order. GetAttribute returns null for an absent attribute, so a
        /// missing attribute still yields an entry, with a null value. GetAttribute also leaves the
        /// reader where it was.
        /// </summary>
        private XmLocation ReadXml(XmLocation xmlLocation, XmlReader xmlReader)
        {
            var attributes = new List<XmlAttribute>();
            var attribute = xmlReader.GetAttribute(VarLocations.FunctionalAssigment);
            attributes.Add(new XmlAttribute(VarLocations.FunctionalAssigment, attribute));
            attribute = xmlReader.GetAttribute(VarLocations.HigherLevelFunction);
            attributes.Add(new XmlAttribute(VarLocations.HigherLevelFunction, attribute));
            attribute = xmlReader.GetAttribute(VarLocations.InstalationSite);
            attributes.Add(new XmlAttribute(VarLocations.InstalationSite, attribute));
            attribute = xmlReader.GetAttribute(VarLocations.MountingLocation);
            attributes.Add(new XmlAttribute(VarLocations.MountingLocation, attribute));
            attribute = xmlReader.GetAttribute(VarLocations.UserDefinedStructure);
            attributes.Add(new XmlAttribute(VarLocations.UserDefinedStructure, attribute));
            attribute = xmlReader.GetAttribute(VarLocations.DeviceTag);
            attributes.Add(new XmlAttribute(VarLocations.DeviceTag, attribute));
            xmlLocation.Attributes.AddRange(attributes);
            return xmlLocation;
        }

        /// <summary>
        /// Reads a rail's attributes, then its Parts, Terminals, Bridges and Connections containers
        /// in whatever order they appear.
        /// </summary>
        private XmlRail ReadXml(XmlRail xmlRail, XmlReader xmlReader)
        {
            xmlRail.Attributes.AddRange(ReadAttributes(xmlReader));

            // An empty <Rail/> has no content and no end tag. Returning here keeps the loop below
            // from reading the next sibling as if it were a child.
            if (xmlReader.IsEmptyElement)
            {
                return xmlRail;
            }

            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Empty child containers are skipped without dispatch. The default case
                        // returns the rail on any other non-empty child and leaves the reader on
                        // that child's start tag.
                        if (!xmlReader.IsEmptyElement)
                        {
                            switch (xmlReader.Name)
                            {
                                case "Parts":
                                    ReadXml(xmlRail.Parts, xmlReader);
                                    break;

                                case "Terminals":
                                    ReadXml(xmlRail.Terminals, xmlReader);
                                    break;

                                case "Bridges":
                                    ReadXml(xmlRail.Bridges, xmlReader);
                                    break;

                                case "Connections":
                                    ReadXml(xmlRail.Connections, xmlReader);
                                    break;

                                default:
                                    return xmlRail;
                            }
                        }
                        break;

                    // Each container reader stops on its own closing tag, so the next end tag seen
                    // here is normally </Rail>.
                    case XmlNodeType.EndElement:
                        return xmlRail;
                }
            }

            return xmlRail;
        }

        /// <summary>
        /// Collects Connection elements until &lt;/Connections&gt;, following the same pattern as
        /// the other collection loops.
        /// </summary>
        private void ReadXml(XmlConnections xmlConnections, XmlReader xmlReader)
        {
            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xmlReader.Name == "Connection")
                        {
                            var xmlConnection = ReadXml(CreateXmlElement<XmlConnection>(), xmlReader);
                            xmlConnections.Add(xmlConnection);
                        }
                        else
                        {
                            return;
                        }
                        break;

                    case XmlNodeType.EndElement:
                        if (xmlReader.Name == "Connections")
                        {
                            return;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Works like the rail reader, but only Pins and Parts containers are taken; an empty
        /// connection returns right after its attributes.
        /// </summary>
        private XmlConnection ReadXml(XmlConnection xmlConnection, XmlReader xmlReader)
        {
            xmlConnection.Attributes.AddRange(ReadAttributes(xmlReader));

            if (xmlReader.IsEmptyElement)
            {
                return xmlConnection;
            }

            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (!xmlReader.IsEmptyElement)
                        {
                            switch (xmlReader.Name)
                            {
                                case "Pins":
                                    ReadXml(xmlConnection.Pins, xmlReader);
                                    break;

                                case "Parts":
                                    ReadXml(xmlConnection.Parts, xmlReader);
                                    break;

                                default:
                                    return xmlConnection;
                            }
                        }
                        break;

                    case XmlNodeType.EndElement:
                        return xmlConnection;
                }
            }

            return xmlConnection;
        }

        /// <summary>
        /// Reads a device's attributes and its Parts container; any other child element returns the
        /// device at once, with the reader on that element.
        /// </summary>
        private XmlDevice ReadXml(XmlDevice xmlDevice, XmlReader xmlReader)
        {
            xmlDevice.Attributes.AddRange(ReadAttributes(xmlReader));

            if (xmlReader.IsEmptyElement)
            {
                return xmlDevice;
            }

            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xmlReader.Name == "Parts")
                        {
                            // An empty <Parts/> is skipped so that the parts reader does not read
                            // into the nodes that follow.
                            if (!xmlReader.IsEmptyElement)
                            {
                                ReadXml(xmlDevice.Parts, xmlReader);
                            }
                        }

                        else
                            return xmlDevice;
                        break;

                    case XmlNodeType.EndElement:
                        return xmlDevice;
                }
            }

            return xmlDevice;
        }

        /// <summary>
        /// Same structure as the XmlDevice reader, filling an XmlDorsadexDevice.
        /// </summary>
        private XmlDorsadexDevice ReadXml(XmlDorsadexDevice xmlDorsadexDevice, XmlReader xmlReader)
        {
            xmlDorsadexDevice.Attributes.AddRange(ReadAttributes(xmlReader));

            if (xmlReader.IsEmptyElement)
            {
                return xmlDorsadexDevice;
            }

            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xmlReader.Name == "Parts")
                        {
                            if (!xmlReader.IsEmptyElement)
                            {
                                ReadXml(xmlDorsadexDevice.Parts, xmlReader);
                            }
                        }

                        else
                            return xmlDorsadexDevice;
                        break;

                    case XmlNodeType.EndElement:
                        return xmlDorsadexDevice;
                }
            }

            return xmlDorsadexDevice;
        }

        /// <summary>
        /// Reads a terminal's attributes and its Parts, Pins, SubLevels and DistributedTerminals
        /// containers. SubLevels and DistributedTerminals recurse into the terminals collection
        /// reader.
        /// </summary>
        private XmlTerminal ReadXml(XmlTerminal xmlTerminal, XmlReader xmlReader)
        {
            xmlTerminal.Attributes.AddRange(ReadAttributes(xmlReader));

            if (xmlReader.IsEmptyElement)
            {
                return xmlTerminal;
            }

            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Unlike the rail reader, an unrecognised non-empty child does not return
                        // here. The loop reads on into that child, and the next end tag met
                        // returns the terminal.
                        if (!xmlReader.IsEmptyElement)
                        {
                            switch (xmlReader.Name)
                            {
                                case "Parts":
                                    ReadXml(xmlTerminal.Parts, xmlReader);
                                    break;
                                case "Pins":
                                    ReadXml(xmlTerminal.Pins, xmlReader);
                                    break;
                                case "SubLevels":
                                    ReadXml(xmlTerminal.SubLevels, xmlReader);
                                    break;
                                case "DistributedTerminals":
                                    ReadXml(xmlTerminal.DistributedTerminals, xmlReader);
                                    break;
                            }
                        }
                        break;
                    case XmlNodeType.EndElement:
                        return xmlTerminal;
                }
            }

            return xmlTerminal;
        }

        /// <summary>
        /// Reads a bridge's attributes and its TerminalPins container; any other non-empty child
        /// returns the bridge with the reader on that child.
        /// </summary>
        private XmlBridge ReadXml(XmlBridge xmlBridge, XmlReader xmlReader)
        {
            xmlBridge.Attributes.AddRange(ReadAttributes(xmlReader));

            if (xmlReader.IsEmptyElement)
            {
                return xmlBridge;
            }

            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (!xmlReader.IsEmptyElement)
                        {
                            if (xmlReader.Name == "TerminalPins")
                            {
                                ReadXml(xmlBridge.TerminalPins, xmlReader);
                            }

                            else
                            {
                                return xmlBridge;
                            }
                        }
                        break;

                    case XmlNodeType.EndElement:
                        return xmlBridge;
                }
            }

            return xmlBridge;
        }

        /// <summary>
        /// Leaf readers such as this one take only the current element's attributes and do not
        /// advance the reader, so the calling collection loop handles whatever follows.
        /// </summary>
        private XmlTerminalPin ReadXml(XmlTerminalPin xmlTerminalPin, XmlReader xmlReader)
        {
            xmlTerminalPin.Attributes.AddRange(ReadAttributes(xmlReader));

            return xmlTerminalPin;
        }

        private XmlPin ReadXml(XmlPin xmlPin, XmlReader xmlReader)
        {
            xmlPin.Attributes.AddRange(ReadAttributes(xmlReader));

            return xmlPin;
        }

        /// <summary>
        /// Parts are read the same way as pins, from attributes only.
        /// </summary>
        private XmlPart ReadXml(XmlPart xmlPart, XmlReader xmlReader)
        {
            xmlPart.Attributes.AddRange(ReadAttributes(xmlReader));

            return xmlPart;
        }

        /// <summary>
        /// Copies each attribute of the current element as a name/value pair, in the reader's index
        /// order. XmlReader reports namespace declarations as attributes, so they are copied too.
        /// </summary>
        private List<XmlAttribute> ReadAttributes(XmlReader xmlReader)
        {
            // The capacity is the attribute count. For an element without attributes that count is
            // zero, and the empty list is returned without moving the reader.
            var xmlAttributes = new List<XmlAttribute>(xmlReader.AttributeCount);
            if (xmlReader.HasAttributes)
            {
                for (int i = 0; i < xmlReader.AttributeCount; i++)
                {
                    // Moving by index puts the reader on that attribute node, so Name and Value
                    // return the attribute's data rather than the element's.
                    xmlReader.MoveToAttribute(i);
                    xmlAttributes.Add(new XmlAttribute(xmlReader.Name, xmlReader.Value));
                }
                // Callers check IsEmptyElement right after this call. On an attribute node that
                // property is false, so without moving back an empty element would be treated as
                // having content.
                xmlReader.MoveToElement();
                return xmlAttributes;
            }
            return xmlAttributes;
        }

        /// <summary>
        /// The new() constraint requires a public parameterless constructor. Each model object
        /// starts empty and is filled by the ReadXml overloads.
        /// </summary>
        private T CreateXmlElement<T>()
            where T : new()
        {
            return new T();
        }

        #endregion
    }
}
