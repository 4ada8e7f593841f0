/*
 * Groups five compile-time string constants, named as mate identifiers for component insertion and
 * targeting, so other code can refer to them by name instead of repeating the literal values.
 */
namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer
{
    class GlobalConsts
    {
        public const string ComponentTargetMiddleRightMateName = "M2";

        public const string ComponentInsertingMateName = "M4";

        public const string ComponentInsertingCustomMateName = "G1";

        public const string ComponentInsertingCustomMateLeft = "LVC1";

        public const string ComponentInsertingCustomMateRight = "LVC2";
    }
}
