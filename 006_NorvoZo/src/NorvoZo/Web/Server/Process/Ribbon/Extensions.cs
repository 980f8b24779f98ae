/*
 * Static extension helpers for the ribbon code: they step between form fields around the input
 * position, clear field content, rotate 3D chart areas and turn frames, drawings, barcodes and
 * signature fields into format-option objects. GetInfo on a FrameBase picks the matching GetInfo
 * overload by frame type and then fills in the values every frame shares. The drawing overload
 * relies on GetSelectedShapes and on the transparency helpers, which convert between a 0–100
 * transparency scale and the 0–255 alpha channel. Other helpers build base64 SVG data URLs for
 * ribbon images, gather user names from editable regions and prepare ribbon controls for
 * serialization.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml.Linq;
using System.Globalization;
using System.Reflection;
using System.Linq;
using System.Text;
using System.Resources;
using System.Collections.Generic;
using System.Xml.XPath;
using NorvoZo.ServerVisualisation;
using System.Windows.Forms.DataVisualization.Charting;
using NorvoZo.Drawing;
using App.Overlays;
using App.Ribbon;
using Frames;

namespace NorvoZo.Web.Server.Process.Ribbon
{
    static class Extensions
    {
        #region Generic Extensions
        /// <summary>
        /// Parses the string as the enum type that belongs to the dialog category and returns that
        /// member's numeric value; any other category returns -1.
        /// </summary>
        public static int ToDialogID(this string dialogID, DialogCategory dialogCategory)
        {
            switch (dialogCategory)
            {
                case DialogCategory.TXDialog:
                    return (int)dialogID.ToEnumValue<TXDialogType>(false);
                case DialogCategory.HTMLDialog:
                    return (int)dialogID.ToEnumValue<HTMLDialogType>(false);
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Returns the next form field in the document. In case the cursor is positioned in the first form
        /// field the second form field is returned. If the cursor is within the last form field, the first
        /// form field is returned.
        /// </summary>
        public static FormField GetNextFormField(this NorvoZo.ServerVisualisation.TextViewGenerator tx)
        {
            // An empty collection returns null before First() is reached, because First() would
            // throw on an empty sequence.
            if (tx.FormFields.Count == 0)
                return null;
            // The search starts one past the caret and needs a strictly greater Start. Example:
            // TextPosition 9 gives pos 10; with fields starting at 5, 10 and 30, the field at 30
            // is returned, and with only 5 and 10 the search wraps to the field at 5.
            var pos = tx.InputPosition.TextPosition + 1;
            var fields = tx.GetFormFields();
            return fields.FirstOrDefault(fld => pos < fld.Start) ?? fields.First();
        }

        /// <summary>
        /// Unlike GetNextFormField this does not wrap around: it returns null when no field after
        /// the caret fails the conditional-instruction check.
        /// </summary>
        public static FormField GetNextInvalidFormField(this TextViewGenerator tx)
        {
            if (tx.FormFields.Count == 0)
                return null;
            var pos = tx.InputPosition.TextPosition + 1;
            foreach (FormField field in tx.FormFields)
            {
                // Skips fields that start at or before pos, so only fields strictly after the
                // caret position plus one are checked.
                if (field.Start <= pos)
                    continue;
                if (!tx.FormFields.ConditionalInstructions.HasValidValue(field))
                    return field;
            }
            return null;
        }

        /// <summary>
        /// Returns the previous form field in the document. If no form field starts before the
        /// current input position, the last form field is returned.
        /// </summary>
        public static FormField GetPreviousFormField(this NorvoZo.ServerVisualisation.TextViewGenerator tx)
        {
            if (tx.FormFields.Count == 0)
                return null;
            // With TextPosition 9, pos is 10. Reversed fields starting at 30, 10 and 5 give the
            // field at 5, the nearest one starting before pos. If none starts before pos, First()
            // on the reversed sequence gives the document's last field.
            var pos = tx.InputPosition.TextPosition + 1;
            var fields = tx.GetFormFields().Reverse();
            return fields.FirstOrDefault(fld => fld.Start < pos) ?? fields.First();
        }

        /// <summary>
        /// Walks the fields backwards from the caret and returns the nearest earlier field whose
        /// value fails the conditional-instruction check, or null; there is no wrap-around.
        /// </summary>
        public static FormField GetPreviousInvalidFormField(this NorvoZo.ServerVisualisation.TextViewGenerator tx)
        {
            if (tx.FormFields.Count == 0)
                return null;
            var pos = tx.InputPosition.TextPosition + 1;
            foreach (var field in tx.GetFormFields().Reverse())
            {
                if (field.Start >= pos)
                    continue;
                if (!tx.FormFields.ConditionalInstructions.HasValidValue(field))
                    return field;
            }
            return null;
        }

        /// <summary>
        /// Resets the field to its empty state according to its concrete type: no date, unchecked,
        /// empty text, or no selection (-1). A field of any other type is left unchanged.
        /// </summary>
        public static void RemoveContent(this FormField field)
        {
            if (field is DateFormField)
            {
                var dateField = field as DateFormField;
                dateField.Date = null;
            }
            else if (field is NorvoZo.CheckFormField)
            {
                var checkField = field as NorvoZo.CheckFormField;
                checkField.Checked = false;
            }
            else if (field is NorvoZo.TextFormField)
            {
                var textField = field as NorvoZo.TextFormField;
                textField.Text = "";
            }
            else if (field is NorvoZo.SelectionFormField)
            {
                var selection = field as NorvoZo.SelectionFormField;
                selection.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Keeps the 3D rotation within -180..179 degrees. Example: rotation 170 plus angle 20
        /// gives 370 % 360 = 10, stored as -170. Rotation -170 plus angle -20 gives -10, which
        /// becomes 350 and is stored as 170.
        /// </summary>
        public static void Rotate(this ChartArea area, int angle)
        {
            var rotation = (area.Area3DStyle.Rotation + 180 + angle) % 360;
            // C# % keeps the sign of the dividend, so a negative remainder is moved into 0..359
            // before the 180 offset is taken off again.
            if (rotation < 0)
                rotation = rotation + 360;
            area.Area3DStyle.Rotation = rotation - 180;
        }

        /// <summary>
        /// Works on the caller's variable through ref, keeping RGB and replacing only alpha.
        /// Example: transparency 50 gives alpha 128 through ToAlpha.
        /// </summary>
        internal static void SetTransparency(this ref Color color, int txTransparency)
        {
            color = Color.FromArgb(txTransparency.ToAlpha(), color);
        }

        /// <summary>
        /// When the canvas is hidden, the first shape stands in for the selection, so dc.Shapes
        /// must hold at least one shape in that case. A visible canvas can return an empty
        /// selection.
        /// </summary>
        public static NorvoZo.Drawing.Shape[] GetSelectedShapes(this NorvoZo.Drawing.TXDrawingControl dc)
        {
            if (dc.IsCanvasVisible)
                return dc.Selection.Shapes;

            return new NorvoZo.Drawing.Shape[] { dc.Shapes[0] };
        }

        #endregion

        #region FrameDialog

        /// <summary>
        /// These bits are removed from a frame's insertion mode before it is reported in the format
        /// options.
        /// </summary>
        private const int ExcludedInsertionModeFlags = 0x30000;

        private static FrameKind GetFrameType(this FrameBase frame)
        {
            if (frame is NorvoZo.TextFrame)
                return FrameKind.Text2;
            if (frame is NorvoZo.DataVisualization.DrawingFrame)
                return FrameKind.Drawing2;
            if (frame is NorvoZo.Image)
                return FrameKind.Image2;
            if (frame is NorvoZo.DataVisualization.ChartFrame)
                return FrameKind.Chart2;
            if (frame is NorvoZo.DataVisualization.BarcodeFrame)
                return FrameKind.Barcode2;
            if (frame is NorvoZo.SignatureField)
                return FrameKind.Signature;
            return FrameKind.Other;
        }

        private static FrameInsertionMode GetFrameInsertionMode(this FrameBase frame)
        {
            // A null frame is reported as inserted as a character.
            if (frame == null)
                return FrameInsertionMode.AsCharacter;
            return frame.InsertionMode & ~(FrameInsertionMode)ExcludedInsertionModeFlags;
        }

        /// <summary>
        /// The type-specific overload creates the options object; images and charts get a plain
        /// FormatOptionsBase, and any other frame type or a null frame returns null. The values
        /// every frame shares are then copied onto the result.
        /// </summary>
        internal static FormatOptionsBase GetInfo(this FrameBase frame, bool drawingActivated = false)
        {
            if (frame == null)
                return null;

            FormatOptionsBase info;

            if (frame is NorvoZo.TextFrame)
            {
                info = ((NorvoZo.TextFrame)frame).GetInfo();
            }
            else if (frame is NorvoZo.DataVisualization.DrawingFrame)
            {
                info = ((NorvoZo.DataVisualization.DrawingFrame)frame).GetInfo(drawingActivated);
            }
            else if (frame is NorvoZo.DataVisualization.BarcodeFrame)
            {
                info = ((NorvoZo.DataVisualization.BarcodeFrame)frame).GetInfo();
            }
            else if (frame is NorvoZo.SignatureField)
            {
                info = ((NorvoZo.SignatureField)frame).GetInfo();
            }
            else if (frame is NorvoZo.Image || frame is NorvoZo.DataVisualization.ChartFrame)
            {
                info = new FormatOptionsBase();
            }
            else
            {
                return null;
            }

            info.Ordinal = frame.ID;
            info.Label = frame.Name;
            info.Alignment = frame.Alignment;
            info.InsertionMode = frame.GetFrameInsertionMode();
            info.Dimensions = frame.Size;
            info.Offsets = frame.TextDistances;
            info.Level = frame.TextPosition;
            info.Location = frame.Location;
            info.Source = frame.GetFrameType();
            info.PreciseLocation = frame.GetImageScaling();

            return info;
        }

        /// <summary>
        /// Returns null when the frame is null or its drawing is not a TXDrawingControl. The frame
        /// size is passed on so that a canvas-only selection can report width and height.
        /// </summary>
        internal static OptionalFormatOptions GetInfo(this NorvoZo.DataVisualization.DrawingFrame drawingFrame, bool drawingActivated)
        {
            var dc = (drawingFrame?.Drawing as NorvoZo.Drawing.TXDrawingControl);
            if (dc == null)
                return null;
            return dc.GetInfo(drawingActivated, drawingFrame.Size);
        }

        /// <summary>
        /// Reduces the nine barcode alignment positions to their column; a null control or an
        /// unlisted value gives Left.
        /// </summary>
        internal static HorizontalAlignment GetHorizontalAlignment(this NorvoZo.Barcode.TXBarcodeControl barcodeControl)
        {
            if (barcodeControl == null)
                return HorizontalAlignment.Left;

            switch (barcodeControl.Alignment)
            {
                case Barcode.Alignment.TopLeft:
                case Barcode.Alignment.MiddleLeft:
                case Barcode.Alignment.BottomLeft:
                    return HorizontalAlignment.Left;
                case Barcode.Alignment.TopRight:
                case Barcode.Alignment.MiddleRight:
                case Barcode.Alignment.BottomRight:
                    return HorizontalAlignment.Right;
                case Barcode.Alignment.TopCenter:
                case Barcode.Alignment.MiddleCenter:
                case Barcode.Alignment.BottomCenter:
                    return HorizontalAlignment.Center;
                default:
                    return HorizontalAlignment.Left;
            }
        }

        /// <summary>
        /// Reduces the nine barcode alignment positions to their row; a null control or an unlisted
        /// value gives Center.
        /// </summary>
        internal static VerticalAlignment GetVerticalAlignment(this NorvoZo.Barcode.TXBarcodeControl barcodeControl)
        {
            if (barcodeControl == null)
                return VerticalAlignment.Center;

            switch (barcodeControl.Alignment)
            {
                case Barcode.Alignment.BottomLeft:
                case Barcode.Alignment.BottomCenter:
                case Barcode.Alignment.BottomRight:
                    return VerticalAlignment.Bottom;
                case Barcode.Alignment.MiddleLeft:
                case Barcode.Alignment.MiddleCenter:
                case Barcode.Alignment.MiddleRight:
                    return VerticalAlignment.Center;
                case Barcode.Alignment.TopLeft:
                case Barcode.Alignment.TopCenter:
                case Barcode.Alignment.TopRight:
                    return VerticalAlignment.Top;
                default:
                    return VerticalAlignment.Center;
            }
        }

        /// <summary>
        /// Returns null when the frame has no TXBarcodeControl. Any exception raised while the
        /// control's values are read also returns null.
        /// </summary>
        internal static TextFormatOptions GetInfo(this NorvoZo.DataVisualization.BarcodeFrame barcodeFrame)
        {
            var barcodeControl = (barcodeFrame?.Barcode as NorvoZo.Barcode.TXBarcodeControl);
            if (barcodeControl == null)
                return null;
            try
            {
                return new TextFormatOptions
                {
                    ParagraphAlignment = barcodeControl.GetHorizontalAlignment(),
                    LineAlignment = barcodeControl.GetVerticalAlignment(),
                    ForegroundColor = barcodeControl.ForeColor,
                    BackgroundColor = barcodeControl.BackColor.WithFullOpacity(),
                    LeftIndent = barcodeControl.BackColor.GetTxTransparency(),
                    RightIndent = barcodeControl.Angle,
                    KeepTogether = barcodeControl.ForeColor.ToArgb() == SystemColors.WindowText.ToArgb(),
                    AutoHyphenate = barcodeControl.BackColor.ToArgb() == SystemColors.Window.ToArgb()
                };
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Merges the values of all selected shapes. Each value starts from the first shape and is
        /// set to null as soon as another shape differs, so null means the selection has mixed
        /// values. With no selected shapes but a visible canvas, the canvas's own values are used.
        /// Otherwise every value stays null and both flags stay false.
        /// </summary>
        internal static OptionalFormatOptions GetInfo(this NorvoZo.Drawing.TXDrawingControl dc,
            bool drawingActivated, System.Drawing.Size? drawingFrameSize = null)
        {
            if (dc == null)
                return null;

            bool selectionIsCanvasOnly = false;

            Color? selectedOutlineColor = null;
            int? selectedBorderWidth = null;
            Color? selectedFillColor = null;
            int? selectedFillTxTransparency = null;
            int? selectedAngle = null;
            Drawing.ShapeType? selectedShapeType = null;
            Point? selectedLocation = null;
            int? selectedWidth = null;
            int? selectedHeight = null;

            bool selectionIsWhite = false;
            bool outlineColorIsAutomatic = false;

            // When the canvas is hidden this always returns one shape, so the canvas branch below
            // is reached only when the canvas is visible and nothing is selected.
            var selectedShapes = dc.GetSelectedShapes();

            if (selectedShapes.Length > 0)
            {
                selectedOutlineColor = selectedShapes[0].ShapeOutline.Color;
                selectedBorderWidth = selectedShapes[0].ShapeOutline.Width;
                // The fill is stored without alpha, and its transparency is tracked separately, so
                // shapes with the same colour but different transparency differ only in the
                // transparency value.
                selectedFillColor = selectedShapes[0].ShapeFill.Color.WithFullOpacity();
                selectedFillTxTransparency = selectedShapes[0].ShapeFill.Color.GetTxTransparency();
                selectedAngle = selectedShapes[0].Angle;
                selectedShapeType = selectedShapes[0].Type;
                selectedLocation = selectedShapes[0].Location;
                selectedWidth = selectedShapes[0].Size.Width;
                selectedHeight = selectedShapes[0].Size.Height;

                for (int i = 1; i < selectedShapes.Length; i++)
                {
                    var shape = selectedShapes[i];

                    if (selectedOutlineColor != null)
                        if (selectedOutlineColor.Value.ToArgb() != shape.ShapeOutline.Color.ToArgb())
                            selectedOutlineColor = null;

                    if (selectedBorderWidth != null)
                        if (selectedBorderWidth.Value != shape.ShapeOutline.Width)
                            selectedBorderWidth = null;

                    if (selectedFillColor != null)
                        if (selectedFillColor.Value.ToArgb() != shape.ShapeFill.Color.WithFullOpacity().ToArgb())
                            selectedFillColor = null;

                    if (selectedFillTxTransparency != null)
                         if (selectedFillTxTransparency.Value != shape.ShapeFill.Color.GetTxTransparency())
                             selectedFillTxTransparency = null;

                    if (selectedAngle != null)
                        if (selectedAngle.Value != shape.Angle)
                            selectedAngle = null;

                    if (selectedShapeType != null)
                        if (selectedShapeType.Value != shape.Type)
                            selectedShapeType = null;

                    if (selectedLocation != null)
                        if (selectedLocation.Value != shape.Location)
                            selectedLocation = null;

                    if (selectedWidth != null)
                        if (selectedWidth.Value != shape.Size.Width)
                            selectedWidth = null;

                    if (selectedHeight != null)
                        if (selectedHeight.Value != shape.Size.Height)
                            selectedHeight = null;
                }
                // These flags are only computed when every selected shape agrees on the colour; a
                // mixed colour leaves them false.
                if (selectedFillColor != null)
                    selectionIsWhite = selectedFillColor.Value.ToArgb() == FrameRibbonTab.Transparent2.ToArgb();
                if (selectedOutlineColor != null)
                    outlineColorIsAutomatic = selectedOutlineColor.Value.ToArgb() == Color.Black.ToArgb();
            }
            else if (dc.IsCanvasVisible)
            {
                selectionIsCanvasOnly = true;

                selectedOutlineColor = dc.BorderColor;
                selectedBorderWidth = dc.BorderWidth;
                selectedFillColor = dc.BackColor.WithFullOpacity();
                selectedFillTxTransparency = dc.BackColor.GetTxTransparency();
                selectedLocation = dc.Location;
                // The canvas size comes from the drawing frame; without a frame size, -1 is
                // reported for width and height.
                selectedWidth = drawingFrameSize?.Width ?? -1;
                selectedHeight = drawingFrameSize?.Height ?? -1;

                selectionIsWhite = dc.BackColor.ToArgb() == Color.Transparent.ToArgb();
                outlineColorIsAutomatic = dc.BorderColor.ToArgb() == Color.Black.ToArgb();
            }

            return new OptionalFormatOptions
            {
                Hidden = selectionIsCanvasOnly,
                Locked = selectedShapes.Length == 0,
                BorderColor = selectedOutlineColor,
                BorderWidth = selectedBorderWidth,
                FillColor = selectedFillColor,
                Rotation = selectedFillTxTransparency,
                Opacity = selectedAngle,
                Shape = selectedShapeType,
                Offset = selectedLocation,
                StackOrder = selectedWidth,
                MaxWidth = selectedHeight,
                Enabled = selectionIsWhite,
                Visible = outlineColorIsAutomatic,
                Selectable = drawingActivated
            };
        }

        /// <summary>
        /// Returns null for a null frame. Back and border colours are reported with alpha forced to
        /// 255, and the frame's transparency goes through the 0–100 scale before it is stored.
        /// </summary>
        internal static FrameFormatOptions GetInfo(this TextFrame textFrame)
        {
            if (textFrame == null)
                return null;
            var info = new FrameFormatOptions
            {
                TopColor = textFrame.BackColor.WithFullOpacity(),
                BottomColor = textFrame.BorderColor.WithFullOpacity(),
            };
            info.Dashed = textFrame.BackColor.ToArgb() == Color.White.ToArgb();
            info.Rounded = textFrame.BorderColor.ToArgb() == Color.Black.ToArgb();
            info.Thickness = 100 - textFrame.Transparency.ToTxTransparency();
            info.Spacing = textFrame.BorderWidth;
            info.Style = textFrame.BorderStyle;
            return info;
        }

        /// <summary>
        /// Copies the signer details into a TextValues object; a null field gives null.
        /// </summary>
        internal static TextValues GetInfo(this SignatureField signatureField)
        {
            if (signatureField == null)
                return null;
            return new TextValues
            {
                Hint = signatureField.SignerData.Name,
                Notes = signatureField.SignerData.ContactInfo,
                Tag = signatureField.SignerData.Title,
                Description = signatureField.SignerData.Reason,
                Caption = signatureField.SignerData.Address,
            };
        }
        #endregion

        #region Transparency and Alpha values

        /// <summary>
        /// Only the alpha channel is used, so the result runs from 0 (opaque) to 100 (fully
        /// transparent).
        /// </summary>
        public static int GetTxTransparency(this Color color)
        {
            return color.A.ToTxTransparency();
        }

        public static int ToTxTransparency(this int alpha)
        {
            // Values outside 0..255 are clamped first. Example: alpha 128 gives 128 / 255 * 100 =
            // 50.2, rounded to 50, so transparency is 100 - 50 = 50. Alpha 255 gives 0 and alpha 0
            // gives 100.
            alpha = Math.Max(0, Math.Min(255, alpha));
            return 100 - (int)Math.Round((double)alpha / 255 * 100);
        }

        public static int ToTxTransparency(this byte alpha)
        {
            return ToTxTransparency((int)alpha);
        }

        public static int ToAlpha(this int txTransparency)
        {
            // Input is clamped to 0..100. Example: 50 gives 255 - 127.5 = 127.5, which Math.Round
            // (round half to even by default) turns into 128. 0 gives 255 and 100 gives 0.
            txTransparency = Math.Max(0, Math.Min(100, txTransparency));
            return (int)Math.Round(255 - (double)txTransparency / 100 * 255);
        }

        public static Color WithFullOpacity(this Color color)
        {
            // Builds a new colour from the ARGB parts, so any named-colour identity is dropped
            // along with the alpha.
            return Color.FromArgb(255, color.R, color.G, color.B);
        }
        #endregion

        #region Image provider
        /// <summary>
        /// A null frame or any frame that is not an image gives a scaling of (1, 1); for images
        /// both scaling values are divided by 100.
        /// </summary>
        public static PointF GetImageScaling(this FrameBase frame)
        {
            var scaling = new PointF(1.0f, 1.0f);
            var image = frame as NorvoZo.Image;
            if (image != null)
            {
                scaling = new PointF((float)(image.HorizontalScaling / 100), (float)(image.VerticalScaling / 100));
            }
            return scaling;
        }

        public static string ToLineWidthImageDataURL(this double lineWidth)
        {
            // load svg, modify it, write it to DataURL

            var resourceName = $"NorvoZo.Web.Server.Process.Images.small_32bit.linewidth.svg";
            var doc = XDocument.Parse(EditorBridge.ReadResourceText(resourceName));

            // The XPath uses the defns prefix, resolved through the shared SVG namespace manager.
            // A missing FrameLine element throws instead of returning an image without a line.
            var lineElem = doc.Root.XPathSelectElement("//defns:line[@name='FrameLine']", RibbonControl.SvgNsMgr);
            if (lineElem == null)
                throw new Exception("Missing line in linewidth.svg. Aborting.");
            // Invariant culture keeps the decimal point regardless of server locale, and the
            // format keeps at most two decimals: 0.75 becomes "0.75pt", 2.0 becomes "2pt" and
            // 1.234 becomes "1.23pt".
            lineElem.SetAttributeValue("stroke-width", string.Format(CultureInfo.InvariantCulture, "{0:0.##}pt", lineWidth));

            var sb = new StringBuilder();
            sb.Append("data:image/svg+xml;base64,");
            // The SVG is written without indentation and encoded as UTF-8 before the base64 step,
            // so the data URL holds the document as a single line.
            var bytes = Encoding.UTF8.GetBytes(doc.ToString(SaveOptions.DisableFormatting));
            sb.Append(Convert.ToBase64String(bytes));

            return sb.ToString();
        }

        public static string ToImageDataURL(this NorvoZo.Drawing.ShapeType shapeType, ImageProvider.ImageKind size)
        {
            return shapeType.ToTXItemName().ToImageDataURL(size);
        }

        public static string ToTXItemName(this NorvoZo.Drawing.ShapeType shapeType)
        {
            // Interpolation writes the enum member's name, or its number when the value has no
            // named member, after the fixed prefix.
            return $"TXITEM_SHAPE_{shapeType}";
        }
        #endregion

        #region Change Note dialog

        public static string[] GetUserNames(this NorvoZo.ServerVisualisation.TextViewGenerator tx)
        {
            // Empty or null user names are dropped, duplicates are removed with ordinal string
            // equality, and the rest are sorted with the default culture-aware string comparer.
            return tx.GetAllEditableRegions().Select(r => r.UserName).Where(name => !String.IsNullOrEmpty(name)).Distinct().OrderBy(name => name).ToArray();
        }

        /// <summary>
        /// A lazy iterator: every region is cast to EditableRegion as it is enumerated, so an item
        /// of another type throws at that point, not when the method is called.
        /// </summary>
        public static IEnumerable<EditableRegion> GetAllEditableRegions(this NorvoZo.ServerVisualisation.TextViewGenerator tx)
        {
            foreach (var region in tx.EditableRegions)
            {
                yield return (EditableRegion)region;
            }
        }

        /// <summary>
        /// Regions match when start and length are the same and the user names are equal; null and
        /// empty names count as the same, so null vs "" matches.
        /// </summary>
        public static bool _Equals(this EditableRegion region, EditableRegion other)
        {
            return region.Start == other.Start && region.Length == other.Length && 
                (region.UserName == other.UserName || String.IsNullOrEmpty(region.UserName) && String.IsNullOrEmpty(other.UserName));
        }
        #endregion

        #region Person Name dialog

        /// <summary>
        /// Items that are not TrackedChange are skipped. Names are compared with string ==, which
        /// is ordinal and case-sensitive.
        /// </summary>
        public static bool ContainUserName(this NorvoZo.TrackedChangeCollection changes, string userName)
        {
            return changes.OfType<NorvoZo.TrackedChange>().Any(c => c.UserName == userName);
        }

        /// <summary>
        /// Items that are not CommentedText are skipped. The name comparison is ordinal and
        /// case-sensitive, as for tracked changes.
        /// </summary>
        public static bool ContainUserName(this NorvoZo.CommentCollection comments, string userName)
        {
            return comments.OfType<NorvoZo.CommentedText>().Any(c => c.UserName == userName);
        }
        #endregion

        #region Ribbon Button ImageDataURL 
        public static string ToRibbonButtonImageDataURL(this string imageFileName, RibbonButtonSize buttonSize, 
            CultureInfo uiCulture = null)
        {
            return imageFileName.ToImageDataURL(buttonSize.ToImageKind(), uiCulture);
        }

        /// <summary>
        /// A null or empty culture name means no UI culture is passed on. A name that .NET cannot
        /// resolve makes CreateSpecificCulture throw.
        /// </summary>
        public static string ToRibbonButtonImageDataURL(this string imageFileName, RibbonButtonSize buttonSize,
            string culture = null)
        {
            CultureInfo uiCulture = null;
            if (!String.IsNullOrEmpty(culture))
                uiCulture = CultureInfo.CreateSpecificCulture(culture);
            return imageFileName.ToImageDataURL(buttonSize.ToImageKind(), uiCulture);
        }

        /// <summary>
        /// Any size other than Small, including values added to the enum later, maps to the large
        /// 32-bit images.
        /// </summary>
        public static ImageProvider.ImageKind ToImageKind(this RibbonButtonSize buttonSize)
        {
            switch (buttonSize)
            {
                case RibbonButtonSize.Small:
                    return ImageProvider.ImageKind.Small_32bit;
                case RibbonButtonSize.Large:
                    return ImageProvider.ImageKind.Large_32bit;
                default:
                    return ImageProvider.ImageKind.Large_32bit;
            }
        }
        #endregion

        #region Serialization
        /// <summary>
        /// A null list gives an empty sequence instead of throwing. Items that are not
        /// RibbonControl are dropped. The result is lazy, so every control is serialized only when
        /// the sequence is enumerated.
        /// </summary>
        public static IEnumerable<Dictionary<string, object>> PrepareForSerialization(this IList list, 
            RibbonControl.SerializationDepth fetchType = RibbonControl.SerializationDepth.Deep)
        {
            return (list == null) ? new Dictionary<string, object>[] { } :
                list.OfType<RibbonControl>().Select(c => c.PrepareForSerialization(fetchType));
        }

        #endregion

        #region Color helper
        /// <summary>
        /// Alpha is dropped. Example: R 16, G 32, B 255 gives "#1020FF".
        /// </summary>
        public static string ToCssHexColor(this Color color)
        {
            return $"#{color.R:X2}{color.G:X2}{color.B:X2}";
        }

        /// <summary>
        /// Only alpha 0 counts, whatever the RGB values are.
        /// </summary>
        public static bool IsTransparent(this Color color)
        {
            return color.A == 0;
        }

        public static bool IsWhite(this Color color)
        {
            // The ARGB comparison means a white with any alpha below 255 is not treated as white.
            return color.ToArgb() == Color.White.ToArgb();
        }
        #endregion

    }

}
