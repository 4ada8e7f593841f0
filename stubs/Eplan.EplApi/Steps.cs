// Stand-in of EPLAN's undo, locking and progress steps, path settings and file-select decisions: they do no more
// than the callers need.
using System;
using System.Collections.Generic;
using System.IO;

namespace Eplan.EplApi.ApplicationFramework
{
    public class UndoManager
    {
        public UndoStep CreateUndoStep() => new UndoStep();
    }

    public class UndoStep : IDisposable
    {
        /// <summary>
        /// The description is dropped in this stub, whereas EPLAN shows it as the name of the step
        /// in its undo list.
        /// </summary>
        public void SetUndoDescription(string description) { }

        public void Dispose() { }
    }

    public class LockingStep : IDisposable
    {
        public void Dispose() { }
    }

    /// <summary>EPLAN's folders, set by the host.</summary>
    public class PathInfo
    {
        /// <summary>
        /// In this stub both folders default to the system temp path unless the host sets them,
        /// whereas EPLAN's PathInfo gives the directories configured in EPLAN.
        /// </summary>
        public static string HostMacros { get; set; } = Path.GetTempPath();

        public static string HostXml { get; set; } = Path.GetTempPath();

        public string Macros => HostMacros;

        public string XML => HostXml;
    }

    /// <summary>Settings schemes: the stand-in keeps none.</summary>
    public class SchemeSetting
    {
        public void Init(string path) { }

        public bool CheckIfSchemeExists(string name) => false;

        public void RemoveScheme(string name) { }
    }

    /// <summary>The objects handed to an action.</summary>
    public class ContextParameter
    {
        private readonly List<object> _list = new List<object>();

        public void Add(object item) => _list.Add(item);

        public object[] GetList() => _list.ToArray();
    }
}

namespace Eplan.EplApi.Base
{
    /// <summary>A progress dialog that shows nothing and is never cancelled.</summary>
    public class Progress : IDisposable
    {
        public Progress(string type) { }

        public void SetTitle(string title) { }

        public void SetAllowCancel(bool allow) { }

        public void SetAskOnCancel(bool ask) { }

        public void ShowImmediately() { }

        public void ShowLevel(int level) { }

        public void BeginPart(double percent, string text) { }

        public void EndPart() { }

        public void EndPart(bool all) { }

        public bool Canceled() => false;

        public void Dispose() { }
    }

    public class FileSelectDecisionContext
    {
        private readonly List<string> _files = new List<string>();

        public string Title { get; set; }

        public bool OpenFileFlag { get; set; }

        public string CustomDefaultPath { get; set; }

        public bool AllowMultiSelect { get; set; }

        public string DefaultExtension { get; set; }

        /// <summary>
        /// The filter is ignored in this stub, whereas EPLAN's file dialog uses it to limit which
        /// files it lists.
        /// </summary>
        public void AddFilter(string description, string pattern) { }

        internal void AddFile(string file) => _files.Add(file);

        public string[] GetFiles() => _files.ToArray();
    }

    public class ISOCode
    {
        public enum Language { L___ = 0, L_en_US = 1, L_de_DE = 2 }
    }

    public class ParserParameter
    {
        public Enums.UnitGroup Group { get; set; }
    }

    /// <summary>Reads a value with its unit ("2.5 mm²", "AWG 14"): the number in it.</summary>
    public class UnitParser
    {
        private double _value;

        public void Set(string text, ParserParameter parameter)
        {
            var match = global::System.Text.RegularExpressions.Regex.Match(text ?? string.Empty, @"[-+]?\d+([.,]\d+)?");
            _value = match.Success ? double.Parse(match.Value.Replace(',', '.'), global::System.Globalization.CultureInfo.InvariantCulture) : 0;
        }

        public double GetValue() => _value;
    }
}

namespace Eplan.EplApi.Base.Enums
{
    public enum UnitGroup { Undefined = 0, Cable = 1 }
}
