/*
 * Represents a pin of an EPLAN function, or a 3D connection point, as a list of properties. It
 * holds a "name" entry, optionally an entry named by the caller with the parent's name, and an
 * "objectId" entry. For schematic pins the object id comes either from the parent function's
 * stored database id or, when requested, from the first 3D object merged with that function.
 * Equality and hashing go by these property values, so pins read from different sources can be
 * matched.
 */
using Eplan.EplApi.DataModel;
using Eplan.EplApi.DataModel.E3D;
using RailConfiguratorInterface.Model;
using RailConfiguratorInterface.Model.Interfaces;
using Telsarel.Interface.WMC.Eplan.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Telsarel.Interface.WMC.Eplan.ProjectModel
{
	internal class TerminalPin : ITerminalPin
	{
		private readonly List<Property> _properties = new List<Property>();

		public TerminalPin(global::Eplan.EplApi.DataModel.Pin pin, ExportInfo exportInfo, bool objectIdFrom3d = false)
		{
			_properties = new List<Property>();
			_properties.Add(new Property("", "name", (pin != null) ? pin.Designation : null));
			SetObjectid(pin, exportInfo, objectIdFrom3d);
		}

		public TerminalPin(global::Eplan.EplApi.DataModel.Pin pin, string name, ExportInfo exportInfo, bool objectIdFrom3d = false)
		{
			_properties.Add(new Property("", "name", pin.Designation));
			// This caller-named property is the one Equals compares, provided its name ends with
			// "Name".
			_properties.Add(new Property("", name, pin.ParentFunction.Name));
			SetObjectid(pin, exportInfo, objectIdFrom3d);
		}

		private void SetObjectid(global::Eplan.EplApi.DataModel.Pin pin, ExportInfo exportInfo, bool objectIdFrom3d = false)
		{
			string value = "";
			if (objectIdFrom3d)
			{
				// If building the MergedFunction throws, mf stays null and the schematic
				// function's own object id is used.
				MergedFunction mf = null;
				try
				{
					 mf = new MergedFunction(pin.ParentFunction);
				}
				catch (Exception)
				{
				}

				if (mf == null)
				{
					value = pin.ParentFunction.GetObjectId();
					GetLocations(pin.ParentFunction, exportInfo);

				}
				else
				{
					// The first merged Function3D supplies the id; if there is none, the parent
					// function is used instead.
					var mf3ds = mf.MergedObjects.OfType<Function3D>();
					if (mf3ds.Any())
					{
						value = mf3ds.First().GetObjectId();
						GetLocations(mf3ds.First(), exportInfo);
					}
					else
					{
						value = pin.ParentFunction.GetObjectId();
						GetLocations(pin.ParentFunction, exportInfo);
					}
				}


			}
			else
			{
				string text = pin.ParentFunction.Properties.PROPUSER_DBOBJECTID.ToString();
				// Keeps the text after the first '/'; for example, "12/345" gives "345". Without a
				// '/', IndexOf returns -1, so the whole string is kept.
				value = text.Substring(text.IndexOf('/') + 1);
				GetLocations(pin.ParentFunction, exportInfo);
			}
			_properties.Add(new Property("", "objectId", value));
		}

		public TerminalPin(ConnectionPointPosition pin, string name)
		{
			_properties.Add(new Property("", "name", pin.Name));
			// The extra named property is added only when the parent is a Function3D; the object
			// id is taken from the parent either way.
			if (pin.Parent is Function3D)
			{
				_properties.Add(new Property("", name, (pin.Parent as Function3D).Name));
			}
			string text = pin.Parent.Properties.PROPUSER_DBOBJECTID.ToString();
			string value = text.Substring(text.IndexOf('/') + 1);
			_properties.Add(new Property("", "objectId", value));
		}

		public ReadOnlyCollection<IProperty> Properties
		{
			get
			{
				return new ReadOnlyCollection<IProperty>(_properties.Cast<IProperty>().ToList());
			}
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (!GetType().Equals(obj.GetType()))
			{
				return false;
			}

			TerminalPin terminalPin = obj as TerminalPin;

			// Compares the first property whose name ends with the case-sensitive "Name", which
			// never matches the "name" entry. When neither pin has such a property, both sides are
			// null and only the "name" values decide.
			if (Properties.FirstOrDefault(p => p.Name.EndsWith("Name"))?.Value.ToString() == terminalPin.Properties.FirstOrDefault(p => p.Name.EndsWith("Name"))?.Value.ToString())
			{
				return Properties.FirstOrDefault(p => p.Name == "name")?.Value.ToString() == terminalPin.Properties.FirstOrDefault(p => p.Name == "name")?.Value.ToString();
			}

			return false;
		}

		/// <summary>
		/// Hashes only the "name" value, which Equals also requires to match, so equal pins hash
		/// alike.
		/// </summary>
		public override int GetHashCode() => (Properties.FirstOrDefault(p => p.Name == "name")?.Value?.ToString() ?? "").GetHashCode();

		private void GetLocations(StorableObject function, ExportInfo exportInfo)
		{
		}
	}
}
