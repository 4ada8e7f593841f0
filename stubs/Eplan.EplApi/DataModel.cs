// Stand-in of EPLAN's Eplan.EplApi.DataModel: plain objects kept in a project; their properties are stored by
// EPLAN property number (PropertyNumbers.cs) and read back through the typed property lists the callers use.
// Identifiers are "<project DatabaseIdentifier>/<object number>".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Eplan.EplApi.Base;
using Eplan.EplApi.DataModel.E3D;
using Eplan.EplApi.DataModel.EObjects;
using Eplan.EplApi.MasterData;

namespace Eplan.EplApi.DataModel
{
    public struct AnyPropertyId
    {
        public AnyPropertyId(int id) { AsInt = id; }

        public int AsInt { get; }

        public static implicit operator int(AnyPropertyId id) => id.AsInt;

        public static explicit operator AnyPropertyId(int id) => new AnyPropertyId(id);

        public static implicit operator AnyPropertyId(Properties.Function id) => new AnyPropertyId((int)id);

        public static implicit operator AnyPropertyId(Properties.FunctionBase id) => new AnyPropertyId((int)id);

        public static implicit operator AnyPropertyId(Properties.StorableObject id) => new AnyPropertyId((int)id);
    }

    public class PropertyDefinition
    {
        public enum PropertyType { Undefined = 0, Int = 1, Double = 2, String = 3, MultiLangString = 4, Bool = 5 }

        public PropertyType Type { get; internal set; } = PropertyType.String;
    }

    /// <summary>One property value: bound to an object's property, or a detached value.</summary>
    public class PropertyValue
    {
        private readonly StorableObject _owner;
        private readonly object _key;
        private readonly int _index;
        private readonly object _value;

        internal PropertyValue(StorableObject owner, object key, int index)
        {
            _owner = owner;
            _key = key;
            _index = index;
        }

        private PropertyValue(object value) { _value = value; }

        internal object Raw => _owner == null ? _value : _owner.GetRaw(_key, _index);

        public bool IsEmpty => Raw == null || Raw as string == string.Empty;

        public PropertyDefinition Definition => _owner?.Project?.GetDefinition(_key as string) ?? new PropertyDefinition();

        public void Set(object value) => _owner.SetRaw(_key, _index, value is PropertyValue p ? p.Raw : value);

        public override string ToString() => Raw is bool b ? (b ? "1" : "0") : Convert.ToString(Raw, CultureInfo.InvariantCulture) ?? string.Empty;

        public int ToInt() => Raw is int i ? i : int.TryParse(ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out var p) ? p : 0;

        public double ToDouble() => Raw is double d ? d : double.TryParse(ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out var p) ? p : 0;

        public bool ToBool() => Raw is bool b ? b : ToString() == "1" || string.Equals(ToString(), "true", StringComparison.OrdinalIgnoreCase);

        public static implicit operator string(PropertyValue value) => value?.ToString();

        public static implicit operator int(PropertyValue value) => value.ToInt();

        public static implicit operator double(PropertyValue value) => value.ToDouble();

        public static implicit operator bool(PropertyValue value) => value.ToBool();

        public static implicit operator PropertyValue(string value) => new PropertyValue(value);

        public static implicit operator PropertyValue(int value) => new PropertyValue(value);

        public static implicit operator PropertyValue(bool value) => new PropertyValue(value);

        public static implicit operator PropertyValue(double value) => new PropertyValue(value);
    }

    public class MultiLangString
    {
        private readonly Dictionary<ISOCode.Language, string> _texts = new Dictionary<ISOCode.Language, string>();

        public MultiLangString() { }

        public MultiLangString(string text) { _texts[ISOCode.Language.L___] = text; }

        public void AddString(ISOCode.Language language, string text) { _texts[language] = text; }

        public string GetStringToDisplay(ISOCode.Language language) =>
            _texts.TryGetValue(language, out var t) ? t : _texts.Values.FirstOrDefault() ?? string.Empty;

        public override string ToString() => GetStringToDisplay(ISOCode.Language.L___);
    }

    /// <summary>The properties of an object: by number, by user-defined name, and by their EPLAN names (PropertyNumbers.cs).</summary>
    public partial class UniversalPropertyList
    {
        internal readonly StorableObject Owner;

        public UniversalPropertyList() : this(new DetachedObject()) { }

        internal UniversalPropertyList(StorableObject owner) { Owner = owner; }

        public PropertyValue this[AnyPropertyId id] => new PropertyValue(Owner, id.AsInt, 0);

        public PropertyValue this[int id] => new PropertyValue(Owner, id, 0);

        public PropertyValue this[string userDefinedName] => new PropertyValue(Owner, userDefinedName, 0);

