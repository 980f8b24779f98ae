/*
 * Turns named icon resources and caller-supplied image streams into WPF BitmapSource objects at a
 * given DPI, and reads localized text, tooltip and key-tip strings by identifier. The public
 * GetSmallIcon and GetLargeIcon overloads either take a DPI directly or derive it from a loaded
 * FrameworkElement. They then hand off to private converters that get a System.Drawing.Bitmap from
 * ResourceLoader, copy it through a GDI HBITMAP into a BitmapSource, and release both the bitmap
 * and the handle. A separate internal path renders through ImageProvider by ImageKind: LoadIcons
 * uses it to fill the static cached 16-pixel icons, and ApplyRibbonIcons and ApplyLargeRibbonIcons
 * use it to give ribbon controls images that match their Name. The cached icon properties return
 * null until LoadIcons has run, and afterwards they hold the images rendered at the last DPI it
 * was given.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Media;
using System.Collections;


using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.Windows.Media.TextFormatting;


namespace NorvoZo.WPF
{
	using HorizontalAlignment = System.Windows.HorizontalAlignment;
	using VerticalAlignment = System.Windows.VerticalAlignment;
	using Image = System.Windows.Controls.Image;
    public class ResourceProvider
    {
        /// <summary>
        /// Static cache shared by the whole process and written only by LoadIcons. Each field is
        /// read through one or more internal properties below. A later LoadIcons call replaces
        /// every field at once, and a field becomes null when its resource renders to nothing.
        /// </summary>
        static System.Windows.Media.Imaging.BitmapSource _FindNextSmallIconSource16; // TXITEM_FindNext
        static System.Windows.Media.Imaging.BitmapSource _FindPreviousSmallIconSource16; // TXITEM_SearchUp

        static System.Windows.Media.Imaging.BitmapSource _InsertTableSmallIconSource16; // TXITEM_InsertTable

        static System.Windows.Media.Imaging.BitmapSource _MinusSmallIconSource16; // TXITEM_Minus
        static System.Windows.Media.Imaging.BitmapSource _PlusSmallIconSource16; // TXITEM_Plus
        static System.Windows.Media.Imaging.BitmapSource _CloseSmallIconSource16; // TXITEM_Close
        static System.Windows.Media.Imaging.BitmapSource _PinSmallIconSource16; // TXITEM_Pinned
        static System.Windows.Media.Imaging.BitmapSource _UnpinSmallIconSource16; // TXITEM_Unpinned

        static System.Windows.Media.Imaging.BitmapSource _InsertMergeFieldSmallIconSource16; // TXITEM_InsertMergeField
        static System.Windows.Media.Imaging.BitmapSource _InsertMergeBlockSmallIconSource16; // TXITEM_InsertMergeBlock


        /// <summary>
        /// The constructor is internal, so outside code cannot create instances; all public methods
        /// are static and need no instance.
        /// </summary>
        internal ResourceProvider() { }

        /// <summary>
        /// The element must already be loaded, because its PresentationSource supplies the device
        /// transform; otherwise a plain Exception is thrown with a localized message. Once the DPI
        /// is known, this overload delegates to the dpi-and-settings overload with default
        /// settings.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapSource
            GetSmallIcon(String identifier,
            System.Windows.FrameworkElement frameworkElement)
        {
            if (!frameworkElement.IsLoaded)
                throw new Exception(
                    new System.Resources.ResourceManager(
                        typeof(ObteZoCore)).GetString(
                            "ERR_RESOURCEPROVIDER_NOT_LOADED"));

            // Mapping the point (96, 96) through TransformToDevice yields the effective DPI. At
            // 150% display scaling the matrix scales by 1.5, so X becomes 144; at 100% it stays
            // 96.
            Point ptDPI = System.Windows.PresentationSource.FromVisual(frameworkElement)
                .CompositionTarget.TransformToDevice.Transform(new Point(96d, 96d));

            // Only the horizontal component is passed on; the Y value of the transformed point is
            // not used.
            float xdpi = (float)ptDPI.X;

            // Default settings mean the current UI culture, no fill override and no stroke
            // override.
            return GetSmallIcon(identifier, xdpi, new ResourceProvider.ImageSourceSettings());
        }

        /// <summary>
        /// Use this overload when no loaded element is at hand, for example before a window is
        /// shown; the caller is responsible for supplying the DPI.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapSource
            GetSmallIcon(String identifier,
            double dpi)
        {
            return GetSmallIcon(identifier, dpi, new ResourceProvider.ImageSourceSettings());
        }

        /// <summary>
        /// Same loaded check and DPI derivation as the two-argument overload, but it goes straight
        /// to InternalGetImageSource with the caller's settings. Settings must not be null, because
        /// InternalGetImageSource reads its properties without a check.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapSource
            GetSmallIcon(String identifier,
            System.Windows.FrameworkElement frameworkElement,
            ResourceProvider.ImageSourceSettings settings)
        {
            if (!frameworkElement.IsLoaded)
                throw new Exception(
                    new System.Resources.ResourceManager(
                        typeof(ObteZoCore)).GetString(
                            "ERR_RESOURCEPROVIDER_NOT_LOADED"));

            Point ptDPI = System.Windows.PresentationSource.FromVisual(frameworkElement)
                .CompositionTarget.TransformToDevice.Transform(new Point(96d, 96d));

            float xdpi = (float)ptDPI.X;

            return InternalGetImageSource(identifier, xdpi, 
                ResourceKind.SmallIcon, settings);
        }

        /// <summary>
        /// Every identifier-based small-icon request ends here with ResourceKind.SmallIcon.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapSource
            GetSmallIcon(String identifier,
            double dpi,
            ResourceProvider.ImageSourceSettings settings)
        {
            return InternalGetImageSource(identifier, dpi,
                ResourceKind.SmallIcon, settings);
        }

        /// <summary>
        /// Renders a caller-supplied image stream instead of a named resource, at a fixed requested
        /// size of 16 by 16. The null-stream check runs before the loaded check, so a null stream
        /// fails first even when the element is not loaded. Culture, fill and stroke settings
        /// cannot be given for streams.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapSource
            GetSmallIcon(System.IO.Stream stream,
            System.Windows.FrameworkElement frameworkElement)
        {
			if (stream == null) {
				throw new NullReferenceException();
			}

			if (!frameworkElement.IsLoaded)
                throw new Exception(
                    new System.Resources.ResourceManager(
                        typeof(ObteZoCore)).GetString(
                            "ERR_RESOURCEPROVIDER_NOT_LOADED"));

            Point ptDPI = System.Windows.PresentationSource.FromVisual(frameworkElement)
                .CompositionTarget.TransformToDevice.Transform(new Point(96d, 96d));

            float xdpi = (float)ptDPI.X;

            // Both the 16 by 16 size and the DPI go to ResourceLoader.GetBitmap, which decides the
            // pixel dimensions of the result.
            return InternalGetCustomIconImageSource(stream, xdpi, 
                new System.Drawing.Size(16, 16));
        }

        /// <summary>
        /// Stream variant that takes the DPI as given. The parameter is a float here, while the
        /// identifier overloads take a double.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapSource
            GetSmallIcon(System.IO.Stream stream,
            float dpi)
        {
			if (stream == null) {
				throw new NullReferenceException();
			}

            return InternalGetCustomIconImageSource(stream, dpi,
                new System.Drawing.Size(16, 16));
        }

        /// <summary>
        /// Large-icon counterpart of the element-based GetSmallIcon. It performs the same loaded
        /// check and the same DPI derivation, but the request finally goes out as
        /// ResourceKind.LargeIcon.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapSource
            GetLargeIcon(String identifier,
            System.Windows.FrameworkElement frameworkElement)
        {
            if (!frameworkElement.IsLoaded)
                throw new Exception(
                    new System.Resources.ResourceManager(
                        typeof(ObteZoCore)).GetString(
                            "ERR_RESOURCEPROVIDER_NOT_LOADED"));

            Point ptDPI = System.Windows.PresentationSource.FromVisual(frameworkElement)
                .CompositionTarget.TransformToDevice.Transform(new Point(96d, 96d));

            float xdpi = (float)ptDPI.X;

            return GetLargeIcon(identifier, xdpi, new ResourceProvider.ImageSourceSettings());
        }

        public static System.Windows.Media.Imaging.BitmapSource
            GetLargeIcon(String identifier,
            double dpi)
        {
            return GetLargeIcon(identifier, dpi, new ResourceProvider.ImageSourceSettings());
        }

        public static System.Windows.Media.Imaging.BitmapSource
            GetLargeIcon(String identifier,
            System.Windows.FrameworkElement frameworkElement,
            ResourceProvider.ImageSourceSettings settings)
        {
            if (!frameworkElement.IsLoaded)
                throw new Exception(
                    new System.Resources.ResourceManager(
                        typeof(ObteZoCore)).GetString(
                            "ERR_RESOURCEPROVIDER_NOT_LOADED"));

            Point ptDPI = System.Windows.PresentationSource.FromVisual(frameworkElement)
                .CompositionTarget.TransformToDevice.Transform(new Point(96d, 96d));

            float xdpi = (float)ptDPI.X;

            return InternalGetImageSource(identifier, xdpi,
                ResourceKind.LargeIcon, settings);
        }

        /// <summary>
        /// Every identifier-based large-icon request ends here with ResourceKind.LargeIcon.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapSource
            GetLargeIcon(String identifier,
            double dpi,
            ResourceProvider.ImageSourceSettings settings)
        {
            return InternalGetImageSource(identifier, dpi,
                ResourceKind.LargeIcon, settings);
        }

        /// <summary>
        /// Same as the small stream overload except for the requested size, which is 32 by 32.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapSource
            GetLargeIcon(System.IO.Stream stream,
            System.Windows.FrameworkElement frameworkElement)
        {
			if (stream == null) {
				throw new NullReferenceException();
			}

			if (!frameworkElement.IsLoaded)
                throw new Exception(
                    new System.Resources.ResourceManager(
                        typeof(ObteZoCore)).GetString(
                            "ERR_RESOURCEPROVIDER_NOT_LOADED"));

            Point ptDPI = System.Windows.PresentationSource.FromVisual(frameworkElement)
                .CompositionTarget.TransformToDevice.Transform(new Point(96d, 96d));

            float xdpi = (float)ptDPI.X;

            // The 32 by 32 size is the only difference from the small stream path; the DPI is
            // handled identically.
            return InternalGetCustomIconImageSource(stream, xdpi,
                new System.Drawing.Size(32, 32));
        }

        public static System.Windows.Media.Imaging.BitmapSource
            GetLargeIcon(System.IO.Stream stream,
            float dpi)
        {
			if (stream == null) {
				throw new NullReferenceException();
			}

			return InternalGetCustomIconImageSource(stream, dpi,
                new System.Drawing.Size(32, 32));
        }

        /// <summary>
        /// A null culture is passed through unchanged to ResourceLoader.GetMetadata, which decides
        /// which culture to use in that case. The tooltip and key-tip getters below differ only in
        /// the ResourceKind they pass.
        /// </summary>
        public static string
            GetText(String identifier)
        {
            return ResourceLoader.GetMetadata(identifier, ResourceKind.Text, null);
        }

        /// <summary>
        /// Use this overload to read a string for a culture other than the one the loader picks for
        /// null, for example to preview another language.
        /// </summary>
        public static string
            GetText(String identifier,
            System.Globalization.CultureInfo culture)
        {
            return ResourceLoader.GetMetadata(identifier, ResourceKind.Text, culture);
        }

        /// <summary>
        /// Returns the tooltip heading stored for the identifier, read as
        /// ResourceKind.ToolTipTitle.
        /// </summary>
        public static string
            GetToolTipTitle(String identifier)
        {
            return ResourceLoader.GetMetadata(identifier, ResourceKind.ToolTipTitle, null);
        }

        public static string
            GetToolTipTitle(String identifier,
            System.Globalization.CultureInfo culture)
        {
            return ResourceLoader.GetMetadata(identifier, ResourceKind.ToolTipTitle, culture);
        }

        /// <summary>
        /// Returns the tooltip body text stored for the identifier, read as
        /// ResourceKind.ToolTipDescription.
        /// </summary>
        public static string
            GetToolTipDescription(String identifier)
        {
            return ResourceLoader.GetMetadata(identifier, ResourceKind.ToolTipDescription, null);
        }

        public static string
            GetToolTipDescription(String identifier,
            System.Globalization.CultureInfo culture)
        {
            return ResourceLoader.GetMetadata(identifier, ResourceKind.ToolTipDescription, culture);
        }

        /// <summary>
        /// Returns the key-tip string stored for the identifier, read as ResourceKind.KeyTip.
        /// </summary>
        public static string
            GetKeyTip(String identifier)
        {
            return ResourceLoader.GetMetadata(identifier, ResourceKind.KeyTip, null);
        }

        public static string
            GetKeyTip(String identifier,
            System.Globalization.CultureInfo culture)
        {
            return ResourceLoader.GetMetadata(identifier, ResourceKind.KeyTip, culture);
        }

        /// <summary>
        /// Options object for the identifier-based icon getters. Colors are exposed as WPF Color
        /// values and converted to System.Drawing colors by the internal properties that
        /// InternalGetImageSource reads. A new instance with nothing set gives the defaults used by
        /// the shorter overloads.
        /// </summary>
        public class ImageSourceSettings
        {
            public System.Globalization.CultureInfo Culture
            {
                set { this._culture = value; }
                get { return this._culture; }
            }
            /// <summary>
            /// The culture is captured from the current thread's UI culture when the settings
            /// object is constructed, not when an icon is rendered, so a UI culture change made in
            /// between is not reflected.
            /// </summary>
            System.Globalization.CultureInfo _culture = System.Globalization.CultureInfo.CurrentUICulture;

            /// <summary>
            /// Null means no fill override, and that null reaches the image settings unchanged.
            /// </summary>
            System.Nullable<System.Windows.Media.Color> _fillColor = null;
            public System.Nullable<System.Windows.Media.Color> FillColor
            {
				set { _fillColor = value; }
				get { return _fillColor; }
            }

            /// <summary>
            /// Copies each ARGB channel one to one, so a WPF Color with A=128, R=255, G=0, B=0
            /// becomes a System.Drawing Color with the same four values. A null value stays null.
            /// </summary>
            internal System.Nullable<System.Drawing.Color> FillDrawingColor
            {
                get
                {
                    if (!_fillColor.HasValue)
                        return null;
                    else
                        return System.Drawing.Color.FromArgb(
                            _fillColor.Value.A, _fillColor.Value.R,
                            _fillColor.Value.G, _fillColor.Value.B);
                }
            }
            
            /// <summary>
            /// Null means no stroke override, mirroring the fill color.
            /// </summary>
            System.Nullable<System.Windows.Media.Color> _strokeColor = null;
            public System.Nullable<System.Windows.Media.Color> StrokeColor
            {
                set { _strokeColor = value; }
				get { return _strokeColor; }
            }

            /// <summary>
            /// Converts the same way as FillDrawingColor, channel by channel, and keeps null as
            /// null.
            /// </summary>
            internal System.Nullable<System.Drawing.Color> StrokeDrawingColor
            {
                get
                {
                    if (!_strokeColor.HasValue)
                        return null;
                    else
                        return System.Drawing.Color.FromArgb(
                            _strokeColor.Value.A, _strokeColor.Value.R, 
                            _strokeColor.Value.G, _strokeColor.Value.B);
                }
            }
        }

        /// <summary>
        /// The cached-icon accessors return whatever LoadIcons stored last, so they return null
        /// before the first LoadIcons call. They do not render anything themselves.
        /// </summary>
        static internal
            System.Windows.Media.Imaging.BitmapSource
                FindNextIcon
        {

            get { return _FindNextSmallIconSource16; }

        }

        /// <summary>
        /// Returns the icon loaded from the FindAndReplaceItem.TXITEM_SearchUp identifier, which is
        /// the same field behind m_bmpFindPrevious.
        /// </summary>
        static internal
            System.Windows.Media.Imaging.BitmapSource
                SearchUpIcon
        {

            get { return _FindPreviousSmallIconSource16; }

        }

        static internal
            System.Windows.Media.Imaging.BitmapSource
                InsertTableIcon
        {

            get { return _InsertTableSmallIconSource16; }

        }

        /// <summary>
        /// The minus and plus icons also back the m_bmpZoomOut and m_bmpZoomIn aliases.
        /// </summary>
        static internal
            System.Windows.Media.Imaging.BitmapSource
                MinusIcon
        {

            get { return _MinusSmallIconSource16; }

        }

        static internal
            System.Windows.Media.Imaging.BitmapSource
                PlusIcon
        {

            get { return _PlusSmallIconSource16; }

        }

        static internal
            System.Windows.Media.Imaging.BitmapSource
                CloseIcon
        {

            get { return _CloseSmallIconSource16; }

        }

        static internal
            System.Windows.Media.Imaging.BitmapSource
                PinnedIcon
        {

            get { return _PinSmallIconSource16; }

        }

        static internal
            System.Windows.Media.Imaging.BitmapSource
                UnpinnedIcon
        {

            get { return _UnpinSmallIconSource16; }

        }

        static internal
            System.Windows.Media.Imaging.BitmapSource
                InsertMergeFieldIcon
        {

            get { return _InsertMergeFieldSmallIconSource16; }

        }

        static internal
            System.Windows.Media.Imaging.BitmapSource
                InsertMergeBlockIcon
        {

            get { return _InsertMergeBlockSmallIconSource16; }

        }


        /// <summary>
        /// Builds an ImageProvider.ImageSetting from the WPF settings, asks ResourceLoader for the
        /// bitmap, and converts the result into a BitmapSource. The size parameter selects small or
        /// large through ResourceKind.
        /// </summary>
        private static System.Windows.Media.Imaging.BitmapSource
            InternalGetImageSource(string identifier,
            double dpi, ResourceKind size,
            ResourceProvider.ImageSourceSettings settingsWPF)
        {
            ImageProvider.ImageSetting settings =
                new ImageProvider.ImageSetting();

            settings.Culture = settingsWPF.Culture;
            settings.Fill = settingsWPF.FillDrawingColor;
            settings.Stroke = settingsWPF.StrokeDrawingColor;

            // Only these three identifiers turn on CheckCulture, so only their bitmaps are
            // requested with it set; every other identifier leaves it unset.
            if (identifier == "TXITEM_Bold" ||
				identifier == "TXITEM_Italic" ||
				identifier == "TXITEM_Underline")
                settings.CheckCulture = true;

            // The cast to int truncates the DPI, so 143.9 becomes 143.
            System.Drawing.Bitmap bitmap =
                ResourceLoader.GetBitmap(identifier, size, (int)dpi, settings);

            // return nothing if an invalid bitmap was requested
            if (bitmap == null)
                return null;

            // GetHbitmap creates a GDI bitmap that the caller owns. CreateBitmapSourceFromHBitmap
            // builds the WPF source from it with no palette, the full image area (Int32Rect.Empty)
            // and no resizing.
            IntPtr handle = bitmap.GetHbitmap();
            System.Windows.Media.Imaging.BitmapSource retValue =
                System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                handle, IntPtr.Zero,
                System.Windows.Int32Rect.Empty,
                System.Windows.Media.Imaging.BitmapSizeOptions.
                FromEmptyOptions());

            // Both the managed bitmap and the GDI handle are released once the BitmapSource
            // exists. Without the DeleteObject call, every icon rendered would leave one GDI
            // object allocated.
            bitmap.Dispose();
            NativeMethods.DeleteObject(handle);

            return retValue;
        }

        /// <summary>
        /// Converts stream-based images the same way as InternalGetImageSource, but it always uses
        /// a fresh ImageSetting, so no culture, fill or stroke settings are applied.
        /// </summary>
        private static System.Windows.Media.Imaging.BitmapSource
            InternalGetCustomIconImageSource(System.IO.Stream stream, 
            double dpi, System.Drawing.Size size)
        {
            // The DPI is truncated to int here as well.
            System.Drawing.Bitmap bitmap = ResourceLoader.GetBitmap(stream, size, 
                (int)dpi, new ImageProvider.ImageSetting());

            IntPtr handle = bitmap.GetHbitmap();
            System.Windows.Media.Imaging.BitmapSource retValue =
                System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                handle, IntPtr.Zero,
                System.Windows.Int32Rect.Empty,
                System.Windows.Media.Imaging.BitmapSizeOptions.
                FromEmptyOptions());

            bitmap.Dispose();
            NativeMethods.DeleteObject(handle);

            return retValue;
        }

        /// <summary>
        /// Renders all ten cached small icons at one DPI through RenderIconForKind. Most
        /// identifiers come from enum member names via ToString, so renaming such a member changes
        /// the resource that is looked up. Calling this again, for example after a DPI change,
        /// replaces every cached icon; the ribbon controls must be updated separately through
        /// ApplyRibbonIcons or ApplyLargeRibbonIcons.
        /// </summary>
        internal static void LoadIcons(double dpi)
        {
            _FindNextSmallIconSource16 =
                RenderIconForKind(Sidebar.FindAndReplaceItem.TXITEM_FindNext.ToString(),
                ImageProvider.ImageKind.Icon16, dpi);

            _FindPreviousSmallIconSource16 =
                RenderIconForKind(Sidebar.FindAndReplaceItem.TXITEM_SearchUp.ToString(),
                ImageProvider.ImageKind.Icon16, dpi);

            // This icon is the only one identified by a string literal rather than an enum member.
            _InsertTableSmallIconSource16 =
                RenderIconForKind("TXITEM_InsertTable",
                ImageProvider.ImageKind.Icon16, dpi);

            _MinusSmallIconSource16 =
                RenderIconForKind(ResourceProvider.GeneralItem.TXITEM_Minus.ToString(),
                ImageProvider.ImageKind.Icon16, dpi);

            _PlusSmallIconSource16 =
                RenderIconForKind(ResourceProvider.GeneralItem.TXITEM_Plus.ToString(),
                ImageProvider.ImageKind.Icon16, dpi);

            _CloseSmallIconSource16 =
                RenderIconForKind(ResourceProvider.GeneralItem.TXITEM_Close.ToString(),
                ImageProvider.ImageKind.Icon16, dpi);

            // The pinned and unpinned icons are loaded as a pair, so a caller can switch between
            // them without rendering anything.
            _PinSmallIconSource16 =
                RenderIconForKind(ResourceProvider.GeneralItem.TXITEM_Pinned.ToString(),
                ImageProvider.ImageKind.Icon16, dpi);

            _UnpinSmallIconSource16 =
                RenderIconForKind(ResourceProvider.GeneralItem.TXITEM_Unpinned.ToString(),
                ImageProvider.ImageKind.Icon16, dpi);

            // The two merge icons also back the smallBitmap and bigBitmap aliases; both are
            // rendered at Icon16.
            _InsertMergeFieldSmallIconSource16 =
                RenderIconForKind(RibbonReportingTab.RibbonItem.TXITEM_InsertMergeField.ToString(),
                ImageProvider.ImageKind.Icon16, dpi);

            _InsertMergeBlockSmallIconSource16 =
                RenderIconForKind(RibbonReportingTab.RibbonItem.TXITEM_InsertMergeBlock.ToString(),
                ImageProvider.ImageKind.Icon16, dpi);
        }

        /// <summary>
        /// Walks a ribbon's logical content recursively and assigns 16-pixel images to named
        /// controls, using each control's Name as the resource identifier. The items array acts as
        /// an exclusion list: a name equal to the ToString of any entry is skipped. Types are
        /// compared by exact full name, so classes derived from the listed ribbon types get no
        /// image here. Recursion continues into every ItemsControl and Panel, whether the container
        /// itself received an image or not.
        /// </summary>
        internal static void ApplyRibbonIcons(System.Collections.IList collection, Array items, double dpi)
        {
            foreach (var item in collection)
            {
                // Entries that are not FrameworkElements, such as plain strings in an Items
                // collection, get an empty name. They are therefore skipped for images and, since
                // they are neither containers nor panels, not descended into.
                var name = item is System.Windows.FrameworkElement ?
                    (item as System.Windows.FrameworkElement).Name : "";
                var type = item.GetType().ToString();
                // The flag starts true only for named elements; unnamed ones receive no image but
                // are still searched below for named children.
                bool notFound = !String.IsNullOrEmpty(name);
                if (notFound)
                {
                    // RibbonGroup is handled before the exclusion list is consulted, so a group
                    // always gets a MinHeight of 87 and a small image, even when its name appears
                    // in items.
                    if (type == "System.Windows.Controls.Ribbon.RibbonGroup")
                    {
                        (item as System.Windows.Controls.Ribbon.RibbonGroup).MinHeight = 87;
                        (item as System.Windows.Controls.Ribbon.RibbonGroup).SmallImageSource =
                               RenderIconForKind(name, NorvoZo.ImageProvider.ImageKind.Icon16, dpi);
                    }
                    else
                    {
                        // Entries are compared through ToString, so an array of enum values
                        // matches on member names; for example, the value TXITEM_Bold excludes an
                        // element named TXITEM_Bold.
                        foreach (var currentItem in items)
                            if (currentItem.ToString() == name)
                            {
                                notFound = false;
                                break;
                            }

                        if (notFound)
                        {
                            switch (type)
                            {
                                // RibbonSplitButton derives from RibbonMenuButton, so both cases
                                // share the cast and set the small image from the same Name.
                                case "System.Windows.Controls.Ribbon.RibbonMenuButton":
                                case "System.Windows.Controls.Ribbon.RibbonSplitButton":
                                    (item as System.Windows.Controls.Ribbon.RibbonMenuButton).SmallImageSource =
                                        RenderIconForKind((item as System.Windows.Controls.Ribbon.RibbonMenuButton).Name,
                                        NorvoZo.ImageProvider.ImageKind.Icon16, dpi);
                                    break;

                                case "System.Windows.Controls.Ribbon.RibbonButton":
                                    (item as System.Windows.Controls.Ribbon.RibbonButton).SmallImageSource =
                                        RenderIconForKind(name,
                                        NorvoZo.ImageProvider.ImageKind.Icon16, dpi);
                                    break;

                                case "System.Windows.Controls.Ribbon.RibbonToggleButton":
                                    (item as System.Windows.Controls.Ribbon.RibbonToggleButton).SmallImageSource =
                                        RenderIconForKind(name,
                                        NorvoZo.ImageProvider.ImageKind.Icon16, dpi);
                                    break;

                                // Menu items expose ImageSource rather than SmallImageSource, so
                                // that property is set instead.
                                case "System.Windows.Controls.Ribbon.RibbonMenuItem":
                                    (item as System.Windows.Controls.Ribbon.RibbonMenuItem).ImageSource =
                                        RenderIconForKind(name,
                                        NorvoZo.ImageProvider.ImageKind.Icon16, dpi);
                                    break;

                                case "System.Windows.Controls.Ribbon.RibbonCheckBox":
                                    (item as System.Windows.Controls.Ribbon.RibbonCheckBox).SmallImageSource =
                                        RenderIconForKind(name,
                                        NorvoZo.ImageProvider.ImageKind.Icon16, dpi);
                                    break;

                                // A plain Image has its Source replaced by the rendered icon.
                                case "System.Windows.Controls.Image":
                                    (item as System.Windows.Controls.Image).Source =
                                        RenderIconForKind(name,
                                        NorvoZo.ImageProvider.ImageKind.Icon16, dpi);
                                    break;
                            }
                        }
                    }
                }

                // ItemsControl is tested first, so Items is used for any control that derives from
                // it; Panel children are used only for panels. Because recursion runs once per
                // nesting level, deep trees produce equally deep call stacks.
                if(item is System.Windows.Controls.ItemsControl)
                    ApplyRibbonIcons((item as System.Windows.Controls.ItemsControl).Items, items, dpi);
                else
                if (item is System.Windows.Controls.Panel)
                    ApplyRibbonIcons((item as System.Windows.Controls.Panel).Children, items, dpi);
            }
        }

        /// <summary>
        /// Sets 32-pixel large images by exact type name on a flat array, without recursion, and
        /// then adjusts the two-line label of each item. The foreach casts every entry to Control,
        /// so each element of the array must be a Control. The step that follows the switch runs
        /// for every item, including types that received no image.
        /// </summary>
        internal static void ApplyLargeRibbonIcons(System.Windows.FrameworkElement[] items, double dpi)
        {
            foreach (Control item in items)
            {
                switch (item.GetType().ToString())
                {
                    case "System.Windows.Controls.Ribbon.RibbonMenuButton":
                        ((System.Windows.Controls.Ribbon.RibbonMenuButton)item).LargeImageSource =
                            RenderIconForKind(item.Name,
                            NorvoZo.ImageProvider.ImageKind.Regular32, dpi);
                        break;

                    case "System.Windows.Controls.Ribbon.RibbonSplitButton":
                    // This subclass is listed explicitly because the exact type-name comparison
                    // would not match it otherwise; the shared cast requires it to be a
                    // RibbonSplitButton.
                    case "NorvoZo.WPF.TXRibbonSplitButton":
                        ((System.Windows.Controls.Ribbon.RibbonSplitButton)item).LargeImageSource =
                            RenderIconForKind(item.Name,
                            NorvoZo.ImageProvider.ImageKind.Regular32, dpi);
                        break;

                    // Plain ribbon buttons receive their 32-pixel image from their own Name, just
                    // like the menu and split buttons above.
                    case "System.Windows.Controls.Ribbon.RibbonButton":
                        ((System.Windows.Controls.Ribbon.RibbonButton)item).LargeImageSource =
                            RenderIconForKind(item.Name,
                            NorvoZo.ImageProvider.ImageKind.Regular32, dpi);
                        break;

                    case "System.Windows.Controls.Ribbon.RibbonToggleButton":
                        ((System.Windows.Controls.Ribbon.RibbonToggleButton)item).LargeImageSource =
                            RenderIconForKind(item.Name,
                            NorvoZo.ImageProvider.ImageKind.Regular32, dpi);
                        break;
                }

                // needed for TwoLine Buttons for centering
                FixLineHeight(item);

            }
        }

        /// <summary>
        /// stretch the TwoLine-Text and fix the line height
        /// </summary>
        /// <param name="currentItem"></param>
        private static void FixLineHeight(Control currentItem)
        {
            // A RibbonMenuButton's template must be applied before FindName can locate
            // PART_ToggleButton inside it.
            if (currentItem is System.Windows.Controls.Ribbon.RibbonMenuButton)
                currentItem.ApplyTemplate();

            System.Windows.Controls.Primitives.ButtonBase Button;

            // For menu buttons the label sits inside the inner toggle part, so that part is
            // searched; for other controls the control itself must be a ButtonBase.
            if (currentItem is System.Windows.Controls.Ribbon.RibbonMenuButton)
                Button =
                    currentItem.Template.FindName("PART_ToggleButton",
                    currentItem) as System.Windows.Controls.Primitives.ButtonBase;
            else
                Button = currentItem as System.Windows.Controls.Primitives.ButtonBase;

            // Applying the template builds the button's visual tree so that TwoLineText can be
            // found by name.
            Button.ApplyTemplate();

            var TwoLineText = Button.Template.FindName("TwoLineText", Button)
                as System.Windows.Controls.Ribbon.RibbonTwoLineText;
            // Templates without a TwoLineText part are left unchanged.
            if (TwoLineText != null)
            {
                TwoLineText.VerticalAlignment = VerticalAlignment.Stretch;
                // Subtracting 0.0000001 stores a value that differs from the current one while
                // looking the same, so it is treated as a property change; for example, 16 becomes
                // 15.9999999.
                TwoLineText.LineHeight -= 0.0000001;
            }
        }

        /// <summary>
        /// Only gallery items whose Content is a Border with an Image as its direct child are
        /// updated; any other content layout is left unchanged. The item's Name is used as the
        /// identifier.
        /// </summary>
        static internal void ApplyGalleryItemIcon(RibbonGalleryItem item, ImageProvider.ImageKind m, double dpi)
        {
            Border CurrentContent = item.Content as Border;
            if (CurrentContent != null)
            {
                Image img = CurrentContent.Child as Image;
                if (img != null)
                    img.Source = RenderIconForKind(item.Name, m, dpi);
            }
        }

        /// <summary>
        /// Renders with a fresh, default ImageSetting, so no culture, fill or stroke override is
        /// applied.
        /// </summary>
        static internal System.Windows.Media.Imaging.BitmapSource
            RenderIconForKind(String identifier,
            ImageProvider.ImageKind m, double dpi)
        {
            return RenderIconBitmap(identifier, m, dpi, new ImageProvider.ImageSetting());
        }

        /// <summary>
        /// Renders a menu button's icon using a color derived from foreColor, presumably so the
        /// icon can show the color the button currently applies. The image kind also selects the
        /// target: Icon16 sets SmallImageSource, and any other kind sets LargeImageSource.
        /// </summary>
        static internal void
			ApplyMenuButtonIcon(RibbonMenuButton control,
            ImageProvider.ImageKind m, double dpi, 
            System.Nullable<System.Drawing.Color> foreColor)
        {
            System.Drawing.Color? iconBackColor;
            // Null, fully transparent (A equal to 0) and pure white colors all fall back to a
            // white fill. For example, (A=0, R=255, G=0, B=0) gives white, while (A=128, R=255,
            // G=0, B=0) gives opaque red.
            if (foreColor == null || foreColor.Value.A == 0 || 
                (foreColor.Value.R == 255 && foreColor.Value.G == 255 && foreColor.Value.B == 255))
                iconBackColor = System.Drawing.Color.White;
            else
                iconBackColor = System.Drawing.Color.FromArgb(255, foreColor.Value);

            ImageProvider.ImageSetting iconSettings = new NorvoZo.ImageProvider.ImageSetting();
            iconSettings.Fill = iconBackColor;
            // The stroke is always gray, whatever foreColor is.
            iconSettings.Stroke = System.Drawing.Color.Gray;

            var via = RenderIconBitmap(control.Name, m, dpi, iconSettings);
            if (m == ImageProvider.ImageKind.Icon16)
                control.SmallImageSource = via;
            else
                control.LargeImageSource = via;
        }

        /// <summary>
        /// Renders through ImageProvider rather than ResourceLoader, and passes the DPI on as a
        /// double without truncating it. The caller's settings are forwarded unchanged.
        /// </summary>
        static internal System.Windows.Media.Imaging.BitmapSource 
            RenderIconBitmap(String identifier,
            ImageProvider.ImageKind m, double dpi, NorvoZo.ImageProvider.ImageSetting settings)
        {
            // Slashes are turned into dots before the lookup, so "a/b" is requested as "a.b".
            identifier = identifier.Replace('/', '.');

            System.Drawing.Bitmap bmp = ImageProvider.GetBitmap(identifier,
                    m, dpi, settings);

            // A missing image yields null, and callers such as ApplyRibbonIcons assign that null
            // directly to the image property.
            if (bmp == null) return null;

            // The same handle conversion and release sequence is used as in
            // InternalGetImageSource.
            IntPtr handle = bmp.GetHbitmap();
            System.Windows.Media.Imaging.BitmapSource via =
                System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                handle, IntPtr.Zero,
                System.Windows.Int32Rect.Empty,
                System.Windows.Media.Imaging.BitmapSizeOptions.
                FromEmptyOptions());

            bmp.Dispose();
            NativeMethods.DeleteObject(handle);

            return via;
        }

        // The callers name the icon functions above under these names as well.
        static internal System.Windows.Media.Imaging.BitmapSource m_bmpFindNext { get { return _FindNextSmallIconSource16; } }
        static internal System.Windows.Media.Imaging.BitmapSource m_bmpFindPrevious { get { return _FindPreviousSmallIconSource16; } }
        /// <summary>
        /// The zoom-in and zoom-out aliases return the cached plus and minus icons rather than
        /// icons of their own.
        /// </summary>
        static internal System.Windows.Media.Imaging.BitmapSource m_bmpZoomIn { get { return _PlusSmallIconSource16; } }
        static internal System.Windows.Media.Imaging.BitmapSource m_bmpZoomOut { get { return _MinusSmallIconSource16; } }
        /// <summary>
        /// Both aliases return 16-pixel merge icons; bigBitmap returns the merge-block icon, not a
        /// larger rendering.
        /// </summary>
        static internal System.Windows.Media.Imaging.BitmapSource smallBitmap { get { return _InsertMergeFieldSmallIconSource16; } }
        static internal System.Windows.Media.Imaging.BitmapSource bigBitmap { get { return _InsertMergeBlockSmallIconSource16; } }
        /// <summary>
        /// The overload without settings renders with defaults; the one with settings passes them
        /// through to RenderIconBitmap.
        /// </summary>
        static internal System.Windows.Media.Imaging.BitmapSource ProvideImage(string id, ImageProvider.ImageKind m, double dpi) { return RenderIconForKind(id, m, dpi); }
        static internal System.Windows.Media.Imaging.BitmapSource ProvideImage(string id, ImageProvider.ImageKind m, double dpi, ImageProvider.ImageSetting settings) { return RenderIconBitmap(id, m, dpi, settings); }
        static internal System.Windows.Media.Imaging.BitmapSource CreateImage(string id, ImageProvider.ImageKind m, double dpi) { return RenderIconForKind(id, m, dpi); }
        static internal System.Windows.Media.Imaging.BitmapSource GetOrCreateCachedImage(string id, ImageProvider.ImageKind m, double dpi) { return RenderIconForKind(id, m, dpi); }
        static internal System.Windows.Media.Imaging.BitmapSource GetImage(string id, ImageProvider.ImageKind m, double dpi) { return RenderIconForKind(id, m, dpi); }
        static internal System.Windows.Media.Imaging.BitmapSource GetImageKind(string id, ImageProvider.ImageKind m, double dpi) { return RenderIconForKind(id, m, dpi); }
        /// <summary>
        /// Forwards to RenderIconForKind with the same arguments.
        /// </summary>
        static internal System.Windows.Media.Imaging.BitmapSource ᜀ(string id, ImageProvider.ImageKind m, double dpi) { return RenderIconForKind(id, m, dpi); }
        /// <summary>
        /// Forwards to ApplyMenuButtonIcon with the same arguments.
        /// </summary>
        static internal void ᜀ(RibbonMenuButton control, ImageProvider.ImageKind m, double dpi, System.Drawing.Color? foreColor) { ApplyMenuButtonIcon(control, m, dpi, foreColor); }
        static internal void UpdateColorMenuButtonImage(RibbonMenuButton control, ImageProvider.ImageKind m, double dpi, System.Drawing.Color? foreColor) { ApplyMenuButtonIcon(control, m, dpi, foreColor); }
        static internal void ProvideImage(RibbonMenuButton control, ImageProvider.ImageKind m, double dpi, System.Drawing.Color? foreColor) { ApplyMenuButtonIcon(control, m, dpi, foreColor); }
        static internal void ProvideImage(RibbonGalleryItem item, ImageProvider.ImageKind m, double dpi) { ApplyGalleryItemIcon(item, m, dpi); }
        /// <summary>
        /// The list-and-array overload forwards to ApplyRibbonIcons, and the element-array overload
        /// forwards to ApplyLargeRibbonIcons.
        /// </summary>
        static internal void ᜀ(System.Collections.IList collection, Array items, double dpi) { ApplyRibbonIcons(collection, items, dpi); }
        static internal void ᜀ(System.Windows.FrameworkElement[] items, double dpi) { ApplyLargeRibbonIcons(items, dpi); }
        /// <summary>
        /// Refreshes only the cached icons through LoadIcons; the DPI is not stored anywhere else,
        /// and controls already showing icons are not updated.
        /// </summary>
        static internal void SetDPI(double dpi) { LoadIcons(dpi); }
        static internal void UpdateImageResources(double dpi) { LoadIcons(dpi); }
        /// <summary>
        /// The overloads below dispatch by argument shape: a collection plus an exclusion array
        /// goes to ApplyRibbonIcons, and a FrameworkElement array goes to ApplyLargeRibbonIcons.
        /// </summary>
        static internal void UpdateImageResources(System.Collections.IList collection, Array items, double dpi) { ApplyRibbonIcons(collection, items, dpi); }
        static internal void UpdateImageResources(System.Windows.FrameworkElement[] items, double dpi) { ApplyLargeRibbonIcons(items, dpi); }
        static internal void ProvideImages(System.Collections.IList collection, Array items, double dpi) { ApplyRibbonIcons(collection, items, dpi); }
        static internal void ProvideImages(System.Windows.FrameworkElement[] items, double dpi) { ApplyLargeRibbonIcons(items, dpi); }
        /// <summary>
        /// Same dispatch by argument shape as UpdateImageResources.
        /// </summary>
        static internal void DP_Convert(System.Collections.IList collection, Array items, double dpi) { ApplyRibbonIcons(collection, items, dpi); }
        static internal void DP_Convert(System.Windows.FrameworkElement[] items, double dpi) { ApplyLargeRibbonIcons(items, dpi); }
        static internal void UpdateImages(System.Collections.IList collection, Array items, double dpi) { ApplyRibbonIcons(collection, items, dpi); }
        static internal void UpdateImages(System.Windows.FrameworkElement[] items, double dpi) { ApplyLargeRibbonIcons(items, dpi); }
        /// <summary>
        /// Despite its name, this renders fresh images at the given DPI rather than resizing
        /// existing ones.
        /// </summary>
        static internal void ResizeRibbonTabImages(System.Collections.IList collection, Array items, double dpi) { ApplyRibbonIcons(collection, items, dpi); }
        static internal void ResizeRibbonTabImages(System.Windows.FrameworkElement[] items, double dpi) { ApplyLargeRibbonIcons(items, dpi); }
        /// <summary>
        /// Forwards to ApplyLargeRibbonIcons only, so only large images are set.
        /// </summary>
        static internal void SetFrameworkElementImageSource(System.Windows.FrameworkElement[] items, double dpi) { ApplyLargeRibbonIcons(items, dpi); }
        static internal void SetItemSmallImageSource(System.Collections.IList collection, Array items, double dpi) { ApplyRibbonIcons(collection, items, dpi); }
        /// <summary>
        /// Forwards to ApplyRibbonIcons, the recursive small-image pass.
        /// </summary>
        static internal void SmallImgResizing(System.Collections.IList collection, Array items, double dpi) { ApplyRibbonIcons(collection, items, dpi); }
        static internal void SetButtonImages(System.Collections.IList collection, Array items, double dpi) { ApplyRibbonIcons(collection, items, dpi); }
        static internal void ResizeImages(System.Collections.IList collection, Array items, double dpi) { ApplyRibbonIcons(collection, items, dpi); }

        /// <summary>
        /// Specifies the shapes that can be used
        /// </summary>
		public enum ShapeItem
        {
            /// <summary>
            /// Values are numbered from 0 in declaration order, so inserting a member shifts the
            /// number of every member that follows it.
            /// </summary>
            TXITEM_SHAPE_Line,
            TXITEM_SHAPE_BentConnector3,
            TXITEM_SHAPE_CurvedConnector3,
            TXITEM_SHAPE_Rectangle,
            TXITEM_SHAPE_RoundRectangle,
            TXITEM_SHAPE_Snip1Rectangle,
            TXITEM_SHAPE_Snip2SameRectangle,
            TXITEM_SHAPE_Snip2DiagonalRectangle,
            TXITEM_SHAPE_SnipRoundRectangle,
            TXITEM_SHAPE_Round1Rectangle,
            TXITEM_SHAPE_Round2SameRectangle,
            TXITEM_SHAPE_Round2DiagonalRectangle,
            TXITEM_SHAPE_Ellipse,
            TXITEM_SHAPE_Triangle,
            TXITEM_SHAPE_RightTriangle,
            TXITEM_SHAPE_Parallelogram,
            TXITEM_SHAPE_NonIsoscelesTrapezoid,
            TXITEM_SHAPE_Diamond,
            TXITEM_SHAPE_Pentagon,
            TXITEM_SHAPE_Hexagon,
            TXITEM_SHAPE_Heptagon,
            TXITEM_SHAPE_Octagon,
            TXITEM_SHAPE_Decagon,
            TXITEM_SHAPE_Dodecagon,
            TXITEM_SHAPE_Pie,
            TXITEM_SHAPE_Chord,
            TXITEM_SHAPE_Teardrop,
            TXITEM_SHAPE_Frame,
            TXITEM_SHAPE_HalfFrame,
            TXITEM_SHAPE_Corner,
            TXITEM_SHAPE_DiagonalStripe,
            TXITEM_SHAPE_Plus,
            TXITEM_SHAPE_Plaque,
            TXITEM_SHAPE_Can,
            TXITEM_SHAPE_Cube,
            TXITEM_SHAPE_Bevel,
            TXITEM_SHAPE_Donut,
            TXITEM_SHAPE_NoSmoking,
            TXITEM_SHAPE_BlockArc,
            TXITEM_SHAPE_FoldedCorner,
            TXITEM_SHAPE_SmileyFace,
            TXITEM_SHAPE_Heart,
            TXITEM_SHAPE_LightningBolt,
            TXITEM_SHAPE_Sun,
            TXITEM_SHAPE_Moon,
            TXITEM_SHAPE_Cloud,
            TXITEM_SHAPE_Arc,
            TXITEM_SHAPE_BracketPair,
            TXITEM_SHAPE_BracePair,
            TXITEM_SHAPE_LeftBracket,
            TXITEM_SHAPE_RightBracket,
            TXITEM_SHAPE_LeftBrace,
            TXITEM_SHAPE_RightBrace,
            TXITEM_SHAPE_RightArrow,
            TXITEM_SHAPE_LeftArrow,
            TXITEM_SHAPE_UpArrow,
            TXITEM_SHAPE_DownArrow,
            TXITEM_SHAPE_LeftRightArrow,
            TXITEM_SHAPE_UpDownArrow,
            TXITEM_SHAPE_QuadArrow,
            TXITEM_SHAPE_LeftRightUpArrow,
            TXITEM_SHAPE_BentArrow,
            TXITEM_SHAPE_UTurnArrow,
            TXITEM_SHAPE_LeftUpArrow,
            TXITEM_SHAPE_BentUpArrow,
            TXITEM_SHAPE_CurvedRightArrow,
            TXITEM_SHAPE_CurvedLeftArrow,
            TXITEM_SHAPE_CurvedUpArrow,
            TXITEM_SHAPE_CurvedDownArrow,
            TXITEM_SHAPE_StripedRightArrow,
            TXITEM_SHAPE_NotchedRightArrow,
            TXITEM_SHAPE_HomePlate,
            TXITEM_SHAPE_Chevron,
            TXITEM_SHAPE_RightArrowCallout,
            TXITEM_SHAPE_DownArrowCallout,
            TXITEM_SHAPE_LeftArrowCallout,
            TXITEM_SHAPE_UpArrowCallout,
            TXITEM_SHAPE_LeftRightArrowCallout,
            TXITEM_SHAPE_QuadArrowCallout,
            TXITEM_SHAPE_CircularArrow,
            TXITEM_SHAPE_MathPlus,
            TXITEM_SHAPE_MathMinus,
            TXITEM_SHAPE_MathMultiply,
            TXITEM_SHAPE_MathDivide,
            TXITEM_SHAPE_MathEqual,
            TXITEM_SHAPE_MathNotEqual,
            TXITEM_SHAPE_FlowChartProcess,
            TXITEM_SHAPE_FlowChartAlternateProcess,
            TXITEM_SHAPE_FlowChartDecision,
            TXITEM_SHAPE_FlowChartInputOutput,
            TXITEM_SHAPE_FlowChartPredefinedProcess,
            TXITEM_SHAPE_FlowChartInternalStorage,
            TXITEM_SHAPE_FlowChartDocument,
            TXITEM_SHAPE_FlowChartMultidocument,
            TXITEM_SHAPE_FlowChartTerminator,
            TXITEM_SHAPE_FlowChartPreparation,
            TXITEM_SHAPE_FlowChartManualInput,
            TXITEM_SHAPE_FlowChartManualOperation,
            TXITEM_SHAPE_FlowChartConnector,
            TXITEM_SHAPE_FlowChartOffpageConnector,
            TXITEM_SHAPE_FlowChartPunchedCard,
            TXITEM_SHAPE_FlowChartPunchedTape,
            TXITEM_SHAPE_FlowChartSummingJunction,
            TXITEM_SHAPE_FlowChartOr,
            TXITEM_SHAPE_FlowChartCollate,
            TXITEM_SHAPE_FlowChartSort,
            TXITEM_SHAPE_FlowChartExtract,
            TXITEM_SHAPE_FlowChartMerge,
            TXITEM_SHAPE_FlowChartOnlineStorage,
            TXITEM_SHAPE_FlowChartDelay,
            TXITEM_SHAPE_FlowChartMagneticTape,
            TXITEM_SHAPE_FlowChartMagneticDisk,
            TXITEM_SHAPE_FlowChartMagneticDrum,
            TXITEM_SHAPE_FlowChartDisplay,
            TXITEM_SHAPE_IrregularSeal1,
            TXITEM_SHAPE_IrregularSeal2,
            TXITEM_SHAPE_Star4,
            TXITEM_SHAPE_Star5,
            TXITEM_SHAPE_Star6,
            TXITEM_SHAPE_Star7,
            TXITEM_SHAPE_Star8,
            TXITEM_SHAPE_Star10,
            TXITEM_SHAPE_Star12,
            TXITEM_SHAPE_Star16,
            TXITEM_SHAPE_Star24,
            TXITEM_SHAPE_Star32,
            TXITEM_SHAPE_Ribbon2,
            TXITEM_SHAPE_Ribbon,
            TXITEM_SHAPE_EllipseRibbon2,
            TXITEM_SHAPE_EllipseRibbon,
            TXITEM_SHAPE_VerticalScroll,
            TXITEM_SHAPE_HorizontalScroll,
            TXITEM_SHAPE_Wave,
            TXITEM_SHAPE_DoubleWave,
            TXITEM_SHAPE_WedgeRectangleCallout,
            TXITEM_SHAPE_WedgeRoundRectangleCallout,
            TXITEM_SHAPE_WedgeEllipseCallout,
            TXITEM_SHAPE_CloudCallout,
            TXITEM_SHAPE_BorderCallout1,
            TXITEM_SHAPE_BorderCallout2,
            TXITEM_SHAPE_BorderCallout3,
            TXITEM_SHAPE_AccentCallout1,
            TXITEM_SHAPE_AccentCallout2,
            TXITEM_SHAPE_AccentCallout3,
            TXITEM_SHAPE_Callout1,
            TXITEM_SHAPE_Callout2,
            TXITEM_SHAPE_Callout3,
            TXITEM_SHAPE_AccentBorderCallout1,
            TXITEM_SHAPE_AccentBorderCallout2,
            TXITEM_SHAPE_AccentBorderCallout3,
        }

        /// <summary>
        /// Specifies the file commands
        /// </summary>
        public enum FileMenuItem
        {
            /// <summary>
            /// Numbered from 0 in declaration order, like ShapeItem, so any code that stores these
            /// values as numbers depends on the member order staying the same.
            /// </summary>
            TXITEM_New,
            TXITEM_Open,
            TXITEM_Save,
            TXITEM_SaveAs,
            TXITEM_Print,
            TXITEM_PrintQuick,
            TXITEM_PrintPreview,
            TXITEM_Options,
            TXITEM_UserAdministration,
            TXITEM_GrantUserAccess,
            TXITEM_About,
            TXITEM_Exit,
            TXITEM_DocumentSettings,
            TXITEM_SignIn,
            TXITEM_CurrentUser,
            TXITEM_AccountSettings,
            TXITEM_SignOut,
        }

        /// <summary>
        /// Specifies the barcode types
        /// </summary>
        public enum BarcodeItem
        {
            /// <summary>
            /// Numbering follows declaration order here as well; new barcode types added at the end
            /// keep the existing values unchanged.
            /// </summary>
            TXITEM_BARCODE_QRCode,
            TXITEM_BARCODE_Code128,
            TXITEM_BARCODE_EAN13,
            TXITEM_BARCODE_UPCA,
            TXITEM_BARCODE_EAN8,
            TXITEM_BARCODE_Interleaved2of5,
            TXITEM_BARCODE_Postnet,
            TXITEM_BARCODE_Code39,
            TXITEM_BARCODE_AztecCode,
            TXITEM_BARCODE_IntelligentMail,
            TXITEM_BARCODE_Datamatrix,
            TXITEM_BARCODE_PDF417,
            TXITEM_BARCODE_MicroPDF,
            TXITEM_BARCODE_Codabar,
            TXITEM_BARCODE_FourState,
            TXITEM_BARCODE_Code11,
            TXITEM_BARCODE_Code93,
            TXITEM_BARCODE_PLANET,
            TXITEM_BARCODE_RoyalMail,
            TXITEM_BARCODE_Maxicode,
        }

        /// <summary>
        /// Specifies general commands
        /// </summary>
        public enum GeneralItem
        {
            TXITEM_Checkmark,
            TXITEM_Checked,
            TXITEM_Unchecked,
            TXITEM_Launcher,
            /// <summary>
            /// LoadIcons turns TXITEM_Close, TXITEM_Pinned, TXITEM_Unpinned, TXITEM_Plus and
            /// TXITEM_Minus into identifiers through ToString, so those member names must match the
            /// resource names.
            /// </summary>
            TXITEM_Close,
            TXITEM_Pinned,
            TXITEM_Unpinned,
            TXITEM_Plus,
            TXITEM_Minus,
            TXITEM_Undo,
            TXITEM_Redo,
            TXITEM_NavigateToFirst,
            TXITEM_NavigateToPrevious,
            TXITEM_NavigateToNext,
            TXITEM_NavigateToLast,
            TXITEM_AdvancedSettings,
            TXITEM_Add,
            TXITEM_Remove,
        }
    }
}
