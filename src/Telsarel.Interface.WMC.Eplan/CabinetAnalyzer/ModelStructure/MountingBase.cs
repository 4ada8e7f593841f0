/*
 * Generic base for cabinet model nodes. Each node is itself a list of items of type T and also
 * keeps a separate _children list, and both are searched when collecting descendants. The
 * identifying strings are lazily evaluated Property values. Device queries gather matching
 * elements, optionally add devices from slave surfaces, and sort the result top-to-bottom and then
 * left-to-right through compareDevices. MainSurface, Surface, Rail and the surface lists return
 * null or empty here, and subclasses override them.
 */
using System.Collections.Generic;
using System.Linq;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.EplanStructure;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.LazyLoading;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure
{
  public partial class MountingBase<T, TW> : List<T>, IPropertyUser , IMountingBase
    where TW : IMountingWrapperBase
  {
    /// <summary>
    /// Wrapper around the underlying model object, plus the factory passed down for building child
    /// nodes.
    /// </summary>
    protected TW _wrapper;
    protected IObjectFactory _objectFactory;
    protected MountingElementBase _parent;
    /// <summary>
    /// Child elements kept separately from the list items; the recursive searches walk this list as
    /// well as the items.
    /// </summary>
    protected List<MountingElementBase> _children;
    private Property<string> _id;
    private Property<string> _name;
    private Property<string> _identityingName;

    #region Properties

    public string Id
    {
      get
      {
        return _id.Value;
      }
      set
      {
        _id.Value = value;
      }
    }

    public string Name
    {
      get
      {
        return _name.Value;
      }
      set
      {
        _name.Value = value;
      }
    }

    /// <summary>
    /// Runtime class name, so a subclass reports its own name.
    /// </summary>
    public string TypeName
    {
      get
      {
        return this.GetType().Name;
      }
    }

    public string IdentyfyingName
    {
      get
      {
        return _identityingName.Value;
      }
      set
      {
        _identityingName.Value = value;
      }
    }

    public RefreshPropertyDelegates RefreshPropertyDelegates { get; set; }

    /// <summary>
    /// Flattens the given collections in order and keeps any duplicates.
    /// </summary>
    public static IEnumerable<TD> Combine<TD>(params ICollection<TD>[] toCombine)
    {
      return toCombine.SelectMany(x => x);
    }

    protected TW Wrapper
    {
      get { return _wrapper; }
      set { _wrapper = value; }
    }

    public MountingElementBase Parent
    {
      get { return _parent; }
      protected set { _parent = value; }
    }

    /// <summary>
    /// Includes this node when it is a surface itself, then adds its direct items that are
    /// surfaces, without recursing.
    /// </summary>
    public List<MountingSurfaceBase> MountingSurfaces
    {
      get
      {
        List<MountingSurfaceBase> toReturn = new List<MountingSurfaceBase>();
        if (this is MountingSurfaceBase)
        {
          toReturn.Add(this as MountingSurfaceBase);
        }
        toReturn.AddRange(this.Where(e => e is MountingSurfaceBase).OfType<MountingSurfaceBase>());

        return toReturn;
      }
    }

    /// <summary>
    /// Get devices on Main Surface
    /// </summary>
    public List<TR> GetDevicesOfMainSurface<TD, TR>()
      where TD : DeviceElement
      where TR : DeviceElement
    {
      // Sorts again after the slave-surface devices are appended, because GetDevicesOfSurface has
      // only sorted the node's own devices. Here slaveMountingSurfacesInternal yields an empty
      // list unless a subclass overrides it.
      List<TR> toReturn = this.GetDevicesOfSurface<TD, TR>();
      toReturn.AddRange(slaveMountingSurfacesInternal(false).SelectMany(e => e.GetDevicesOfMainSurface<TD>()).OfType<TR>());

      toReturn.Sort(compareDevices);
      return toReturn;
    }

    /// <summary>
    /// Get devices on Own Surface
    /// </summary>
    public List<TR> GetDevicesOfSurface<TD, TR>()
      where TD : DeviceElement
      where TR : DeviceElement
    {
      List<TR> toReturn = new List<TR>();
      // Keeps devices of type TD that are also TR, so a TR that is not a TD is dropped.
      toReturn.AddRange(this.GetDevices<TD>().OfType<TR>());
      toReturn.Sort(compareDevices);
      return toReturn;
    }

    /// <summary>
    /// Get devices on Main Surface
    /// </summary>
    public List<TD> GetDevicesOfMainSurface<TD>() where TD : DeviceElement
    {
      return GetDevicesOfMainSurface<TD, TD>();
    }

    /// <summary>
    ///  Compare devices obtained from surface
    /// </summary>
    protected virtual int compareDevices(DeviceElement d1, DeviceElement d2)
    {
      // Higher Y comes first, and X breaks ties with the lower value first. For example, (X 5, Y
      // 20) precedes (X 10, Y 20), and both follow (X 0, Y 50).
      if (d1.Y > d2.Y)
      {
        return -1;
      }
      if (d1.Y < d2.Y)
      {
        return 1;
      }
      if (d1.X < d2.X)
      {
        return -1;
      }
      if (d1.X > d2.X)
      {
        return 1;
      }
      return 0;
    }

    /// <summary>
    /// Get all rails recursively
    /// </summary>
    public List<MountingRail> GetAllRails()
    {
      // Combines the rails from GetChildren with a full walk of _children; the walks overlap, so
      // Distinct removes the repeats.
      List<MountingRail> toReturn = new List<MountingRail>(this.GetChildren<MountingRail>());
      toReturn.AddRange(GetChildrenRecursively<MountingRail>(_children));
      return toReturn.Distinct().ToList();
    }

    /// <summary>
    ///  Get all children of type T1 recursively
    /// </summary>
    private IEnumerable<T1> GetChildrenRecursively<T1>(List<MountingElementBase> children)
    {
      List<T1> toReturn = new List<T1>();
      // Takes matches at this level, then descends into each child's Children and into every
      // surface the child holds as a list item.
      toReturn.AddRange(children.Where(e => e is T1).OfType<T1>());
      foreach (var child in children)
      {
        if ((child.Children != null) && (child.Children.Count > 0))
        {
          toReturn.AddRange(GetChildrenRecursively<T1>(child.Children));
        }
        if (child.Count > 0)
        {
          foreach (var surface in child)
          {
            toReturn.AddRange(GetChildrenRecursively<T1>(surface));
          }
        }
      }

      return toReturn;
    }
    /// <summary>
    /// Get device in all children (surfaces + element's children
    /// </summary>
    public List<TD> GetDevices<TD>() where TD : DeviceElement
    {
      // Collects all descendants as elements, then keeps those of type TD, unsorted.
      return new List<TD>(this.GetChildren<MountingElementBase>().Where(e => e is TD).OfType<TD>());
    }

    /// <summary>
    /// Get Children Collection foreach surface and children
    /// </summary>
    public List<TC> GetChildren<TC>() where TC : IMountingBase
    {
      List<TC> toReturn = new List<TC>();
      // Gathers matching list items, matching children and matching grandchildren, then recurses
      // only from items that match TC. Anything that does not match is never descended into, and
      // Distinct removes the overlaps.
      toReturn.AddRange(this.Where(e => e is TC).OfType<TC>());
      toReturn.AddRange(_children.Where(e => e is TC).OfType<TC>());
      List<TC> c3 = new List<TC>(_children.SelectMany(e => e.Children).Where(e => e is TC).OfType<TC>());

      toReturn.AddRange(c3);
      List<TC> c4 = new List<TC>(toReturn.SelectMany(e => e.GetChildren<TC>()));
      toReturn.AddRange(c4);

      return toReturn.Distinct().ToList();
    }

    /// <summary>
    /// Only direct items and direct children that are devices: no recursion and no sorting.
    /// </summary>
    protected List<DeviceElement> devicesOfMainSurface
    {
      get
      {
        List<DeviceElement> toReturn = new List<DeviceElement>();
        toReturn.AddRange(this.Where(e => e is DeviceElement).OfType<DeviceElement>());
        toReturn.AddRange(_children.Where(e => e is DeviceElement).OfType<DeviceElement>());
        return toReturn;
      }
    }

    /// <summary>
    /// Default hooks that return no surfaces; subclasses supply their main and slave surfaces.
    /// </summary>
    protected virtual List<MountingSurfaceBase> mainMountingSurfacesInternal
    {
      get
      {
        return new List<MountingSurfaceBase>();

      }
    }

    protected virtual List<MountingSurfaceBase> slaveMountingSurfacesInternal(bool withOwn)
    {
      return new List<MountingSurfaceBase>();
    }

    /// <summary>
    /// Defaults to null; the surface and rail classes override Surface and Rail to return
    /// themselves.
    /// </summary>
    public virtual MountingSurfaceBase MainSurface
    {
      get
      {
        return null;
      }
    }

    public virtual MountingSurfaceBase Surface
    {
      get
      {
        return null;
      }
    }

    public virtual MountingRailBase Rail
    {
      get
      {
        return null;
      }
    }

    #endregion
  }
}
