/*
 * Nested progress segment: BeginPart opens a child segment, EndPart closes it, and Finish
 * completes it.
 */
using System;



namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces.Progress
{
    public interface IPartProgress
    {
        IPartProgress BeginPart();
        void EndPart();
        void Finish();
    }
}