        public PropertyValue get_Property(AnyPropertyId id) => this[id];

        public PropertyValue get_Property(string userDefinedName) => this[userDefinedName];

        public void set_Property(string userDefinedName, PropertyValue value) => this[userDefinedName].Set(value);

        public bool Exists(AnyPropertyId id) => Owner.Values.ContainsKey(id.AsInt);

        internal IEnumerable<KeyValuePair<object, object>> Set => Owner.Values.Select(v => new KeyValuePair<object, object>(v.Key, v.Value.FirstOrDefault().Value));

        private PropertyValue P(int id) => new PropertyValue(Owner, id, 0);

        private void P(int id, PropertyValue value) => P(id).Set(value);
    }

    public class ProjectPropertyList : UniversalPropertyList { internal ProjectPropertyList(StorableObject o) : base(o) { } }

    public class ArticlePropertyList : UniversalPropertyList { internal ArticlePropertyList(StorableObject o) : base(o) { } }

    public class ArticleReferencePropertyList : UniversalPropertyList { internal ArticleReferencePropertyList(StorableObject o) : base(o) { } }

    public class FunctionBasePropertyList : UniversalPropertyList
    {
        public FunctionBasePropertyList() { }

        internal FunctionBasePropertyList(StorableObject o) : base(o) { }
    }

    public class FunctionPropertyList : FunctionBasePropertyList
    {
        public FunctionPropertyList() { }

        internal FunctionPropertyList(StorableObject o) : base(o) { }
    }

    internal class DetachedObject : StorableObject
    {
    }

    public abstract class StorableObject
    {
        internal readonly Dictionary<object, SortedDictionary<int, object>> Values = new Dictionary<object, SortedDictionary<int, object>>();
        internal readonly Dictionary<string, int> Links = new Dictionary<string, int>();
        private Project _project;

        /// <summary>The object's number in its project.</summary>
        public int Number { get; internal set; }

        public Project Project { get => this as Project ?? _project; internal set => _project = value; }

        public UniversalPropertyList Properties => new UniversalPropertyList(this);

        public bool IsValid => !IsDeleted;

        /// <summary>
        /// Always false in this stub, while EPLAN reports true for objects that are not yet stored
        /// in the project database.
        /// </summary>
        public bool IsTransient => false;

        internal bool IsDeleted { get; set; }

        public long ObjectIdentifier => Number;

        public string ToStringIdentifier() => $"{Project?.DatabaseIdentifier}/{Number}";

        public override string ToString() => ToStringIdentifier();

        public StorableObject[] CrossReferencedObjectsAll
        {
            get
            {
                var name = GetRaw(20001, 0) as string;
                return string.IsNullOrEmpty(name) ? new StorableObject[0]
                    : Project.Objects.Where(o => o != this && o.IsValid && o.GetRaw(20001, 0) as string == name).ToArray();
            }
        }

        public static StorableObject FromStringIdentifier(string identifier)
        {
            StorableObject found = null;
            TryParseIdentifier(identifier, ref found);
            return found;
        }

        public static bool TryParseIdentifier(string identifier, ref StorableObject storableObject)
        {
            var parts = (identifier ?? string.Empty).Split('/');
            if (parts.Length != 2 || !int.TryParse(parts[1], out var number)) return false;
            var project = ProjectManager.Opened.FirstOrDefault(p => p.DatabaseIdentifier == parts[0]);
            storableObject = project?.Find(number);
            return storableObject != null;
        }

        /// <summary>
        /// Both methods are empty here because every change is already held in the object's Values,
        /// whereas EPLAN writes the object to the project database.
        /// </summary>
        public void StoreToObject() { }

        public void MakePersistent() { }

        public virtual void Remove()
        {
            IsDeleted = true;
            Project?.Objects.Remove(this);
            foreach (var child in Project?.Objects.Where(o => o.Links.ContainsValue(Number) && (o is ArticleReference || o is Placement3D)).ToList()
                                  ?? new List<StorableObject>())
            {
                child.Remove();
            }
        }

        internal virtual object GetRaw(object key, int index) =>
            Values.TryGetValue(key, out var byIndex) && byIndex.TryGetValue(index, out var value) ? value : null;

        internal void SetRaw(object key, int index, object value)
        {
            if (!Values.TryGetValue(key, out var byIndex)) Values[key] = byIndex = new SortedDictionary<int, object>();
            byIndex[index] = value;
            if (key is string name) Project?.RequireDefinition(name);
        }

        internal T Linked<T>(string link) where T : StorableObject =>
            Links.TryGetValue(link, out var number) ? Project?.Find(number) as T : null;

