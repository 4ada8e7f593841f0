/*
 * Leaf progress node that counts a fixed number of steps. On construction it registers with its
 * parent, becomes the active node and tells the command sink how many steps to expect. Step
 * advances the count, and Finalize reports any steps still missing before notifying the parent.
 */
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces.Progress;
using System;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Progress
{
    public class StepProgress : ProgressBase
    {
        #region Fields
        private int _steps;
        private int _currSteps;
        #endregion

        #region Constructor, Destructor
        public StepProgress(ProgressBase parent, IProgressBaseCommands progressCommands, int steps) : base(parent, progressCommands)
        {
            tempName = "PartsProgress (" + _id + ") " + steps;
            _steps = steps;

            if (_parent != null)
            {
                _parent.AddPart(this);
            }
            setActive(this);

            if (_progressCommands != null)
            {
                _progressCommands.SetNeededSteps(steps, this);
            }
        }
        #endregion

        #region Public
        public override void Finalize()
        {
            // Finalize reports the steps still missing, e.g. with 10 steps and 4 done it reports 6
            // more.
            if (_steps > _currSteps)
            {
                _progressCommands?.Step(_steps - _currSteps, this);
            }

            if (_parent != null)
            {
                _parent.FinalizeChild(this);
            }
        }

        public override void EndPart()
        {
            Finalize();
        }

        public override void Step(int nSteps = 1)
        {
            // Calls are ignored once the count is reached, but a call can overshoot: with 10 steps
            // and 8 done, Step(5) reports 5 and leaves the count at 13.
            if (nSteps > 0 && _steps > _currSteps)
            {
                _currSteps += nSteps;
                if (_progressCommands != null)
                {
                    _progressCommands.Step(nSteps, this);
                }
            }
        }
        #endregion
    }
}
