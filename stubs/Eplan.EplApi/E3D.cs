// Stand-in of EPLAN's Eplan.EplApi.DataModel.E3D: 3D placements with their parent, children, function and named
// mounting points (mates). Media3D types appear only in members that the export's 3D code calls (not run here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using Eplan.EplApi.MasterData;

namespace Eplan.EplApi.DataModel.E3D
{
    public enum PlacementOptions { None = 0, All = 1 }

    /// <summary>A transformation of which the callers read the offsets and the rotation terms.</summary>
    public class Transformation
    {
        public double OffsetX { get; set; }

        public double OffsetY { get; set; }

        public double M11 { get; set; } = 1;

        public double M21 { get; set; }
    }

    public class Placement3DPropertyList : FunctionBasePropertyList
    {
        internal Placement3DPropertyList(StorableObject o) : base(o) { }
    }

    public class Placement3D : StorableObject
    {
        internal readonly List<Mate> Mates = new List<Mate>();

        public new Placement3DPropertyList Properties => new Placement3DPropertyList(this);

        public Placement3D Parent
        {
            get => Linked<Placement3D>("placementParent");
            set => Link("placementParent", value);
        }

        public Placement3D[] Children => LinkedFrom<Placement3D>("placementParent").ToArray();

        public InstallationSpace InstallationSpace => this as InstallationSpace ?? Parent?.InstallationSpace;

        /// <summary>
        /// Only the offsets are read here, from properties 30001 and 30002; M11 stays 1 and M21
        /// stays 0, so no rotation is ever reported, unlike EPLAN.
        /// </summary>
        public Transformation RelativeTransformationOfMacro => new Transformation
        {
            OffsetX = new PropertyValue(this, 30001, 0).ToDouble(),
            OffsetY = new PropertyValue(this, 30002, 0).ToDouble(),
        };

        public Transformation RelativeTransformation => RelativeTransformationOfMacro;

        /// <summary>
        /// Always the identity matrix here, and the bounding boxes below are always Rect3D.Empty,
        /// whereas EPLAN computes them from the placement's geometry.
        /// </summary>
        public Matrix3D AbsoluteTransformation => Matrix3D.Identity;

        public Rect3D GetBoundingBox(bool bRelative) => Rect3D.Empty;

        public Rect3D GetBoundingBoxRelative() => Rect3D.Empty;

        /// <summary>
        /// The options argument is ignored here.
        /// </summary>
        public Mate FindSourceMate(string name, PlacementOptions options) =>
            Mates.FirstOrDefault(m => m.Name == name && m.IsSource);

        public Mate FindTargetMate(string name) => FindTargetMate(name, false);

        public Mate FindTargetMate(string name, bool bOnlyFree) =>
            Mates.FirstOrDefault(m => m.Name == name && !m.IsSource && (!bOnlyFree || m.SnappedBy == null));

        /// <summary>
        /// bOnlyFree is ignored here, so target mates that are already snapped are returned too,
        /// while EPLAN then returns only the free ones.
        /// </summary>
        public Mate[] GetTargetMates(bool bOnlyFree) => Mates.Where(m => !m.IsSource).ToArray();

        public override void Remove()
        {
            foreach (var mate in Parent?.Mates.Where(m => m.SnappedBy == this) ?? Enumerable.Empty<Mate>()) mate.SnappedBy = null;
            base.Remove();
        }
    }

    public class InstallationSpace : Placement3D
    {
    }

    public class Plane : Placement3D
    {
    }

    /// <summary>A 3D function: placement with name, article references and a 2D function it stands for.</summary>
    public class Function3D : Placement3D, IFunctionBase, IArticleUser
    {
        public new Placement3DPropertyList Properties => new Placement3DPropertyList(this);

        public string Name => (string)GetRaw(20001, 0) ?? string.Empty;

        public string VisibleName { get => (string)GetRaw(20005, 0); set => SetRaw(20005, 0, value); }

        public FunctionBase ParentFunction => Linked<FunctionBase>("function");

        public FunctionDefinition FunctionDefinition => FunctionDefinition.Parse(Project, (string)GetRaw(20188, 0));

        public ArticleReference[] ArticleReferences => LinkedFrom<ArticleReference>("parent").ToArray();

        public bool CanHaveArticleData => true;

        public ArticleReference AddArticleReference(string partNr) => AddArticleReference(partNr, "1", 1, true);

        public ArticleReference AddArticleReference(string partNr, string variantNr, int count, bool bAddToEnd) =>
            Project.AddArticleReference(this, partNr, variantNr, count);
    }

    public class Component : Function3D
    {
        /// <summary>Creates the component of a part: its article reference and the mates of the part's data.</summary>
        public void Create(Project project, string partNr, string variantNr)
        {
            project.Add(this);
            AddArticleReference(partNr, variantNr, 1, true);
            var part = project.PartsDatabase.GetPart(partNr, variantNr);
            foreach (var mate in part?.Mates ?? Enumerable.Empty<Mate>())
            {
                Mates.Add(Mate.Make(this, mate.Name, mate.IsSource, mate.Kind));
            }
        }
    }

    public class MountingRail : Function3D
    {
    }

    public class RoutingHose : Function3D
    {
    }

    public class RoutingAccessory : Function3D
    {
    }

    public class Drilling : Placement3D
    {
        public FunctionDefinition FunctionDefinition => FunctionDefinition.Parse(Project, (string)GetRaw(20188, 0));

        /// <summary>
        /// Never set in this stub, so both parameters are always 0.
        /// </summary>
        public double Parameter1 { get; }

        public double Parameter2 { get; }
    }

    /// <summary>A named mounting point: a source mate snaps to a target mate of the same kind.</summary>
    public class Mate
    {
        internal Mate(Placement3D owner, string name, bool isSource, string kind)
        {
            Owner = owner;
            Name = name;
            IsSource = isSource;
            Kind = kind ?? "point";
        }

        internal Placement3D Owner { get; }

        internal bool IsSource { get; }

        internal string Kind { get; }

        internal Placement3D SnappedBy { get; set; }

        internal static Mate Make(Placement3D owner, string name, bool isSource, string kind) =>
            kind == "line" ? new LineMate(owner, name, isSource) : (Mate)new PointMate(owner, name, isSource);

        public string Name { get; }

        /// <summary>
        /// Always the identity matrix here, whereas EPLAN gives the mate's real position.
        /// </summary>
        public Matrix3D Transformation => Matrix3D.Identity;

        public bool CanSnapTo(Mate target) =>
            IsSource && !target.IsSource && Kind == target.Kind && (target.SnappedBy == null || target.SnappedBy == Owner);

        public void SnapTo(Mate target)
        {
            if (!CanSnapTo(target)) throw new InvalidOperationException($"Mate {Name} cannot snap to {target.Name}");
            target.SnappedBy = Owner;
            Owner.Parent = target.Owner;
            Owner.SetRaw(30010, 0, target.Name);
        }
    }

    public class PointMate : Mate
    {
        internal PointMate(Placement3D owner, string name, bool isSource) : base(owner, name, isSource, "point") { }
    }

    public class LineMate : Mate
    {
        internal LineMate(Placement3D owner, string name, bool isSource) : base(owner, name, isSource, "line") { }
    }
}
