namespace Windmill.DataExchange.CAEdex
{
    #region Enums

    /// <summary>
    /// CAEdex entry types representing different EPLAN elements
    /// </summary>
    public enum EntryType
    {
        /// <summary>Terminal rail element</summary>
        Rail,
        /// <summary>Ground indicator/marker element</summary>
        Marker,
        /// <summary>Bridging element for jumpers</summary>
        Bridge,
        /// <summary>Wire connection element</summary>
        Wire,
        /// <summary>Separator/spacer element</summary>
        Separator,
        /// <summary>Terminal element</summary>
        Terminal,
        /// <summary>Accessory element</summary>
        Accessory,
        /// <summary>Terminal block (strip) element</summary>
        Block,
        /// <summary>Connection element</summary>
        Connection,
        /// <summary>Device element</summary>
        Device,
        /// <summary>Function element</summary>
        FunctElement,
        /// <summary>Generic device element</summary>
        GenericDevice,
        /// <summary>Jumper element</summary>
        Jumper,
        /// <summary>Structuring article element</summary>
        StructuringArt,
        /// <summary>Structuring function element</summary>
        StructuringFunc,
        /// <summary>Unknown/unclassified element</summary>
        Unknown
    }

    #endregion
}
