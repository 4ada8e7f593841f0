/*
 * Reads the value behind a mapping property from a terminal strip, function, terminal or article
 * reference, and always returns it as a string. Each public GetProperty overload calls a private
 * ReadProperty that switches on MappingPropertyId. Known ids read a fixed property id, a
 * designation part or an article dimension. Any other id falls back to matching the property's
 * name against the object's existing property ids. CheckProperty then post-processes every result,
 * and it changes only ShortName values. The class is entirely static and keeps no state between
 * calls.
 */
namespace Telsarel.Interface.WMC.Eplan {
    #region

    using System;
    using System.Linq;
    using global::Eplan.EplApi.Base;
    using global::Eplan.EplApi.DataModel;
    using global::Eplan.EplApi.DataModel.EObjects;
    using global::RailConfiguratorInterface.Model;
    using Telsarel.Interface.WMC.Application.Mapping;
    using Telsarel.Interface.WMC.Localization.Resources;
    using Utils;

    #endregion

    internal class EplPropertiesReader {
        /// <summary>
        /// These fixed ids are cast to AnyPropertyId and passed to P8Utils.GetProperty. The same id
        /// is used whether the source is a function, terminal, article or article reference.
        /// </summary>
        private const int FunctionalAssignmentPropertyId = 1120;
        private const int HigherLevelFunctionPropertyId = 1220;
        private const int InstallationSitePropertyId = 1320;
        private const int MountingLocationPropertyId = 1420;
        private const int UserDefinedStructurePropertyId = 1620;
        private const int FullNamePropertyId = 20001;
        private const int TerminalLevelPropertyId = 20034;
        private const int DesignationPropertyId = 20058;
        private const int DistributedTerminalPropertyId = 20280;
        private const int PartNumberPropertyId = 20481;
        private const int HeightPropertyId = 22012;
        private const int WidthPropertyId = 22013;
        private const int DepthPropertyId = 22014;
        private const int ArticleAttributePropertyId = 22046;
        private const int ArticleReferenceAttributePropertyId = 40342;

        /// <summary>
        /// Terminal strips support only FullName as a dedicated case. Every other mapping goes
        /// through the name lookup.
        /// </summary>
        public static string GetProperty(MappingProperty property, TerminalStrip terminalStrip) {
            return CheckProperty(property, ReadProperty(property, terminalStrip));
        }

        private static string ReadProperty(MappingProperty property, TerminalStrip terminalStrip) {
            // FullName is read from FUNC_FULLNAME and cast to string. All other ids, ShortName
            // included, are looked up by name with the strip treated as a Function.
            if (property.MappingPropertyId == MappingPropertyId.FullName) {
                return (string)terminalStrip.Properties.FUNC_FULLNAME;
            }
            return GetProperty((Function)terminalStrip, property.MappingPropertyName);
        }

        public static string GetProperty(MappingProperty property, Function function, ExportInfo exportInfo, bool isRail = false) {
            return CheckProperty(property, ReadProperty(property, function, exportInfo, isRail));
        }

