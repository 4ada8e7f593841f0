/*
 * Mechanical device built from a 3D function: it wraps the function and fills its connections
 * through the connection factory.
 */
using System.Collections.Generic;
using Eplan.EplApi.DataModel.E3D;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.EplanStructure;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure
{
    public class MechanicalElement : Device
    {
        public MechanicalElement(Function3D device, Interfaces.IObjectFactory objectFactory,
          MountingElementBase parent, MountingSurfaceBase surface, Interfaces.IConnectionFactory connFactory)
          : base(new MountingWrapper<Function3D>(device), objectFactory, parent, surface)
        {
            // Surface?. passes a null plane when no surface exists.
            _connections.AddRange(connFactory.GetConnectionForDevice(device, Surface?.InternalElement<Plane>()));
        }
    }
}
