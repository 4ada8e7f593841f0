/*
 * Orders EPLAN objects by their terminal sort code property, which is read through P8Utils and
 * compared with SemiNumericComparer.
 */
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Utils;
using System.Collections.Generic;
using Eplan.EplApi.DataModel;

namespace Telsarel.Interface.WMC.Eplan.ProjectModel
{
    public class SortCodeComparer : IComparer<StorableObject>
    {
        /// <summary>
        /// Compares the terminal sort codes of the specified <c>StorableObjects</c>.
        /// </summary>
        public int Compare(StorableObject x, StorableObject y)
        {
            var xprop = P8Utils.GetProperty(x, Var.TerminalSortCodePropertyNr);
            var yprop = P8Utils.GetProperty(y, Var.TerminalSortCodePropertyNr);
            // A new SemiNumericComparer is created for every comparison.
            return new Utils.SemiNumericComparer().Compare(xprop, yprop);
        }
    }
}
