// Stand-in of EPLAN's named properties: each name reads and writes the property of that number.
namespace Eplan.EplApi.DataModel
{
    public partial class UniversalPropertyList
    {
        public PropertyValue ARTICLE_ORDERNR { get => P(22002); set => P(22002, value); }
        public PropertyValue ARTICLE_MANUFACTURER { get => P(22007); set => P(22007, value); }
        public PropertyValue ARTICLE_MACRO { get => P(22010); set => P(22010, value); }
        public PropertyValue ARTICLE_PRODUCTSUBGROUP { get => P(22028); set => P(22028, value); }
        public PropertyValue ARTICLE_PRODUCTGROUP { get => P(22041); set => P(22041, value); }
        public PropertyValue ARTICLE_MANUFACTURER_NAME { get => P(22300); set => P(22300, value); }
        public PropertyValue ARTICLEREF_TERMINALSORTCODE { get => P(20820); set => P(20820, value); }
        public PropertyValue DESIGNATION_PLANT { get => P(1120); set => P(1120, value); }
        public PropertyValue DESIGNATION_LOCATION { get => P(1220); set => P(1220, value); }
        public PropertyValue DESIGNATION_FUNCTIONALASSIGNMENT { get => P(1320); set => P(1320, value); }
        public PropertyValue DESIGNATION_PLACEOFINSTALLATION { get => P(1420); set => P(1420, value); }
        public PropertyValue DESIGNATION_USERDEFINED { get => P(1620); set => P(1620, value); }
        public PropertyValue FUNC_FULLNAME { get => P(20001); set => P(20001, value); }
        public PropertyValue FUNC_DEVICETAG_MAIN { get => P(20009); set => P(20009, value); }
        public PropertyValue FUNC_FULLDEVICETAG { get => P(20006); set => P(20006, value); }
        public PropertyValue FUNC_PREFIX { get => P(20016); set => P(20016, value); }
        public PropertyValue FUNC_CODE { get => P(20017); set => P(20017, value); }
        public PropertyValue FUNC_COUNTER { get => P(20018); set => P(20018, value); }
        public PropertyValue FUNC_PINORTERMINALNUMBER { get => P(20030); set => P(20030, value); }
        public PropertyValue FUNC_CATEGORY_GROUP_ID { get => P(20187); set => P(20187, value); }
        public PropertyValue FUNC_TERMINALDEVICEPOSITION { get => P(20367); set => P(20367, value); }
        public PropertyValue FUNC_TERMINALSORTCODE { get => P(20809); set => P(20809, value); }
        public PropertyValue FUNC_TERMINALLEVEL { get => P(20810); set => P(20810, value); }
        public PropertyValue FUNC_CONNECTIONCROSSSECTION { get => P(20811); set => P(20811, value); }
        public PropertyValue FUNC_ADDITIONALIDENTIFYINGNAMEPART { get => P(20812); set => P(20812, value); }
        public PropertyValue PROJ_HIERARCHY_CODEDSEPARATORS { get => P(10013); set => P(10013, value); }
        public PropertyValue PROJ_NAMEFORMAT_DEVICE { get => P(10055); set => P(10055, value); }
        public PropertyValue PROJ_NAMEFORMAT_TERMINALSTRIP { get => P(10059); set => P(10059, value); }
        public PropertyValue PROJ_NAMEFORMAT_MECHANIC { get => P(10063); set => P(10063, value); }
        public PropertyValue PROPUSER_DBOBJECTID { get => P(19); set => P(19, value); }
    }
}
