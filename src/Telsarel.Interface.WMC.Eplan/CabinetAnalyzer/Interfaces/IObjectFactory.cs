using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces
{
    /// <summary>
    /// Creates mounting surfaces and mounting elements
    /// </summary>
    public interface IObjectFactory
    {
        #region surface methods

        /// <summary>
        /// Creates MountingSurface for mounting element
        /// </summary>
        MountingSurfaceBase CreateMountingSurface<T>(T element);
        /// <summary>
        /// Creates Mounting element for mounting element
        /// </summary>
        MountingElementBase CreateMountingElement<T>(T element);

        /// <summary>
        /// Creates MountingSurface for mounting element
        /// </summary>
        MountingSurfaceBase CreateMountingSurface<T>(T element, MountingElementBase parent);
        /// <summary>
        /// Creates Mounting element for mounting element
        /// </summary>
        MountingElementBase CreateMountingElement<T>(T element, MountingElementBase parent);


        /// <summary>
        /// Creates Mounting element for mounting Surface
        /// </summary>
        MountingElementBase CreateMountingElement<T>(T element, MountingElementBase parent, MountingSurfaceBase surface);

        /// <summary>
        /// Creates Mounting element for mounting rail
        /// </summary>
        MountingElementBase CreateMountingElement<T>(T element, MountingElementBase parent, MountingRailBase rail, bool isRail);

        #endregion
    }
}
