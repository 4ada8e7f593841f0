/*
 * Adapts an EPLAN 3D cabinet into the model's cabinet type by wrapping it for the base class. The
 * global:: prefix is needed because, inside this namespace, Eplan and Cabinet resolve to local
 * names.
 */
using Eplan.EplApi.DataModel.E3D;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.EplanStructure
{
    public class Cabinet : ModelStructure.Cabinet
    {
        public Cabinet(global::Eplan.EplApi.DataModel.E3D.Cabinet cabinet, IObjectFactory objectFactory,
            MountingElementBase parent, MountingSurfaceBase surface)
            : base(new MountingWrapper<global::Eplan.EplApi.DataModel.E3D.Cabinet>(cabinet), objectFactory, parent, surface)
        {
        }
    }
}
