/*
 * Contract for a wrapper around a mounting rail: its placement, location, size and 2D rectangle
 * within the parent, plus building child elements under a MountingRailBase through an
 * IObjectFactory.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using Eplan.EplApi.DataModel.E3D;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces
{
    public interface IRailWrapper : IMountingWrapperBase
    {
        void ProcessChildren(MountingRailBase parent, IObjectFactory factory);

        Point3D Location { get; }

        Size3D Size { get; }

        Placement3D Placement3D { get; }

        Rect DimentionAccordingParent2D { get; }
    }
}
