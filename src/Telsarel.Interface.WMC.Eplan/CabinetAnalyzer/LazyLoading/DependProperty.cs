/*
 * Extends the lazy property so that each read chooses between two loaders with a trigger delegate.
 * The trigger is evaluated anew on every read.
 */
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.LazyLoading
{
    public class DependProperty<T> : Property<T>
    {
        private LazyLoadingDelegate<T> _method1;
        private LazyLoadingDelegate<T> _method2;
        private LazyLoadingDelegate<bool> _trigger;

        public DependProperty(LazyLoadingDelegate<bool> trigger, LazyLoadingDelegate<T> method1,
            LazyLoadingDelegate<T> method2, IPropertyUser oPropertyUser)
            : base(method1, oPropertyUser)
        {
            _method1 = method1;
            _method2 = method2;
            _trigger = trigger;
        }

        /// <summary>
        /// Re-evaluated on every read: a true trigger selects method1, otherwise method2 is used.
        /// </summary>
        protected override LazyLoadingDelegate<T> getMethod()
        {
            return _trigger() ? _method1 : _method2;
        }

        /// <summary>
        /// Because this returns true, the base getter reloads on every read, so a value set or
        /// cached earlier is replaced on the next get.
        /// </summary>
        protected override bool checkAlways()
        {
            return true;
        }
    }
}
