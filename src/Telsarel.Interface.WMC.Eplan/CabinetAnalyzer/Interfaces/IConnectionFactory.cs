using System.Collections.Generic;
using Eplan.EplApi.DataModel.E3D;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.EplanStructure;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces
{
    /// <summary>
    /// Factory for requesting <see cref="Connection"/> out of the project
    /// </summary>
    public interface IConnectionFactory
    {
        /// <summary>
        /// retrieve connection out of the project/ by a given device(function) and the cording plane
        /// </summary>
        List<Connection> GetConnectionForDevice(Function3D device, Plane plane);
    }
}
