/*
 * Wraps an EPLAN pin as an exported pin that carries only its designation, stored as a single
 * property named "name".
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telsarel.Interface.WMC.Application.ProjectModelInterface;

namespace Telsarel.Interface.WMC.Eplan.ProjectModel
{
    using Eplan = global::Eplan.EplApi.DataModel;

    internal class Pin : IPin
    {
        private readonly List<Property> _properties = new List<Property>();

        public Pin(Eplan.Pin pin)
        {
            _properties.Add(new Property("", "name", pin.Designation));
        }

        /// <summary>
        /// Each access returns a new read-only copy of the list.
        /// </summary>
        public ReadOnlyCollection<RailConfiguratorInterface.Model.Interfaces.IProperty> Properties => new ReadOnlyCollection<RailConfiguratorInterface.Model.Interfaces.IProperty>(_properties.Cast<RailConfiguratorInterface.Model.Interfaces.IProperty>().ToList());
    }
}
