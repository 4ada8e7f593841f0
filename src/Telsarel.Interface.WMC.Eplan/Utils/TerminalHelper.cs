/*
 * Caches the selected project's terminal strips and terminals in one lazily created shared
 * instance, then answers lookups against that cache. ReadTerminalsAndStrips must run first; before
 * that, every id, sublevel and distributed lookup searches empty lists. Sublevel and distributed
 * searches match terminals on the parent's full device tag and device position.
 * TerminalDistinctComparer then collapses sublevels that share tag, level and position. The static
 * helpers list bridges and read device positions without touching the cache.
 */
using Eplan.EplApi.DataModel;
using Eplan.EplApi.DataModel.EObjects;
using Eplan.EplApi.HEServices;
using System;
using System.Collections.Generic;
using System.Linq;
using Bridge = Eplan.EplApi.DataModel.EObjects.Terminal.Bridge;

namespace Telsarel.Interface.WMC.Eplan.Utils
{
    public class TerminalHelper
    {

        private readonly List<Terminal> _terminals = new List<Terminal>();
        private readonly List<TerminalStrip> _terminalStrip = new List<TerminalStrip>();

        private static TerminalHelper _terminalHelper;
        /// <summary>
        /// Created on first access and kept for the process's lifetime, so the cached lists persist
        /// between reads.
        /// </summary>
        public static TerminalHelper GetInstance
        {
            get
            {
                if (_terminalHelper == null)
                {
                    _terminalHelper = new TerminalHelper();
                }
                return _terminalHelper;
            }
        }
        /// <summary>
        /// Returns each bridge that has at least one segment, added once, because the inner loop
        /// breaks after its first item. Bridges with no segments are left out. An exception while
        /// enumerating is swallowed, and whatever was collected so far is returned.
        /// </summary>
        public static List<Bridge> GetBridges(TerminalStrip terminalStrip)
        {
            List<Bridge> brisges = new List<Bridge>();
            try
            {
                foreach (Bridge currentBridge in terminalStrip.Bridges)
                {
                    Bridge.BridgeInfo[] bridgeInfo = currentBridge.BridgeSegments;
                    foreach (Bridge.BridgeInfo _ in bridgeInfo)
                    {
                        brisges.Add(currentBridge);
                        break;
                    }
                }
            }
            catch (Exception) { }

            return brisges;
        }
        public void ReadTerminalsAndStrips()
        {
            // Clearing first makes a repeated read replace the cache rather than append
            // duplicates.
            _terminalStrip.Clear();
            _terminals.Clear();

            Project project = P8Utils.GetSelectedProject();

            GetAllTerminalStrips(project);
            GetAllTerminals(project);
        }

        private void GetAllTerminalStrips(Project project)
        {
            var dmFilters = new FunctionsFilter();
            var prjTerminalStrips = new DMObjectsFinder(project).GetTerminalStrips(dmFilters);
            _terminalStrip.AddRange(prjTerminalStrips);
        }

        private void GetAllTerminals(Project project)
        {
            var dmFilters = new FunctionsFilter();
            var prjTerminals = new DMObjectsFinder(project).GetTerminals(dmFilters);
            _terminals.AddRange(prjTerminals);
        }
        /// <summary>
        /// Linear search that returns the first terminal with the given object id. Returns null if
        /// it is absent or the cache has not been read.
        /// </summary>
        public Terminal GetTerminalById(string id)
        {
            foreach (Terminal terminal in _terminals)
            {
                if (P8Utils.GetObjectId(terminal) == id)
                {
                    return terminal;
                }
            }
            return null;
        }

        public TerminalStrip GetTerminalStripById(string id)
        {
            foreach (TerminalStrip terminalStrip in _terminalStrip)
            {
                if (P8Utils.GetObjectId(terminalStrip) == id)
                {
                    return terminalStrip;
                }
            }
            return null;
        }
        /// <summary>
        /// Sorts the strip by terminal position only if every terminal and each of its distributed
        /// terminals has a device position. A terminal whose DistributedTerminals is null fails the
        /// check. The same condition is evaluated again for the return value, so false means the
        /// strip was left unsorted.
        /// </summary>
        public bool SetDevicePosition(TerminalStrip terminalStrip)
        {
            if (terminalStrip.Terminals.All(x => !x.Properties.FUNC_TERMINALDEVICEPOSITION.IsEmpty && x.DistributedTerminals != null && x.DistributedTerminals.All(y => !y.Properties.FUNC_TERMINALDEVICEPOSITION.IsEmpty)))
            {
                new DeviceService().SortTerminalStrips(new[] { terminalStrip }, DeviceService.TerminalStripSortMethods.PositionOfTerminals);
            }
            return terminalStrip.Terminals.All(x => !x.Properties.FUNC_TERMINALDEVICEPOSITION.IsEmpty && x.DistributedTerminals != null && x.DistributedTerminals.All(y => !y.Properties.FUNC_TERMINALDEVICEPOSITION.IsEmpty));
        }