        private static string ReadProperty(MappingProperty property, Function func, ExportInfo exportInfo, bool isRail) {
            // This variable is shared by the Width, Height and Depth cases, and each of them
            // assigns it before use.
            Article article;
            switch (property.MappingPropertyId) {
                case MappingPropertyId.Name:
                    return GetName(func);
                case MappingPropertyId.InstallationSite:
                    return P8Utils.GetProperty(func, (AnyPropertyId)InstallationSitePropertyId);
                case MappingPropertyId.FunctionalAssignment:
                    return P8Utils.GetProperty(func, (AnyPropertyId)FunctionalAssignmentPropertyId);
                case MappingPropertyId.MountingLocation:
                    return P8Utils.GetProperty(func, (AnyPropertyId)MountingLocationPropertyId);
                case MappingPropertyId.HigherLevelFunction:
                    return P8Utils.GetProperty(func, (AnyPropertyId)HigherLevelFunctionPropertyId);
                case MappingPropertyId.UserDefinedStructure:
                    return P8Utils.GetProperty(func, (AnyPropertyId)UserDefinedStructurePropertyId);
                case MappingPropertyId.FullName:
                    return P8Utils.GetProperty(func, (AnyPropertyId)FullNamePropertyId);
                case MappingPropertyId.Category:
                    // A function without a definition yields an empty category. The int cast
                    // returns the numeric value, not the enum name.
                    if (func.FunctionDefinition == null) {
                        return "";
                    }
                    return ((int)func.FunctionDefinition.Category).ToString();
                case MappingPropertyId.Group:
                    if (func.FunctionDefinition == null) {
                        return "";
                    }
                    return func.FunctionDefinition.Group.ToString();
                case MappingPropertyId.Width:
                    // Only the first article is checked. With no article or an empty dimension the
                    // result is "", and P8Utils is not called.
                    article = func.Articles.FirstOrDefault();
                    if (article == null || article.Properties.ARTICLE_WIDTH.IsEmpty) {
                        return "";
                    }
                    return P8Utils.GetProperty(article, (AnyPropertyId)WidthPropertyId);
                case MappingPropertyId.Height:
                    article = func.Articles.FirstOrDefault();
                    if (article == null || article.Properties.ARTICLE_HEIGHT.IsEmpty) {
                        return "";
                    }
                    return P8Utils.GetProperty(article, (AnyPropertyId)HeightPropertyId);
                case MappingPropertyId.Depth:
                    article = func.Articles.FirstOrDefault();
                    if (article == null || article.Properties.ARTICLE_DEPTH.IsEmpty) {
                        return "";
                    }
                    return P8Utils.GetProperty(article, (AnyPropertyId)DepthPropertyId);
                default:
                    // Unlisted ids, ShortName among them, are resolved by property name.
                    return GetProperty(func, property.MappingPropertyName);
            }
        }

        public static string GetProperty(MappingProperty property, Terminal terminal, ExportInfo exportInfo) {
            return CheckProperty(property, ReadProperty(property, terminal, exportInfo));
        }

        /// <summary>
        /// The terminal variant differs from the function one in three ways. FullName is the text
        /// after ':' in the designation. Dimensions come from GetWidth, GetHeight and GetDepth. It
        /// also adds terminal-only ids.
        /// </summary>
        private static string ReadProperty(MappingProperty property, Terminal terminal, ExportInfo exportInfo) {
            switch (property.MappingPropertyId) {
                case MappingPropertyId.Name:
                    return GetName(terminal);
                case MappingPropertyId.InstallationSite:
                    return P8Utils.GetProperty(terminal, (AnyPropertyId)InstallationSitePropertyId);
                case MappingPropertyId.FunctionalAssignment:
                    return P8Utils.GetProperty(terminal, (AnyPropertyId)FunctionalAssignmentPropertyId);
                case MappingPropertyId.MountingLocation:
                    return P8Utils.GetProperty(terminal, (AnyPropertyId)MountingLocationPropertyId);
                case MappingPropertyId.HigherLevelFunction:
                    return P8Utils.GetProperty(terminal, (AnyPropertyId)HigherLevelFunctionPropertyId);
                case MappingPropertyId.UserDefinedStructure:
                    return P8Utils.GetProperty(terminal, (AnyPropertyId)UserDefinedStructurePropertyId);
                case MappingPropertyId.FullName:
                    return GetAdditionalName(terminal);
                case MappingPropertyId.Category:
                    if (terminal.FunctionDefinition == null) {
                        return "";
                    }
                    return ((int)terminal.FunctionDefinition.Category).ToString();
                case MappingPropertyId.Group:
                    if (terminal.FunctionDefinition == null) {
                        return "";
                    }
                    return terminal.FunctionDefinition.Group.ToString();
                case MappingPropertyId.TerminalLevel:
                    // An empty terminal level is reported as "0" rather than "".
                    if (!terminal.Properties.FUNC_TERMINALLEVEL.IsEmpty) {
                        return P8Utils.GetProperty(terminal, (AnyPropertyId)TerminalLevelPropertyId);
                    }
                    return "0";
                case MappingPropertyId.TerminalDevicePosition:
                    return (string)terminal.Properties.FUNC_TERMINALDEVICEPOSITION;
                case MappingPropertyId.TerminalSortCode:
                    return (string)terminal.Properties.FUNC_TERMINALSORTCODE;
                case MappingPropertyId.MaxWireCrossSection:
                    return P8Utils.GetMaxWireCrossSection(terminal);
                case MappingPropertyId.IsMainTerminal:
                    return terminal.IsMainTerminal.ToString();
                case MappingPropertyId.IsDistributedTerminal:
                    return IsDistributedTerminal(terminal);
                case MappingPropertyId.IsRotated:
                    return IsRotated(terminal);
                case MappingPropertyId.Width:
                    return GetWidth(terminal);
                case MappingPropertyId.Height:
                    return GetHeight(terminal);
                case MappingPropertyId.Depth:
                    return GetDepth(terminal);
                case MappingPropertyId.FunctionDefinition:
                    return GetFunctionDefinition(terminal);
                default:
                    // The cast lets terminals share the function name lookup, including its
                    // fallback to the first article reference.
                    return GetProperty((Function)terminal, property.MappingPropertyName);
            }
        }

