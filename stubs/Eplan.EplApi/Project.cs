// Stand-in of EPLAN's project: the objects, the user-defined property definitions and the parts database, read from
// and written to a small XML file of the stand-in's own design (see README). For a project file "x.elk" the full
// name is the path without ".elk" and the directory path that plus ".edb".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Eplan.EplApi.DataModel.E3D;
using Eplan.EplApi.DataModel.EObjects;
using Eplan.EplApi.MasterData;

namespace Eplan.EplApi.DataModel
{
    public class Project : StorableObject
    {
        internal readonly List<StorableObject> Objects = new List<StorableObject>();
        private readonly List<UserDefinedPropertyDefinition> _definitions = new List<UserDefinedPropertyDefinition>();
        private readonly Dictionary<string, Article> _articles = new Dictionary<string, Article>();
        private int _nextNumber = 1;

        public new ProjectPropertyList Properties => new ProjectPropertyList(this);

        public string DatabaseIdentifier { get; internal set; } = "1";

        public string ProjectLinkFilePath { get; private set; }

        public string ProjectName => Path.GetFileNameWithoutExtension(ProjectLinkFilePath);

        public string ProjectFullName => Path.Combine(Path.GetDirectoryName(ProjectLinkFilePath), ProjectName);

        public string ProjectDirectoryPath => ProjectFullName + ".edb";

        public UserDefinedPropertyDefinition[] UserDefinedPropertyDefinitions => _definitions.ToArray();

        public InstallationSpace[] InstallationSpaces => Objects.OfType<InstallationSpace>().ToArray();

        internal MDPartsDatabase PartsDatabase { get; private set; } = new MDPartsDatabase();

        /// <summary>
        /// This is empty in the stub, where EPLAN locks every object of the project; nothing here
        /// checks locks.
        /// </summary>
        public void LockAllObjects() { }

        internal T Add<T>(T storableObject) where T : StorableObject
        {
            if (storableObject.Number == 0) storableObject.Number = _nextNumber++;
            _nextNumber = Math.Max(_nextNumber, storableObject.Number + 1);
            storableObject.Project = this;
            Objects.Add(storableObject);
            return storableObject;
        }

        internal StorableObject Find(int number) => Objects.FirstOrDefault(o => o.Number == number);

        internal ArticleReference AddArticleReference(StorableObject owner, string partNr, string variantNr, int count)
        {
            var reference = Add(new ArticleReference());
            reference.Link("parent", owner);
            reference.PartNr = partNr;
            reference.VariantNr = variantNr;
            reference.Count = count;
            return reference;
        }

        internal Article GetArticle(string partNr, string variantNr)
        {
            var part = PartsDatabase.GetPart(partNr, variantNr);
            if (part == null) return null;
            var key = part.PartNr + "/" + part.Variant;
            if (!_articles.TryGetValue(key, out var article)) _articles[key] = article = new Article { Part = part, Project = this };
            return article;
        }

        internal PropertyDefinition GetDefinition(string identifyingName)
        {
            var definition = _definitions.FirstOrDefault(d => d.IdentifyingName == identifyingName);
            return definition == null ? null : new PropertyDefinition { Type = definition.Type };
        }

        internal UserDefinedPropertyDefinition AddDefinition(string identifyingName, PropertyDefinition.PropertyType type)
        {
            var definition = _definitions.FirstOrDefault(d => d.IdentifyingName == identifyingName);
            if (definition == null)
            {
                _definitions.Add(definition = new UserDefinedPropertyDefinition { IdentifyingName = identifyingName, Type = type, Project = this });
            }
            return definition;
        }

        internal void RequireDefinition(string identifyingName)
        {
            if (GetDefinition(identifyingName) == null)
                throw new InvalidOperationException($"User-defined property '{identifyingName}' is not defined in project {ProjectName}");
        }

        #region file

        private static readonly Dictionary<string, Type> Types = new[]
        {
            typeof(Page), typeof(Function), typeof(Terminal), typeof(TerminalStrip), typeof(ArticleReference), typeof(Placement3D),
            typeof(InstallationSpace), typeof(Plane), typeof(Function3D), typeof(Component), typeof(MountingRail),
        }.ToDictionary(t => t.Name);

