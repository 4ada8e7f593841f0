/*
 * Maps a door plane onto the model door surface through a SurfaceWrapper. The inside variant adds
 * only a distinct type and does not override compareDevices. The outside variant overrides
 * compareDevices to sort devices in descending order.
 */
namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.EplanStructure
{
    public class MountingSurfaceDoor : Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.MountingSurfaceDoor
    {
        public MountingSurfaceDoor(global::Eplan.EplApi.DataModel.E3D.Plane surface, Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces.IObjectFactory objectFactory, Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.MountingElementBase parent) : base(new SurfaceWrapper<global::Eplan.EplApi.DataModel.E3D.Plane>(surface), objectFactory, parent) { }
    }
    public class MountingSurfaceDoorInside : Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.EplanStructure.MountingSurfaceDoor
    {
        public MountingSurfaceDoorInside(global::Eplan.EplApi.DataModel.E3D.Plane surface, Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces.IObjectFactory objectFactory, Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.MountingElementBase parent) : base(surface, objectFactory, parent) { }
    }
    public class MountingSurfaceDoorOutside : Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.EplanStructure.MountingSurfaceDoor
    {
        public MountingSurfaceDoorOutside(global::Eplan.EplApi.DataModel.E3D.Plane surface, Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces.IObjectFactory objectFactory, Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.MountingElementBase parent) : base(surface, objectFactory, parent) { }
        /// <summary>
        /// Sorts by descending Y, then descending X, and returns 0 only when both are equal. For
        /// example, Y 300 against Y 100 gives -1, so the first device comes first. With equal Y, X
        /// 80 against X 20 also gives -1.
        /// </summary>
        protected override int compareDevices(Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.DeviceElement d1, Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.DeviceElement d2)
        {
            if (d1.Y > d2.Y)
            {
                return -1;
            }
            if (d1.Y < d2.Y)
            {
                return 1;
            }
            if (d1.X > d2.X)
            {
                return -1;
            }
            if (d1.X < d2.X)
            {
                return 1;
            }
            return 0;
        }
    }
}
