namespace Telsarel.Interface.WMC.Application.Mapping
{
    /// <summary>
    /// Specifies ePLAN file property names
    /// </summary>
    public class MappingPropertyNames
    {
        /// <summary>
        /// Property name in MappingPropY.xml related to properties defined by user
        /// </summary>
        public const string PropuserDBObjectId = "PROPUSER_DBOBJECTID";

        /// <summary>
        /// Property name in MappingPropY.xml related to article part number <br />
        /// </summary>
        public const string ArticlePartNumber = "ARTICLE_PARTNR";

        /// <summary>
        /// Property name in MappingPropY.xml related to article depth <br />
        /// </summary>
        public const string ArticleDepth = "ARTICLE_DEPTH";

        /// <summary>
        /// Property name in MappingPropY.xml related to article height <br />
        /// </summary>
        public const string ArticleHeight = "ARTICLE_HEIGHT";

        /// <summary>
        /// Property name in MappingPropY.xml related to article width <br />
        /// </summary>
        public const string ArticleWidth = "ARTICLE_WIDTH";

        /// <summary>
        /// Property name in MappingPropY.xml related to article weight <br />
        /// </summary>
        public const string ArticleWeight = "ARTICLE_WEIGHT";

        /// <summary>
        /// Property name in MappingPropY.xml related to function article part number
        /// </summary>
        public const string FuncArticlePartNumber = "FUNC_ARTICLE_PARTNR";

        /// <summary>
        /// Property name in MappingPropY.xml related to location path
        /// </summary>
        public const string FuncDeviceTagFullName = "FUNC_DEVICETAG_FULLNAME";

        /// <summary>
        /// Property name in MappingPropY.xml related to category
        /// </summary>
        public const string FunctionCategory = "FUNC_CATEGORY";

        /// <summary>
        /// Property name in MappingPropY.xml related to assignment
        /// </summary>
        public const string FunctionGroup = "FUNC_GROUP";

        /// <summary>
        /// Property name in MappingPropY.xml related to terminal level
        /// </summary>
        public const string TerminalLevel = "FUNC_TERMINALLEVEL";

        /// <summary>
        /// Property name in MappingPropY.xml related to device
        /// </summary>
        public const string TerminalDevicePosition = "FUNC_TERMINALDEVICEPOSITION";

        /// <summary>
        /// Property name in MappingPropY.xml related to sort position
        /// </summary>
        public const string TerminalSortCode = "FUNC_TERMINALSORTCODE";

        /// <summary>
        /// Minimum conductor cross section (Function definition)
        /// </summary>
        public const string FunctionMinCrossSection = "FUNC_CROSSSECTION_MIN";

        /// <summary>
        /// Maximum conductor cross section (Function definition)
        /// </summary>
        public const string FunctionMaxCrossSection = "FUNC_CROSSSECTION_MAX";
    }
}
