/*
 * Holds the display names of EPLAN function definitions as string constants. A helper reads a
 * definition's display name in one fixed language, so the result can be matched against those
 * constants.
 */
using Eplan.EplApi.Base;
using Eplan.EplApi.DataModel;
using Eplan.EplApi.DataModel.MasterData;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Factory
{
    /// <summary>
    /// Definisane EPLAN funkcije
    /// </summary>
    static class DeviceFuncDef
    {
        /// <summary>
        /// Each value is an exact, case-sensitive display text. A string comparison with
        /// GetDefinitionName matches only when that method returns the same wording, so these
        /// strings must not be translated or reformatted.
        /// </summary>
        public const string PartPlacementGeneralDevice = "Part placement, general device";
        public const string PartPlacementNormalItem = "Part placement, normal item";
        public const string PartPlacementBlackBox = "Part placement, black box";
        public const string PartPlacementPlcCard = "Part placement, PLC card";
        public const string PartPlacementGeneralFluidDevice = "Part placement, general fluid device";
        public const string PartPlacementFluidDistributor = "Part placement, fluid distributor";
        public const string PartPlacementCable = "Part placement, cable";
        public const string PartPlacementBusbar = "Part placement, busbar";
        public const string PartPlacementBusbarConnection = "Part placement, busbar connection";
        public const string PartPlacementTerminal = "Part placement, terminal";
        public const string PartPlacementTerminalStrip = "Part placement, terminal strip";
        public const string PartPlacementPlugFemalePin = "Part placement, plug (female pin)";
        public const string PartPlacementPlugMaleFemalePin = "Part placement, plug (male / female pin)";
        public const string PartPlacementPlugMalePin = "Part placement, plug (male pin)";
        public const string PartPlacementPinFemalePin = "Part placement, pin (female pin)";
        public const string PartPlacementPinMaleFemalePin = "Part placement, pin (male / female pin)";
        public const string PartPlacementPinMalePin = "Part placement, pin (male pin)";
        
        /// <summary>
        /// This value belongs to the enclosure item category, which is separate from the part
        /// placement names above.
        /// </summary>
        public const string EnclosureItemGeneral = "Enclosure item, general";
        
        public static string GetDefinitionName(FunctionDefinition fd)
        {
            // Reads the multilingual name in the language chosen by a fixed enum value rather than
            // the current user interface language. This keeps the result comparable with the
            // constants.
            return fd.Name.GetStringToDisplay((ISOCode.Language)25);
        }
    }
}
