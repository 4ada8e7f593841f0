/*
 * Models one device mounted in a cabinet. Its position and size are read through lazily evaluated
 * Property<double> objects, whose delegates ask the wrapper for values either relative to
 * _relatedSurface or with a null surface passed in. The constructor has to choose _relatedSurface
 * before it creates those properties, because every delegate reads that field each time it runs.
 * The device also owns its connections and accessories, and it merges both into one connection
 * list. Its grouping, neighbour and encapsulation members are virtual defaults that treat the
 * device as standing alone.
 */
using System.Linq;
using System.Collections.Generic;
using Eplan.EplApi.Base;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.EplanStructure;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.LazyLoading;
using Eplan.EplApi.DataModel.GraphicsEditor;


namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure
{
    public class DeviceElement : MountingElementBase
    {
        /// <summary>
        /// Surface that positions and sizes are measured against. The constructor sets it to
        /// MainSurface, or to Surface when MainSurface is null, and it can still end up null.
        /// </summary>
        protected MountingSurfaceBase _relatedSurface;
        /// <summary>
        /// _x, _y, _width and _height are read relative to _relatedSurface; the four _original
        /// fields pass null to the wrapper instead.
        /// </summary>
        protected Property<double> _x;
        protected Property<double> _y;
        protected Property<double> _width;
        protected Property<double> _height;
        protected Property<double> _originalX;
        protected Property<double> _originalY;
        protected Property<double> _originalWidth;
        protected Property<double> _originalHeight;
        /// <summary>
        /// The device's own accessories and connections; the Connections property merges the two.
        /// </summary>
        protected List<Accessory> _accessories = new List<Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.Accessory>();
        protected List<ConnectionBase> _connections = new List<ConnectionBase>();

        public DeviceElement(IMountingWrapper mountingElementWrapper, IObjectFactory objectFactory, MountingElementBase parent, MountingSurfaceBase surface)
            : base(mountingElementWrapper, objectFactory, parent, surface)
        {
            // The base constructor has already run at this point, so the MainSurface and Surface
            // overrides can be queried here.
            _relatedSurface = MainSurface;
            if (_relatedSurface == null)
            {
                _relatedSurface = Surface;
            }
            // Each property gets a value delegate plus this object as its owner, presumably so
            // that RefreshAllValues can refresh them.
            _x = new Property<double>(internal_x, this);
            _y = new Property<double>(internal_y, this);
            _width = new Property<double>(internal_width, this);
            _height = new Property<double>(internal_height, this);
            _originalX = new Property<double>(internal_originalX, this);
            _originalY = new Property<double>(internal_originalY, this);
            _originalWidth = new Property<double>(internal_originalWidth, this);
            _originalHeight = new Property<double>(internal_originalHeight, this);
        }

        #region Properties

        public MountingSurfaceBase RelatedSurface
        {
            get { return _relatedSurface; }
            set { _relatedSurface = value; }
        }

        public  List<Accessory> Accessories
        {
            get { return _accessories; }
            set { _accessories = value; }
        }

        /// <summary>
        /// Delegates to the RefreshPropertyDelegates object that the base class holds; it throws if
        /// that object was never set.
        /// </summary>
        public virtual void RefreshAllValues()
        {
            RefreshPropertyDelegates.RefreshAllProperties();
        }

        /// <summary>
        /// X and Y are centre coordinates, because internal_x and internal_y read
        /// CenterPositionAccordingSurface.
        /// </summary>
        public virtual double X
        {
            get
            {
                return _x.Value;
            }
            set
            {
                _x.Value = value;
            }
        }

        public virtual double Y
        {
            get
            {
                return _y.Value;
            }
            set
            {
                _y.Value = value;
            }
        }

        public virtual double Width
        {
            get
            {
                return _width.Value;
            }
            set
            {
                _width.Value = value;
            }
        }

        /// <summary>
        /// Reads and writes the same _width value as Width; being virtual, it lets subclasses
        /// measure differently.
        /// </summary>
        public virtual double WidthWithoutSubelements
        {
            get
            {
                return _width.Value;
            }
            set
            {
                _width.Value = value;
            }
        }

        public virtual double Height
        {
            get
            {
                return _height.Value;
            }
            set
            {
                _height.Value = value;
            }
        }

        /// <summary>
        /// Left edge derived from the centre: for example, an OriginalCentreX of 100 and an
        /// OriginalWidth of 40 give 80.
        /// </summary>
        public virtual double OriginalX
        {
            get
            {
                return OriginalCentreX - OriginalWidth / 2;
            }
        }

        public virtual double OriginalCentreX
        {
            get
            {
                return _originalX.Value;
            }
            set
            {
                _originalX.Value = value;
            }
        }

        public virtual double OriginalCentreY
        {
            get
            {
                return _originalY.Value;
            }
            set
            {
                _originalY.Value = value;
            }
        }

        public virtual double OriginalWidth
        {
            get
            {
                return _originalWidth.Value;
            }
            set
            {
                _originalWidth.Value = value;
            }
        }

        public virtual double OriginalHeight
        {
            get
            {
                return _originalHeight.Value;
            }
            set
            {
                _originalHeight.Value = value;
            }
        }

        /// <summary>
        /// Builds a new list on every call: a copy of the device's own connections followed by
        /// every accessory's connections. Adding to the result does not change the device.
        /// </summary>
        public virtual List<ConnectionBase> Connections
        {
            get
            {
                List<ConnectionBase> toReturn = new List<ConnectionBase>(this._connections);
                toReturn.AddRange(_accessories.SelectMany<Accessory, ConnectionBase>(e => e.Connections));
                return toReturn;
            }
        }

        /// <summary>
        /// Keeps only the connections whose IsBundledManualOrPreviously flag is false.
        /// </summary>
        public virtual List<ConnectionBase> ConnectionsToBundle
        {
            get
            {
                return Connections.Where(c => ! c.IsBundledManualOrPreviously).ToList();
            }
        }

        /// <summary>
        /// A standalone device is both the first and the last element of its own group; subclasses
        /// can override this to span several devices.
        /// </summary>
        public virtual DeviceElement FirstElementFromGroup
        {
            get
            {
                return this;
            }
        }

        public virtual DeviceElement LastElementFromGroup
        {
            get
            {
                return this;
            }
        }
        #endregion

        #region Functions

        /// <summary>
        /// Uses an 'as' cast, so it returns null when the placement is not of type TC.
        /// </summary>
        public TC GetPlacement3D<TC>() where TC : class
        {
            return Wrapper.Placement3D as TC;
        }

        /// <summary>
        /// Always returns a list of exactly one item, and that item is null when the cast fails.
        /// </summary>
        public virtual List<TC> GetAllPlacements3D<TC>() where TC : class
        {
            return new List<TC>() { Wrapper.Placement3D as TC };
        }

        /// <summary>
        /// These default to false, so a plain device is never matched as a neighbour or as the next
        /// object.
        /// </summary>
        public virtual bool IsMyNeighbourLeft(DeviceElement dev)
        {
            return false;
        }

        public virtual bool IsMyNeighbourRight(DeviceElement dev)
        {
            return false;
        }

        public virtual bool IsMyNextOject(DeviceElement dev)
        {
            return false;
        }

        /// <summary>
        /// Does nothing by default.
        /// </summary>
        public virtual void Encapsulate(DeviceElement dev)
        {

        }
        #endregion

        #region Property delegates

        /// <summary>
        /// The delegates read _relatedSurface when they run, so setting RelatedSurface affects
        /// every later evaluation.
        /// </summary>
        public double internal_x()
        {
            return _wrapper.CenterPositionAccordingSurface(_relatedSurface).X;
        }

        public double internal_y()
        {
            return _wrapper.CenterPositionAccordingSurface(_relatedSurface).Y;
        }

        public double internalx()
        {
            return _wrapper.CenterPositionAccordingSurface(_relatedSurface).X;
        }

        public double internal_width()
        {
            return _wrapper.SizeAccordingSurface(_relatedSurface).X;
        }

        public double internal_height()
        {
            return _wrapper.SizeAccordingSurface(_relatedSurface).Y;
        }

        /// <summary>
        /// Passes null where the other delegates pass _relatedSurface.
        /// </summary>
        public double internal_originalX()
        {
            return _wrapper.CenterPositionAccordingSurface(null).X;
        }

        public double internal_originalY()
        {
            return _wrapper.CenterPositionAccordingSurface(null).Y;
        }

        public double internal_originalWidth()
        {
            return _wrapper.SizeAccordingSurface(null).X;
        }

        public double internal_originalHeight()
        {
            return _wrapper.SizeAccordingSurface(null).Y;
        }
        #endregion
    }
}
