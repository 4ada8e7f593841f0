/*
 * Mechanical accessory built from a 3D function: it wraps the function and loads its connections
 * from the connection factory.
 */
using System.Collections.Generic;
using Eplan.EplApi.DataModel.E3D;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.EplanStructure;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure
{
    public class MechanicalAccessory : Accessory
    {
        public MechanicalAccessory(Function3D accessory, Interfaces.IObjectFactory objectFactory,
          MountingElementBase parent, MountingSurfaceBase surface, Interfaces.IConnectionFactory connFactory)
          : base(new MountingWrapper<Function3D>(accessory), objectFactory, parent, surface)
        {
            // Surface?. passes a null plane when the accessory has no surface.
            _connections.AddRange(connFactory.GetConnectionForDevice(accessory, Surface?.InternalElement<Plane>()));
        }
    }
}
