using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces
{
    /// <summary>
    /// Children are returned filtered to type TC.
    /// </summary>
    public interface IMountingBase
    {
        /// <summary>
        /// Returns childs of type <typeparamref name="TC"/>
        /// </summary>
        System.Collections.Generic.List<TC> GetChildren<TC>() where TC : IMountingBase;
    }
}
