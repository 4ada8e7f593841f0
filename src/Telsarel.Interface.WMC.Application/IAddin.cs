namespace Telsarel.Interface.WMC.Application
{

    using Telsarel.Interface.WMC.Framework;
    using RailConfiguratorInterface.Model;

    
    /// <summary>
    /// Addin Interface
    /// </summary>
    public interface IAddin : IService
    {
        /// <summary>
        /// Gets the user GUI language.
        /// </summary>
        /// <returns></returns>
        string GetEplanUserGuiLanguage();

        /// <summary>
        /// Initialises the services.
        /// </summary>
        void InitServices();

        /// <summary>
        /// Imports the terminals from txt file.
        /// </summary>
        /// <param name="xmlProject">xmlProject</param>
        /// <param name="gui">Call with GUI</param>
        /// <returns></returns>
        int ImportTerminalsFromFile(IBaseXmlProject xmlProject, bool gui = true);
    }
}
