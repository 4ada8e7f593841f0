/*
 * Builds an export-side model of one EPLAN terminal. The constructor copies the terminal's name,
 * device position and main flag. It turns the category's mapping into name/value properties,
 * filtered by the location settings in ExportInfo, and collects the exportable parts from the
 * article references before rewriting each part's strip sorting value. Higher levels and
 * distributed terminals are stored as further Terminal instances, created lazily through
 * AddTerminalLevel and AddDistributedTerminal, so terminals form a tree. Collections are handed
 * out as fresh read-only copies, except that SubLevels first re-sorts the stored list in place.
 */
using Eplan.EplApi.DataModel;
using Eplan.EplApi.DataModel.EObjects;
using RailConfiguratorInterface.Model;
using RailConfiguratorInterface.Model.Interfaces;
using Attribiutes = Telsarel.Interface.WMC.Application.Attribiutes;
using Telsarel.Interface.WMC.Application.Mapping;
using Telsarel.Interface.WMC.Application.ProjectModelInterface;
using Telsarel.Interface.WMC.Eplan.Utils;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Telsarel.Interface.WMC.Eplan.ProjectModel
{
	public class Terminal : ITerminal
	{
		private readonly global::Eplan.EplApi.DataModel.EObjects.Terminal _eplanTerminal;

		/// <summary>
		/// Stays null until a level is added, so SubLevels returns null rather than an empty
		/// collection for a terminal without levels.
		/// </summary>
		private List<Terminal> _subLevels;

		/// <summary>
		/// Created on the first AddDistributedTerminal call; DistributedTerminals returns null
		/// while it is unset.
		/// </summary>
		private List<Terminal> _distributedTerminals;

		private string _devicePosition;

		private string _name;

		private bool _isMain;

		private readonly List<Pin> _pins = new List<Pin>();

		private readonly List<PartOnTerminal> _parts = new List<PartOnTerminal>();

		private readonly List<Property> _properties = new List<Property>();

		public Terminal(global::Eplan.EplApi.DataModel.EObjects.Terminal terminal, ExportInfo exportInfo)
		{
			_eplanTerminal = terminal;
			_devicePosition = terminal.Properties.FUNC_TERMINALDEVICEPOSITION;
			_name = terminal.Name;
			_isMain = terminal.IsMainTerminal;
			// A category with no mapping yields no properties at all; parts are still collected
			// below.
			CategoryMapping terminalMapping = DataMapping.Instance().GetTerminalMapping(terminal.Category.ToString());
			if (terminalMapping != null)
			{
				foreach (KeyValuePair<MappingProperty, string> keyValuePair in terminalMapping.Properties)
				{
					string property = EplPropertiesReader.GetProperty(keyValuePair.Key, terminal, exportInfo);

					// With locations active, every mapped location property is kept, even when the
					// read value is null, but it is blanked when its location kind is not
					// selected; other properties are kept only when non-null.
					if (exportInfo.IsLocationActive())
					{
						if (Locations.LocationProperties.Contains(keyValuePair.Key.MappingPropertyId))
						{
							// Each check matches a single property id, so at most one of them
							// applies; for example, a FunctionalAssignment entry becomes empty
							// when that selection is off.
							if (keyValuePair.Key.MappingPropertyId == MappingPropertyId.FunctionalAssignment &&
																	!exportInfo.FunctionalAssigment.IsSelected)
							{
								property = string.Empty;
							}

							if (keyValuePair.Key.MappingPropertyId == MappingPropertyId.HigherLevelFunction &&
																	!exportInfo.HigherLevelFunction.IsSelected)
							{
								property = string.Empty;
							}
							if (keyValuePair.Key.MappingPropertyId == MappingPropertyId.InstallationSite &&
																	!exportInfo.InstalationSite.IsSelected)
							{
								property = string.Empty;
							}

							if (keyValuePair.Key.MappingPropertyId == MappingPropertyId.MountingLocation &&
																	!exportInfo.MountingLocation.IsSelected)
							{
								property = string.Empty;
							}
							if (keyValuePair.Key.MappingPropertyId == MappingPropertyId.UserDefinedStructure &&
																	!exportInfo.UserDefinedStructure.IsSelected)
							{
								property = string.Empty;
							}
							if (keyValuePair.Key.MappingPropertyId == MappingPropertyId.DeviceTag &&
																	!exportInfo.DeviceTag.IsSelected)
							{
								property = string.Empty;
							}
							_properties.Add(new Property(keyValuePair.Key.MappingPropertyName,
														 keyValuePair.Value,
														 property));
						}
						else if (property != null)
						{
							_properties.Add(new Property(keyValuePair.Key.MappingPropertyName,
										 keyValuePair.Value,
										 property));
						}
					}
					else
					{
						// With locations inactive, location properties are dropped entirely rather
						// than blanked.
						if (!Locations.LocationProperties.Contains(keyValuePair.Key.MappingPropertyId))
						{
							if (property != null)
							{
								_properties.Add(new Property(keyValuePair.Key.MappingPropertyName,
										 keyValuePair.Value,
										 property));
							}
						
						}
					}

				}
			}

			foreach (ArticleReference articleReference in terminal.ArticleReferences)
			{
				PartOnTerminal part = new PartOnTerminal(articleReference);
				// Article references whose part has nothing to export are skipped.
				if (part.IsSthToExport())
				{
					_parts.Add(part);
				}
			}

			// Runs after _parts is complete, because choosing the main part depends on the minimum
			// PartOrder across all collected parts.
			CorrectPartsSortingOnTerminalStrip();
		}

		public void AddTerminalLevel(global::Eplan.EplApi.DataModel.EObjects.Terminal terminal, ExportInfo exportInfo)
		{
			if (_subLevels == null)
			{
				_subLevels = new List<Terminal>();
			}

			Terminal terminal2 = new Terminal(terminal, exportInfo);
			// The new level receives every other terminal of its distribution group. The level
			// itself is excluded by ObjectIdentifier, so it is not listed as its own distributed
			// terminal.
			foreach (global::Eplan.EplApi.DataModel.EObjects.Terminal terminal3 in (from t in terminal.DistributedTerminals
																			where t.ObjectIdentifier != terminal.ObjectIdentifier
																			select t).ToList())
			{
				terminal2.AddDistributedTerminal(terminal3, exportInfo);
			}
			_subLevels.Add(terminal2);
		}

		public void AddTerminalLevel(Terminal terminal)
		{
			if (_subLevels == null)
			{
				_subLevels = new List<Terminal>();
			}
			_subLevels.Add(terminal);
		}

		/// <summary>
		/// Keeps the list allocated, so after clearing, SubLevels returns an empty collection
		/// instead of null.
		/// </summary>
		public void ClearSubLevels()
		{
			_subLevels?.Clear();
		}

		public string GetTerminalSortCode()
		{
			if (_eplanTerminal != null)
			{
				return P8Utils.GetProperty(_eplanTerminal, global::Eplan.EplApi.DataModel.Properties.Function.FUNC_TERMINALSORTCODE);
			}
			return "";
		}

		public FunctionDefinition GetFunctionDefinition()
		{
			global::Eplan.EplApi.DataModel.EObjects.Terminal terminal = _eplanTerminal;
			if (terminal == null)
			{
				return null;
			}
			return terminal.FunctionDefinition;
		}

		public void AddDistributedTerminal(global::Eplan.EplApi.DataModel.EObjects.Terminal terminal, ExportInfo exportInfo)
		{
			if (_distributedTerminals == null)
			{
				_distributedTerminals = new List<Terminal>();
			}
			_distributedTerminals.Add(new Terminal(terminal, exportInfo));
		}

		public bool IsMainTerminal
		{
			get
			{
				return _isMain;
			}
		}

		public ReadOnlyCollection<IProperty> Properties
		{
			get
			{
				// Each call builds a new copy, so callers cannot change the stored list and do not
				// see later additions.
				return new ReadOnlyCollection<IProperty>(_properties.Cast<IProperty>().ToList());
			}
		}

		public ReadOnlyCollection<IPin> Pins
		{
			get
			{
				return new ReadOnlyCollection<IPin>(_pins.Cast<IPin>().ToList());
			}
		}

		public ReadOnlyCollection<IPart> Parts
		{
			get
			{
				return new ReadOnlyCollection<IPart>(_parts.Cast<IPart>().ToList());
			}
		}

		public ReadOnlyCollection<ITerminal> SubLevels
		{
			get
			{
				if (_subLevels != null)
				{
					// Sorting mutates the stored order on every read, so the order later code sees
					// follows TerminalComparer, not insertion order.
					_subLevels.Sort(new TerminalComparer());
					return new ReadOnlyCollection<ITerminal>(_subLevels.Cast<ITerminal>().ToList());
				}
				return null;
			}
		}

		public ReadOnlyCollection<ITerminal> DistributedTerminals
		{
			get
			{
				if (_distributedTerminals != null)
				{
					return new ReadOnlyCollection<ITerminal>(_distributedTerminals.Cast<ITerminal>().ToList());
				}
				return null;
			}
		}

		public string DevicePosition
		{
			get
			{
				return _devicePosition;
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
		}

		private void CorrectPartsSortingOnTerminalStrip()
		{
			if (!_parts.Any())
			{
				return;
			}

			TerminalPartsSorter sortedParts = new TerminalPartsSorter();

			foreach (var part in _parts)
			{
				// Only main parts with the lowest PartOrder among main parts count as main here;
				// for example, main parts with orders 2 and 5 give true only for the order-2 part.
				// The && keeps Min from running over a sequence with no main parts.
				bool isMainPart = part.IsMainPart && part.PartOrder.Equals(_parts.Where(x => x.IsMainPart).Min(x => x.PartOrder));

				int sortOnTerminalStrip = 0;
				// A missing or non-numeric value leaves sortOnTerminalStrip at 0.
				int.TryParse(part.GetPropertyValueAsString(Attribiutes.SortingOfPartOnTerminalStrip), out sortOnTerminalStrip);
				sortedParts.Add(new KeyValuePair<string, SortingInfo>(part.PartId, new SortingInfo(sortOnTerminalStrip, part.PartOrder, isMainPart)));
			}

			foreach (var sortedPart in sortedParts)
			{
				// With duplicate PartIds, only the first matching part receives the value.
				var part = _parts.FirstOrDefault(x => x.PartId == sortedPart.Key);
				if (part is null)
				{
					continue;
				}

				// The stored value becomes the string form of the SortingInfo that the sorter
				// holds for this part id.
				part.UpdatePropertyValue(Attribiutes.SortingOfPartOnTerminalStrip, sortedPart.Value.ToString());
			}
		}
	}
}
