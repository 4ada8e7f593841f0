/*
 * Holds fixed XML attribute names as static read-only strings, so code that reads or writes
 * project XML can name each attribute through one shared field instead of repeating the literal.
 */
namespace Telsarel.Interface.WMC.Application
{
    /// <summary>
    /// Attributes  of XmlProject
    /// </summary>
    public static class Attribiutes
    {
        /// <summary>
        /// Each value is the attribute name exactly as it appears in the XML, case included.
        /// Several field names differ from their values, e.g. MainTerminal holds "isMainTerminal"
        /// and PartPosition holds "position".
        /// </summary>
        public static readonly string ObjectIdAttribiute = "objectId";
        public static readonly string NameAttribiute = "name";
        public static readonly string MainTerminal = "isMainTerminal";
        public static readonly string Level = "level";
        public static readonly string IsRotated = "isRotated";
        public static readonly string DistributedTerminal = "isDistributedTerminal";
        public static readonly string PartPosition = "position";
        public static readonly string Quantity = "quantity";
        public static readonly string Width = "width";
        public static readonly string Height = "height";
        public static readonly string Depth = "depth";
        public static readonly string FunctionDefinition = "functionDefinition";
        public static readonly string DevicePosition = "devicePosition";
        public static readonly string CrossSectionMin = "crossSectionMin";
        public static readonly string CrossSectionMax = "crossSectionMax";
        /// <summary>
        /// These six field names repeat their attribute text unchanged, including the IEC81346
        /// prefix.
        /// </summary>
        public static readonly string IEC81346_function_assignment = "IEC81346_function_assignment";
        public static readonly string IEC81346_higher_level_assignment = "IEC81346_higher_level_assignment";
        public static readonly string IEC81346_installation_site = "IEC81346_installation_site";
        public static readonly string IEC81346_location_name = "IEC81346_location_name";
        public static readonly string IEC81346_user_defined_structure = "IEC81346_user_defined_structure";
        public static readonly string IEC81346_device_designation = "IEC81346_device_designation";
        public static readonly string SortingOfPartOnTerminalStrip = "sortingOfPartOnTerminalStrip";
    }
}
