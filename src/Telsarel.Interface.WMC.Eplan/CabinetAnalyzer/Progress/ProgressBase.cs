/*
 * Base node of a progress tree. Each node keeps a parent link, the command sink that draws the bar
 * and a pointer to the active descendant, and it equals another node only when their GUIDs,
 * generated at construction, match. Its hooks are empty or trivial here and are overridden by
 * PartsProgress and StepProgress, which use setActive, startPart and FinalizeChild to move control
 * through the tree.
 */
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces.Progress;
using System;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Progress
{
    public class ProgressBase : IEquatable<ProgressBase>, IPartProgress, IStepProgress
    {
        #region Fields
        public string tempName;
        public string tempIns = "\t";
        protected string _id;
        protected ProgressBase _parent;
        protected ProgressBase _active;
        protected IProgressBaseCommands _progressCommands;
        protected bool _wasStarted;
        #endregion

        #region Constructor, Destructor
        private ProgressBase()
        {
            _id = Guid.NewGuid().ToString();
        }

        protected ProgressBase(ProgressBase parent, IProgressBaseCommands progressCommands) : this()
        {
            _parent = parent;
            _progressCommands = progressCommands;

            if (parent != null)
            {
                // Each level adds one tab to its parent's indent, so a node at depth 2 carries
                // three tabs.
                tempIns += parent.tempIns;
            }
        }
        #endregion

        #region Public
        public ProgressBase Active
        {
            get
            {
                return _active;
            }
            set
            {
                _active = value;
            }
        }

        public virtual void AddPart(ProgressBase progress)
        {

        }

        public virtual void Finalize()
        {

        }

        public virtual IPartProgress BeginPart()
        {
            return null;
        }

        public virtual void EndPart()
        {
            
        }
        #endregion

        #region Protected
        /// <summary>
        /// This walks up to the root, so the Active of every ancestor points at the newest active
        /// node. That includes the root's Active, which ProgressView reads.
        /// </summary>
        protected virtual void setActive(ProgressBase active)
        {
            _active = active;
            if (_parent != null)
            {
                _parent.setActive(active);
            }
        }

        public virtual void FinalizeChild(ProgressBase progress)
        {
            
        }

        protected virtual void startPart(Part part)
        {
            setActive(part.Progress);
        }

        protected virtual void endPart(Part part)
        {
            
        }
        #endregion

        #region IEquatable
        public bool Equals(ProgressBase other)
        {
            if (other == null)
            {
                return false;
            }

            // Ids are generated per instance, so two separately built nodes compare unequal even
            // when their state matches.
            return _id.Equals(other._id);
        }
        #endregion

        #region IStepProgress
        public virtual void Step(int nSteps = 1)
        {
            
        }

        public virtual void Finish()
        {
            // This needs a non-null command sink. Unlike StepProgress, it does not check for null.
            _progressCommands.Finish(this);
        }
        #endregion
    }
}
