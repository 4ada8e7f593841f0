namespace Telsarel.Interface.WMC.Eplan;

/// <summary>
/// Contains variables and properties
/// </summary>
public class Var
{
    /// <summary>
    /// These fields are static readonly rather than const. Other assemblies therefore read the
    /// current value at run time and do not keep a compiled-in copy.
    /// </summary>
    public static readonly string ProductName = "Telsarel Interface WMC EPLAN";
    /// <summary>
    /// Name of the Import Menu and Action
    /// </summary>
    public static readonly string ImportAction = "RailConfiguratorInterfaceImport";
    /// <summary>
    /// Name of the Export Menu and Action.
    /// </summary>
    public static readonly string ExportAction = "RailConfiguratorInterfaceExport";

    /// <summary>
    /// Name of the ExportSaveAs command and Action.
    /// </summary>
    public static readonly string ExportSaveAsAction = "RailConfiguratorInterfaceExportSaveAs";

    /// <summary>
    /// Name of the ExportStartApp command and Action.
    /// </summary>
    public static readonly string ExportStartApp = "RailConfiguratorInterfaceExportStartApp";

    /// <summary>
    /// Name of the RoundTrip Menu and Action.
    /// </summary>
    public static readonly string CaeRoundtrip = "CaeRoundtrip";

    /// <summary>
    /// Action name for placing 3D terminal accessories. Like the other action names, changing it
    /// also changes the name EPLAN uses to find the action.
    /// </summary>
    public static readonly string PlaceAccessoriesAction = "Place3DTerminalAccessories";
    /// <summary>
    /// Name of the Settings Menu and Action
    /// </summary>
    public static readonly string SettingsAction = "RailConfiguratorInterfaceSettings";

    /// <summary>
    /// Name of the Help Menu and Action
    /// </summary>
    public static readonly string HelpAction = "WmcInterfaceHelp";

    /// <summary>
    /// Name of the toolbar.
    /// Name must not be filled otherwise a context menu contribution is generated
    /// </summary>
    public static readonly string ToolbarName = "GalvitecConfigurator";

    /// <summary>
    /// UI values of EPLAN-UI-Part "Aussenpolplan-Geraetepolplanteil"
    /// </summary>
    public static readonly string PartTypeArticle = "Article";
    /// <summary>
    /// Exact text stored for a rotated terminal. Any comparison has to use this same spelling and
    /// case.
    /// </summary>
    public static readonly string TerminalIsRotated = "Yes";
    /// <summary>
    /// Counterpart to TerminalIsRotated. Together they form the only two values written for the
    /// rotation flag.
    /// </summary>
    public static readonly string TerminalIsntRotated = "No";

    //Custom EPLAN Property where data is saved to, needs to be registered at installation
    public static readonly string CustomPropertyTerminalRotated = "Dorsadex.IsTerminalRotated";

    /// <summary>
    /// Global (i.e. EPLAN installation folder) or local (i.e. project folder) schema name for project exchange data compression
    /// </summary>
    public static readonly string CompressSchemaName = "RemoveDoNotUseProperties";

    /// <summary>
    /// Property number of article structure levels “Galvitec Product Top Group”.
    /// </summary>
    public static readonly int ARTICLE_PRODUCTTOPGROUP_PropertyNr = 22138;

    /// <summary>
    /// Property number of article structure levels “Galvitec Product Group”.
    /// </summary>
    public static readonly int ARTICLE_PRODUCTGROUP_PropertyNr = 22041;

    /// <summary>
    /// Property number of article structure levels “Galvitec Product Subgroup”.
    /// </summary>
    public static readonly int ARTICLE_PRODUCTSUBGROUP_PropertyNr = 22028;

    /// <summary>
    /// Device position
    /// </summary>
    public static readonly int TerminalDevicePositionPropertyNr = 20367;

    /// <summary>
    /// Order code for sorting
    /// </summary>
    public static readonly int TerminalSortCodePropertyNr = 20809;

    /// <summary>
    /// Extensions for export and import
    /// </summary>
    public static readonly string ExportFileExtension = ".EplanToWmc";
    /// <summary>
    /// Differs from ExportFileExtension, so files written for WMC and files read back into EPLAN
    /// can be told apart by extension alone.
    /// </summary>
    public static readonly string ImportFileExtension = ".WmcToEplan";

    /// <summary>
    /// Help url which should be opened when click Show Help on Ribbon menu button
    /// </summary>
    public static readonly string HelpUrl = "https://www.vendor.example/wmc-eplan-interface-shortmanual";

    /// <summary>
    /// This address ends in .xml, so whatever reads it must expect an XML document rather than a
    /// page to show like HelpUrl.
    /// </summary>
    public static readonly string UpdateNoteUrl = "https://wmc.vendor.example/EPLAN/EPLANUpdateInfo.xml";

    /// <summary>
    /// Directory within AppData\Roaming for storing interface settings and logging
    /// </summary>
    public static readonly string AppDataDir = "\\Telsarel\\WMC\\Interfaces\\";

    /// <summary>
    /// Custom param for EPLAN to exchange info between two apps to prohibit interface app to start twice
    /// </summary>
    public static readonly string CaeRoundtripParam = "/CaeRoundtrip";
}
