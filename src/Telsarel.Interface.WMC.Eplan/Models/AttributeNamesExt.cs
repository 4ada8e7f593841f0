namespace Telsarel.Interface.WMC.Eplan.Models
{
    /// <summary>
    ///The constants that will be used for extended attributes that are more specific for the WMC EPLAN add-in
    ///</summary>
    public static class AttributeNamesExt
    {
        /// <summary>
        /// The maximum cross section of the clamping terminal 
        /// </summary> 
        public const string TerminalCrossSection = "DEFA395_1002965.NOMINAL";

        /// <summary>
        /// Position of the first mounting element in a mounting rail 
        /// </summary> 
        public const string ZeroPositionRail = ".zeroPositionRail";
                
        /// <summary>
        /// Hole to be used for threading 
        /// </summary> 
        public const string ThreadHole = ".threadHole";
        
        /// <summary>
        /// Drilling hole
        /// </summary> 
        public const string DrillHole = ".drillHole";

    }
}
