/*
 * Caches a value produced by a loader delegate until it is invalidated. On construction, each
 * property registers its RefreshValue in the owner's RefreshPropertyDelegates list, so calling
 * RefreshAllProperties on the owner marks every registered property stale. The next read then
 * reloads the value through getMethod. Subclasses change this behaviour through getMethod and
 * checkAlways.
 */
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.LazyLoading
{
    public class Property<T>
    {
        protected bool _inialized;
        protected T _value;
        protected LazyLoadingDelegate<T> _method;

        public Property(LazyLoadingDelegate<T> method, IPropertyUser baseObject)
        {
            _method = method;
            // The owner's list is created by the first property constructed for it. Later
            // properties append to that same list.
            if (baseObject.RefreshPropertyDelegates == null)
            {
                baseObject.RefreshPropertyDelegates = new RefreshPropertyDelegates();
            }

            baseObject.RefreshPropertyDelegates.Add(RefreshValue);
        }

        public virtual T Value
        {
            get
            {
                // The loader runs on the first read, after a refresh, or on every read when
                // checkAlways returns true.
                if (!_inialized || checkAlways())
                {
                    _inialized = true;
                    _value = getMethod()();
                }

                return _value;
            }
            set
            {
                // A set value counts as loaded, so reads return it until RefreshValue is called.
                _inialized = true;
                _value = value;
            }
        }

        public void RefreshValue()
        {
            // Only clears the flag; the old value stays stored until the next read replaces it.
            if (_inialized)
            {
                _inialized = false;
            }
        }

        protected virtual LazyLoadingDelegate<T> getMethod()
        {
            return _method;
        }

        protected virtual bool checkAlways()
        {
            return false;
        }
    }
}
