/*
 * Keeps one static progress tree. InitSimple or InitParts builds the root node over the given
 * command sink, shows the bar at once and makes the root its own Active node. The Create methods
 * then attach new nodes under whatever node the root reports as Active, so they must be called
 * after an Init. Each Init replaces the previous root and view.
 */
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces.Progress;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Progress
{
    public class ProgressView
    {
        private IProgressBaseCommands _progressbar;

        private static ProgressView _progressView;
        private static ProgressBase _progress;

        #region Constructor, Destructor
        private ProgressView(IProgressBaseCommands progressbar)
        {
            _progressbar = progressbar;
        }

        private static void init(IProgressBaseCommands progressbar)
        {
            _progressView = new ProgressView(progressbar);
        }
        #endregion

        #region Public
        public static ProgressBase InitSimple(IProgressBaseCommands progressbar, int steps)
        {
            init(progressbar);

            _progress = new StepProgress(null, _progressView._progressbar, steps);
            _progressView._progressbar.ShowImmediately();
            // Setting Active here gives the Create methods a parent before any child exists.
            _progress.Active = _progress;

            return _progress;
        }

        public static IPartProgress InitParts(IProgressBaseCommands progressbar, int nParts)
        {
            // An empty weight list makes PartsProgress split the nParts slices evenly, or create
            // one slice of 100 when nParts is 1.
            return InitParts(progressbar, nParts, new double[] { });
        }

        public static IPartProgress InitParts(IProgressBaseCommands progressbar, double[] parts)
        {
            // Passing the array length as the count means the weights are used exactly as given.
            return InitParts(progressbar, parts.Length, parts);
        }

        public static IPartProgress InitParts(IProgressBaseCommands progressbar, int nParts, double[] parts)
        {
            init(progressbar);

            _progress = new PartsProgress(null, _progressView._progressbar, nParts, parts);
            _progressView._progressbar.ShowImmediately();
            _progress.Active = _progress;

            return _progress;
        }

        public static IStepProgress CreateSimpleProgress(int steps)
        {
            // There is no null check here, so a call before any Init throws
            // NullReferenceException. CreatePartsProgress returns null in that case instead.
            return new StepProgress(_progress.Active, _progressView._progressbar, steps);
        }

        public static IPartProgress CreatePartsProgress(int nParts)
        {
            return CreatePartsProgress(nParts, new double[] { });
        }

        public static IPartProgress CreatePartsProgress(double[] parts)
        {
            return CreatePartsProgress(parts.Length, parts);
        }

        public static IPartProgress CreatePartsProgress(int nParts, double[] parts)
        {
            if (_progress == null) return null;

            return new PartsProgress(_progress.Active, _progressView._progressbar, nParts, parts);
        }
        #endregion
    }
}
