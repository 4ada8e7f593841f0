/*
 * Component kinds distinguished in the model: terminal, plug or device.
 */
namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure
{
    public enum ComponentType
    {
        Terminal,Plug,Device
    }
}
