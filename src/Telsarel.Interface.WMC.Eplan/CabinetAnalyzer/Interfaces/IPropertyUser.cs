/*
 * Exposes the RefreshPropertyDelegates held by an owner of lazily loaded properties, such as
 * ConnectionSettings.
 */
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.LazyLoading;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces
{
    public interface IPropertyUser
    {
        RefreshPropertyDelegates RefreshPropertyDelegates { get; set; }
    }

}
