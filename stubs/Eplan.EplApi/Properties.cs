// Stand-in of EPLAN's named properties: each name reads the property of that EPLAN number.
namespace Eplan.EplApi.DataModel
{
    public partial class PropertyList
    {
        public PropertyValue ARTICLE_MANUFACTURER => P(22007);
        public PropertyValue ARTICLE_MANUFACTURER_NAME => P(22300);
    }
}
