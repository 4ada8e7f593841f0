/*
 * Model node for a mounting rail. On construction it asks its wrapper to build its child elements,
 * and it exposes itself as its own Rail.
 */
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.LazyLoading;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure
{
  public class MountingRailBase : MountingBase<MountingElementBase, IRailWrapper>
  {
    #region Constructors

    private Property<int> _priority;

    public MountingRailBase(IRailWrapper surfaceWrapper, IObjectFactory objectFactory, MountingElementBase parent)
      : base(surfaceWrapper, objectFactory, parent)
    {
      // processChildren is virtual and runs from the constructor, so an override runs before the
      // derived constructor's body.
      processChildren();
    }
    protected virtual void processChildren()
    {
      _wrapper.ProcessChildren(this, _objectFactory);
    }
    #endregion

    #region Properties

    public int Priority
    {
      get
      {
        // Yields 0 when no priority property exists.
        return _priority?.Value ?? 0;
      }
    }

    public TC InternalElement<TC>() where TC : class
    {
      return _wrapper.InternalElement<TC>();
    }

    public override MountingRailBase Rail
    {
      get
      {
        return this;
      }
    }

    #endregion
  }
}
