/*
 * Converts load settings between the LoadSettings object and string-keyed dictionaries exchanged
 * with the client. DeserializeLoadSettings builds the settings used for loading from the keys the
 * caller sends. SerializeLoadSettings reports values read from the settings object, including
 * margins and page size. The two directions use different key sets: only documentPartName appears
 * in both.
 */
namespace NorvoZo.Web.Server.Process.Adapters
{
    using System.Collections.Generic;
    using System.Linq;

    internal static class LoadSettingsHelper
    {
        /// <summary>
        /// Keys must match exactly and are case-sensitive. PDFImportSettings starts with capitals,
        /// while the other keys are camel case.
        /// </summary>
        internal static LoadSettings DeserializeLoadSettings(Dictionary<string, object> dictLoadSettings)
        {
            LoadSettings ls = new LoadSettings();

            // A null dictionary gives defaults: field shading plus field text, sub text parts
            // loaded, and merge blocks shown as shading only. These defaults are skipped whenever
            // a dictionary is given, even an empty one, which leaves every property at the
            // LoadSettings constructor's values.
            if (dictLoadSettings == null)
            {
                ls.ApplicationFieldFormat = ApplicationFieldFormat.FieldShading | ApplicationFieldFormat.FieldText;
                ls.LoadSubTextParts = true;
                ls.ReportingMergeBlockFormat = ReportingMergeBlockFormat.DisplayShadingOnly;
                return ls;
            }

            foreach (KeyValuePair<string, object> pair in dictLoadSettings)
            {
                // Each value is cast directly to the property's type, so a value of another
                // runtime type throws InvalidCastException. A null value is accepted for the
                // string keys but throws for the bool and enum keys, because unboxing null fails.
                object value = pair.Value;
                switch (pair.Key)
                {
                    case "addParagraph":
                        {
                            ls.AddParagraph = (bool)value;
                            break;
                        }

                    case "applicationFieldFormat":
                        {
                            ls.ApplicationFieldFormat = (ApplicationFieldFormat)value;
                            break;
                        }

                    case "applicationFieldTypeNames":
                        {
                            // The value must be an object array; a List, for example, throws
                            // InvalidCastException. Cast is lazy, so a non-string element throws
                            // only when ToArray enumerates it.
                            ls.ApplicationFieldTypeNames = ((object[])value).Cast<string>().ToArray();
                            break;
                        }

                    case "documentAccessPermissions":
                        {
                            ls.DocumentAccessPermissions = (DocumentAccessPermissions)value;
                            break;
                        }

                    case "documentBasePath":
                        {
                            ls.DocumentBasePath = (string)value;
                            break;
                        }

                    case "documentPartName":
                        {
                            ls.DocumentPartName = (string)value;
                            break;
                        }

                    case "imageSearchPath":
                        {
                            ls.ImageSearchPath = (string)value;
                            break;
                        }

                    case "loadDocumentBackColor":
                        {
                            ls.LoadDocumentBackColor = (bool)value;
                            break;
                        }

                    case "loadHypertextLinks":
                        {
                            ls.LoadHypertextLinks = (bool)value;
                            break;
                        }

                    case "loadImages":
                        {
                            ls.LoadImages = (bool)value;
                            break;
                        }

                    case "loadSubTextParts":
                        {
                            ls.LoadSubTextParts = (bool)value;
                            break;
                        }


                    case "masterPassword":
                        {
                            ls.MasterPassword = (string)value;
                            break;
                        }

                    case "PDFImportSettings":
                        {
                            // The value must already be a PDFImportSettings object. No dictionary
                            // conversion is done here.
                            ls.PDFImportSettings = (PDFImportSettings)value;
                            break;
                        }

                    case "reportingMergeBlockFormat":
                        {
                            ls.ReportingMergeBlockFormat = (ReportingMergeBlockFormat)value;
                            break;
                        }

                    case "userPassword":
                        {
                            ls.UserPassword = (string)value;
                            break;
                        }

                    default:
                        {
                            // An unrecognised key stops deserialisation with an exception. Any
                            // settings applied before it are lost with the partly built object, so
                            // one unknown key fails the whole call.
                            throw new System.Exception("Unknown data specified by LoadSetting." + pair.Key + ".");
                        }
                }
            }

            return ls;
        }

        /// <summary>
        /// Dates are passed through ToUnixDateTime, and margins and size through the static
        /// serializers of their adapters. Those nested values are therefore whatever the helpers
        /// return.
        /// </summary>
        internal static Dictionary<string, object> SerializeLoadSettings(LoadSettings ls)
        {
            return new Dictionary<string, object>()
            {
                { "author", ls.Author },
                { "bytesRead", ls.BytesRead },
                { "creationDate", ls.CreationDate.ToUnixDateTime() },
                { "creatorApplication", ls.CreatorApplication },
                { "cssFileName", ls.CssFileName },
                { "documentKeywords", ls.DocumentKeywords },
                { "documentPartName", ls.DocumentPartName },
                { "documentSubject", ls.DocumentSubject },
                { "documentTitle", ls.DocumentTitle },
                { "lastModificationDate", ls.LastModificationDate.ToUnixDateTime() },
                { "loadedFile", ls.LoadedFile },
                { "loadedStreamType", ls.LoadedStreamType },
                { "pageMargins", PageMarginsAdapter.SerializeMargins(ls.PageMargins) },
                { "pageSize", PageSizeAdapter.SerializeSize(ls.PageSize) }
            };
        }
    }
}
