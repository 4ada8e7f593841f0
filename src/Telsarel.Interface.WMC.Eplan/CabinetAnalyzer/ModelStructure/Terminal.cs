/*
 * Models a terminal that can absorb neighbouring terminals into SubElements, so one object stands
 * for a whole group. Width, LastElementFromGroup, placements and connections cover the terminal
 * plus its subelements, while WidthWithoutSubelements and OriginalX describe the terminal alone. A
 * terminal's own width comes from the distance between its LVC1 and LVC2 mates when both exist.
 * Refresh and removal walk down into the subelements to keep the group consistent.
 */
using System.Collections.Generic;
using System.Linq;
using WMC.DataExchange.Interfaces.Base;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.LazyLoading;
using Eplan.EplApi.DataModel;
using Eplan.EplApi.DataModel.E3D;
using Eplan.EplApi.DataModel.MasterData;
using Eplan.EplApi.HEServices;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure
{
    public class Terminal : DeviceElement
    {
        public Terminal FirstElement { get; set; }
        private string nameIdentyfying;
        public List<DeviceElement> SubElements { get; set; }

        public Terminal(IMountingWrapper mountingElementWrapper, IObjectFactory objectFactory, MountingElementBase parent,
            MountingSurfaceBase surface)
            : base(mountingElementWrapper, objectFactory, parent, surface)
        {
            // Stored once here; IsMyNextOject compares this stored text with the other terminal's.
            nameIdentyfying = mountingElementWrapper.DtIdentyfying;
            // A terminal that is not grouped is its own first element.
            FirstElement = this;
            SubElements = new List<DeviceElement>();
        }

        public override void RefreshAllValues()
        {
            // Invalidates this terminal's own cached properties first, then each subelement's, so
            // a refresh reaches the whole group.
            RefreshPropertyDelegates.RefreshAllProperties();
            foreach (var subElement in SubElements)
            {
                subElement.RefreshAllValues();
            }
        }

        public override bool IsMyNextOject(DeviceElement dev)
        {
            // Example: centre 100, own width 10 and Width 10 give first = 100 + (10 − 5) = 105. A
            // dev with centre 112 and width 10 gives second = 107. The difference of 2 is less
            // than 10, so a dev with the same identifying text is accepted.
            var first = OriginalCentreX + (Width - WidthWithoutSubelements / 2);
            var second = dev.OriginalCentreX - dev.WidthWithoutSubelements / 2;
            return (dev is Terminal) && nameIdentyfying.Equals((dev as Terminal).nameIdentyfying) &&
                   System.Math.Abs(first - second) < dev.WidthWithoutSubelements;
        }

        public override double OriginalX
        {
            // This is the left edge of the terminal alone, derived from its centre; subelements do
            // not shift it.
            get => OriginalCentreX - WidthWithoutSubelements / 2;
            set => throw new System.NotSupportedException();
        }

        public override bool IsMyNeighbourLeft(DeviceElement dev)
        {
            // Adjacent when this left edge lies within 5 units of dev's right edge.
            return System.Math.Abs(OriginalX - (dev.OriginalX + dev.Width)) < 5;
        }

        public override bool IsMyNeighbourRight(DeviceElement dev)
        {
            // This uses the group Width, so the right edge is that of the last subelement when
            // there are any.
            return System.Math.Abs(OriginalX + Width - dev.OriginalX) < 5;
        }

        public override DeviceElement FirstElementFromGroup
        {
            get => this;
            set => throw new System.NotSupportedException();
        }

        public override DeviceElement LastElementFromGroup
        {
            get
            {
                if (SubElements != null && SubElements.Count > 0)
                {
                    // Chooses the subelement with the greatest OriginalCentreX; a centre must
                    // exceed the start value of −1 to be chosen.
                    double posMax = -1;
                    DeviceElement lastElementMax = null;
                    foreach (var lastElement in SubElements)
                    {
                        if (lastElement.OriginalCentreX > posMax)
                        {
                            posMax = lastElement.OriginalCentreX;
                            lastElementMax = lastElement;
                        }
                    }

                    return lastElementMax;
                }

                return this;
            }
            set => throw new System.NotSupportedException();
        }

        public override List<TC> GetAllPlacements3D<TC>()
        {
            List<TC> placements = new List<TC>();
            // The terminal's own placement always comes first; the as cast yields null if that
            // placement is not a TC.
            placements.Add(_wrapper.Placement3D as TC);
            // Subelements are sorted by X here, so the order in which Encapsulate added them does
            // not matter.
            foreach (var dev in SubElements.OrderBy(a => a.X))
            {
                placements.Add(dev.Placement3D<TC>());
            }

            return placements;
        }

        public override List<PlacementInfo<TC>> GetAllPlacements3DWithAccessories<TC>()
        {
            List<PlacementInfo<TC>> placements = new List<PlacementInfo<TC>>();
            placements.Add(new PlacementInfo<TC>
                { Placement = _wrapper.Placement3D as TC, IsAccessories = false });
            // The order is: own placement, then its non-mechanical accessories flagged
            // IsAccessories, then each subelement by X, followed by that subelement's accessories.
            foreach (var acc in Accessories)
            {
                if (acc is MechanicalAccessory) continue;
                foreach (var plAcc in acc.GetAllPlacements3D<TC>())
                {
                    placements.Add(new PlacementInfo<TC> { Placement = plAcc, IsAccessories = true });
                }
            }

            foreach (var dev in SubElements.OrderBy(a => a.X))
            {
                placements.Add(new PlacementInfo<TC>{Placement = dev.Placement3D<TC>(), IsAccessories = false});
                foreach (var acc in dev.Accessories)
                {
                    if(acc is MechanicalAccessory) continue;
                    foreach (var plAcc in acc.GetAllPlacements3D<TC>())
                    {
                        placements.Add(new PlacementInfo<TC> { Placement = plAcc, IsAccessories = true });
                    }
                }
            }

            return placements;
        }

        public override double WidthWithoutSubelements
        {
            get
            {
                // This is the terminal's own placement, because GetAllPlacements3D puts it first.
                var plc = GetAllPlacements3D<Placement3D>().First();
                var mates = plc.GetTargetMates();
                if (mates.Any(q => q.Name.Equals("LVC1")))
                {
                    if (mates.Any(q => q.Name.Equals("LVC2")))
                    {
                        // Example: an LVC1 offset of (0,0,0) and an LVC2 offset of (6,0,0) give a
                        // width of 6. If either mate is missing, the cached base width is used.
                        var LVC2Plc = plc.FindTargetMate("LVC2", true).Transformation;
                        var LVC1Plc = plc.FindTargetMate("LVC1", true).Transformation;
                        var pl2 = new System.Windows.Media.Media3D.Point3D(LVC2Plc.OffsetX, LVC2Plc.OffsetY, LVC2Plc.OffsetZ);
                        var pl1 = new System.Windows.Media.Media3D.Point3D(LVC1Plc.OffsetX, LVC1Plc.OffsetY, LVC1Plc.OffsetZ);

                        return (pl2 - pl1).Length;
                    }
                }

                return _width.Value;
            }
            set => throw new System.NotSupportedException();
        }

        public override double Width
        {
            get
            {
                if (SubElements != null && SubElements.Count > 0)
                {
                    // Takes the last subelement in insertion order. Example: OriginalX 100, last
                    // centre 130 and last own width 10 give 130 + 5 − 100 = 35.
                    var last = SubElements.Last();
                    return last.OriginalCentreX + last.WidthWithoutSubelements / 2 - OriginalX;
                }

                return WidthWithoutSubelements;
            }
            set => throw new System.NotSupportedException();
        }

        public override double X => _x.Value;

        public override void Encapsulate(DeviceElement dev)
        {
            // Appended with no ordering or duplicate check.
            SubElements.Add(dev);
        }

        public override List<ConnectionBase> Connections
        {
            get
            {
                List<ConnectionBase> connections = new List<ConnectionBase>();
                // A new list is built on every read. A connection is kept only if no kept
                // connection is the same EPLAN connection, so connections shared with subelements
                // appear once.
                foreach (var conn in base.Connections)
                {
                    if (!connections.Any(c => c.IsSameEplanConnection(conn)))
                    {
                        connections.Add(conn);
                    }
                }

                foreach (var conn in SubElements.SelectMany(e => e.Connections))
                {
                    if (!connections.Any(c => c.IsSameEplanConnection(conn)))
                    {
                        connections.Add(conn);
                    }
                }

                return connections;
            }
            set => throw new System.NotSupportedException();
        }

        public override void RemoveWithChildren()
        {
            if (Children != null)
            {
                foreach (var child in Children)
                {
                    child.RemoveWithChildren();
                }
            }

            if (SubElements != null)
            {
                foreach (var sE in SubElements)
                {
                    sE.RemoveWithChildren();
                }
            }

            // The wrapper is released after all children and subelements have been removed;
            // placement members then cannot be used, because they read _wrapper.
            _wrapper = null;
            Clear();
        }
    }
}
