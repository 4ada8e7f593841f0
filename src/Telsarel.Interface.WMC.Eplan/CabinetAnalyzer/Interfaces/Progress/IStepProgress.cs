/*
 * Step counter inside a progress part; Step advances by one unless a count is given.
 */
namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces.Progress
{
    public interface IStepProgress
    {
        void EndPart();
        void Step(int nSteps = 1);
    }
}
