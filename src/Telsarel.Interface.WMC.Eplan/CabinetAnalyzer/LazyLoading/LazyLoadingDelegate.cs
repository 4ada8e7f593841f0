/*
 * Parameterless loader type that returns a value of type T for lazy loading.
 */
namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.LazyLoading
{
    public delegate T LazyLoadingDelegate<T>(); 
}
