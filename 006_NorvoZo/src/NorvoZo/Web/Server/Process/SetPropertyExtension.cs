/*
 * Sets one SubTextPart property from an untyped value. It first checks that the value's runtime
 * type exactly matches the type expected for that property, then casts and assigns it.
 */
using System;

namespace NorvoZo.Web.Server.Process
{
    /// <summary>
    /// Extension methods.
    /// </summary>
    internal static class SetPropertyExtension
    {
        /// <summary>
        /// Sets a SubTextPart property.
        /// </summary>
        internal static void SetProperty(this SubTextPart target, 
                                         SubTextPartProperty prop, 
                                         object newValue)
        {
            // Target type.
            Type targetType = null;

            // Try to get target type, depending on property.
            switch (prop)
            {
                // Only these four properties get an expected type. Any other property leaves
                // targetType null, skips the check and reaches the throwing default case.
                case SubTextPartProperty.ID:
                    targetType = typeof(int);
                    break;
                case SubTextPartProperty.Name:
                    targetType = typeof(string);
                    break;

                case SubTextPartProperty.HighlightColor:
                    targetType = typeof(string);
                    break;

                case SubTextPartProperty.HighlightMode:
                    targetType = typeof(int);
                    break;
            }

            // Check value type.
            if (targetType != null &&
                targetType != newValue.GetType())
            {
                // The comparison is exact type equality, so a long or short for ID is rejected
                // even though it would fit in an int.
                throw new InvalidOperationException(
                    string.Format("Could not set property {0} of {3}. Expected type of {0} is not compatible, but type of value is {2}.",
                        prop,
                        targetType,
                        newValue.GetType().Name,
                        target.GetType().Name));
            }

            // Setting.
            switch (prop)
            {
                // The string is parsed as an HTML color by HtmlColorTranslator.
                case SubTextPartProperty.HighlightColor:
                    target.HighlightColor =
                        HtmlColorTranslator.FromHtml((string)newValue);
                    break;

                // The check above requires a boxed int, so a boxed HighlightMode value is
                // rejected; the int is then unboxed directly as the enum.
                case SubTextPartProperty.HighlightMode:
                    target.HighlightMode = (HighlightMode) newValue;
                    System.Console.WriteLine("HightlightMode: "+newValue);
                    break;

                case SubTextPartProperty.ID:
                    target.ID = (int)newValue;
                    break;

                case SubTextPartProperty.Name:
                    target.Name = (string)newValue;
                    break;

                
                // Reached by every property not handled above, and always throws.
                default:
                    throw new NotImplementedException(
                        string.Format("{1}.SetProperty: Setting {0} is not intended or supported.",
                            prop,
                            target.GetType().Name));
            } // switch
        } // method
    } // static class
} // namespace
