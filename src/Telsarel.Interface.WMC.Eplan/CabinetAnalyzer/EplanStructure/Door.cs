/*
 * Wraps a 3D function in a MountingWrapper so the model Door can work with it; no behaviour is
 * added.
 */
namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.EplanStructure
{
    public class Door : Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.Door
    {
        public Door(global::Eplan.EplApi.DataModel.E3D.Function3D door, Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces.IObjectFactory objectFactory, Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.MountingElementBase parent, Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.MountingSurfaceBase surface) : base(new MountingWrapper<global::Eplan.EplApi.DataModel.E3D.Function3D>(door), objectFactory, parent, surface) { }
    }
}
