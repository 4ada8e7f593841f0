/*
 * Identity members shared by the mounting, rail and surface wrappers, plus typed access to the
 * wrapped object.
 */
namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces
{
    public interface IMountingWrapperBase
    {
        string Name();

        string IdentyfyingName();

        string Id();

        T InternalElement<T>() where T : class;

    }
}
