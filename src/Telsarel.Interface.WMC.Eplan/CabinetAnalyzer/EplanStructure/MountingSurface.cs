/*
 * Wraps a plane in a SurfaceWrapper for the model MountingSurface. Unlike the mounting elements,
 * it takes no surface argument.
 */
namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.EplanStructure
{
    public class MountingSurface : Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.MountingSurface
    {
        public MountingSurface(global::Eplan.EplApi.DataModel.E3D.Plane plane, Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces.IObjectFactory objectFactory, Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.MountingElementBase parent) : base(new SurfaceWrapper<global::Eplan.EplApi.DataModel.E3D.Plane>(plane), objectFactory, parent) { }
    }
}
