/*
 * Turns a key-value dictionary from the script side into a SaveSettings object. Every known key
 * sets one property through a direct cast, so each value must already be boxed as the exact type
 * that cast expects. An unknown key stops the whole conversion with an exception. Keys that are
 * not present leave the defaults in place.
 */
using System.Linq;

namespace NorvoZo.Web.Server.Process.Adapters {
    internal static class SaveSettingsHelper {
        internal static NorvoZo.SaveSettings DeserializeSaveSettings(System.Collections.Generic.Dictionary<string, object> dictSaveSettings) {
            // JPEG is the image save mode unless a caller changes it later; no key in this
            // dictionary sets it.
            NorvoZo.SaveSettings loadSaveSettings = new NorvoZo.SaveSettings() { ImageSaveMode = NorvoZo.ImageSaveMode.JPEG };
            // A null dictionary is valid and gives just the defaults.
            if(dictSaveSettings == null) return loadSaveSettings;

            // Keys are applied in dictionary order, each one independent of the others, so order
            // does not change the result.
            foreach(System.Collections.Generic.KeyValuePair<string, object> pair in dictSaveSettings) {
                object value = pair.Value;
                switch(pair.Key) {
                    case "author":
                        loadSaveSettings.Author = (string)value;
                        break;
                    case "creationDate":
                        // The value counts milliseconds since the Unix epoch in UTC and must be
                        // boxed as a double. Example: 86400000.0 gives 2 January 1970 00:00 UTC,
                        // which is then shifted to the server's local time.
                        System.DateTime creationEpoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
                        System.DateTime creation = creationEpoch.AddMilliseconds((double)value).ToLocalTime();
                        loadSaveSettings.CreationDate = creation;
                        break;
                    case "creatorApplication":
                        loadSaveSettings.CreatorApplication = (string)value;
                        break;
                    case "cssSaveMode":
                        // Unboxing to an enum works only when the boxed value is an integer of the
                        // enum's underlying type; a double or string throws.
                        loadSaveSettings.CssSaveMode = (NorvoZo.CssSaveMode)value;
                        break;
                    case "documentAccessPermissions":
                        loadSaveSettings.DocumentAccessPermissions = (NorvoZo.DocumentAccessPermissions)value;
                        break;
                    case "documentKeywords":
                        // The value must be an object array whose elements are all strings; Cast
                        // throws on the first element that is not.
                        loadSaveSettings.DocumentKeywords = (((object[])value).Cast<string>()).ToArray();
                        break;
                    case "documentLevelJavaScriptActions":
                        loadSaveSettings.DocumentLevelJavaScriptActions = (((object[])value).Cast<string>()).ToArray();
                        break;
                    case "documentSubject":
                        loadSaveSettings.DocumentSubject = (string)value;
                        break;
                    case "documentTitle":
                        loadSaveSettings.DocumentTitle = (string)value;
                        break;
                    case "imageCompressionQuality":
                        // The value must be a boxed Int32 exactly; a boxed double such as 80.0
                        // throws InvalidCastException.
                        loadSaveSettings.ImageCompressionQuality = (System.Int32)value;
                        break;
                    case "imageExportFilterIndex":
                        loadSaveSettings.ImageExportFilterIndex = (System.Int32)value;
                        break;
                    case "imageMaxResolution":
                        loadSaveSettings.ImageMaxResolution = (System.Int32)value;
                        break;
                    case "lastModificationDate":
                        System.DateTime lastModificationEpoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
                        System.DateTime lastModification = lastModificationEpoch.AddMilliseconds((double)value).ToLocalTime();
                        loadSaveSettings.LastModificationDate = lastModification;
                        break;
                    case "masterPassword":
                        loadSaveSettings.MasterPassword = (string)value;
                        break;
                    case "omittedContent":
                        loadSaveSettings.OmittedContent = (NorvoZo.OmittedContent)value;
                        break;
                    case "reportingMergeBlockFormat":
                        loadSaveSettings.ReportingMergeBlockFormat = (NorvoZo.ReportingMergeBlockFormat)value;
                        break;
                    case "saveDocumentBackColor":
                        loadSaveSettings.SaveDocumentBackColor = (System.Boolean)value;
                        break;
                    case "userPassword":
                        loadSaveSettings.UserPassword = (string)value;
                        break;
                    default:
                        // Throwing here means a misspelled key fails loudly instead of being
                        // silently ignored.
                        throw new System.Exception("Unknown data specified by SaveSettings." + pair.Key + " .");
                }
            }
            
            return loadSaveSettings;
        }
    }
}
