// Stand-in of EPLAN's parts database (Eplan.EplApi.MasterData): the parts held in the opened project file, with
// their product groups, properties, function template positions and 3D mounting points.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Eplan.EplApi.DataModel;
using Eplan.EplApi.DataModel.E3D;

namespace Eplan.EplApi.MasterData
{
    public class MDPartsManagement
    {
        /// <summary>The parts database of the opened project file.</summary>
        internal static MDPartsDatabase Current { get; set; } = new MDPartsDatabase();

        /// <summary>
        /// Unlike EPLAN, which opens the configured parts database, this stub hands back the parts
        /// read from the last loaded project file and only marks them open.
        /// </summary>
        public MDPartsDatabase OpenDatabase()
        {
            Current.IsOpen = true;
            return Current;
        }
    }

    public class MDPartsDatabase : IDisposable
    {
        internal readonly List<MDPart> Parts = new List<MDPart>();

        public bool IsOpen { get; internal set; }

        internal void Add(MDPart part) => Parts.Add(part);

        public MDPart GetPart(string partNr) => Parts.FirstOrDefault(p => p.PartNr == partNr);

        public MDPart GetPart(string partNr, string variant) =>
            Parts.FirstOrDefault(p => p.PartNr == partNr && (string.IsNullOrEmpty(variant) || p.Variant == variant));

        public MDPart[] GetParts(MDPartsDatabaseItemPropertyList filter) =>
            Parts.Where(p => filter.Set.All(f => Equals(Convert.ToString(p.GetRaw(f.Key, 0), CultureInfo.InvariantCulture), Convert.ToString(f.Value, CultureInfo.InvariantCulture)))).ToArray();

        /// <summary>
        /// Close only clears IsOpen. Dispose does nothing in this stub, so a using block leaves
        /// IsOpen as it was.
        /// </summary>
        public void Close() => IsOpen = false;

        public void Dispose() { }
    }

    public class MDPartsDatabaseItemPropertyList : UniversalPropertyList
    {
    }

    public class MDPartsDatabaseItem
    {
        public class Enums
        {
            public enum ProductSubGroup { Undefined = 0, Terminal = 4, Bridge = 6, DinRail = 13 }
        }
    }

    public class MDPart : MDPartsDatabaseItem
    {
        private readonly Dictionary<int, object> _values = new Dictionary<int, object>();

        public string PartNr { get; private set; }

        public string Variant { get; private set; }

        public MDPartsDatabase Database { get; private set; }

        public Enums.ProductSubGroup ProductSubGroup =>
            (Enums.ProductSubGroup)(int.TryParse(Convert.ToString(GetRaw(22028, 0)), out var g) ? g : 0);

        public MDFunctionTemplatePosition[] FunctionTemplatePositions { get; private set; }

        internal List<Mate> Mates { get; } = new List<Mate>();

        internal XElement Element { get; private set; }

        internal object GetRaw(object key, int index) =>
            key is int id && index == 0 ? (id == 22002 ? PartNr : _values.TryGetValue(id, out var v) ? v : null) : null;

        internal static MDPart Read(MDPartsDatabase database, XElement element)
        {
            var part = new MDPart
            {
                Database = database,
                Element = element,
                PartNr = (string)element.Attribute("nr"),
                Variant = (string)element.Attribute("variant") ?? "1",
            };
            foreach (var value in element.Elements("P")) part._values[(int)value.Attribute("id")] = value.Value;
            part.FunctionTemplatePositions = element.Elements("Position").Select(ReadPosition).ToArray();
            var holder = new Placement3D();
            Project.ReadMates(holder, element);
            part.Mates.AddRange(holder.Mates);
            return part;
        }

        private static MDFunctionTemplatePosition ReadPosition(XElement element)
        {
            var type = typeof(MDFunctionTemplatePosition).Assembly.GetType(typeof(MDFunctionTemplatePosition).Namespace + "." + (string)element.Attribute("type"));
            var position = (MDFunctionTemplatePosition)Activator.CreateInstance(type);
            foreach (var attribute in element.Attributes().Where(a => a.Name != "type"))
            {
                var property = type.GetProperty(attribute.Name.LocalName);
                property.SetValue(position, Convert.ChangeType(attribute.Value, property.PropertyType, CultureInfo.InvariantCulture));
            }
            return position;
        }
    }

    public abstract class MDFunctionTemplatePosition
    {
        public string TemplateGroup { get; set; }
        public int FunctionDefinitionId { get; set; }
        public int FunctionDefinitionGroup { get; set; }
    }

    public abstract class MDConnectionTemplatePosition : MDFunctionTemplatePosition
    {
        public string ConnectionDimension { get; set; }
        public string ConnectionPointCrossSection { get; set; }
        public string SymbolMacro { get; set; }
        public string Symbol { get; set; }
        public bool IsIntrinsicallySafe { get; set; }
        public bool IsRelevantToSafety { get; set; }
        public string ConnectionPointDescription { get; set; }
        public string ConnectionPointDesignation { get; set; }
    }

    public class MDTerminalTemplatePosition : MDConnectionTemplatePosition
    {
        public string LabelingType { get; set; }
        public bool HasPlugInAdapter { get; set; }
        public bool HasLed { get; set; }
        public string TerminalCategory { get; set; }
        public int Level { get; set; }
        public string TerminalDescription { get; set; }
        public string TerminalDesignation { get; set; }
    }

    public class MDComponentTemplatePosition : MDConnectionTemplatePosition
    {
        public int ContactIndex { get; set; }
        public string Characteristic { get; set; }
        public string PlugDeviceTag { get; set; }
    }

    public class MDElectricalRelayTemplatePosition : MDConnectionTemplatePosition
    {
        public string Characteristic { get; set; }
        public int ContactIndex { get; set; }
    }

    public class MDPlcTemplatePosition : MDConnectionTemplatePosition
    {
        public string PlcBusInterfaceName { get; set; }
        public string BusSystemKind { get; set; }
        public string ChannelDesignation { get; set; }
        public string PlugDeviceTag { get; set; }
    }

    public class MDPlugTemplatePosition : MDConnectionTemplatePosition
    {
        public string PinDescription { get; set; }
        public string PinDesignation { get; set; }
    }

    public class MDMechanicsFunctionDefinition : MDFunctionTemplatePosition
    {
        public string ItemType { get; set; }
    }

    public class MDCableTemplatePosition : MDFunctionTemplatePosition
    {
        public bool IsIntrinsicallySafe { get; set; }
        public double Diameter { get; set; }
    }

    public class MDWireTemplatePosition : MDFunctionTemplatePosition
    {
        public int PairIndex { get; set; }
        public string ShieldedBy { get; set; }
        public bool IsIntrinsicallySafe { get; set; }
        public string PotentialType { get; set; }
        public double Diameter { get; set; }
        public string Color { get; set; }
    }
}
