/*
 * Holds a part number together with its position and quantity.
 */
namespace Telsarel.Interface.WMC.Eplan
{
    public class PartInfo
    {
        public string PartNr { get; set; }
        public int Position { get; set; }
        public uint Quantity { get; set; }
    }
}
