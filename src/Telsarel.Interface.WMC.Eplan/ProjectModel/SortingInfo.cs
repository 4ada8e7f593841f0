/*
 * Mutable sort key for a part: its sorting position on the terminal strip, its part order, and
 * whether it sorts as the main part. The constructor sets all three.
 */
namespace Telsarel.Interface.WMC.Eplan.ProjectModel
{
    public class SortingInfo
    {
        public int SortingOfPartOnTerminalStrip { get; set; }
        public int PartOrder { get; set; }
        public bool IsSortingMainPart { get; set; }


        public SortingInfo(int sortingOfPartOnTerminalStrip, int partOrder, bool isSortingMainPart)
        {
            SortingOfPartOnTerminalStrip = sortingOfPartOnTerminalStrip;
            PartOrder = partOrder;
            IsSortingMainPart = isSortingMainPart;
        }
    }
}