        public IEnumerable<Terminal> GetTerminalSublevels(Terminal parentTerminal)
        {
            // Candidates share the parent's full device tag and position, are neither main nor
            // transient, and have a different full name. Union then adds the parent's own
            // SubTerminals, dropping exact duplicates.
            var terminalSublevels = _terminals
                                .Where(t => t.Properties.FUNC_FULLDEVICETAG == parentTerminal.Properties.FUNC_FULLDEVICETAG && t.IsMainTerminal == false && t.IsTransient == false && GetTerminalPosition(t) == GetTerminalPosition(parentTerminal) && t.Properties.FUNC_FULLNAME != parentTerminal.Properties.FUNC_FULLNAME)
                                .Union(parentTerminal.SubTerminals);

            // Distinct only runs when there are at least two entries. For example, two terminals
            // with equal device tag, level and position collapse into one.
            if (terminalSublevels.Count() > 1)
            {
                terminalSublevels = terminalSublevels.Distinct(new TerminalDistinctComparer());
            }

            return terminalSublevels;
        }

        /// <summary>
        /// A missing or empty position yields an empty PropertyValue instead of reading the
        /// property.
        /// </summary>
        public static PropertyValue GetTerminalPosition(Terminal terminal)
        {
            if (!terminal.Properties.Exists(Properties.Function.FUNC_TERMINALDEVICEPOSITION) || terminal.Properties.FUNC_TERMINALDEVICEPOSITION.IsEmpty)
            {
                return new PropertyValue();
            }
            else
            {
                return terminal.Properties.FUNC_TERMINALDEVICEPOSITION;
            }
        }
        /// <summary>
        /// Unlike sublevels, transient terminals are not excluded here, and the function definition
        /// must also match. The final Where removes the parent by ObjectIdentifier whenever it
        /// passed the filter or came in through the union.
        /// </summary>
        public IEnumerable<Terminal> GetTerminalDistributeds(Terminal parentTerminal)
        {
            return _terminals
                      .Where(t => t.Properties.FUNC_FULLDEVICETAG == parentTerminal.Properties.FUNC_FULLDEVICETAG && t.IsMainTerminal == false && GetTerminalPosition(t) == GetTerminalPosition(parentTerminal) && t.FunctionDefinition == parentTerminal.FunctionDefinition)
                      .Union(parentTerminal.DistributedTerminals)
                      .Where(t => !(t.ObjectIdentifier == parentTerminal.ObjectIdentifier));
        }

    }
    /// <summary>
    /// Terminals are equal when full device tag, terminal level (read as text) and device position
    /// all match. An empty tag or level counts as null, so two empties match.
    /// </summary>
    internal class TerminalDistinctComparer : IEqualityComparer<Terminal>
    {
        public bool Equals(Terminal x, Terminal y) => (x.Properties.FUNC_DEVICETAG_FULL.IsEmpty == false ? x.Properties.FUNC_DEVICETAG_FULL : null) == (y.Properties.FUNC_DEVICETAG_FULL.IsEmpty == false ? y.Properties.FUNC_DEVICETAG_FULL : null) && (x.Properties.FUNC_TERMINALLEVEL.IsEmpty == false ? P8Utils.GetProperty(x, Properties.Function.FUNC_TERMINALLEVEL) : null) == (y.Properties.FUNC_TERMINALLEVEL.IsEmpty == false ? P8Utils.GetProperty(y, Properties.Function.FUNC_TERMINALLEVEL) : null) && TerminalHelper.GetTerminalPosition(x) == TerminalHelper.GetTerminalPosition(y);
        /// <summary>
        /// Hashes the same three parts, with an empty tag hashing as "" and an empty level as 0,
        /// combined by XOR.
        /// </summary>
        public int GetHashCode(Terminal obj) => (obj.Properties.FUNC_DEVICETAG_FULL.IsEmpty == false ? obj.Properties.FUNC_DEVICETAG_FULL.ToString() : "").GetHashCode() ^ (obj.Properties.FUNC_TERMINALLEVEL.IsEmpty == false ? P8Utils.GetProperty(obj, Properties.Function.FUNC_TERMINALLEVEL).GetHashCode() : 0) ^ TerminalHelper.GetTerminalPosition(obj).ToString().GetHashCode();
    }
}
