/*
 * Bundle limits, a maximum wire count and a maximum cross-section, plus the bundle group and
 * cabinet names.
 */
namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces
{
    public interface IBundleSettings
    {
        /// <returns>BundleGroup for the NEXT Bundle getting processed</returns>
        string ProcessNextBundleName();


        uint MaxAmountOfWires { get; }
        decimal MaxCrossSection { get; }
        string BundleGroupName { get; }
        string CabinetName { get; }
    }
}
