/*
 * Model node for a mounting surface. On construction it asks its wrapper to populate its children,
 * and it exposes the underlying element and itself as its Surface.
 */
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.LazyLoading;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure
{
  public class MountingSurfaceBase : MountingBase<MountingElementBase, ISurfaceWrapper>
  {
    #region Constructors

    private Property<int> _priority;

    public MountingSurfaceBase(ISurfaceWrapper surfaceWrapper, IObjectFactory objectFactory, MountingElementBase parent)
      : base(surfaceWrapper, objectFactory, parent)
    {
      // processChildren is virtual and runs inside the constructor, so an override sees its
      // subclass's fields before they are initialized.
      processChildren();
    }
    protected virtual void processChildren()
    {
      _wrapper.ProcessChildren(this, _objectFactory);
    }
    #endregion

    #region Properties

    public TC InternalElement<TC>() where TC : class
    {
      return _wrapper.InternalElement<TC>();
    }

    public override MountingSurfaceBase Surface
    {
      get
      {
        return this;
      }
    }

    #endregion
  }
}