        private static string GetFunctionDefinition(Terminal terminal) {
            // An empty category/group id yields "" instead of the property's string form.
            if (terminal.Properties.FUNC_CATEGORY_GROUP_ID.IsEmpty) {
                return "";
            }
            return terminal.Properties.FUNC_CATEGORY_GROUP_ID.ToString();
        }

        private static string IsDistributedTerminal(Terminal terminal) {
            // The raw value is normalised to "True"/"False". Null, "", "0" and "false" in any case
            // give "False". Anything else, such as "1", gives "True".
            string value = P8Utils.GetProperty(terminal, (AnyPropertyId)DistributedTerminalPropertyId);
            if (string.IsNullOrEmpty(value) || "0".Equals(value) || "false".Equals(value.ToLower())) {
                return "False";
            }
            return "True";
        }

        private static string GetDepth(Terminal terminal) {
            // The depth is formatted with double.ToString in the current culture, so 6.2 shows as
            // "6,2" under a comma-decimal culture. With no article or an empty depth the result is
            // "".
            if (terminal.Articles.Length != 0) {
                Article article = terminal.Articles.First();
                if (!article.Properties.ARTICLE_DEPTH.IsEmpty) {
                    return article.Properties.ARTICLE_DEPTH.ToDouble().ToString();
                }
            }
            return "";
        }

        private static string GetName(Function func) {
            // Keeps the text before the first ':'. For example, "X1:5" gives "X1", and a
            // designation without ':' is returned whole.
            string name = P8Utils.GetProperty(func, (AnyPropertyId)DesignationPropertyId);
            if (name.Contains(":")) {
                name = name.Split(':')[0];
            }
            return name;
        }

        private static string GetAdditionalName(Function func) {
            // Keeps the segment right after the first ':'. For example, "X1:5" gives "5" and
            // "X1:5:a" also gives "5". Without ':' the whole designation is returned.
            string name = P8Utils.GetProperty(func, (AnyPropertyId)DesignationPropertyId);
            if (name.Contains(":")) {
                name = name.Split(':')[1];
            }
            return name;
        }

        private static string GetHeight(Terminal terminal) {
            // Same rule as GetDepth: first article only, culture-formatted double, "" when
            // missing.
            if (terminal.Articles.Length != 0) {
                Article article = terminal.Articles.First();
                if (!article.Properties.ARTICLE_HEIGHT.IsEmpty) {
                    return article.Properties.ARTICLE_HEIGHT.ToDouble().ToString();
                }
            }
            return "";
        }

        private static string GetWidth(Terminal terminal) {
            // Same rule as GetDepth: first article only, culture-formatted double, "" when
            // missing.
            if (terminal.Articles.Length != 0) {
                Article article = terminal.Articles.First();
                if (!article.Properties.ARTICLE_WIDTH.IsEmpty) {
                    return article.Properties.ARTICLE_WIDTH.ToDouble().ToString();
                }
            }
            return "";
        }

        private static string IsRotated(Terminal terminal) {
            // The rotation flag comes from a project custom property named by
            // Var.CustomPropertyTerminalRotated. It is "True" only when that property equals
            // Var.TerminalIsRotated, ignoring case. Any other value, including an empty one, gives
            // "False".
            string value = P8Utils.GetProperty(terminal, P8Utils.CustomProperty(terminal.Project, Var.CustomPropertyTerminalRotated));
            if (Var.TerminalIsRotated.Equals(value, StringComparison.OrdinalIgnoreCase)) {
                return "True";
            }
            return "False";
        }

