/*
 * Holds a view and a model, rejecting either when null, and on disposal releases only the view.
 */
using System;
using RailConfiguratorInterface.Model;

namespace Telsarel.Interface.WMC.Application
{
    /// <summary>
    /// The presenter which connects the view with the model.
    /// </summary>
    public class Presenter : IDisposable
    {
        private readonly GUI.IView _view;
        private readonly IModel _model;

        /// <summary>
        /// Both arguments are checked before either field is set, so a failed construction stores
        /// nothing.
        /// </summary>
        public Presenter(GUI.IView view, IModel model)
        {
            if (view == null)
                throw new NullReferenceException("View cannot be null.");

            if (model == null)
                throw new NullReferenceException("Model cannot be null.");

            _view = view;
            _model = model;

        }

        public void Dispose()
        {
            _view.Dispose();
        }
    }
}
