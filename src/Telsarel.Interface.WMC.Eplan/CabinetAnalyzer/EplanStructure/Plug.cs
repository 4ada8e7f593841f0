/*
 * Model plug built from an EPLAN Function3D. It loads the device's connections for its mounting
 * surface's plane and sets this plug as the owner of each connection.
 */
using Eplan.EplApi.DataModel.E3D;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.EplanStructure
{
    public class Plug : ModelStructure.Plug
    {
        public Plug(Function3D device, IObjectFactory objectFactory, MountingElementBase parent, MountingSurfaceBase surface, IConnectionFactory connFactory)
            : base(new MountingWrapper<Function3D>(device), objectFactory, parent, surface)
        {
            // The plane is null when there is no surface.
            _connections.AddRange(connFactory.GetConnectionForDevice(device, Surface?.InternalElement<Plane>()));
            _connections.ForEach(c => c.Device = this);
        }
    }
}