        internal void Link(string link, StorableObject target)
        {
            if (target == null) Links.Remove(link);
            else Links[link] = target.Number;
        }

        internal IEnumerable<T> LinkedFrom<T>(string link) where T : StorableObject =>
            Project.Objects.OfType<T>().Where(o => o.Links.TryGetValue(link, out var n) && n == Number);
    }

    public class UserDefinedPropertyDefinition : StorableObject
    {
        public string IdentifyingName { get; internal set; }

        public PropertyDefinition.PropertyType Type { get; internal set; }

        public MultiLangString Name { get; set; }

        public static UserDefinedPropertyDefinition Create(Project project, string identifyingName, PropertyDefinition.PropertyType type)
        {
            return project.AddDefinition(identifyingName, type);
        }
    }

    public interface IArticleUser
    {
        ArticleReference[] ArticleReferences { get; }

        bool CanHaveArticleData { get; }

        ArticleReference AddArticleReference(string partNr);

        ArticleReference AddArticleReference(string partNr, string variantNr, int count, bool bAddToEnd);
    }

    public interface IFunctionBase
    {
        string Name { get; }
    }

    public class Article : StorableObject
    {
        public new ArticlePropertyList Properties => new ArticlePropertyList(this);

        internal MDPart Part { get; set; }

        internal override object GetRaw(object key, int index) => Part?.GetRaw(key, index);
    }

    public class ArticleReference : StorableObject
    {
        public new ArticleReferencePropertyList Properties => new ArticleReferencePropertyList(this);

        public Article Article => Project.GetArticle(PartNr, VariantNr);

        public StorableObject ParentObject => Linked<StorableObject>("parent");

        public string PartNr { get => (string)GetRaw(20481, 0); set => SetRaw(20481, 0, value); }

        public string VariantNr { get => (string)GetRaw(20482, 0) ?? "1"; set => SetRaw(20482, 0, value); }

        public int Count { get => GetRaw(20483, 0) is int c ? c : 1; set => SetRaw(20483, 0, value); }

        public int ReferencePos => ((IArticleUser)ParentObject).ArticleReferences.ToList().IndexOf(this) + 1;

        public string IdentifyingName => $"{(ParentObject as IFunctionBase)?.Name} ({PartNr})";

        internal override object GetRaw(object key, int index) => base.GetRaw(key, index) ?? (key is int i && i >= 22000 ? Article?.GetRaw(key, index) : null);

        public void RemoveArticleReference() => Remove();
    }

    public class Page : StorableObject
    {
        public Function[] Functions => LinkedFrom<Function>("page").ToArray();
    }

    /// <summary>Functions, 2D and 3D: name, article references and function definition.</summary>
    public abstract class FunctionBase : StorableObject, IFunctionBase, IArticleUser
    {
        public new FunctionPropertyList Properties => new FunctionPropertyList(this);

        public string Name => (string)GetRaw(20001, 0) ?? string.Empty;

        public string NameParts { get => (string)GetRaw(20001, 0); set => SetRaw(20001, 0, value); }

        public FunctionDefinition FunctionDefinition
        {
            get => FunctionDefinition.Parse(Project, (string)GetRaw(20188, 0));
            set => SetRaw(20188, 0, value?.ToString());
        }

        public ArticleReference[] ArticleReferences => LinkedFrom<ArticleReference>("parent").ToArray();

        public virtual bool CanHaveArticleData => true;

        /// <summary>As EPLAN does, names come from the name parts when they are not set: the device tag from the
        /// structure parts with the project's separators, the full name from it and the terminal designation.</summary>
        internal override object GetRaw(object key, int index)
        {
            var value = base.GetRaw(key, index);
            if (value != null || index != 0 || !(key is int id)) return value;
            switch (id)
            {
                case 20003:
                    var product = string.Concat(new[] { 20016, 20017, 20018 }.Select(p => base.GetRaw(p, 0) as string));
                    return product.Length > 0 ? product : null;
                case 20006:
                    var separators = ((string)Project?.GetRaw(10013, 0) ?? string.Empty).Split('\t');
                    string Part(int partId, int separator, string fallback) =>
                        GetRaw(partId, 0) is string s && s.Length > 0 ? (separators.Length > separator ? separators[separator] : fallback) + s : string.Empty;
                    var tag = Part(1320, 1, "==") + Part(1120, 3, "=") + Part(1420, 5, "++") + Part(1220, 7, "+") + Part(1620, 13, "#") + Part(20003, 15, "-");
                    return tag.Length > 0 ? tag : null;
                case 20001:
                    var deviceTag = GetRaw(20006, 0) as string;
                    var pin = base.GetRaw(20030, 0) as string;
                    return string.IsNullOrEmpty(pin) || deviceTag == null ? deviceTag : deviceTag + ":" + pin;
            }
            return null;
        }

