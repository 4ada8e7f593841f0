/*
 * Passes a 3D function to the model MountingElement through a MountingWrapper. Placement in the
 * hierarchy comes from parent and surface, and everything else is inherited.
 */
namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.EplanStructure
{
    public class GeneralMountingElement : Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.MountingElement
    {
        public GeneralMountingElement(global::Eplan.EplApi.DataModel.E3D.Function3D panel, Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces.IObjectFactory objectFactory, Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.MountingElementBase parent, Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.MountingSurfaceBase surface) : base(new MountingWrapper<global::Eplan.EplApi.DataModel.E3D.Function3D>(panel), objectFactory, parent, surface) { }
    }
}
