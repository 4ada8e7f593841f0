/*
 * Wraps a 3D mounting rail in a MountingWrapper for the model MountingRail, passing on the
 * factory, parent and surface; nothing else is added.
 */
namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.EplanStructure
{
    public class MountingRail : Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.MountingRail
    {
        public MountingRail(global::Eplan.EplApi.DataModel.E3D.MountingRail rail, Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces.IObjectFactory objectFactory, Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.MountingElementBase parent, Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.MountingSurfaceBase surface) : base(new MountingWrapper<global::Eplan.EplApi.DataModel.E3D.MountingRail>(rail), objectFactory, parent, surface) { }
    }
}
