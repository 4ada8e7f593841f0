/*
 * Builds an export model of an Eplan project by reading its terminal strips and devices and
 * keeping those that the DataMapping singleton accepts. The constructor runs five progress parts
 * weighted 20, 10, 60, 5 and 5, so together they fill the whole bar. Accepted terminal strips
 * become Rail objects, and accepted main functions become Device objects in two lists: one built
 * with the flag false and one, for the Wei/Dorsadex mapping, built with the flag true. Six private
 * helpers test a function's or strip's article references against part mappings or manufacturer
 * lists. The read-only properties then hand out snapshots of the collected lists.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Eplan.EplApi.Base;
using Eplan.EplApi.DataModel;
using Telsarel.Interface.WMC.Application.Mapping;
using Telsarel.Interface.WMC.Eplan.Utils;
using Telsarel.Interface.WMC.Configuration;
using Telsarel.Interface.WMC.Framework;
using Telsarel.Interface.WMC.Notifier;
using Telsarel.Interface.WMC.Localization.Resources;
using RailConfiguratorInterface.Model;
using RailConfiguratorInterface.Model.Interfaces;
using RailConfiguratorInterface.Model.XmlCommon;
using Telsarel.Interface.WMC.Application.ProjectModelInterface;
using Telsarel.Interface.WMC.Eplan.Location;

namespace Telsarel.Interface.WMC.Eplan.ProjectModel
{
    /// <summary>
    /// Represents a complete project within the RailConfigurator.
    /// </summary>
	internal class Project : IProject, IBaseXmlProject
	{
		#region Member variables
		/// <summary>
		/// Filled once, from LocationHelper.CollectAllLocations, and exposed through Locations.
		/// </summary>
		private readonly List<IAttribute>		_attributes			= new List<IAttribute>();
		private readonly List<Rail>				_rails				= new List<Rail>();
		private readonly List<Device>			_devices			= new List<Device>();
		/// <summary>
		/// Holds devices accepted by the Dorsadex mapping; a device can also appear in _devices,
		/// because the two passes are independent.
		/// </summary>
		private readonly List<Device>			_weiDevices			= new List<Device>();
		private readonly List<Property>		    _properties		= new List<Property>();
        private readonly INotifier			    _notifier			= ServiceProvider.GetService<INotifier>();
        private readonly IConfigManager _configurationManager = ServiceProvider.GetService<IConfigManager>();
		#endregion

		#region Construction
		/// <summary>
		/// Initializes a new instance of the <see cref="Project"/> class.
		/// </summary>
		/// <param name="project">The project.</param>
		/// <param name="exportInfo">The export configuration.</param>
		/// <param name="progress">The progress form.</param>
		public Project(
		    global::Eplan.EplApi.DataModel.Project project,
            ExportInfo exportInfo,
            Progress    progress)
		{
			_notifier.LogInfo(Translations.LogExport_AnalyzeProject);

			progress.SetTitle(Translations.ProgressExport_AnalyzeProject);
			// The constructor has no point where it checks for cancellation, so cancelling is
			// turned off before any work starts.
			progress.SetAllowCancel(false);
			progress.ShowImmediately();

            progress.BeginPart(20, Translations.ProgressExport_GatheringTerminals);
            _notifier.LogInfo(Translations.ProgressExport_GatheringTerminals);
            var terminalsList = ProjectReader.GetTerminalStrips(project, progress);
            progress.EndPart();

			progress.BeginPart(10, Translations.ProgressExport_GatheringDevices);
			_notifier.LogInfo(Translations.ProgressExport_GatheringDevices);
            
            // Read must run before GetDevices; the device list is taken only after the reader has
            // processed the whole project.
            var projectReader = new ProjectReader(project);
            projectReader.Read(progress);
            var devicesList = projectReader.GetDevices();
            
			progress.EndPart();

			progress.BeginPart(60, string.Empty);
			progress.SetNeededSteps(	terminalsList.Count);
			_attributes.AddRange(LocationHelper.CollectAllLocations(exportInfo));

			foreach (var terminalStrip in terminalsList)
			{
				_notifier.LogInfo(string.Format(Translations.ProgressExport_ProcessingTerminals, terminalStrip.Name));
				progress.SetActionText(string.Format(Translations.ProgressExport_ProcessingTerminals, terminalStrip.Name));
				progress.Step(1);

                var mapping = DataMapping.Instance();
                // The terminal category key is the enum's name string, whereas the device lookups
                // below use its numeric value. A strip is kept if any one of three things holds: a
                // category mapping, a part mapping on one of its articles, or a known article
                // manufacturer.
                if (   mapping.GetTerminalMapping(terminalStrip.Category.ToString()) != null
                    || HasPartMapping(terminalStrip)
                    || HasDefinedPartManufacturer(terminalStrip))
				{
				    _rails.Add(new Rail(terminalStrip, exportInfo));
				}
			}
			progress.EndPart();

			progress.BeginPart(5, string.Empty);
			progress.SetNeededSteps(devicesList.Count);
            foreach (var device in devicesList)
            {
                var func = device.FirstWinner as global::Eplan.EplApi.DataModel.Function;
				// Only main functions are considered, and devices whose FirstWinner is not a
				// Function are skipped silently.
				if (func != null && func.IsMainFunction == true)
                {
                    // The setting is compared in lower case, so "True" and "TRUE" turn on enhanced
                    // filtering; any other value falls through to the permissive branch.
                    if (_configurationManager.GlobalConfig.Mapping.Devices.EnhancedFiltering.ToLower().Equals("true"))
                    {
                        // Terminal strips are handled as rails above, so this branch keeps them
                        // out of the device list; they are skipped before Step, so the progress
                        // count does not advance for them.
                        if (func is global::Eplan.EplApi.DataModel.EObjects.TerminalStrip)
                            continue;

                        _notifier.LogInfo(string.Format(Translations.ProgressExport_ProcessingDevices, func.Name));
                        progress.SetActionText(string.Format(Translations.ProgressExport_ProcessingDevices, func.Name));
                        progress.Step(1);
                        // In enhanced mode every test must pass. A function with articles needs a
                        // known manufacturer, it always needs a category mapping, and when any
                        // part mappings are configured, one of its articles must match. For
                        // example, a category-mapped function with one article whose manufacturer
                        // is listed but whose groups match none of three configured part mappings
                        // is dropped at the third test.
                        if (func.ArticleReferences != null && func.ArticleReferences.Length > 0 && !HasDeviceDefinedPartManufacturer(func))
                            continue;
                        if (DataMapping.Instance().GetDeviceMapping(((int)func.Category).ToString()) == null)
                            continue;
                        if (DataMapping.Instance().GetDevicePartMappingsCount() > 0 && func.ArticleReferences != null &&
                            func.ArticleReferences.Length > 0 && !HasDevicePartMapping(func))
                            continue;
                    }   
                    else
                    {
                        _notifier.LogInfo(string.Format(Translations.ProgressExport_ProcessingDevices, func.Name));
                        progress.SetActionText(string.Format(Translations.ProgressExport_ProcessingDevices, func.Name));
                        progress.Step(1);
                        // Without enhanced filtering, any single match is enough: a category
                        // mapping, a part mapping, or a known manufacturer.
                        if (DataMapping.Instance().GetDeviceMapping(((int)func.Category).ToString()) == null && !HasDevicePartMapping(func) && !HasDeviceDefinedPartManufacturer(func))
                            continue;
                    }
                    _devices.Add(new Device(device, false, exportInfo));
                }
            }
			progress.EndPart();

			progress.BeginPart(5, Translations.ProgressExport_ProcessingDevices);
			progress.SetNeededSteps(devicesList.Count);

			// This second pass runs independently of the first one, using the Dorsadex lookups, so
			// its result does not depend on the enhanced filtering setting.
			foreach (var device in projectReader.GetDevices())
			{
				var func = device.FirstWinner as global::Eplan.EplApi.DataModel.Function;
                if (func != null && (func.IsMainFunction == true))
				{
					progress.SetActionText(string.Format(Translations.ProgressExport_ProcessingDevices, func.Name));
					progress.Step(1);
                    // As with rails, any one of category, part or manufacturer match admits the
                    // function, here against the Dorsadex tables.
                    if(DataMapping.Instance().GetDorsadexDeviceMapping(((int)func.Category).ToString()) != null || HasWeiDevicePartMapping(func) || HasWeiDeviceDefinedPartManufacturer(func))
					{
						_weiDevices.Add(new Device(device, true,exportInfo));
					}
				}
			}
			progress.EndPart(true);

            // clean up collected resources
            MdbHelper.DeInit();
		}
        #endregion

        #region Class functions

        /// <summary>
        /// Reads the top group, group and subgroup product properties of each article and returns
        /// true at the first article whose three-level combination has a Dorsadex part mapping. A
        /// function with no articles yields false.
        /// </summary>
        private bool HasWeiDevicePartMapping(global::Eplan.EplApi.DataModel.Function func)
        {
            // check if article reference of function matches with any mapping
            var mapping = DataMapping.Instance();
            foreach (var articleReference in func.ArticleReferences)
            {
                var productGroup1 = P8Utils.GetProperty(articleReference, P8Utils.GetAnyPropId(Var.ARTICLE_PRODUCTTOPGROUP_PropertyNr));
                var productGroup2 = P8Utils.GetProperty(articleReference, P8Utils.GetAnyPropId(Var.ARTICLE_PRODUCTGROUP_PropertyNr));
                var productGroup3 = P8Utils.GetProperty(articleReference, P8Utils.GetAnyPropId(Var.ARTICLE_PRODUCTSUBGROUP_PropertyNr));

                if (mapping.GetDorsadexDevicePartMapping(productGroup1, productGroup2, productGroup3) != null)
                {
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// Same three-level product group lookup as above, but checked against the ordinary device
        /// part mappings.
        /// </summary>
        private bool HasDevicePartMapping(global::Eplan.EplApi.DataModel.Function func)
        {
            // check if article reference of function matches with any mapping
            var mapping = DataMapping.Instance();
            foreach (var articleReference in func.ArticleReferences)
            {
                var productGroup1 = P8Utils.GetProperty(articleReference, P8Utils.GetAnyPropId(Var.ARTICLE_PRODUCTTOPGROUP_PropertyNr));
                var productGroup2 = P8Utils.GetProperty(articleReference, P8Utils.GetAnyPropId(Var.ARTICLE_PRODUCTGROUP_PropertyNr));
                var productGroup3 = P8Utils.GetProperty(articleReference, P8Utils.GetAnyPropId(Var.ARTICLE_PRODUCTSUBGROUP_PropertyNr));

                if (mapping.GetDevicePartMapping(productGroup1, productGroup2, productGroup3) != null)
                {
                    return true;
                }

            }
            return false;
        }


        /// <summary>
        /// Same product group lookup applied to a terminal strip's articles and the terminal part
        /// mappings; used when the strip's category has no mapping.
        /// </summary>
        private bool HasPartMapping(global::Eplan.EplApi.DataModel.EObjects.TerminalStrip terminalStrip)
        {
            // check if article reference of function matches with any mapping
            var mapping = DataMapping.Instance();
            foreach (var articleReference in terminalStrip.ArticleReferences)
            {
                var productGroup1 = P8Utils.GetProperty(articleReference, P8Utils.GetAnyPropId(Var.ARTICLE_PRODUCTTOPGROUP_PropertyNr));
                var productGroup2 = P8Utils.GetProperty(articleReference, P8Utils.GetAnyPropId(Var.ARTICLE_PRODUCTGROUP_PropertyNr));
                var productGroup3 = P8Utils.GetProperty(articleReference, P8Utils.GetAnyPropId(Var.ARTICLE_PRODUCTSUBGROUP_PropertyNr));

                if (mapping.GetTerminalPartMapping(productGroup1, productGroup2, productGroup3) != null)
                {
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// Reads the manufacturer property of each article on the strip and stops at the first one
        /// listed as a terminal manufacturer.
        /// </summary>
        private bool HasDefinedPartManufacturer(global::Eplan.EplApi.DataModel.EObjects.TerminalStrip terminalStrip)
        {
            // check if manufacturer of an article reference is defined in the mapping
            var mapping = DataMapping.Instance();
            foreach (var articleReference in terminalStrip.ArticleReferences)
            {
                var manuf = P8Utils.GetProperty(articleReference, articleReference.Properties.ARTICLE_MANUFACTURER.Id);
                if (mapping.IsDefinedTerminalManufacturer(manuf))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Manufacturer test for devices; in enhanced mode its result gates any function that has
        /// articles.
        /// </summary>
        private bool HasDeviceDefinedPartManufacturer(global::Eplan.EplApi.DataModel.Function func)
        {
            // check if manufacturer of an article reference is defined in the mapping
            var mapping = DataMapping.Instance();
            foreach (var articleReference in func.ArticleReferences)
            {
                var manuf = P8Utils.GetProperty(articleReference, articleReference.Properties.ARTICLE_MANUFACTURER.Id);
                if (mapping.IsDefinedDeviceManufacturer(manuf))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Manufacturer test against the Dorsadex device manufacturer list, used only in the second
        /// device pass.
        /// </summary>
        private bool HasWeiDeviceDefinedPartManufacturer(global::Eplan.EplApi.DataModel.Function func)
        {
            // check if manufacturer of an article reference is defined in the mapping
            var mapping = DataMapping.Instance();
            foreach (var articleReference in func.ArticleReferences)
            {
                var manuf = P8Utils.GetProperty(articleReference, articleReference.Properties.ARTICLE_MANUFACTURER.Id);
                if (mapping.IsDefinedDorsadexDeviceManufacturer(manuf))
                    return true;
            }
            return false;
        }
        #endregion

        #region IProject-Member

        /// <summary>
        /// A list of all locations.  
        /// </summary>
        public ReadOnlyCollection<IAttribute> Locations
        {
            // Each access builds a new list from the field, so callers get a snapshot that later
            // changes to the field do not reach.
            get { return new ReadOnlyCollection<IAttribute>(_attributes.Cast<IAttribute>().ToList()); }
        }

        /// <summary>
        /// Returns a list of all non merged properties.
        /// </summary>
        public ReadOnlyCollection<IProperty> Properties
        {
            // Nothing in the constructor adds to _properties, so this returns whatever that list
            // holds at the time of the call.
            get { return new ReadOnlyCollection<IProperty>(_properties.Cast<IProperty>().ToList()); }
        }

        /// <summary>
        /// Returns a list of all rails.
        /// </summary>
        public ReadOnlyCollection<IRail> Rails
        {
            // Rails come only from terminal strips that passed the mapping test in the
            // constructor.
            get { return new ReadOnlyCollection<IRail>(_rails.Cast<IRail>().ToList()); }
        }

        /// <summary>
        /// Returns a list of all devices.
        /// </summary>
        public ReadOnlyCollection<IDevice> Devices
        {
			// Holds the result of the first device pass, built with the flag false.
			get { return new ReadOnlyCollection<IDevice>(_devices.Cast<IDevice>().ToList()); }
        }

		/// <summary>
		/// Returns a list of all telsarel devices.
		/// </summary>
		public ReadOnlyCollection<IDevice> WeiDevices
		{
			// Holds the result of the second, Dorsadex-based pass, built with the flag true.
			get { return new ReadOnlyCollection<IDevice>(_weiDevices.Cast<IDevice>().ToList()); }
		}
        #endregion
    }
}
