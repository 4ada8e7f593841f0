/*
 * Parameterless callback type with no return value.
 */
namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.LazyLoading
{
    public delegate void RefreshProperty();
}
