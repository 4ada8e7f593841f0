/*
 * Translates property name strings read from a file into internal MappingPropertyId values, using
 * the string constants of MappingPropertyNames as case labels; any name without a case yields
 * MappingPropertyId.None.
 */
namespace Telsarel.Interface.WMC.Application.Mapping
{
    public class MappingProperties
    {
        /// <summary>
        /// Gets the internal model property id.
        /// </summary>
        /// <param name="eplPropertyName">Name of the file property.</param>
        /// <returns>The mapped property id, or <see cref="MappingPropertyId.None"/> if the property is not supported.</returns>
        public static MappingPropertyId GetMappingProperty(string eplPropertyName)
        {
            // Matching is exact and case-sensitive, since C# string switches compare ordinally; a
            // null name matches no case and falls through to None rather than throwing.
            switch (eplPropertyName)
            {
                case MappingPropertyNames.ArticlePartNumber:
                    return MappingPropertyId.ArticlePartNumber;
                case MappingPropertyNames.ArticleWidth:
                    return MappingPropertyId.ArticleWidth;
                case MappingPropertyNames.ArticleHeight:
                    return MappingPropertyId.ArticleHeight;
                case MappingPropertyNames.ArticleDepth:
                    return MappingPropertyId.ArticleDepth;
                case MappingPropertyNames.ArticleWeight:
                    return MappingPropertyId.ArticleWeight;
                // The FUNC_DEVICETAG_FULLNAME name maps to DeviceTagFullName, not to the
                // identically spelled enum member FUNC_DEVICETAG_FULLNAME.
                case MappingPropertyNames.FuncDeviceTagFullName:
                    return MappingPropertyId.DeviceTagFullName;
                case MappingPropertyNames.FunctionCategory:
                    return MappingPropertyId.FunctionCategory;
                case MappingPropertyNames.FunctionGroup:
                    return MappingPropertyId.FunctionGroup;
                case MappingPropertyNames.TerminalLevel:
                    return MappingPropertyId.TerminalLevel;
                case MappingPropertyNames.TerminalDevicePosition:
                    return MappingPropertyId.TerminalDevicePosition;
                case MappingPropertyNames.TerminalSortCode:
                    return MappingPropertyId.TerminalSortCode;
                case MappingPropertyNames.FunctionMaxCrossSection:
                    return MappingPropertyId.FunctionCrossSectionMax;
                case MappingPropertyNames.FunctionMinCrossSection:
                    return MappingPropertyId.FunctionCrossSectionMin;
            }

            // Also reached for PropuserDBObjectId and FuncArticlePartNumber, which have constants
            // but no case here, so callers receive None for them as for any unsupported name.
            return MappingPropertyId.None;
        }
    }
}
