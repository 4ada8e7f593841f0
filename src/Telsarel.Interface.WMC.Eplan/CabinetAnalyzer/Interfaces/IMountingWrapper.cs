/*
 * Contract for a wrapper around a mounted 3D placement. It exposes the placement's location and
 * size, both absolute and relative to a given mounting surface, and its 2D rectangle within the
 * parent. It also builds or refreshes child model elements through an IObjectFactory.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using Eplan.EplApi.DataModel.E3D;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces
{
    public interface IMountingWrapper : IMountingWrapperBase
    {
        void RefreshChild<T>(MountingElementBase parent, DeviceElement child, IObjectFactory factory,
            T placement);

        void ProcessChildren(MountingElementBase parent, IObjectFactory factory);

        Point3D Location { get; }

        Point3D LocationAccordingSurface(MountingSurfaceBase surface);

        Size3D Size { get; }

        Rect DimentionAccordingParent2D { get; }

        Placement3D Placement3D { get; }

        Point3D CenterPositionAccordingSurface(MountingSurfaceBase surface);

        Size3D SizeAccordingSurface(MountingSurfaceBase surface);

        string DtIdentyfying { get; }
    }
}
