/*
 * Provides a static Init entry point that passes the TranslationManager type to a delegate whose
 * body is empty.
 */
using System;

namespace Telsarel.Interface.WMC.Localization
{
    public class TranslationManager
    {
        public static void Init()
        {
            Action<Type> TranslationManagerInit = _ => { };

            TranslationManagerInit.Invoke(typeof(TranslationManager));
        }
    }
}
