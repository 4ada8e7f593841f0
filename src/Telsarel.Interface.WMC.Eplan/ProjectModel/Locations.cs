/*
 * Holds the fixed mapping ids for the five location level names and the machine comment, in level
 * order. Being readonly only pins the list reference; its contents stay changeable.
 */
using System.Collections.Generic;
using Telsarel.Interface.WMC.Application.Mapping;
using Telsarel.Interface.WMC.Notifier;
using Telsarel.Interface.WMC.Eplan.Utils;
using Eplan.EplApi.DataModel;

namespace Telsarel.Interface.WMC.Eplan.ProjectModel
{
    public static class Locations
    {
        public static readonly List<MappingPropertyId> LocationProperties = new List<MappingPropertyId> { MappingPropertyId.LocationLevel1Name, MappingPropertyId.LocationLevel2Name, MappingPropertyId.LocationLevel3Name, MappingPropertyId.LocationLevel4Name, MappingPropertyId.LocationLevel5Name, MappingPropertyId.CommentsMachine };

    }
}
