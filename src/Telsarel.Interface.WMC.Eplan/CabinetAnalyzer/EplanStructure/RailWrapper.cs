/*
 * Wraps an EPLAN MountingRail and adds a model mounting element for each Function3D directly under
 * the rail. It reports progress through ProgressView while doing so. Name and Id are read from
 * Placement3D properties of the rail.
 */
using Eplan.EplApi.DataModel;
using Eplan.EplApi.DataModel.E3D;
using System.Collections.Generic;
using System.Linq;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces.Progress;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Progress;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Utils;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.EplanStructure
{
    public class RailWrapper<T> : Wrapper<T>, IRailWrapper where T : MountingRail
    {
        public RailWrapper(T element) : base(element) { }

        public override string Name()
        {
            return P8Utils.GetProperty(_element, (Properties.Placement3D)36013);
        }
        public override string Id()
        {
            return P8Utils.GetProperty(_element, (Properties.Placement3D)20450);
        }

        public void ProcessChildren(MountingRailBase parent, IObjectFactory factory)
        {
            IEnumerable<Function3D> funcs = _element.Children.Where(e => e is Function3D).OfType<Function3D>();
            // The part count is one more than the number of functions. The extra part is not begun
            // here, and a separate single-step progress is completed afterwards.
            IPartProgress progressPart = ProgressView.CreatePartsProgress(funcs.Count() + 1);
            foreach (Function3D f3d in funcs)
            {
                progressPart.BeginPart();
                // The device gets the rail's own parent as its parent and the rail as its
                // container. The true flag is what separates this call from the surface variant.
                parent.Add(factory.CreateMountingElement(f3d, parent.Parent, parent, true));
            }
            IStepProgress stepProgress = ProgressView.CreateSimpleProgress(1);
            stepProgress.Step(1);
            stepProgress.EndPart();
        }
    }
}
