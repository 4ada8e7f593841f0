/*
 * Adapts a 3D function into the model Device. It then asks the connection factory for the device's
 * connections on its mounting plane and points each one back at this device.
 */
namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.EplanStructure
{
    public class Device : Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.Device
    {
        public Device(global::Eplan.EplApi.DataModel.E3D.Function3D device, Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces.IObjectFactory objectFactory, Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.MountingElementBase parent, Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.MountingSurfaceBase surface, Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces.IConnectionFactory connFactory) : base(new MountingWrapper<global::Eplan.EplApi.DataModel.E3D.Function3D>(device), objectFactory, parent, surface)
        {
            // Surface is read after the base constructor has stored it. When there is no surface,
            // the factory receives a null plane.
            Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.MountingSurfaceBase deviceSurface = Surface;
            _connections.AddRange(connFactory.GetConnectionForDevice(device, deviceSurface != null ? deviceSurface.InternalElement<global::Eplan.EplApi.DataModel.E3D.Plane>() : null));
            // The back-reference is set only after the connections have been added, so every
            // connection the factory returned is covered.
            _connections.ForEach(c => c.Device = this);
        }
    }
}