        /// <summary>Reads a project file.</summary>
        public static Project Load(string path)
        {
            var root = XDocument.Load(path).Root;
            var project = new Project { ProjectLinkFilePath = Path.GetFullPath(path), DatabaseIdentifier = (string)root.Attribute("db") ?? "1" };
            ReadValues(project, root);
            // In this stub, loading a project also swaps the parts database that MDPartsManagement
            // hands out, so the last loaded file decides which parts OpenDatabase sees.
            MDPartsManagement.Current = project.PartsDatabase;
            foreach (var definition in root.Elements("UserProperty"))
            {
                project.AddDefinition((string)definition.Attribute("name"),
                    (PropertyDefinition.PropertyType)Enum.Parse(typeof(PropertyDefinition.PropertyType), (string)definition.Attribute("type") ?? "String"));
            }
            foreach (var part in root.Elements("Part")) project.PartsDatabase.Add(MDPart.Read(project.PartsDatabase, part));
            foreach (var element in root.Elements("Object"))
            {
                var storableObject = (StorableObject)Activator.CreateInstance(Types[(string)element.Attribute("type")]);
                storableObject.Number = (int)element.Attribute("number");
                foreach (var link in element.Attributes().Where(a => a.Name != "type" && a.Name != "number"))
                {
                    storableObject.Links[link.Name.LocalName] = int.Parse(link.Value);
                }
                ReadValues(storableObject, element);
                if (storableObject is Placement3D placement) ReadMates(placement, element);
                project.Add(storableObject);
            }
            foreach (var placement in project.Objects.OfType<Placement3D>().Where(p => p.GetRaw(30010, 0) is string))
            {
                var target = placement.Parent?.FindTargetMate((string)placement.GetRaw(30010, 0));
                if (target != null) target.SnappedBy = placement;
            }
            return project;
        }

        /// <summary>Writes the project back to its file.</summary>
        public void Save() => Save(ProjectLinkFilePath);

        public void Save(string path)
        {
            var root = new XElement("Project", new XAttribute("db", DatabaseIdentifier));
            WriteValues(this, root);
            foreach (var definition in _definitions)
            {
                root.Add(new XElement("UserProperty", new XAttribute("name", definition.IdentifyingName), new XAttribute("type", definition.Type)));
            }
            foreach (var part in PartsDatabase.Parts) root.Add(part.Element);
            foreach (var storableObject in Objects.Where(o => !(o is Article)))
            {
                var element = new XElement("Object", new XAttribute("type", storableObject.GetType().Name), new XAttribute("number", storableObject.Number));
                foreach (var link in storableObject.Links) element.Add(new XAttribute(link.Key, link.Value));
                WriteValues(storableObject, element);
                if (storableObject is Placement3D placement)
                {
                    foreach (var mate in placement.Mates) element.Add(WriteMate(mate));
                }
                root.Add(element);
            }
            new XDocument(root).Save(path);
        }

        internal static void ReadMates(Placement3D placement, XElement element)
        {
            foreach (var mate in element.Elements("Mate"))
            {
                placement.Mates.Add(Mate.Make(placement, (string)mate.Attribute("name"), (string)mate.Attribute("kind") == "source", (string)mate.Attribute("shape")));
            }
        }

        private static XElement WriteMate(Mate mate) =>
            new XElement("Mate", new XAttribute("name", mate.Name), new XAttribute("kind", mate.IsSource ? "source" : "target"), new XAttribute("shape", mate.Kind));

        internal static void ReadValues(StorableObject storableObject, XElement element)
        {
            foreach (var value in element.Elements("P"))
            {
                object key = value.Attribute("id") != null ? (object)(int)value.Attribute("id") : (string)value.Attribute("name");
                var index = (int?)value.Attribute("index") ?? 0;
                object raw = value.Value;
                switch ((string)value.Attribute("type"))
                {
                    case "int": raw = int.Parse(value.Value, CultureInfo.InvariantCulture); break;
                    case "double": raw = double.Parse(value.Value, CultureInfo.InvariantCulture); break;
                    case "bool": raw = value.Value == "1" || value.Value.Equals("true", StringComparison.OrdinalIgnoreCase); break;
                }
                if (!storableObject.Values.TryGetValue(key, out var byIndex)) storableObject.Values[key] = byIndex = new SortedDictionary<int, object>();
                byIndex[index] = raw;
            }
        }

        internal static void WriteValues(StorableObject storableObject, XElement element)
        {
            foreach (var property in storableObject.Values)
            {
                foreach (var value in property.Value.Where(v => v.Value != null))
                {
                    var p = new XElement("P", new XAttribute(property.Key is int ? "id" : "name", property.Key));
                    if (value.Key != 0) p.Add(new XAttribute("index", value.Key));
                    if (value.Value is int) p.Add(new XAttribute("type", "int"));
                    if (value.Value is double) p.Add(new XAttribute("type", "double"));
                    if (value.Value is bool) p.Add(new XAttribute("type", "bool"));
                    p.Value = Convert.ToString(value.Value, CultureInfo.InvariantCulture);
                    element.Add(p);
                }
            }
        }

        #endregion
    }

    /// <summary>The open projects.</summary>
    public class ProjectManager
    {
        internal static readonly List<Project> Opened = new List<Project>();

        public bool LockProjectByDefault { get; set; }

        public Project[] OpenProjects => Opened.ToArray();

        /// <summary>Opens a project file (the host's part).</summary>
        public static Project Open(string path)
        {
            var project = Project.Load(path);
            // Opening a second file with the same db attribute replaces the earlier project in
            // OpenProjects instead of keeping both.
            Opened.RemoveAll(p => p.DatabaseIdentifier == project.DatabaseIdentifier);
            Opened.Add(project);
            return project;
        }
    }
}
