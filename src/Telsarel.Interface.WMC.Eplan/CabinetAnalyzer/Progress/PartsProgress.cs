/*
 * Splits a progress display into weighted percentage slices, and one child progress node fills
 * each slice. The constructor turns the requested count and weights into Part objects, then
 * registers this node with its parent. Each child that registers through AddPart closes the slices
 * already running and takes the first free one, which is reported to the command sink as
 * BeginPart. FinalizeChild closes a finished child's slice and passes the finish up to the parent
 * once every slice has had a child.
 */
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces.Progress;
using System.Collections.Generic;
using System.Linq;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Progress
{
    public class Part
    {
        #region Fields
        private bool _finalized = false;
        private double _percent;
        private ProgressBase _progress;
        #endregion

        #region Public
        public Part(double part)
        {
            _percent = part;
        }

        public bool IsActive
        {
            get
            {
                return !_finalized && _progress != null;
            }
        }

        public double Percent
        {
            get
            {
                return _percent;
            }
        }

        public ProgressBase Progress
        {
            get
            {
                return _progress;
            }
            set
            {
                _progress = value;
            }
        }

        /// <summary>
        /// This does nothing unless a child is assigned and the slice is still open. Passing
        /// runPrgFinal as false closes the slice without calling back into the child, which
        /// FinalizeChild needs because the child is the caller.
        /// </summary>
        public void Finalize(bool runPrgFinal = true)
        {
            if (_progress != null && !_finalized)
            {
                _finalized = true;

                if (_progress != null && runPrgFinal)
                {
                    _progress.Finalize();
                }
            }
        }
        #endregion
    }

    public class PartsProgress : ProgressBase
    {
        #region Fields
        private List<Part> _parts = new List<Progress.Part>();
        #endregion

        #region Public
        public PartsProgress(ProgressBase parent, IProgressBaseCommands progressCommands, int nParts, double[] parts) : base(parent, progressCommands)
        {
            tempName = "PartsProgress (" + _id + ") ";

            // With nParts > 0 there are three cases. If the weights match the count, they are used
            // as given. If exactly one weight is missing, it becomes the remainder to 100, e.g.
            // nParts 3 with {30, 20} yields {30, 20, 50}. Otherwise the weights are ignored and
            // the count is split evenly, e.g. nParts 4 gives 25 each.
            if (nParts > 0)
            {
                if (parts.Length == nParts)
                {
                    createParts(parts);
                }
                else if (parts.Length + 1 == nParts)
                {
                    var tmpParts = new List<double>(parts);
                    tmpParts.Add(100.0 - (parts.Sum(e => e)));
                    createParts(tmpParts.ToArray());
                }
                else
                {
                    var tmpParts = new List<double>();

                    for (int i = 0; i < nParts; i++)
                    {
                        tmpParts.Add(100.0 / nParts);
                    }

                    createParts(tmpParts.ToArray());
                }
            }
            else if (parts.Length > 0)
            {
                // When nParts is zero or below, the weights are used unchanged. When there are no
                // weights either, a single slice of 100 is created.
                createParts(parts);
            }
            else
            {
                createParts(new double[] { 100.0 });
            }



            if (_parent != null)
            {
                _parent.AddPart(this);
            }
        }

        private void createParts(params double[] parts)
        {
            tempName += string.Join(", ", parts);

            foreach (var part in parts)
            {
                // Weights of zero or below are dropped, so there can be fewer slices than
                // requested, and later children then find no free slice.
                if (part > 0)
                {
                    _parts.Add(new Part(part));
                }
            }
        }

        public override void AddPart(ProgressBase progress)
        {
            // Each slice that already has a child is closed, and its child finalized, before the
            // new child is attached. If no free slice remains, the new child is not attached and
            // nothing is reported.
            _parts.ForEach((p) => p.Finalize());
            var tmpPart = _parts.FirstOrDefault(e => e.Progress == null);
            if (tmpPart != null)
            {
                tmpPart.Progress = progress;
                _wasStarted = true;
                _progressCommands.BeginPart(tmpPart.Percent, "", this);
                startPart(tmpPart);
            }
        }

        public override void Finalize()
        {
            if (_wasStarted)
            {
                _progressCommands.EndPart(this);
            }

            // The parent is told only when some slice is unassigned or already closed. With no
            // slices, All returns true and the parent is not notified.
            if (!_parts.All(e => e.IsActive) && _parent != null)
            {
                _parent.FinalizeChild(this);
            }
        }

        public override void FinalizeChild(ProgressBase progress)
        {
            setActive(this);
            // Active is first moved back to this node and its ancestors. The slice is then matched
            // through ProgressBase.Equals, which compares generated ids.
            var tmpPart = _parts.FirstOrDefault(e => e.Progress.Equals(progress));
            if (tmpPart != null)
            {
                tmpPart.Finalize(false);
                _progressCommands.EndPart(this);
                endPart(tmpPart);
            }
            // The finish is passed up only once every slice has had a child, so finishing an early
            // slice keeps this node open for the next one.
            if (_parts.All(e => e.Progress != null) && _parent != null)
            {
                _parent.FinalizeChild(this);
            }
        }

        public override void EndPart()
        {
            _parts.ForEach((p) => p.Finalize());

            if (_parts.All(e => e.Progress != null) && _parent != null)
            {
                _parent.FinalizeChild(this);
            }
        }

        public override IPartProgress BeginPart()
        {
            // nParts 1 with no weights falls into the remainder case and yields one slice of 100 -
            // 0 = 100. The new node registers itself with this node through AddPart.
            return new PartsProgress(this, _progressCommands, 1, new double[0]);
        }
        #endregion
    }
}
