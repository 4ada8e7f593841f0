/*
 * Represents one end of a 3D connection as seen from the device named by the identifier string. It
 * computes that end's point in the mounting plane's local coordinates and the side of the device
 * the wire leaves from. The end is the start object when its device identifier equals the
 * identifier; any other case falls to the end object. Direction comes from the connection point's
 * direction vector when it is an exact unit vector along X or Y, otherwise from the device's
 * outline on the plane, or for unrouted connections from the two devices' Y positions. The merged
 * connection is reached through a Property wrapper and then preferred for bundling properties.
 */
namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.EplanStructure
{
    public class Connection : Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.ConnectionBase, System.IComparable<Connection>
    {
        /// <summary>
        /// Holds the merged connection through a LazyLoading.Property wrapper built around
        /// getMergedConnection, and MergedConnection reads it through Value.
        /// </summary>
        private Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.LazyLoading.Property<global::Eplan.EplApi.DataModel.MergedConnection> _mergedConnection;
        private readonly global::Eplan.EplApi.DataModel.E3D.Connection3D _connection3D;
        public global::Eplan.EplApi.DataModel.E3D.Connection3D Connection3D => _connection3D;

        /// <summary>
        /// The base receives a placeholder direction and point; the real values are written into
        /// the inherited fields in the body.
        /// </summary>
        public Connection(global::Eplan.EplApi.DataModel.E3D.Connection3D conn, global::Eplan.EplApi.DataModel.E3D.Plane plane, string identifier) : base(Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.ConnectionBase.Directions.Undefined, default(System.Windows.Media.Media3D.Point3D))
        {
            // Must be assigned before TransformCoordinate runs, because that method reads
            // _connection3D rather than its parameter.
            _connection3D = conn;
            _identifier = identifier;
            _direction = FixDirection(conn, identifier, plane);
            _firstCoordinate = TransformCoordinate(identifier, plane);
            _mergedConnection = new Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.LazyLoading.Property<global::Eplan.EplApi.DataModel.MergedConnection>(new Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.LazyLoading.LazyLoadingDelegate<global::Eplan.EplApi.DataModel.MergedConnection>(getMergedConnection), this);
        }

        /// <summary>
        /// Builds merged connections from an array that holds only this connection and keeps the
        /// first one; null when the API creates none.
        /// </summary>
        private global::Eplan.EplApi.DataModel.MergedConnection getMergedConnection()
        {
            global::Eplan.EplApi.DataModel.MergedConnection[] mergedConnections = global::Eplan.EplApi.DataModel.MergedConnection.CreateMergedConnections(new global::Eplan.EplApi.DataModel.Connection[] { _connection3D });
            if (mergedConnections.Length != 0)
            {
                return mergedConnections[0];
            }
            return null;
        }

        /// <summary>
        /// Null when getMergedConnection found no merged connection; ObjectForProperties relies on
        /// that to fall back to the raw 3D connection.
        /// </summary>
        public global::Eplan.EplApi.DataModel.MergedConnection MergedConnection => _mergedConnection.Value;

        /// <summary>
        /// The as-cast yields null both when there is no merged connection and when it is not a T,
        /// so callers must handle null.
        /// </summary>
        public override T GetMergedConnection<T>()
        {
            return _mergedConnection.Value as T;
        }

        /// <summary>
        /// An unrouted connection uses the location of the device at this end, from
        /// Helper3D.GetLocation. A routed connection uses the first route point for the start end
        /// and the last for the end end, mapped into the plane's frame. First and Last throw
        /// InvalidOperationException if a routed connection has no route points.
        /// </summary>
        private System.Windows.Media.Media3D.Point3D TransformCoordinate(string identifier, global::Eplan.EplApi.DataModel.E3D.Plane plane)
        {
            if (!_connection3D.IsRouted)
            {
                if (Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Utils.P8Utils.GetDeviceIdentifier(_connection3D.StartObject) == identifier)
                {
                    return Helper3D.GetLocation(_connection3D.StartObject, plane);
                }
                return Helper3D.GetLocation(_connection3D.EndObject, plane);
            }
            global::Eplan.EplApi.Base.PointD3D routePoint;
            if (Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Utils.P8Utils.GetDeviceIdentifier(_connection3D.StartObject) == identifier)
            {
                routePoint = System.Linq.Enumerable.First<global::Eplan.EplApi.Base.PointD3D>(_connection3D.RoutePoints);
            }
            else
            {
                routePoint = System.Linq.Enumerable.Last<global::Eplan.EplApi.Base.PointD3D>(_connection3D.RoutePoints);
            }
            return Transform(new System.Windows.Media.Media3D.Point3D(routePoint.X, routePoint.Y, routePoint.Z), plane.AbsoluteTransformation);
        }

        /// <summary>
        /// Matrix3D is a struct, so Invert changes only this parameter copy and the plane's own
        /// matrix stays as it was. Inverting maps world points into the plane's local frame. For
        /// example, a plane translated by (100, 0, 0) turns (150, 20, 0) into (50, 20, 0). Invert
        /// throws InvalidOperationException when the matrix has no inverse.
        /// </summary>
        private System.Windows.Media.Media3D.Point3D Transform(System.Windows.Media.Media3D.Point3D oPointA, System.Windows.Media.Media3D.Matrix3D oParentTransformation)
        {
            oParentTransformation.Invert();
            return oParentTransformation.Transform(oPointA);
        }

        /// <summary>
        /// Picks this end's device, its outermost route point and its connection point direction,
        /// and maps an axis-aligned direction straight to a side.
        /// </summary>
        private Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.ConnectionBase.Directions FixDirection(global::Eplan.EplApi.DataModel.E3D.Connection3D conn, string identifier, global::Eplan.EplApi.DataModel.E3D.Plane parentPlane)
        {
            if (!conn.IsRouted)
            {
                return FixDirectionNotRouted(conn, identifier, parentPlane);
            }
            // Stays (0, 0, 0) when the end has no connection point position, which matches none of
            // the axis tests and so falls through to the geometric check.
            global::Eplan.EplApi.Base.PointD3D pointDirection = default(global::Eplan.EplApi.Base.PointD3D);
            global::Eplan.EplApi.DataModel.E3D.Function3D device;
            global::Eplan.EplApi.Base.PointD3D routingPoint;
            if (Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Utils.P8Utils.GetDeviceIdentifier(conn.StartObject) == identifier)
            {
                device = conn.StartObject;
                routingPoint = System.Linq.Enumerable.First<global::Eplan.EplApi.Base.PointD3D>(conn.RoutePoints);
                if (conn.StartConnectionPointPosition != null)
                {
                    pointDirection = conn.StartConnectionPointPosition.DirectionOfConnectionPoint;
                }
            }
            else
            {
                device = conn.EndObject;
                routingPoint = System.Linq.Enumerable.Last<global::Eplan.EplApi.Base.PointD3D>(conn.RoutePoints);
                if (conn.EndConnectionPointPosition != null)
                {
                    pointDirection = conn.EndConnectionPointPosition.DirectionOfConnectionPoint;
                }
            }
            // The tests use exact equality, so only exact unit vectors match; (0, 0, 1) or
            // (0.7071, 0.7071, 0) goes to GetNearestSideOfTheDevice.
            if (pointDirection.X == 0d && pointDirection.Y == 1d && pointDirection.Z == 0d)
            {
                return Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.ConnectionBase.Directions.Up;
            }
            if (pointDirection.X == 0d && pointDirection.Y == -1d && pointDirection.Z == 0d)
            {
                return Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.ConnectionBase.Directions.Down;
            }
            if (pointDirection.X == 1d && pointDirection.Y == 0d && pointDirection.Z == 0d)
            {
                return Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.ConnectionBase.Directions.Right;
            }
            if (pointDirection.X == -1d && pointDirection.Y == 0d && pointDirection.Z == 0d)
            {
                return Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.ConnectionBase.Directions.Left;
            }
            return GetNearestSideOfTheDevice(device, routingPoint, parentPlane);
        }

        /// <summary>
        /// Returns only Up or Down, with ties going to Up. For example, own Y 200 against other Y
        /// 500 gives Up, and own Y 600 gives Down.
        /// </summary>
        private Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.ConnectionBase.Directions FixDirectionNotRouted(global::Eplan.EplApi.DataModel.E3D.Connection3D conn, string identifier, global::Eplan.EplApi.DataModel.E3D.Plane parentPlane)
        {
            global::Eplan.EplApi.DataModel.E3D.Function3D ownDevice;
            global::Eplan.EplApi.DataModel.E3D.Function3D otherDevice;
            if (Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Utils.P8Utils.GetDeviceIdentifier(conn.StartObject) == identifier)
            {
                ownDevice = conn.StartObject;
                otherDevice = conn.EndObject;
            }
            else
            {
                ownDevice = conn.EndObject;
                otherDevice = conn.StartObject;
            }
            // Both locations come from the same parent plane, so their Y values are in one frame
            // and can be compared.
            System.Windows.Media.Media3D.Point3D ownLocation = Helper3D.GetLocation(ownDevice, parentPlane);
            System.Windows.Media.Media3D.Point3D otherLocation = Helper3D.GetLocation(otherDevice, parentPlane);
            if (ownLocation.Y <= otherLocation.Y)
            {
                return Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.ConnectionBase.Directions.Up;
            }
            return Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.ConnectionBase.Directions.Down;
        }

        /// <summary>
        /// Projects the route point and the device's bounding box corners onto the plane's XY. The
        /// rectangle's diagonal and anti-diagonal split it into four triangles, one per side. For
        /// lowerLeft (0,0) and upperRight (100,50), the diagonal is y = 0.5x and the anti-diagonal
        /// y = -0.5x + 50. Point (50,60) lies above both and gives Up. Point (-10,25) lies above
        /// the diagonal only and gives Left. Point (110,25) lies above the anti-diagonal only and
        /// gives Right.
        /// </summary>
        private Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.ConnectionBase.Directions GetNearestSideOfTheDevice(global::Eplan.EplApi.DataModel.E3D.Function3D device, global::Eplan.EplApi.Base.PointD3D routingPoint, global::Eplan.EplApi.DataModel.E3D.Plane parentPlane)
        {
            System.Windows.Media.Media3D.Point3D routingPointOnPlane = Transform(new System.Windows.Media.Media3D.Point3D(routingPoint.X, routingPoint.Y, routingPoint.Z), parentPlane.AbsoluteTransformation);
            global::Eplan.EplApi.Base.PointD point = new global::Eplan.EplApi.Base.PointD(routingPointOnPlane.X, routingPointOnPlane.Y);

            double minX = device.BoundingBox.X;
            double minY = device.BoundingBox.Y;
            double minZ = device.BoundingBox.Z;
            // The box corners are in the macro's own coordinates, so they are first taken to world
            // space by the macro transformation and then into the plane frame.
            System.Windows.Media.Media3D.Point3D minCorner = device.AbsoluteTransformationOfMacro.Transform(new System.Windows.Media.Media3D.Point3D(minX, minY, minZ));
            System.Windows.Media.Media3D.Point3D minCornerOnPlane = Transform(minCorner, parentPlane.AbsoluteTransformation);
            global::Eplan.EplApi.Base.PointD lowerLeft = new global::Eplan.EplApi.Base.PointD(minCornerOnPlane.X, minCornerOnPlane.Y);

            double maxX = device.BoundingBox.X + device.BoundingBox.SizeX;
            double maxY = device.BoundingBox.Y + device.BoundingBox.SizeY;
            double maxZ = device.BoundingBox.Z + device.BoundingBox.SizeZ;
            System.Windows.Media.Media3D.Point3D maxCorner = device.AbsoluteTransformationOfMacro.Transform(new System.Windows.Media.Media3D.Point3D(maxX, maxY, maxZ));
            System.Windows.Media.Media3D.Point3D maxCornerOnPlane = Transform(maxCorner, parentPlane.AbsoluteTransformation);
            global::Eplan.EplApi.Base.PointD upperRight = new global::Eplan.EplApi.Base.PointD(maxCornerOnPlane.X, maxCornerOnPlane.Y);

            double diagonalSlope = (upperRight.Y - lowerLeft.Y) / (upperRight.X - lowerLeft.X);
            double diagonalOffset = lowerLeft.Y - diagonalSlope * lowerLeft.X;

            // The other two corners are rebuilt from the projected extremes, so the rectangle is
            // axis-aligned in the plane frame.
            global::Eplan.EplApi.Base.PointD upperLeft = new global::Eplan.EplApi.Base.PointD(lowerLeft.X, upperRight.Y);
            global::Eplan.EplApi.Base.PointD lowerRight = new global::Eplan.EplApi.Base.PointD(upperRight.X, lowerLeft.Y);
            double antiDiagonalSlope = (lowerRight.Y - upperLeft.Y) / (lowerRight.X - upperLeft.X);
            double antiDiagonalOffset = upperLeft.Y - antiDiagonalSlope * upperLeft.X;

            // The comparisons use >=, so a point lying exactly on a diagonal counts as above it.
            if (point.Y >= diagonalSlope * point.X + diagonalOffset)
            {
                if (point.Y >= antiDiagonalSlope * point.X + antiDiagonalOffset)
                {
                    return Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.ConnectionBase.Directions.Up;
                }
                return Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.ConnectionBase.Directions.Left;
            }
            if (point.Y >= antiDiagonalSlope * point.X + antiDiagonalOffset)
            {
                return Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.ConnectionBase.Directions.Right;
            }
            return Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.ConnectionBase.Directions.Down;
        }

        /// <summary>
        /// Uses the ordering defined on ConnectionBase without change.
        /// </summary>
        public int CompareTo(Connection other)
        {
            return base.CompareTo(other);
        }

        /// <summary>
        /// Calling MergedConnection here goes through the Property wrapper, so the first property
        /// read may trigger getMergedConnection.
        /// </summary>
        protected global::Eplan.EplApi.DataModel.StorableObject ObjectForProperties
        {
            get
            {
                if (MergedConnection != null)
                {
                    return MergedConnection;
                }
                return _connection3D;
            }
        }

        /// <summary>
        /// True when either the manually bundled property or the previously bundled property is
        /// non-empty on the merged connection, or on the 3D connection when there is no merged
        /// connection.
        /// </summary>
        public override bool IsBundledManualOrPreviously
        {
            get
            {
                return !string.IsNullOrEmpty(Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Utils.P8Utils.GetProperty(ObjectForProperties, global::Eplan.EplApi.DataModel.Properties.Connection.CONNECTION_BUNDLED_MANUALLY))
                    || !string.IsNullOrEmpty(Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Utils.P8Utils.GetProperty(ObjectForProperties, global::Eplan.EplApi.DataModel.Properties.Connection.CONNECTION_BUNDLED_PREVIOUSLY));
            }
        }

        /// <summary>
        /// Reads from the 3D connection directly, not from ObjectForProperties.
        /// </summary>
        public override string FromDT => Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Utils.P8Utils.GetProperty(_connection3D, global::Eplan.EplApi.DataModel.Properties.Connection.CONNECTION_SOURCE_FULL_DT);

        public override string ToDT => Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Utils.P8Utils.GetProperty(_connection3D, global::Eplan.EplApi.DataModel.Properties.Connection.CONNECTION_TARGET_FULL_DT);

        /// <summary>
        /// Returns false for null and for ConnectionBase instances of another type.
        /// </summary>
        public override bool IsSameEplanConnection(Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.ConnectionBase conn)
        {
            Connection other = conn as Connection;
            // Both sides are cast to StorableObject, so the == used is the one resolved for that
            // static type.
            return other != null && (global::Eplan.EplApi.DataModel.StorableObject)_connection3D == (global::Eplan.EplApi.DataModel.StorableObject)other._connection3D;
        }
    }
}
