/*
 * Models one connection of a device by its direction, its first point in 3D space, an identifier
 * and a cross section. The cross section is held in a Property<decimal> built over the overridable
 * internalCrossSection, with this object as its IPropertyUser, so reads and writes of CrossSection
 * go through that wrapper. The virtual members return empty, false, zero or default and ignore
 * assignments, so derived connection types supply the real values. Connections are ordered by
 * their coordinate along the axis of their own direction.
 */
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.LazyLoading;

using System;
using System.Windows.Media.Media3D;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure
{
    public class ConnectionBase : IComparable<ConnectionBase>, IPropertyUser
    {
        /// <summary>
        /// The values are distinct powers of two, but CompareTo tests them with ==, so a combined
        /// value is treated like Undefined.
        /// </summary>
        public enum Directions
        {
            Undefined = 0,
            Up = 1,
            Right = 2,
            Down = 4,
            Left = 8
        }

        #region Properties
        public DeviceElement Device { get; set; }
        #endregion

        #region Fields
        protected Directions _direction;
        protected Point3D _firstCoordinate;
        protected Property<decimal> _crossSection;
        protected string _identifier;
        #endregion

        #region Constructors, Destructor
        public ConnectionBase(Directions direction, Point3D firstCoordinate)
        { 
            _direction = direction;
            _firstCoordinate = firstCoordinate;
            // The wrapper takes its value source from internalCrossSection, so a derived type
            // changes the cross section by overriding that method, not this constructor.
            _crossSection = new Property<decimal>(internalCrossSection, this);

            RefreshPropertyDelegates = new RefreshPropertyDelegates();
        }

        /// <summary>
        /// This constructor leaves _crossSection and RefreshPropertyDelegates null. A derived type
        /// that uses it must set _crossSection before CrossSection is read, or the getter throws
        /// NullReferenceException.
        /// </summary>
        protected ConnectionBase()
        {
        }
        #endregion

        #region Public
        public virtual bool IsSameEplanConnection(ConnectionBase conn)
        {
            return false;
        }

        public string Identifier
        {
            get
            {
                return _identifier;
            }
            set
            {
                _identifier = value;
            }
        }

        public Directions Direction
        {
            get
            {
                return _direction;
            }
            set
            {
                _direction = value;
            }
        }

        public Point3D FirstCoordinate
        {
            get
            {
                return _firstCoordinate;
            }
            set
            {
                _firstCoordinate = value;
            }
        }

        public virtual string FromDT { get { return string.Empty; } set { } }
        public virtual string ToDT { get { return string.Empty; } set { } }

        public decimal CrossSection
        {
            get
            {
                return _crossSection.Value;
            }
            set
            {
                _crossSection.Value = value;
            }
        }

        /// <summary>
        /// The base value is zero, and overrides supply the real cross section.
        /// </summary>
        protected virtual decimal internalCrossSection()
        {
            return decimal.Zero;
        }

        public virtual T GetMergedConnection<T>() where T : class
        {
            return default(T);
        }

        public virtual bool IsBundled { get { return false; } set { } }
        #endregion

        #region IComparable<ConnectionBase>
        /// <summary>
        /// Only this instance's Direction picks the axis, and other's direction is not consulted. A
        /// null other throws. Up and Down compare Z, Left and Right compare Y, and any other
        /// direction returns 0. Example: an Up connection at Z 10 compared with one at Z 25 returns
        /// -1, so it sorts first.
        /// </summary>
        public int CompareTo(ConnectionBase other)
        {
            if (Direction == Directions.Down || Direction == Directions.Up)
            {
                if (FirstCoordinate.Z > other.FirstCoordinate.Z)
                {
                    return 1;
                }
                else if (FirstCoordinate.Z == other.FirstCoordinate.Z)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else if (Direction == Directions.Right || Direction == Directions.Left)
            {
                if (FirstCoordinate.Y > other.FirstCoordinate.Y)
                {
                    return 1;
                }
                else if (FirstCoordinate.Y == other.FirstCoordinate.Y)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }

            return 0;
        }
        #endregion

        #region IPropertyUser
        public virtual bool IsBundledManualOrPreviously { get { return false; } set { } }
        public RefreshPropertyDelegates RefreshPropertyDelegates { get; set; }
        #endregion
    }
}
