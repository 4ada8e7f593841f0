namespace Windmill.DataExchange.CAEdex
{
    #region EcadType Values

    /// <summary>
    /// Known values for EcadType attribute
    /// </summary>
    public static class EcadTypeValue
    {
        /// <summary>Panel workspace</summary>
        public const string Panel = ".panel";
        /// <summary>Schema/Function workspace</summary>
        public const string Schema = ".schema";
    }

    #endregion

    #region Attribute Names

    /// <summary>
    /// Known CAEdex attribute names
    /// </summary>
    public static class AttributeNames
    {
        // Basic product attributes
        /// <summary>Product/element name</summary>
        public const string Name = ".name";
        /// <summary>Delivery-unit ArticleNumber</summary>
        public const string Code = ".code";
        /// <summary>Product manufacturer</summary>
        public const string Manufacturer = ".manufacturer";

        // Local indicators
        /// <summary>Local product indicator (Y/N)</summary>
        public const string LocalProductIndicator = ".localProductIndicator";
        /// <summary>Local location indicator (Y/N)</summary>
        public const string LocalLocationIndicator = ".localLocationIndicator";
        /// <summary>Local function indicator (Y/N)</summary>
        public const string LocalFunctionIndicator = ".localFunctionIndicator";

        // CAEdex indicators
        /// <summary>CAEdex product indicator</summary>
        public const string ProductIndicator = ".productIndicator";
        /// <summary>CAEdex location indicator</summary>
        public const string LocationIndicator = ".locationIndicator";
        /// <summary>CAEdex function indicator</summary>
        public const string FunctionIndicator = ".functionIndicator";

        // Local assignments
        /// <summary>Local product designation</summary>
        public const string LocalProduct = ".localProduct";
        /// <summary>Local location</summary>
        public const string LocalLocation = ".localLocation";
        /// <summary>Local function</summary>
        public const string LocalFunction = ".localFunction";

        // CAEdex assignments
        /// <summary>CAEdex product designation</summary>
        public const string ProductDesignation = ".productDesignation";
        /// <summary>CAEdex location</summary>
        public const string Location = ".location";
        /// <summary>CAEdex function</summary>
        public const string Function = ".function";

        // Geometry & placement
        /// <summary>Bounding box minimum (X|||Y)</summary>
        public const string BoundingMin = ".boundingMin";
        /// <summary>Bounding box maximum (X|||Y)</summary>
        public const string BoundingMax = ".boundingMax";
        /// <summary>Enveloping box minimum (X|||Y)</summary>
        public const string EnvelopingBoxMin = ".envelopingBoxMin";
        /// <summary>Enveloping box maximum (X|||Y)</summary>
        public const string EnvelopingBoxMax = ".envelopingBoxMax";
        /// <summary>CAEdex ID mapping</summary>
        public const string CaeId = ".caeId";
        /// <summary>CAEdex description</summary>
        public const string CaeDescription = ".caeDescription";

        // Custom attributes (EPLAN-specific)
        /// <summary>Product tier information</summary>
        public const string Tier = "DEFpattr520813107600";
        /// <summary>Product function code</summary>
        public const string EplanFunction = "DEFpattr4048933848239";
        /// <summary>Imported CAEdex file reference</summary>
        public const string AttachmentCaeDex = ".attachmentCaeDexImport";
        /// <summary>Custom code mappings (JSON format)</summary>
        public const string CaeCustomCodes = ".caeCustomCodes";

        /// <summary>Whether the symbol is rotated</summary>
        public const string IsRotated = ".isRotated";
        /// <summary>X offset for symbol placement</summary>
        public const string OffsetX = ".offsetX";
        /// <summary>Position coordinates (X|||Y)</summary>
        public const string Position = ".position";
        /// <summary>ECAD type identifier</summary>
        public const string EcadType = ".ecadType";

        // Collection prefixes
        /// <summary>Prefix for external objects collection</summary>
        public const string ExternPrefix = ".extern.";
    }

    #endregion
}
