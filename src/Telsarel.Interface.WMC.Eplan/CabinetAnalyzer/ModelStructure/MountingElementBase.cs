using System.Collections.Generic;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure
{
  public class MountingElementBase : MountingBase<MountingSurfaceBase, IMountingWrapper>
  {
    protected MountingSurfaceBase _surface;

    #region Constructors

    public MountingElementBase(IMountingWrapper mountingElementWrapper, IObjectFactory objectFactory, MountingElementBase parent, MountingSurfaceBase surface)
      : base(mountingElementWrapper, objectFactory, parent)
    {
      // Must be set before ProcessChildren, because children created there may read Surface.
      _surface = surface;
      // Virtual call from the constructor: overrides run before any derived constructor body.
      ProcessChildren();
    }

    public virtual List<PlacementInfo<TC>> GetAllPlacements3DWithAccessories<TC>() where TC : class
    {
      // Only the element's own placement, never accessories. Placement is null when Placement3D is
      // not a TC.
      return new List<PlacementInfo<TC>> { new PlacementInfo<TC>{Placement = this.Wrapper.Placement3D as TC, IsAccessories = false}};
    }

    #endregion

    #region ProcessChildren
    public virtual void ProcessChildren()
    {
      _wrapper.ProcessChildren(this, _objectFactory);
    }

    #endregion

    #region ProcessRefresh
    public virtual void RefreshChild<T>(DeviceElement child, T placement)
    {
      _wrapper.RefreshChild(this, child, _objectFactory, placement);
    }

    public virtual void RefreshAllChildrenProperties()
    {
      foreach (var child in Children)
      {
        child.RefreshPropertyDelegates.RefreshAllProperties();
      }
    }

    public virtual void RefreshProperties()
    {
      this.RefreshPropertyDelegates.RefreshAllProperties();
    }

    public virtual void RefreshChildrenProperties(List<DeviceElement> children)
    {
      foreach (var child in children)
      {
        child.RefreshAllValues();
      }
    }
    #endregion

    #region Properties
    public List<MountingElementBase> Children
    {
      get
      {
        return _children;
      }
    }

    public TC Placement3D<TC>() where TC : class
    {
      // Returns null rather than throwing when the placement is not a TC.
      return _wrapper.Placement3D as TC;
    }

    public TC InternalElement<TC>() where TC : class
    {
      return _wrapper.InternalElement<TC>();
    }

    /// <summary>
    /// The explicit surface wins. Otherwise the parent's surface is used, recursively. Null when
    /// nothing up the chain has one.
    /// </summary>
    public override MountingSurfaceBase Surface
    {
      get
      {
        if (_surface != null)
        {
          return _surface;
        }
        if (_parent != null)
        {
          return _parent.Surface;
        }
        return null;
      }
    }
    #endregion

    #region remove

    /// <summary>
    /// Children are removed depth-first before this element drops its wrapper. Call it last, since
    /// methods using _wrapper dereference it afterwards.
    /// </summary>
    public virtual void RemoveWithChildren()
    {
      // Each surface of this element yields the elements mounted on it, and their children are
      // removed recursively.
      foreach (var ms in this)
      {
        foreach (var chi in ms)
        {
          if (chi.Children != null)
          {
            foreach (var chi2 in chi.Children)
            {
              chi2.RemoveWithChildren();
            }
          }
        }
      }
      if (this.Children != null)
      {
        foreach (var chi2 in this.Children)
        {
          if (chi2 != null)
          {
            chi2.RemoveWithChildren();
          }
        }
      }
      _wrapper = null;
      this.Clear();
    }

    #endregion

  }
}
