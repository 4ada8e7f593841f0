/*
 * Base wrapper around an EPLAN Placement3D that exposes geometry through Helper3D. Location,
 * bounding size and 2D extents can be measured either on the element alone or relative to a
 * mounting surface's placement. Name, Id, IdentyfyingName and DtIdentyfying return empty strings
 * unless a subclass overrides them. InternalElement lets callers recover the wrapped EPLAN object
 * as a specific type.
 */
using Eplan.EplApi.DataModel.E3D;
using System.Windows;
using System.Windows.Media.Media3D;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.EplanStructure
{
    public class Wrapper<T> where T : Placement3D
    {
        protected T _element;
        public Wrapper(T element)
        {
            _element = element;
        }

        public virtual Point3D Location
        {
            get
            {
                return Helper3D.GetLocation(_element);
            }
        }

        public virtual Placement3D Placement3D => _element;
        public virtual string Name()
        {
            return string.Empty;
        }

        public virtual string IdentyfyingName()
        {
            return string.Empty;
        }

        public virtual string Id()
        {
            return string.Empty;
        }

        public virtual Size3D Size
        {
            get
            {
                return SizeAccordingSurface(null);
            }
        }

        public virtual string DtIdentyfying
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// A null surface falls back to the element's own bounding box. Size uses that fallback.
        /// </summary>
        public virtual Size3D SizeAccordingSurface(MountingSurfaceBase surface)
        {
            return surface != null ? Helper3D.GetBoundingBox(_element, surface.InternalElement<Placement3D>()) : Helper3D.GetBoundingBox(_element);
        }

        public virtual Rect DimentionAccordingParent2D
        {
            get
            {
                return Helper3D.Get2DParentRelated(_element);
            }
        }

        public virtual Rect DimentionAccordingSurface(MountingSurfaceBase surface)
        {
            return surface != null ? Helper3D.Get2DParentRelated(_element, surface.InternalElement<Placement3D>()) : Helper3D.Get2DParentRelated(_element);
        }

        public TC InternalElement<TC>() where TC : class
        {
            // Returns null instead of throwing when the wrapped element is not of the requested
            // type.
            return _element is TC ? _element as TC : default(TC);
        }

        /// <summary>
        /// The surface argument is ignored; the result is always the plain Location.
        /// </summary>
        public Point3D LocationAccordingSurface(MountingSurfaceBase surface)
        {
            return Location;
        }

        public Point3D CenterPositionAccordingSurface(MountingSurfaceBase surface)
        {
            Point3D location = LocationAccordingSurface(surface);
            Size3D size = SizeAccordingSurface(surface);
            // Shifts X and Y by half the size but keeps Z. For example, location (100, 40, 0) with
            // size (20, 60, 5) gives (110, 70, 0).
            return new Point3D(location.X + size.X / 2, location.Y + size.Y / 2, location.Z);
        }
    }
}
