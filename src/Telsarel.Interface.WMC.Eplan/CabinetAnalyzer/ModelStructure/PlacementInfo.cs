/*
 * Pairs a placement with a flag marking whether it belongs to an accessory.
 */
namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure
{
    public class PlacementInfo<TC>
    {
        public TC Placement { get; set; }

        public bool IsAccessories { get; set; }
    }
}
