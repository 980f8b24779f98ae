namespace NorvoZo.Web.Server.Process {
    /// <summary>
    /// Defines Chart Templates
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum ChartTemplateType {
        /// <summary>
        /// Only the first member has an explicit value, and each following one is the previous plus
        /// one. So StackedColumn is 2, Pie 11, Doughnut 13, Scatter 26 and FilledRadar 37.
        /// Inserting or reordering a member renumbers every member after it, and a value stored
        /// earlier would then name a different template.
        /// </summary>
        ClusteredColumn = 1,
        StackedColumn,
        StackedColumn100Percent,
        ClusteredColumn3D,
        StackedColumn3D,
        StackedColumn100Percent3D,
        Column3D,
        Line,
        LineWithMarkers,
        Line3D,
        Pie,
        Pie3D,
        Doughnut,
        ClusteredBar,
        StackedBar,
        StackedBar100Percent,
        ClusteredBar3D,
        StackedBar3D,
        StackedBar100Percent3D,
        Area,
        StackedArea,
        StackedArea100Percent,
        Area3D,
        StackedArea3D,
        StackedArea100Percent3D,
        Scatter,
        ScatterWithSmoothLinesAndMarkers,
        ScatterWithSmoothLines,
        ScatterWithStraightLinesAndMarkers,
        ScatterWithStraightLines,
        Bubble,
        Bubble3D,
        HighLowClose,
        OpenHighLowClose,
        Radar,
        RadarWithMarkers,
        FilledRadar
    }

    /// <summary>
    /// Specifies the command type of a ComboBox command.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum ComboBoxCommand {
        /// <summary>
        /// Add a single item with the specified text to the combo box.
        /// </summary>
        AddItem = 1,
        /// <summary>
        /// Add multiple items with the specified texts to the combo box.
        /// </summary>
        AddItems = 2,
        /// <summary>
        /// Clear all the items in the combo box.
        /// </summary>
        Clear = 3
    }

    /// <summary>
    /// Starts at 1, so 0 is undefined. The same names have other numbers in
    /// OverlayControlStateType, where Items is 5 and SelectedItem is 10.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum ComboBoxStateType {
        SelectedItem = 1,
        Items = 2
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    internal interface IDialogStateReceiver {
        /// <summary>
        /// Raised through the standard EventHandler signature. With no subscribers a field-like
        /// event is null, so an implementer has to check it before raising it.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        event System.EventHandler<App.Overlays.DialogRequest> ClientDialogStateReceived;
    }

    /// <summary>
    /// Specifies the type of an InputControlEvent.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum InputControlEventType {
        /// <summary>
        /// The value of the control changed.
        /// </summary>
        Change = 1
    }

    /// <summary>
    /// The supported image types
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum KnownImageFormat {
        /// <summary>
        /// Portable Network Graphic
        /// </summary>
        Png = 0,
        /// <summary>
        /// Jpeg
        /// </summary>
        Jpeg = 1,
        /// <summary>
        /// Vector Image
        /// </summary>
        Svg = 2,
        /// <summary>
        /// Icon
        /// </summary>
        Icon = 3,
        /// <summary>
        /// Bitmap
        /// </summary>
        Bmp = 4,
        /// <summary>
        /// GIF
        /// </summary>
        Gif = 5,
        /// <summary>
        /// Enhanced Metfile (Win32)
        /// </summary>
        Emf = 6
    }

    /// <summary>
    /// Specifies the desired action of an OverlayControlCommand.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum OverlayControlMessage {
        /// <summary>
        /// Create an OverlayControl on the client and append it to the body element.
        /// </summary>
        Create = 0,
        /// <summary>
        /// Dispose an OverlayControl on the specified viewer.
        /// </summary>
        Remove = 1,
        /// <summary>
        /// Set a focus.
        /// </summary>
        Focus = 2,
        /// <summary>
        /// Remove the focus from an OverlayControl.
        /// </summary>
        Blur = 3,
        /// <summary>
        /// Get the state of an OverlayControl.
        /// </summary>
        State = 4,
        /// <summary>
        /// Trigger an OverlayControl event.
        /// </summary>
        Event = 5
    }

    /// <summary>
    /// Values run from 1 to 12 without gaps, and 0 is undefined. Enabled (1) and Visible (2) match
    /// RibbonControlStateType.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum OverlayControlStateType {
        Enabled = 1,
        Visible = 2,
        Location = 3,
        Size = 4,
        Items = 5,
        FontName = 6,
        FontSize = 7,
        Italic = 8,
        Bold = 9,
        SelectedItem = 10,
        Text = 11,
        Value = 12
    }

    /// <summary>
    /// Specifies the type of an OverlayControl.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum OverlayControlType {
        /// <summary>
        /// The control is a ComboBox.
        /// </summary>
        ComboBox = 0,
        /// <summary>
        /// The control is a DatePicker.
        /// </summary>
        DatePicker = 1
    }
    /// <summary>
    /// These values are negative, so when kept in the same integer as a positive zoom factor they
    /// never coincide with one. No member is 0.
    /// </summary>
    internal enum SpecialZoomFactor {
        PageWidth = -1,
        WholePage = -2,
        TextWidth = -3
    }
}
