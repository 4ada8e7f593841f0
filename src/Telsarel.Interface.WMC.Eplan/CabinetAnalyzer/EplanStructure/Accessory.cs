/*
 * Adapts an EPLAN 3D function into the model's accessory type by wrapping it for the base class,
 * then loads its connections from the connection factory.
 */
using Eplan.EplApi.DataModel.E3D;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.EplanStructure
{
    public class Accessory : ModelStructure.Accessory
    {
        public Accessory(Function3D accessory, IObjectFactory objectFactory, MountingElementBase parent,
            MountingSurfaceBase surface, IConnectionFactory connFactory)
            : base(new MountingWrapper<Function3D>(accessory), objectFactory, parent, surface)
        {
            // Runs after the base constructor, so Surface is already set. With no surface, the
            // null-conditional passes a null plane to the factory.
            _connections.AddRange(connFactory.GetConnectionForDevice(accessory, Surface?.InternalElement<Plane>()));
        }
    }
    
}
