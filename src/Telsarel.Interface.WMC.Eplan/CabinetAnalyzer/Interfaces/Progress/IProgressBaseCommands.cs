/*
 * Progress operations applied to a given ProgressBase: opening named parts weighted by a
 * percentage, setting part and step counts, stepping, updating the action text and finishing. The
 * parameterless Finish and ShowImmediately take no target.
 */
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Progress;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces.Progress
{
    public interface IProgressBaseCommands
    {
        void BeginPart(double dPercentageNeeded, string strSegmentName, ProgressBase prg);
        void EndPart(ProgressBase prg);
        void SetActionText(string strNewText, ProgressBase prg);
        void SetNeededParts(int neededParts, ProgressBase prg);
        void SetNeededSteps(int neededSteps, ProgressBase prg);
        void Step(int nSteps, ProgressBase prg);
        void Finish(ProgressBase prg);
        void Finish();
        void ShowImmediately();
    }
}
