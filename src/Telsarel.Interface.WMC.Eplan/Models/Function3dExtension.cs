using Eplan.EplApi.DataModel;
using Eplan.EplApi.DataModel.E3D;

namespace Telsarel.Interface.WMC.Eplan.Models
{
  /// <summary>
  /// Provides methods to safely get the property list of Eplan.EplApi.DataModel.E3D.Function3D objects.
  /// In routing cases (hoses, accessories) those property lists are different, accessible, and complete.</summary>
  public static class Function3dExtension
  {
    /// <summary>
    /// Gets a Eplan.EplApi.DataModel.UniversalPropertyList from an Eplan.EplApi.DataModel.E3D.Function3D-object.
    /// In routing cases (hoses, accessories) this property list is different, accessible, and complete. For all other cases, the original property list is returned.
    /// </summary>
    public static UniversalPropertyList GetSafeUniversalPropertyList(this Function3D f3D)
    {
      // Routing hoses and accessories must be matched before the default case, since their
      // Properties member differs from the base one.
      switch (f3D)
      {
        case RoutingHose rh:
          return rh.Properties;
        case RoutingAccessory ra:
          return ra.Properties;
        default:
          return f3D.Properties;
      }
    }

    /// <summary>
    /// Gets a Eplan.EplApi.DataModel.E3D.Placement3DPropertyList from an Eplan.EplApi.DataModel.E3D.Function3D-object.
    /// In routing cases (hoses, accessories) this property list is different, accessible, and complete. For all other cases, the original property list is returned.
    /// </summary>
    public static Placement3DPropertyList GetSafePlacement3DPropertyList(this Function3D f3D)
    {
      switch (f3D)
      {
        case RoutingHose rh:
          return rh.Properties;
        case RoutingAccessory ra:
          return ra.Properties;
        default:
          return f3D.Properties;
      }
    }

    /// <summary>
    /// Gets a Eplan.EplApi.DataModel.PropertyValue from an Eplan.EplApi.DataModel.E3D.Function3D-object by the ID provided.
    /// For safety, it handles requests for routing cases (hoses, accessories) properly. For all other cases, it uses the Function3D properties.
    /// </summary>
    public static PropertyValue GetSafePropertyValue(this Function3D f3D, AnyPropertyId id)
    {
      // An empty-string value is returned when a routing item lacks the property. Callers test
      // IsEmpty before reading the text.
      var result = (PropertyValue)string.Empty;
      switch (f3D)
      {
        case RoutingHose rh:
          if (rh.Properties.Exists(id))
            return rh.Properties.get_Property(id);
          return result;
        case RoutingAccessory ra:
          if (ra.Properties.Exists(id))
            return ra.Properties.get_Property(id);
          return result;
        default:
          // For other 3D functions the property is read without an Exists check.
          return f3D.Properties.get_Property(id);
      }
    }
  }
}
