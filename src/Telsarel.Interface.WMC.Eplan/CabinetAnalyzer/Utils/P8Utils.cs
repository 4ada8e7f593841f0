/*
 * Wraps the EPLAN API for reading and writing object properties as text, plus a few project
 * lookups. Reads resolve multi-language and indexed properties by walking a language priority
 * list, taken from the project's displayed languages unless the caller passes one. A missing
 * property or a failed conversion gives an empty string. Writes convert the text according to the
 * property definition's type and report rejected input through BaseException messages; only
 * exceptions thrown during the write are rethrown. The helpers also build property ids from
 * numbers, get the selected project and shorten database object ids.
 */
using Eplan.EplApi.Base;
using Eplan.EplApi.Base.ISOCode;
using Eplan.EplApi.DataModel;
using Eplan.EplApi.DataModel.E3D;
using Eplan.EplApi.HEServices;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Utils
{
    public static class P8Utils
    {
        /// <summary>
        /// Returns property as string from the given storable object. Language parameter is taken from the project's display setting.
        /// </summary>
        public static string GetProperty(StorableObject oPl, AnyPropertyId oApi)
        {
            // The priority list ends with LANGUAGE_INDEPENDENT, as
            // GetProjectDisplayedLanguagesList builds it.
            var tmpLangList = GetProjectDisplayedLanguagesList(oPl.Project);
            return GetProperty(oPl, oApi, tmpLangList);
        }


        public static string GetDeviceIdentifier(Function3D device)
        {
            // Reads property number 2000, built through GetAnyPropId, using the project's
            // displayed languages.
            return GetProperty(device, GetAnyPropId(2000));
        }

        /// <summary>
        /// Returns property as string from the given storable object. Language parameter is defined by the last parameter in the list.
        /// </summary>
        public static string GetProperty(StorableObject oPl, AnyPropertyId oApi, List<Language> lLang)
        {
            // _lLang is the caller's own list, not a copy, so the LANGUAGE_INDEPENDENT appended
            // below stays in that list after the call.
            var _lLang = lLang;

            var tmpPropertyList = oPl.Properties;
            var tmpAnyPropertyId = oApi;
            var tmpPropIndex = oApi.Index;

            if (!_lLang.Contains(Language.LANGUAGE_INDEPENDENT))
            {
                _lLang.Add(Language.LANGUAGE_INDEPENDENT);
            }

            // A property the object does not have gives an empty string rather than an exception.
            if (!tmpPropertyList.Exists(tmpAnyPropertyId) || tmpAnyPropertyId == null || tmpPropertyList == null)
            {
                return "";
            }

            // Multi-language properties need a language choice, while the others are converted
            // with ToString.
            var bIsLangProperty = PropertyDefinition.PropertyType.MultiLangString == tmpPropertyList[tmpAnyPropertyId].Definition.Type;

            // Description: Check if property is indexed
            if (!tmpPropertyList[tmpAnyPropertyId].Definition.IsIndexed)
            {
                // Property is not indexed
                if (!bIsLangProperty)
                {
                    // Property is doesn't support multilang strings  
                    try
                    {
                        return tmpPropertyList[tmpAnyPropertyId].ToString();
                    }
                    catch (Exception)
                    {
                    }

                    return "";
                }
                else
                {
                    // Property supports multilang strings

                    // Description: Getting string of the property in the right language
                    try
                    {

                        var tmpMultiLang = (MultiLangString)tmpPropertyList[tmpAnyPropertyId];
                        var tmpLangList = new LanguageList();
                        tmpMultiLang.GetLanguageList(ref tmpLangList);

                        bool bLangIndependent = false;

                        // Languages are tried in list order, and the first one the value contains
                        // wins. For example, with the list {A, B, independent} and a value holding
                        // only B and independent, B's text is returned.
                        foreach (Language tmpLang in _lLang)
                        {
                            //Description: Searching for the next language in list
                            if (tmpLang == Language.LANGUAGE_INDEPENDENT)
                            {
                                bLangIndependent = true;
                            }

                            // Description: If Language is in the property multi-language list, getting property for the language
                            if (tmpLangList.Contains(tmpLang))
                            {
                                return tmpMultiLang.GetString(tmpLang);
                            }
                        }

                        // Description: If Language isn't found in the property multi-language list, getting property for the language-independeant
                        if (bLangIndependent)
                        {
                            return tmpMultiLang.GetStringToDisplay(Language.LANGUAGE_INDEPENDENT);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

            }
            else if (tmpPropIndex > 0 && tmpPropIndex <= tmpPropertyList[tmpAnyPropertyId].Definition.MaxIndex)
            {
                // Indexed properties are read only for an index from 1 to the definition's
                // MaxIndex, and any other index gives an empty string. The chosen entry goes
                // through the same language resolution as the non-indexed case.
                if (!bIsLangProperty)
                {
                    try
                    {
                        return tmpPropertyList[tmpAnyPropertyId][tmpPropIndex].ToString();
                    }
                    catch (Exception)
                    {
                    }

                    return "";
                }
                else
                {


                    try
                    {
                        var tmpMultiLang = (MultiLangString)tmpPropertyList[tmpAnyPropertyId][tmpPropIndex];
                        var tmpLangList = new LanguageList();
                        tmpMultiLang.GetLanguageList(ref tmpLangList);

                        bool bLangIndependent = false;

                        foreach (Language tmpLang in _lLang)
                        {
                            if (tmpLang == Language.LANGUAGE_INDEPENDENT)
                            {
                                bLangIndependent = true;
                            }

                            if (tmpLangList.Contains(tmpLang))
                            {
                                return tmpMultiLang.GetString(tmpLang);
                            }
                        }

                        if (bLangIndependent)
                        {
                            return tmpMultiLang.GetStringToDisplay(Language.LANGUAGE_INDEPENDENT);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else
            {
                return "";
            }

            // Reached when a multi-language read throws, so callers cannot tell a failure from an
            // empty value.
            return "";
        }

        /// <summary>
        /// Sets property to the given storable object. 
        /// </summary>
        public static void SetProperty(StorableObjectPropertyList props, AnyPropertyId id, List<Language> lELang, string value)
        {
            try
            {
                if (props != null)
                {
                    // The read-only and type checks use a definition built from the id, while the
                    // index range comes from the property in props.
                    var xSavedProperty = new PropertyDefinition(id);

                    if (!xSavedProperty.IsReadOnly)
                    {
                        if (props[id].Definition.IsIndexed)
                        {
                            if (id.Index <= 0 || id.Index > props[id].Definition.MaxIndex)
                            {
                                new BaseException($"Wrong EPLAN P8 property ID - {id.AsInt}", MessageLevel.Error).FixMessage();
                                return;
                            }
                        }

                        if (xSavedProperty.Type == PropertyDefinition.PropertyType.MultiLangString)
                        {
                            MultiLangString xMultiLang = null;

                            var oProp = props[id];

                            // An empty property starts a fresh MultiLangString. Otherwise the
                            // existing value is converted and extended, so languages outside
                            // lELang keep their text.
                            if (oProp.IsEmpty)
                            {
                                xMultiLang = new MultiLangString();
                            }
                            else
                            {
                                xMultiLang = oProp.ToMultiLangString();
                            }

                            // The same text is written for each language in lELang, with every ¶
                            // turned into a line break. If lELang is empty, the value is still
                            // written back without changes.
                            foreach (Language tmpLanguage in lELang)
                            {
                                string replacedValue = value;
                                if (!string.IsNullOrEmpty(replacedValue))
                                {
                                    replacedValue = replacedValue.Replace("¶", "\n");
                                }

                                xMultiLang.AddString(tmpLanguage, replacedValue);
                            }

                            props[id] = xMultiLang;
                        }
                        else
                        {
                            if (xSavedProperty.Type == PropertyDefinition.PropertyType.Date)
                            {
                                try
                                {
                                    DateTime parsedDate;
                                    // Parsing tries the invariant 12-hour format with AM/PM, then
                                    // the invariant 24-hour format, then general parsing in the
                                    // current culture. Text that none of them accepts is stored as
                                    // the raw string.
                                    if (DateTime.TryParseExact(value, "MM/dd/yyyy hh:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out parsedDate))
                                    {
                                        props[id] = parsedDate;
                                    }
                                    else if (DateTime.TryParseExact(value, "MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out parsedDate))
                                    {
                                        props[id] = parsedDate;
                                    }
                                    else if (DateTime.TryParse(value, out parsedDate))
                                    {
                                        props[id] = parsedDate;
                                    }
                                    else
                                    {
                                        props[id] = value;
                                    }
                                }
                                catch
                                {
                                    // A failure while storing the parsed value is reported, and
                                    // the raw string is stored instead.
                                    new BaseException($"Wrong EPLAN P8 property value of DateTime format - {id.AsInt}. Format of DD-MM-YYYY needed.", MessageLevel.Error).FixMessage();
                                    props[id] = value;
                                }
                            }
                            else
                            {
                                string replacedValue = value;
                                if (!string.IsNullOrEmpty(replacedValue))
                                {
                                    // Plain properties get the same ¶ to line break replacement,
                                    // and null or empty values are stored as they are.
                                    replacedValue = replacedValue.Replace("¶", "\n");
                                }
                                props[id] = replacedValue;
                            }
                        }
                    }
                    else
                    {
                        new BaseException($"Wrong EPLAN P8 property ID - {id.AsInt}. Property is readonly.", MessageLevel.Error).FixMessage();
                    }
                }
                else
                {
                    new BaseException($"Wrong EPLAN P8 property ID - {id.AsInt}. Property does not exist.", MessageLevel.Error).FixMessage();
                }
            }
            catch (Exception ex)
            {
                new BaseException($"Wrong EPLAN P8 property ID - {id.AsInt}: {ex.Message}", MessageLevel.Error).FixMessage();
                // A bare throw rethrows the original exception, so its stack trace is kept.
                throw;
            }
        }

        public static AnyPropertyId GetAnyPropId(int propertyNr)
        {
            try
            {
                // If SetPropertyId throws for the given number, the method returns null instead.
                AnyPropertyId anyPropId = new AnyPropertyId();
                anyPropId.SetPropertyId(propertyNr);
                return anyPropId;
            }
            catch (Exception)
            {
            }

            return null;
        }

        public static Project GetSelectedProject()
        {
            // The project lookup goes through an EPLAN SelectionSet with LockProjectByDefault set.
            SelectionSet sel = new SelectionSet()
            {
                LockProjectByDefault = true
            };
            return sel.GetCurrentProject(false);


        }

        public static List<Language> GetProjectDisplayedLanguagesList(Project oProject)
        {
            // The setting is split on ';', and each entry is trimmed and converted through ISOCode
            // to its Language number in the stored order. For example, a setting with two entries
            // yields three languages: those two, then LANGUAGE_INDEPENDENT as the last fallback.
            var tmpLangListString = new ProjectSettings(oProject).GetStringSetting("TRANSLATEGUI.DISPLAYED_LANGUAGES", 0);
            var tmpLangListStringArr = tmpLangListString.Split(';');

            var tmpLangList = new List<Language>();

            foreach (string tmpLang in tmpLangListStringArr)
            {
                var tmpGetLang = new ISOCode(tmpLang.Trim());
                tmpLangList.Add(tmpGetLang.GetNumber());
            }
            tmpLangList.Add(Language.LANGUAGE_INDEPENDENT);

            return tmpLangList;
        }

        public static string GetObjectId(StorableObject oSt)
        {
            var fullId = oSt.Properties.PROPUSER_DBOBJECTID.ToString();
            if (fullId == null)
            {
                return "";
            }

            // Ids with three or fewer '/'-separated segments are returned unchanged, and longer
            // ones lose their first segment. For example, "a/b/c/d" becomes "b/c/d", while "a/b/c"
            // stays as it is.
            var fullIdSplit = fullId.Split('/');
            if (fullIdSplit.Length <= 3)
            {
                return fullId;
            }

            return fullId.Substring(fullId.IndexOf('/') + 1);
        }


    }
}
