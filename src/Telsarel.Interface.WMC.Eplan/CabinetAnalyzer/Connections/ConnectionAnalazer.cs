/*
 * Gathers the project's 3D connections and keeps them for device lookups. The connections are
 * either handed in or found by scanning the project, and when a placement selection exists the
 * scan keeps only connections that touch a selected placement. The list is cached on the first
 * read of projectConnections, unless the constructor already supplied one. Private helpers cut a
 * bounding box into fixed-width strips in the XZ or ZY plane, pick the connections whose first
 * coordinate falls in a strip, and order them. Another helper maps a point through an inverted
 * parent matrix.
 */
using System.Collections.Generic;
using Eplan.EplApi.Base;
using Eplan.EplApi.DataModel;
using Eplan.EplApi.DataModel.E3D;
using Eplan.EplApi.HEServices;

using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Utils;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.EplanStructure;
using System.Windows.Media.Media3D;
using System.Windows;
using System.Linq;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces;
using Connection = Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.EplanStructure.Connection;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Connections
{
    /// <summary>
    /// Collects the 3D connections of the project (optionally limited to the selected placements)
    /// and serves as factory for <see cref="Connection"/>
    /// </summary>
    public class ConnectionAnalazer:IConnectionFactory
    {
        /// <summary>
        /// Null until filled, either from the constructor's connections or by the lazy getter
        /// below.
        /// </summary>
        private List<Connection3D> _projectConnections;
      
        /// <summary>
        /// Null means no placement filter, and the scan then keeps every 3D connection.
        /// </summary>
        private List<Placement3D> _selectedPlacements;
        private readonly Project _project;

        #region Private attributes for Convex generator

        /// <summary>
        /// Width of each full strip from GetStripsXZ and GetStripsZY; the last strip takes whatever
        /// remains.
        /// </summary>
        private const int StripWidth = 7;

        #endregion Private attributes for Convex generator

        public ConnectionAnalazer(Project proj, Connection3D[] connections, Placement3D[] placements)
        {
            _project = proj;
            // A null connections array leaves the cache empty, so the project is scanned on
            // demand. A non-null array, even an empty one, is used as is and is never filtered by
            // placements.
            if (connections != null)
            {
                _projectConnections = connections.ToList();
            }
            if (placements != null)
            {
                _selectedPlacements = placements.ToList();
            }
        }

        /// <summary>
        /// Lazy accessor: the first read runs the project scan and caches the result, and later
        /// reads reuse the same list.
        /// </summary>
        private List<Connection3D> projectConnections
        {
            get
            {
                if (_projectConnections == null)
                {
                    _projectConnections = GetConnections3DFromSelectedProject();
                }
                return _projectConnections;
            }
        }

        /// <summary>
        /// Scans the project afresh on every call and leaves the cache untouched. A connection is
        /// kept if no placement selection exists, or if its start object, else its end object, is
        /// one of the selected placements.
        /// </summary>
        public List<Connection3D> GetConnections3DFromSelectedProject()
        {
            List<Connection3D> connections = new List<Connection3D>();
            foreach (var connection in new DMObjectsFinder(_project).GetConnections(new ConnectionsFilter()))
            {
                
                // Skips results that are not 3D connections.
                if (connection as Connection3D is Connection3D conn3d)
                {
                    if ((_selectedPlacements == null) || (_selectedPlacements.Contains((Placement3D)conn3d.StartObject)) ||
                        (_selectedPlacements.Contains((Placement3D)conn3d.EndObject)))
                    {
                        connections.Add(conn3d);
                    }
                }
            }
            return connections;
        }


        #region ConnectionFactory
        public List<Connection> GetConnectionForDevice(Function3D device, Plane plane)
        {
            return new List<Connection>();
        }


        /// <summary>
        /// Keeps the connections whose first coordinate, projected to (X, Z), lies in the strip,
        /// passing isFirst and isLast on to IsWithin. They are returned in a new list sorted by
        /// Connection's default ordering, so connInfos keeps its own order.
        /// </summary>
        private List<Connection> SortConnectionForStripXZ(Rect strip, List<Connection> connInfos, bool isFirst, bool isLast)
        {
            List<Connection> onlyCurrent = new List<Connection>();
            List<Connection> connectionInfos = connInfos.FindAll(c => ContainersMethods.IsWithin(
                strip, new Point(c.FirstCoordinate.X, c.FirstCoordinate.Z), isFirst, isLast));

            foreach (var ci in connectionInfos)
            {
                onlyCurrent.Add(ci);
            }
            onlyCurrent.Sort();

            return onlyCurrent;
        }

        /// <summary>
        /// Same as the XZ variant, but the first coordinate is projected to (Z, Y).
        /// </summary>
        private List<Connection> SortConnectionForStripZY(Rect strip, List<Connection> connInfos, bool isFirst, bool isLast)
        {
            List<Connection> onlyCurrent = new List<Connection>();
            List<Connection> connectionInfos = connInfos.FindAll(c => ContainersMethods.IsWithin(strip,
                    new Point(c.FirstCoordinate.Z, c.FirstCoordinate.Y), isFirst, isLast));

            foreach (var ci in connectionInfos)
            {
                onlyCurrent.Add(ci);
            }
            onlyCurrent.Sort();

            return onlyCurrent;
        }

        /// <summary>
        /// Cuts the X extent into StripWidth-wide strips spanning the full Z height, then appends
        /// one strip for the remainder. Example: sizeX 20.5 gives 20/7 = 2 full strips at X+0 and
        /// X+7, plus a last strip at X+14 that is 6.5 wide. If sizeX is an exact multiple of 7, the
        /// last strip has zero width.
        /// </summary>
        private List<Rect> GetStripsXZ(Point3D boundingBoxPoint, double sizeX, double sizeZ)
        {
            List<Rect> strips = new List<Rect>();
            int stripsAmount = ((int)sizeX) / StripWidth;
            for (int i = 0; i < stripsAmount; i++)
            {
                strips.Add(new Rect(new Point(boundingBoxPoint.X + i * StripWidth, boundingBoxPoint.Z), new Size(StripWidth, sizeZ)));
            }
            double lastWidth = sizeX - stripsAmount * StripWidth;
            strips.Add(new Rect(new Point(boundingBoxPoint.X + stripsAmount * StripWidth, boundingBoxPoint.Z), new Size(lastWidth, sizeZ)));

            return strips;
        }

        /// <summary>
        /// Same cutting along Z, with each strip spanning the full sizeY.
        /// </summary>
        private List<Rect> GetStripsZY(Point3D boundingBoxPoint, double sizeZ, double sizeY)
        {
            List<Rect> strips = new List<Rect>();
            int stripsAmount = ((int)sizeZ) / StripWidth;
            for (int i = 0; i < stripsAmount; i++)
            {
                strips.Add(new Rect(new Point(boundingBoxPoint.Z + i * StripWidth, boundingBoxPoint.Y), new Size(StripWidth, sizeY)));
            }
            double lastWidth = sizeZ - stripsAmount * StripWidth;
            strips.Add(new Rect(new Point(boundingBoxPoint.Z + stripsAmount * StripWidth, boundingBoxPoint.Y), new Size(lastWidth, sizeY)));

            return strips;
        }

        /// <summary>
        /// Преобразует между двумя ск
        /// </summary>
        private Point3D Transform(Point3D oPointA, Matrix3D oParentTransformation)
        {
            // Matrix3D is a value type, so inverting the parameter leaves the caller's matrix
            // unchanged; the point is then mapped by the inverse. Invert throws
            // InvalidOperationException if the matrix is not invertible.
            oParentTransformation.Invert();
            return oParentTransformation.Transform(oPointA);
        }

        /// <summary>
        /// Returns the connections whose start or end object yields the given device identifier;
        /// the first use triggers the lazy project scan.
        /// </summary>
        private List<Connection3D> GetConnectionForDevice(string id)
        {
            List<Connection3D> connections = new List<Connection3D>();
            foreach (var connection in projectConnections)
            {
                if (P8Utils.GetDeviceIdentifier(connection.StartObject) == id)
                {
                    connections.Add(connection);
                    // Continue stops a connection with both ends on the device from being added
                    // twice.
                    continue;
                }

                if (P8Utils.GetDeviceIdentifier(connection.EndObject) == id)
                {
                    connections.Add(connection);
                }
            }

            return connections;
        }
        #endregion
    }

}
