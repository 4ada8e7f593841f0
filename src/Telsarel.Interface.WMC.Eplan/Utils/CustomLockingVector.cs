using Eplan.EplApi.DataModel;

namespace Telsarel.Interface.WMC.Eplan.Utils
{
    /// <summary>
    /// Custom locking vector that pauses manual locking until it is disposed.
    /// </summary>
    public class CustomLockingVector : System.IDisposable
    {
        private readonly LockingVector _lockingVector;

        private readonly int _manualLockStateId;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomLockingVector"/> class.
        /// </summary>
        public CustomLockingVector()
        {
            _lockingVector = new LockingVector();
            // The id returned here must be passed back to ResumeManualLock to end this pause.
            _manualLockStateId = _lockingVector.PauseManualLock();
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Manual locking is resumed on the vector before the vector itself is disposed.
            _lockingVector.ResumeManualLock(_manualLockStateId);
            _lockingVector.Dispose();
        }
    }
}
