namespace Telsarel.Interface.WMC.Application.Mapping
{
    /// <summary>
    /// Defines a property mapping from epl to our object structure
    /// </summary>
    public enum MappingPropertyId
    {
        /// <summary>
        /// Unsupported property
        /// </summary>
        None,

        /// <summary>
        /// Object name
        /// </summary>
        Name,

        /// <summary>
        /// The location full path e.g. [ProductFamily]-[Products]-.....
        /// </summary>
        DeviceTagFullName,

        /// <summary>
        /// The id of the product data base e.g. 5001030
        /// </summary>
        PropUserDBObjectId,

        /// <summary>
        /// The id of the article
        /// </summary>
        ArticlePartNumber,

        /// <summary>
        /// The article depth
        /// </summary>
        ArticleDepth,

        /// <summary>
        /// The article height
        /// </summary>
        ArticleHeight,

        /// <summary>
        /// The article width
        /// </summary>
        ArticleWidth,

        /// <summary>
        /// The article weight
        /// </summary>
        ArticleWeight,

        /// <summary>
        /// Location without the element name e.g. the full path until the last separator.
        /// </summary>
        PartPosition,

        /// <summary>
        /// The category type.
        /// </summary>
        FunctionCategory,

        /// <summary>
        /// The assignment type.
        /// </summary>
        FunctionGroup,

        /// <summary>
        /// The level
        /// </summary>
        TerminalLevel,

        /// <summary>
        /// The device.
        /// </summary>
        TerminalDevicePosition,

        /// <summary>
        /// The terminal sort position.
        /// </summary>
        TerminalSortCode,

        /// <summary>
        /// The minimum cross section.
        /// </summary>
        FunctionCrossSectionMin,

        /// <summary>
        /// The maximum cross section.
        /// </summary>
        FunctionCrossSectionMax,

        /// <summary>
        /// The quantity
        /// </summary>
        Quantity,

        /// <summary>
        /// Information whether the terminal is a main terminal
        /// </summary>
        IsMainTerminal,

        /// <summary>
        /// Information whether the terminal is a distributed terminal
        /// </summary>
        IsDistributedTerminal,

        /// <summary>
        /// Position of the terminal is orthogonal to row axis of the terminal strip (horizontally from left to right)
        /// </summary>
        IsRotated,

        /// <summary>
        /// Terminal width
        /// </summary>
        TerminalWidth,

        /// <summary>
        /// Terminal height
        /// </summary>
        TerminalHeight,

        /// <summary>
        /// Terminal depth
        /// </summary>
        TerminalDepth,

        /// <summary>
        /// Terminal function definition
        /// </summary>
        FunctionDefinition,

        /// <summary>
        /// Path of the subfunction in the form topfunction-subfunction
        /// </summary>
        FUNC_DEVICETAG_FULLNAME,

        /// <summary>
        /// Path of the subfunction assignment in the form topfunction2-subfunction2 for higher – level assigning functions.
        /// Substitution, if empty function assignment of the higher – lying device (terminal distributor, Multi level)
        /// </summary>
        DESIGNATION_FULLFUNCTIONALASSIGNMENT,

        /// <summary>
        /// Setting of the system guide
        /// </summary>
        DESIGNATION_FULLPLANT,

        /// <summary>
        /// Place of installation designation
        /// </summary>
        DESIGNATION_FULLPLACEOFINSTALLATION,

        /// <summary>
        /// Location path of the field box
        /// </summary>
        DESIGNATION_FULLLOCATION,

        /// <summary>
        /// Information willed in by user in form of AdditionalString1-AdditionalString2-... in „Help text“ (field frame) of the subfunction
        /// </summary>
        DESIGNATION_FULLUSERDEFINED,

        /// <summary>
        /// Part position - ordinal position
        /// </summary>
        SortingOfPartOnTerminalStrip
    }
}
