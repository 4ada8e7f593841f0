// Stand-in of EPLAN's Eplan.EplApi.DataModel: plain objects whose properties are stored by EPLAN property
// number and read back through the typed property lists the callers use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Eplan.EplApi.DataModel.E3D;

namespace Eplan.EplApi.DataModel
{
    public struct AnyPropertyId
    {
        public AnyPropertyId(int id) { AsInt = id; }

        public int AsInt { get; }

        public static implicit operator int(AnyPropertyId id) => id.AsInt;

        public static explicit operator AnyPropertyId(int id) => new AnyPropertyId(id);

        public override string ToString() => AsInt.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>One property (with an index) of one object.</summary>
    public class PropertyValue
    {
        private readonly StorableObject _owner;
        private readonly int _id;
        private readonly int _index;

        internal PropertyValue(StorableObject owner, int id, int index)
        {
            _owner = owner;
            _id = id;
            _index = index;
        }

        public int Id => _id;

        internal object Raw => _owner.GetRaw(_id, _index);

        public bool IsEmpty => Raw == null || Raw as string == string.Empty;

        public PropertyValue this[int index] => new PropertyValue(_owner, _id, index);

        public void Set(string value) => _owner.SetRaw(_id, _index, value);

        public void Set(int value) => _owner.SetRaw(_id, _index, value);

        public void Set(double value) => _owner.SetRaw(_id, _index, value);

        public void Set(bool value) => _owner.SetRaw(_id, _index, value);

        public int[] Indexes => _owner.GetIndexes(_id);

        public override string ToString() => Convert.ToString(Raw, CultureInfo.InvariantCulture) ?? string.Empty;

        public string ToString(Base.ISOCode.Language language) => ToString();

        public MultiLangString ToMultiLangString() => new MultiLangString(ToString());

        public static implicit operator string(PropertyValue value) => value?.ToString();

        public static implicit operator int(PropertyValue value) =>
            value.Raw is int i ? i : int.TryParse(value.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out var p) ? p : 0;

        public static implicit operator double(PropertyValue value) =>
            value.Raw is double d ? d : double.TryParse(value.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out var p) ? p : 0;

        public static implicit operator bool(PropertyValue value) =>
            value.Raw is bool b ? b : (value.ToString() == "1" || string.Equals(value.ToString(), "true", StringComparison.OrdinalIgnoreCase));
    }

    public class MultiLangString
    {
        private string _text;

        public MultiLangString() : this(string.Empty) { }

        public MultiLangString(string text) { _text = text; }

        public void SetAsString(string text) { _text = text; }

        public string GetAsString() => _text;

        public string GetStringToDisplay(Base.ISOCode.Language language) => _text;

        public override string ToString() => _text;
    }

    /// <summary>All properties of an object, by number; the named ones are in the partial parts.</summary>
    public partial class PropertyList
    {
        internal readonly StorableObject Owner;

        internal PropertyList(StorableObject owner) { Owner = owner; }

        public PropertyValue this[AnyPropertyId id] => new PropertyValue(Owner, id.AsInt, 0);

        public PropertyValue this[AnyPropertyId id, int index] => new PropertyValue(Owner, id.AsInt, index);

        public PropertyValue this[int id] => new PropertyValue(Owner, id, 0);

        public PropertyValue get_Property(AnyPropertyId id) => this[id];

        public PropertyValue get_PropertyValue(AnyPropertyId id) => this[id];

        public bool Exists(AnyPropertyId id) => Owner.Values.ContainsKey(id.AsInt);

        protected PropertyValue P(int id) => new PropertyValue(Owner, id, 0);
    }

    public abstract class StorableObject
    {
        internal readonly Dictionary<int, SortedDictionary<int, object>> Values = new Dictionary<int, SortedDictionary<int, object>>();

        protected StorableObject()
        {
            Properties = new PropertyList(this);
        }

        /// <summary>The object's number in its project.</summary>
        public int Number { get; internal set; }

        public Project Project { get => this as Project ?? _project; internal set => _project = value; }

        private Project _project;

        public PropertyList Properties { get; }

        public bool IsValid => !IsDeleted;

        internal bool IsDeleted { get; set; }

        public string ObjectIdentifier => $"{Project?.DatabaseIdentifier}/{Number}";

        internal object GetRaw(int id, int index) =>
            Values.TryGetValue(id, out var byIndex) && byIndex.TryGetValue(index, out var value) ? value : null;

        internal void SetRaw(int id, int index, object value)
        {
            if (!Values.TryGetValue(id, out var byIndex)) Values[id] = byIndex = new SortedDictionary<int, object>();
            byIndex[index] = value;
        }

        internal int[] GetIndexes(int id) => Values.TryGetValue(id, out var byIndex) ? byIndex.Keys.ToArray() : new int[0];
    }

    public class UserDefinedPropertyDefinition : StorableObject
    {
        public string IdentifyingName { get; set; }
    }

    public interface IArticleUser
    {
        ArticleReference[] ArticleReferences { get; }
    }

    public interface IFunctionBase
    {
    }

    public class Article : StorableObject
    {
    }

    public class ArticleReference : StorableObject
    {
        public Article Article { get; internal set; }
    }

    public class Page : StorableObject
    {
    }

    public class Function : StorableObject, IFunctionBase, IArticleUser
    {
        public ArticleReference[] ArticleReferences => new ArticleReference[0];
    }

    public class Project : StorableObject
    {
        internal readonly List<StorableObject> Objects = new List<StorableObject>();
        internal readonly List<UserDefinedPropertyDefinition> UserProperties = new List<UserDefinedPropertyDefinition>();

        public string DatabaseIdentifier { get; internal set; } = "1";

        public string ProjectLinkFilePath { get; internal set; }

        public UserDefinedPropertyDefinition[] UserDefinedPropertyDefinitions => UserProperties.ToArray();

        public InstallationSpace[] InstallationSpaces => Objects.OfType<InstallationSpace>().ToArray();
    }
}

namespace Eplan.EplApi.DataModel.EObjects
{
    public class Terminal : Function
    {
    }

    public class TerminalStrip : Function
    {
    }
}

namespace Eplan.EplApi.DataModel.E3D
{
    using global::System.Windows.Media.Media3D;

    public class Placement3D : StorableObject
    {
        internal readonly List<Placement3D> ChildList = new List<Placement3D>();

        public Placement3D[] Children => ChildList.ToArray();

        public Matrix3D RelativeTransformationOfMacro => Matrix3D.Identity;
    }

    public class InstallationSpace : Placement3D
    {
    }

    public class MountingRail : Placement3D, IFunctionBase
    {
    }
}

namespace Eplan.EplApi.HEServices
{
    using Eplan.EplApi.DataModel;

    public class SelectionSet
    {
        /// <summary>Set by the host: the open project and the selected objects.</summary>
        public static Project HostProject { get; set; }

        public static List<StorableObject> HostSelection { get; } = new List<StorableObject>();

        public StorableObject[] Selection => HostSelection.ToArray();

        public StorableObject[] SelectionRecursive => HostSelection.ToArray();

        public Project GetCurrentProject(bool bAskUser) => HostProject;
    }
}

namespace Eplan.EplApi.Base.ISOCode
{
    public enum Language
    {
        L___ = 0,
        L_en_US = 1,
        L_de_DE = 2,
    }
}
