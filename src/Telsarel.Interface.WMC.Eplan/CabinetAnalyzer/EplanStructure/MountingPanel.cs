/*
 * Wraps a 3D mounting panel in a MountingWrapper for the model MountingPanel, passing on the
 * factory, parent and surface; nothing else is added.
 */
namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.EplanStructure
{
    public class MountingPanel : Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.MountingPanel
    {
        public MountingPanel(global::Eplan.EplApi.DataModel.E3D.MountingPanel panel, Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces.IObjectFactory objectFactory, Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.MountingElementBase parent, Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.MountingSurfaceBase surface) : base(new MountingWrapper<global::Eplan.EplApi.DataModel.E3D.MountingPanel>(panel), objectFactory, parent, surface) { }
    }
}
