/*
 * Holds the property identifier keys used for marker data, a single marker property value, and a
 * fixed table that maps user-defined property suffixes to those keys. GetMappings builds a new
 * dictionary on every call, so a caller may change the returned dictionary without affecting later
 * calls.
 */
using System.Collections.Generic;

namespace Telsarel.Interface.WMC.Eplan.Models
{
  public class MarkerProperty
  {
    /// <summary>
    /// Seven of these keys appear as values in GetMappings. The child reference token, ID and child
    /// reference IDs keys are not mapped there.
    /// </summary>
    public static class Identifiers
    {
      public const string CHILD_REF_TOKEN_ID = "Galvitec.ArticleRef.MarkerChildRefTokenId";
      public const string FONT = "Galvitec.ArticleRef.MarkerFont";
      public const string FONT_SIZE = "Galvitec.ArticleRef.MarkerFontSize";
      public const string TEXT = "Galvitec.ArticleRef.MarkerText";
      public const string TEXT_COLOR = "Galvitec.ArticleRef.MarkerTextColor";
      public const string TEXT_ROTATION = "Galvitec.ArticleRef.MarkerTextRotation";
      public const string TEXT_HORIZONTAL_ALIGNMENT = "Galvitec.ArticleRef.MarkerTextHorizontalAlignment";
      public const string TEXT_VERTICAL_ALIGNMENT = "Galvitec.ArticleRef.MarkerTextVerticalAlignment";
      public const string WMC_ID = "Galvitec.ArticleRef.WMC_Id";
      public const string CHILD_REF_IDS = "Galvitec.ArticleRef.WMC_ChildRef_Ids";
    }

    public string UserDefinedPropertyIdentifier { get; set; }
    public string Value { get; set; }
    public string CAEdexAttributeName { get; set; }

    /// <summary>
    /// Retrieves the mapping between CAEdex user defined properties and WMC marker property idientifiers.<br/>
    /// Key: CAEdex user defined property identifier / Value: WMC marker property identifier.
    /// </summary>
    public static Dictionary<string, string> GetMappings()
    {
      // Keys start with a dot and are case-sensitive under the default comparer. For example,
      // ".fontSize" finds the font size key, while ".fontsize" finds nothing.
      return new Dictionary<string, string>()
      {
        {".font", Identifiers.FONT},
        {".fontSize", Identifiers.FONT_SIZE},
        {".text", Identifiers.TEXT},
        {".textColor", Identifiers.TEXT_COLOR},
        {".textRotation", Identifiers.TEXT_ROTATION },
        {".textHorizontalAlignment", Identifiers.TEXT_HORIZONTAL_ALIGNMENT},
        {".textVerticalAlignment", Identifiers.TEXT_VERTICAL_ALIGNMENT}
      };
    }
  }
}