        public ArticleReference AddArticleReference(string partNr) => AddArticleReference(partNr, "1", 1, true);

        public ArticleReference AddArticleReference(string partNr, string variantNr, int count, bool bAddToEnd) =>
            Project.AddArticleReference(this, partNr, variantNr, count);
    }

    public class Function : FunctionBase
    {
        public Function ParentFunction => Linked<Function>("main");

        public Page Page => Linked<Page>("page");

        public void Create(Project project, FunctionDefinition functionDefinition)
        {
            project.Add(this);
            FunctionDefinition = functionDefinition;
        }
    }

    public enum FunctionCategory
    {
        Undefined = 0,
        Structuring = 1,
        Terminal = 45,
        Cable = 10,
        MountingRail = 15102,
    }

    public class FunctionDefinition
    {
        /// <summary>
        /// The project argument is ignored here; only the category, group and id are kept, and
        /// ToString turns them into the "category/group/id" text stored under property 20188.
        /// </summary>
        public FunctionDefinition(Project project, FunctionCategory category, int group, int id)
        {
            FunctionCategory = category;
            Group = group;
            Id = id;
        }

        public FunctionCategory FunctionCategory { get; }

        public int Group { get; }

        public int Id { get; }

        public override string ToString() => $"{(int)FunctionCategory}/{Group}/{Id}";

        internal static FunctionDefinition Parse(Project project, string value)
        {
            var parts = (value ?? string.Empty).Split('/');
            return parts.Length == 3 && parts.All(p => int.TryParse(p, out _))
                ? new FunctionDefinition(project, (FunctionCategory)int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]))
                : null;
        }
    }

    /// <summary>Merged functions: the representatives of functions that share a name.</summary>
    public class MergedFunction
    {
        public MergedFunction(IFunctionBase function) { FirstWinner = function; }

        public IFunctionBase FirstWinner { get; }

        public static MergedFunction[] CreateMergedFunctions(Function[] functions) =>
            functions.GroupBy(f => string.IsNullOrEmpty(f.Name) ? f.ToStringIdentifier() : f.Name).Select(g => new MergedFunction(g.First())).ToArray();
    }

    public class LockingVector : IDisposable
    {
        /// <summary>
        /// Locks nothing and always returns 0 here, and ResumeManualLock ignores the id it is
        /// given, while EPLAN really pauses and restores the manual locking of the objects.
        /// </summary>
        public int PauseManualLock() => 0;

        public void ResumeManualLock(int stateId) { }

        public void Dispose() { }
    }

    /// <summary>A transaction of changes; the stand-in keeps every change.</summary>
    public class SafetyPoint : IDisposable
    {
        public static SafetyPoint Create() => new SafetyPoint();

        public void Commit() { }

        public void Dispose() { }
    }

    public class Properties
    {
        public enum Function { FUNC_CATEGORY_GROUP_ID = 20187, FUNC_DEFINITION__DESIGNATION = 20188 }

        public enum FunctionBase { FUNC_FULLNAME = 20001 }

        public enum StorableObject { SO_NAME = 20001 }
    }
}

namespace Eplan.EplApi.DataModel.EObjects
{
    public class Terminal : Function
    {
        public bool IsMainTerminal => !Links.ContainsKey("main");

        public Terminal[] SubTerminals => LinkedFrom<Terminal>("main").ToArray();

        public TerminalStrip TerminalStrip => Linked<TerminalStrip>("strip") ?? ((Terminal)ParentFunction)?.TerminalStrip;

        public class TerminalStripCache : IDisposable
        {
            /// <summary>
            /// Empty in this stub: creating or disposing it changes nothing, whereas in EPLAN the
            /// cache is used to speed up terminal strip reading.
            /// </summary>
            public void Dispose() { }
        }
    }

    public class TerminalStrip : Function
    {
        public Terminal[] Terminals => LinkedFrom<Terminal>("strip").ToArray();

        /// <summary>
        /// Always empty here, so callers never see bridges, whereas EPLAN returns the strip's
        /// bridges.
        /// </summary>
        public Bridge[] Bridges_Split => new Bridge[0];
    }

    public class Bridge
    {
        public bool IsVertical { get; }

        public int Type { get; }

        public Terminal Term { get; }

        /// <summary>
        /// No member of this stub's Bridge is ever set, so IsVertical is false, Type is 0, Term is
        /// null and Terminals is empty, unlike the bridges EPLAN reports.
        /// </summary>
        public Terminal[] Terminals { get; } = new Terminal[0];
    }
}
