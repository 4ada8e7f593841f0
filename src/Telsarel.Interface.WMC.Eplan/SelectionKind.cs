/*
 * Lists the kinds of selection, with Empty as the zero default.
 */
namespace Telsarel.Interface.WMC.Eplan
{
    public enum SelectionKind
    {
        Empty = 0,
        Project,
        Page,
        Device,
        Installationspace,
    }
}
