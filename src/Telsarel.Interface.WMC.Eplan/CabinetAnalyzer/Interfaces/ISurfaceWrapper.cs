/*
 * Contract for a wrapper around a mounting surface: its location, size and 2D rectangle within the
 * parent, plus building children under a MountingSurfaceBase.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces
{
    public interface ISurfaceWrapper : IMountingWrapperBase
    {
        void ProcessChildren(MountingSurfaceBase parent, IObjectFactory factory);

        Point3D Location { get; }

        Size3D Size { get; }

        Rect DimentionAccordingParent2D { get; }
    }
}
