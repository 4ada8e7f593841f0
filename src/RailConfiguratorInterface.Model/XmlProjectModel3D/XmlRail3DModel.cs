/*
 * Serializable 3D rail types. A rail extends XmlBaseItem3D with an objectId and four lists: parts,
 * items, connections and bridges. The terminal-level and terminal-pin types store all of their
 * values as XML attributes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RailConfiguratorInterface.Model.XmlProjectModel3D
{
    [System.Serializable()]
    public class XmlRail3D : XmlBaseItem3D
    {
        [XmlAttribute()]
        public string objectId { get; set; }

        /// <summary>
        /// Each entry's element name comes from its runtime type: an XmlMainPart3DModel is written
        /// as "MainPart" and an XmlPart3DModel as "Part". The wrapper element takes the property
        /// name, "Parts".
        /// </summary>
        [XmlArrayItem(typeof(XmlMainPart3DModel), ElementName = "MainPart")]
        [XmlArrayItem(typeof(XmlPart3DModel), ElementName = "Part")]
        public List<XmlBasePart3DModel> Parts { get; set; }

        /// <summary>
        /// Unlike the other lists, items are written as repeated "Item" elements directly under the
        /// rail, with no wrapper.
        /// </summary>
        [XmlElement("Item")]
        public List<XmlItem3D> Items { get; set; }

        [XmlArray("Connections")]
        [XmlArrayItem("Connection")]
        public List<XmlConnection3DModel> Connections { get; set; }
        [XmlArray("Bridges")]
        [XmlArrayItem("Bridge")]
        public List<XmlBridge3DModel> Bridges { get; set; }

        public XmlRail3D()
        {
            // All four lists start empty, so callers can append to them without null checks.
            Items = new List<XmlItem3D>();
            Parts = new List<XmlBasePart3DModel>();
            Connections = new List<XmlConnection3DModel>();
            Bridges = new List<XmlBridge3DModel>();
        }
    }

    /// <summary>
    /// Properties of terminal level, at least that is level number
    /// </summary>
    [System.Serializable()]
    public class XmlTerminalLevel3DModel : XmlBaseItem3D
    {
        [XmlAttribute()]
        public int level { get; set; }

        [XmlAttribute()]
        public string DEFpattr4048933848239 { get; set; }

        [XmlAttribute()]
        public string crossSectionMax { get; set; }
    }

    [System.Serializable()]
    public class XmlTerminalPin3DModel
    {
        /// <summary>
        /// Is part of the level item which the terminal is part of
        /// </summary>
        [XmlAttribute("terminalName")]
        public string TerminalName { get; set; }

        [XmlAttribute("objectId")]
        public string ObjectId { get; set; }

        [XmlAttribute()]
        public string name { get; set; }

    }
}
