/*
 * Converts each kind of document event argument into a plain object, with one Serialize overload
 * per event type. Most overloads hand the event's element to its adapter and wrap the adapter's
 * result in an anonymous object with a single named property, so that property name is the key a
 * reader of the result sees. The exceptions return an adapter result unwrapped or copy event
 * fields directly.
 */
using NorvoZo.Web.Server.Process.Adapters;
using NorvoZo.DataVisualization;

using EditableRegion = NorvoZo.Web.Server.Process.Adapters.EditableRegionAdapter;

namespace NorvoZo.Web.Server.Process
{
    using global::System;

    internal static class ObteZoEventArgsExtensions
    {
        /// <summary>
        /// Every adapter call in this class that takes a second argument passes -1 there.
        /// </summary>
        public static object Serialize(this CommentEventArgs e)
        {
            return new
            {
                comment = new CommentedTextAdapter(e.CommentedText, -1).Serialize()
            };
        }

        /// <summary>
        /// The extra false argument is also passed by the header and footer overload.
        /// </summary>
        public static object Serialize(this TextFrameEventArgs e)
        {
            return new
            {
                textFrame = new TextFrameAdapter(e.TextFrame, -1, false).Serialize()
            };
        }

        public static object Serialize(this TextFieldEventArgs e)
        {
            // The adapter is obtained through the static Adapt method instead of a constructor.
            return new
            {
                textField = TextFieldAdapter.Adapt(e.TextField, -1).Serialize()
            };
        }

        public static object Serialize(this TableEventArgs e)
        {
            return new 
            {
                table = new TableAdapter(e.Table, -1).Serialize()
            };
        }

        public static object Serialize(this SignatureFieldEventArgs e)
        {
            return new
            {
                signatureField = new SignatureFieldAdapter(e.SignatureField, -1).Serialize()
            };
        }

        /// <summary>
        /// Returns the adapter's result as is, with no wrapping property, unlike the other
        /// adapter-based overloads.
        /// </summary>
        public static object Serialize(this SubTextPartEventArgs e)
        {
            return new SubTextPartAdapter(e.SubTextPart, -1).Serialize();
        }

        public static object Serialize(this ImageEventArgs e)
        {
            return new
            {
                image = new ImageAdapter(e.Image, -1).Serialize()
            };
        }

        public static object Serialize(this HeaderFooterEventArgs e)
        {
            return new 
            { 
                headerFooter = new HeaderFooterAdapter(e.HeaderFooter, -1, false).Serialize() 
            };
        }

        /// <summary>
        /// Frames, charts and drawings share FrameBaseAdapter, differing only in its type argument
        /// and the wrapping key.
        /// </summary>
        public static object Serialize(this FrameEventArgs e)
        {
            return new
            {
                frame = new FrameBaseAdapter<FrameBase>(e.Frame, -1).Serialize()
            };
        }

        /// <summary>
        /// The check, date, selection and text form field overloads all use the same key,
        /// formField, so a reader cannot tell them apart by key alone.
        /// </summary>
        public static object Serialize(this CheckFormFieldEventArgs e)
        {
            return new
            {
                formField = new CheckFormFieldAdapter(e.CheckFormField, -1).Serialize()
            };
        }

        public static object Serialize(this DateFormFieldEventArgs e)
        {
            return new 
            {
                formField = new DateFormFieldAdapter(e.DateFormField, -1).Serialize()
            };
        }

        public static object Serialize(this SelectionFormFieldEventArgs e)
        {
            return new 
            {
                formField = new SelectionFormFieldAdapter(e.SelectionFormField, -1).Serialize()
            };
        }

        public static object Serialize(this FootnoteEventArgs e)
        {
            return new
            {
                footnote = new FootnoteAdapter(e.Footnote, -1).Serialize()
            };
        }

        public static object Serialize(this TextFormFieldEventArgs e)
        {
            return new
            {
                formField = new TextFormFieldAdapter(e.TextFormField, -1).Serialize()
            };
        }

        public static object Serialize(this EditableRegionEventArgs e)
        {
            return new
            {
                region = new EditableRegionAdapter(e.EditableRegion, -1).Serialize()
            };
        }

        public static object Serialize(this NorvoZo.DataVisualization.BarcodeEventArgs e)
        {
            return new
            {
                barcode = new BarcodeFrameAdapter(e.BarcodeFrame, -1).Serialize()
            };
        }

        /// <summary>
        /// The keys differ from the event's property names: fontName holds AdaptedFontName and
        /// requestedFont holds FontName.
        /// </summary>
        public static object Serialize(this AdaptFontEventArgs e)
        {
            return new
            {
                fontName = e.AdaptedFontName,
                requestedFont = e.FontName,
                supportedFonts = e.SupportedFonts
            };
        }

        /// <summary>
        /// The key here is DefaultMessage, capitalized, unlike the camel-case keys of the other
        /// overloads.
        /// </summary>
        public static object Serialize(this CannotTrackChangeEventArgs e)
        {
            return new
            {
                DefaultMessage = e.DefaultMessage
            };
        }

        public static object Serialize(this NorvoZo.DataVisualization.ChartEventArgs e)
        {
            return new
            {
                chart = new FrameBaseAdapter<ChartFrame>(e.ChartFrame, -1).Serialize()
            };
        }

        public static object Serialize(this DocumentLinkEventArgs e)
        {
            // DocumentLinkAdapter is the only adapter here built from the element alone, without
            // the -1 argument.
            return new
            {
                documentLink = new DocumentLinkAdapter(e.DocumentLink).Serialize()
            };
        }

        public static object Serialize(this TrackedChangeEventArgs e)
        {
            return new
            {
                trackedChange = new TrackedChangeAdapter(e.TrackedChange, -1).Serialize()
            };
        }

        public static object Serialize(this NorvoZo.DataVisualization.DrawingEventArgs e)
        {
            return new
            {
                drawing = new FrameBaseAdapter<DrawingFrame>(e.DrawingFrame, -1).Serialize()
            };
        }

        public static object Serialize(this TableOfContentsEventArgs e)
        {
            return new
            {
                toc = new TableOfContentsAdapter(e.TableOfContents, -1).Serialize()
            };
        }
    }
}
