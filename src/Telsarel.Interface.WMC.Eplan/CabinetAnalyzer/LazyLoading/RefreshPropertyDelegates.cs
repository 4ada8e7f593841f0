/*
 * Collects the refresh callbacks that properties register, so one call can invalidate them all.
 */
using System;
using System.Collections.Generic;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.LazyLoading
{
    public class RefreshPropertyDelegates : List<Action>
    {
        public void RefreshAllProperties()
        {
            foreach (var refreshPropertyDelegate in this)
            {
                refreshPropertyDelegate();
            }
        }
        
        /// <summary>
        /// Runs the callbacks in the list passed in, not those held in this instance.
        /// </summary>
        public void RefreshProperties(List<Action> refreshDelegatesList)
        {
            foreach (var refreshDelegate in refreshDelegatesList)
            {
                refreshDelegate();
            }
        }
    }
}
