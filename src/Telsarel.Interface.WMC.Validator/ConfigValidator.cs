/*
 * Checks an XML file against a schema by reading it to the end with a validating reader, and
 * reports the first problem as text prefixed with the file path.
 */
using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace Telsarel.Interface.WMC.Validator
{
    public static class ConfigValidator
    {
        /// <summary>
        /// Validates the xml file against the schema; the first error is returned in outputError.
        /// </summary>
        public static bool Validate(string pathToXml, out string outputError, XmlReader schemaReader)
        {
            string error = null;
            try
            {
                var settings = new XmlReaderSettings { ValidationType = ValidationType.Schema };
                // A schema that fails to compile throws XmlSchemaException here, which the catch
                // below does not handle.
                settings.Schemas.Add(null, schemaReader);
                // The ?? keeps only the first validation message, so later errors are dropped.
                settings.ValidationEventHandler += (sender, e) => error = error ?? $"{pathToXml}: {e.Message}";
                using (var stream = File.OpenRead(pathToXml))
                using (var reader = XmlReader.Create(stream, settings))
                {
                    // The loop body is empty because reading every node is what drives the
                    // validation.
                    while (reader.Read())
                    {
                    }
                }
            }
            catch (System.Exception ex) when (ex is XmlException || ex is IOException)
            {
                // A malformed file or a read failure replaces any validation message collected so
                // far.
                error = $"{pathToXml}: {ex.Message}";
            }

            outputError = error;
            return error == null;
        }
    }
}
