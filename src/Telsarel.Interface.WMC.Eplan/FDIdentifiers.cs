/*
 * Holds a constant identifier string used for mounting rails.
 */
namespace Telsarel.Interface.WMC.Eplan
{
    public static class FDIdentifiers
    {
        public const string MountingRail = "15102/2/2";
    }
}
