using System;

namespace Telsarel.Interface.WMC.Localization
{
    public class TranslationManager
    {
        public static void Init()
        {
            System.Type t = typeof(TranslationManager);
            Action<Type> TranslationManagerInit = _ => { };

            TranslationManagerInit.Invoke(t);
        }
    }
}
