/*
 * Orders main terminals ahead of non-main ones. Terminals with the same flag, or any null
 * argument, compare as equal, so only a stable sort keeps their relative order.
 */
using Telsarel.Interface.WMC.Eplan.ProjectModel;
using System.Collections.Generic;

namespace Telsarel.Interface.WMC.Eplan.Utils
{
    public class TerminalComparer : IComparer<Terminal>
    {
        public int Compare(Terminal x, Terminal y)
        {
            if (x == null || y == null)
            {
                return 0;
            }
            else if (x.IsMainTerminal == y.IsMainTerminal)
            {
                return 0;
            }
            else if (x.IsMainTerminal)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        }
    }
}