        public static string GetProperty(MappingProperty property, ArticleReference part) {
            // When the mapping type names an article, the property is resolved by name on the
            // referenced Article, and MappingPropertyId is ignored.
            if (string.Equals(property.MappingPropertyType, Var.PartTypeArticle, StringComparison.CurrentCultureIgnoreCase)) {
                Article article = part.Article;
                if (article != null) {
                    return GetProperty(article, property.MappingPropertyName);
                }
                new BaseException(string.Format(Translations.PartNotFound_ErrorMessage, part.PartNr), MessageLevel.Warning).FixMessage();
                return "";
            }
            // For other types, dedicated ids read fixed properties of the reference itself, and
            // the rest fall back to a name search.
            switch (property.MappingPropertyId) {
                case MappingPropertyId.FullName:
                    return P8Utils.GetProperty(part, (AnyPropertyId)FullNamePropertyId);
                case MappingPropertyId.PartNumber:
                    return P8Utils.GetProperty(part, (AnyPropertyId)PartNumberPropertyId);
                case MappingPropertyId.PartDepth:
                    return P8Utils.GetProperty(part, (AnyPropertyId)DepthPropertyId);
                case MappingPropertyId.PartWidth:
                    return P8Utils.GetProperty(part, (AnyPropertyId)WidthPropertyId);
                case MappingPropertyId.PartHeight:
                    return P8Utils.GetProperty(part, (AnyPropertyId)HeightPropertyId);
                case MappingPropertyId.ArticleAttribute:
                    return P8Utils.GetProperty(part, (AnyPropertyId)ArticleAttributePropertyId);
                case MappingPropertyId.ReferencePosition:
                    // Reference position and count come from the reference's own members, not from
                    // its property table.
                    return part.ReferencePos.ToString();
                case MappingPropertyId.Count:
                    return part.Count.ToString();
                case MappingPropertyId.ArticleReferenceAttribute:
                    return P8Utils.GetProperty(part, (AnyPropertyId)ArticleReferenceAttributePropertyId);
                default:
                    return GetProperty(part, property.MappingPropertyName);
            }
        }

        private static string GetProperty(Article article, string propertyName) {
            if (article == null) {
                return "";
            }
            // The first existing id whose article name exactly matches propertyName, case
            // included, wins. No match gives "".
            foreach (AnyPropertyId propertyId in article.Properties.ExistingIds) {
                if (propertyId.AsArticle.ToString().Equals(propertyName)) {
                    return P8Utils.GetProperty(article, propertyId);
                }
            }
            return "";
        }

        private static string GetProperty(ArticleReference articleReference, string propertyName) {
            if (articleReference.Article != null) {
                // Ids are enumerated from the referenced Article, but the value is read from the
                // ArticleReference itself. A reference without an article gives "".
                foreach (AnyPropertyId propertyId in articleReference.Article.Properties.ExistingIds) {
                    if (propertyId.AsArticle.ToString().Equals(propertyName)) {
                        return P8Utils.GetProperty(articleReference, propertyId);
                    }
                }
            }
            return "";
        }

        private static string GetProperty(Function function, string propertyName) {
            foreach (AnyPropertyId propertyId in function.Properties.ExistingIds) {
                // A match is accepted under any of three names for the id: function, function base
                // or storable object. The first match wins.
                if (propertyId.AsFunction.ToString().Equals(propertyName) ||
                    propertyId.AsFunctionBase.ToString().Equals(propertyName) ||
                    propertyId.AsStorableObject.ToString().Equals(propertyName)) {
                    return P8Utils.GetProperty(function, propertyId);
                }
            }
            // Only the first article reference is searched when the function itself has no
            // matching property.
            if (function.ArticleReferences.Length != 0) {
                foreach (AnyPropertyId propertyId in function.ArticleReferences[0].Properties.ExistingIds) {
                    if (propertyId.AsArticleReference.ToString().Equals(propertyName)) {
                        return P8Utils.GetProperty(function.ArticleReferences[0], propertyId);
                    }
                }
            }
            return "";
        }

        private static string CheckProperty(MappingProperty property, string propertyValue) {
            // For ShortName, everything up to and including the first '/' is dropped. For example,
            // "=A1/X1" gives "X1". Without '/', IndexOf returns -1, so Substring(0) returns the
            // value unchanged.
            if (property.MappingPropertyId == MappingPropertyId.ShortName) {
                // An empty value is returned as is.
                if (propertyValue.Length <= 0) {
                    return propertyValue;
                }
                return propertyValue.Substring(propertyValue.IndexOf('/') + 1);
            }
            return propertyValue;
        }
    }
}
