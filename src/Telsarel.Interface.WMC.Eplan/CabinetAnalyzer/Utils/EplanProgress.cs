/*
 * Forwards progress commands to an EPLAN progress bar and records each forwarded call, except the
 * parameterless Finish, as a text entry in _list. When showProgress is false the bar is never
 * created and every member does nothing, which keeps the null bar from being used.
 */
using System;
using System.Collections.Generic;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces.Progress;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Progress;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Utils
{
    public class EplanProgress : IProgressBaseCommands
    {

        private global::Eplan.EplApi.Base.Progress _progressbar;
        /// <summary>
        /// Call trace filled by addToList only while progress is shown; nothing in this class
        /// clears it, so it grows for the life of the object.
        /// </summary>
        public List<string> _list = new List<string>();
        private bool _showProgress;

        public EplanProgress(string title, bool showProgress = true)
        {
            _showProgress = showProgress;
            if (_showProgress) {
                _progressbar = new global::Eplan.EplApi.Base.Progress("SimpleProgress");
                _progressbar.SetTitle(title);
            }
            
        }
        public void BeginPart(double dPercentageNeeded, string strSegmentName, ProgressBase prg)
        {
            if (_showProgress)
            {
                addToList(prg, "BeginPart");
                _progressbar.BeginPart(dPercentageNeeded, strSegmentName);
            }
                
        }
        public void EndPart(ProgressBase prg)
        {
            if (_showProgress)
            {
                addToList(prg, "EndPart");
                _progressbar.EndPart();
            }
        }
        public void SetActionText(string strNewText, ProgressBase prg)
        {
            if (_showProgress)
            {
                addToList(prg, "SetActionText");
                _progressbar.SetActionText(strNewText);
            }
        }
        public void SetNeededParts(int neededParts, ProgressBase prg)
        {
            if (_showProgress)
            {
                addToList(prg, "SetNeededParts");
                _progressbar.SetNeededParts(neededParts);
            }
        }
        public void SetNeededSteps(int neededSteps, ProgressBase prg)
        {
            if (_showProgress)
            {
                addToList(prg, "SetNeededSteps");
                _progressbar.SetNeededSteps(neededSteps);
            }
        }
        public void Step(int nSteps, ProgressBase prg)
        {
            if (_showProgress)
            {
                addToList(prg, "Step");
                _progressbar.Step(nSteps);
            }
        }
        public void Finish(ProgressBase prg)
        {
            if (_showProgress)
            {
                addToList(prg, "Finish");
                // Finishing ends the current part with true rather than calling a separate finish
                // method.
                _progressbar.EndPart(true);
            }
            
        }
        /// <summary>
        /// Unlike Finish(ProgressBase), this overload adds nothing to _list.
        /// </summary>
        public void Finish()
        {
            if (_showProgress) {
                _progressbar.EndPart(true);
            }
        }
        public void ShowImmediately()
        {
            if (_showProgress) {
                _progressbar.ShowImmediately();
            }
        }

        private void addToList(ProgressBase prg, string method)
        {
            // Entries read tempIns, then the method name, a space and tempName, with no separator
            // between tempIns and the method name.
            _list.Add(prg.tempIns +
                method + " " +
                prg.tempName);
        }
    }
}
