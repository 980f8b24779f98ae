namespace NorvoZo.Web.Server.Process.Ribbon {
    /// <summary>
    /// Specifies the type of a ListBoxEvent.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum ListBoxEventType {
        /// <summary>
        /// The check-state of a list item has been changed.
        /// </summary>
        ItemCheckChanged = 1,
        /// <summary>
        /// A list item has been clicked.
        /// </summary>
        ItemClicked = 2,
        /// <summary>
        /// The text of a list item has been changed.
        /// </summary>
        ItemTextChanged = 3,
        /// <summary>
        /// The focus for the list box is now on the list box itself.
        /// </summary>
        Focused = 4
    }

    /// <summary>
    /// Starts at 1, so 0 is undefined. These are not flags: Items | SelectedIndex would be 3, which
    /// is no member.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum ListBoxStateType {
        Items = 1,
        SelectedIndex = 2
    }

    /// <summary>
    /// IsChecked is 1 here, as in RibbonCheckBoxStateType and RibbonMenuItemStateType. Text and
    /// Editable exist only in this enumeration.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum ListItemStateType {
        IsChecked = 1,
        Text = 2,
        Editable = 3
    }

    /// <summary>
    /// The only member sits at 1, so 0 is undefined and a second event type would take 2.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum ParagraphStructureLevelEntryEventType {
        /// <summary>
        /// The active structure level for the control was changed.
        /// </summary>
        StructureLevelChanged = 1
    }

    /// <summary>
    /// Same shape as the event type above, with one member, Level, at 1.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum ParagraphStructureLevelEntryStateType {
        Level = 1
    }


    /// <summary>
    /// Specifies for RibbonTabs/Controls whether the resources are included in the internal
    /// proprietary XML format or whether they have to be loaded with the RibbonTabTransferBehavior.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum ResourceOrigin {
        /// <summary>
        /// Undefined, might be locally or remote resources.
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// The resource is an included element.
        /// </summary>
        Local = 1,
        /// <summary>
        /// The resource has to be loaded separately.
        /// </summary>
        TX = 2
    }

    /// <summary>
    /// Specifies the type of a RibbonButtonEvent.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum RibbonButtonEventType {
        /// <summary>
        /// Indicates that the RibbonButton has been clicked.
        /// </summary>
        Click = 1
    }

    /// <summary>
    /// Specifies the size of a RibbonButton.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum RibbonButtonSize {
        /// <summary>
        /// The RibbonButton will be shown in its small version. If placed in a small control group, the smaller one will be taken.
        /// </summary>
        Small = 1,
        /// <summary>
        /// The RibbonButton will be shown in its large version. If placed in a small control group the button text will be hidden.
        /// </summary>
        Large = 2
    }

    /// <summary>
    /// Values run from 1 to 4 without gaps, and 0 is undefined. Toggled shares the number 1 with
    /// IsChecked and Enabled in the other state enumerations.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum RibbonButtonStateType {
        Toggled = 1,
        ImageDataURL = 2,
        ButtonText = 3,
        ImageInfo = 4
    }

    /// <summary>
    /// Specifies the type of a RibbonCheckBoxState.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum RibbonCheckBoxStateType {
        /// <summary>
        /// The only member; 0 is undefined.
        /// </summary>
        IsChecked = 1
    }

    /// <summary>
    /// Specifies the type of a RibbonControlState.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum RibbonControlStateType {
        /// <summary>
        /// Enabled (1) and Visible (2) carry the same numbers as in OverlayControlStateType.
        /// </summary>
        Enabled = 1,
        Visible = 2
    }

    /// <summary>
    /// Specifies the type of a RibbonControl.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum RibbonControlType {
        /// <summary>
        /// The control is a button.
        /// </summary>
        Button = 1,
        /// <summary>
        /// Control types keep explicit, contiguous values from Button (1) to
        /// ParagraphStructureLevelEntry (18). DialogLauncher fills 2 between Button and Menu. Since
        /// 0 is not defined, an unset RibbonControlType matches no control type.
        /// </summary>
        DialogLauncher = 2,
        /// <summary>
        /// The control is a menu.
        /// </summary>
        Menu = 3,
        /// <summary>
        /// The control is a menu item that is a children of a <see cref="NorvoZo.Web.Server.Process.Ribbon.RibbonMenu" />.
        /// </summary>
        MenuItem = 4,
        RibbonTab = 5,
        StackedButtonWrapper = 6,
        LayoutTable = 7,
        RibbonGroup = 8,
        SmallControlGroup = 9,
        Image = 10,
        Label = 11,
        TextBox = 12,
        /// <summary>
        /// The controls is a ListBox.
        /// </summary>
        RibbonStringListBox = 13,
        StringListItem = 14,
        ComboBox = 15,
        CheckBox = 16,
        ListView = 17,
        ParagraphStructureLevelEntry = 18
    }

    /// <summary>
    /// Specifies the type of a RibbonMenuEvent.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum RibbonMenuEventType {
        /// <summary>
        /// One of the RibbonMenu's menu items has been selected.
        /// </summary>
        ItemSelect = 1,
        /// <summary>
        /// The RibbonMenu is about to be opened.
        /// </summary>
        Opening = 2
    }

    /// <summary>
    /// Specifies the border of a <see cref="NorvoZo.Web.Server.Process.Ribbon.RibbonMenuItem" />.
    /// </summary>
    [System.Flags, System.Reflection.Obfuscation(Exclude = true)]
    internal enum RibbonMenuItemBorder {
        /// <summary>
        /// Specifies to place the border on the top of the control.
        /// </summary>
        Top = 1,
        /// <summary>
        /// Specifies to place the border on the bottom of the control.
        /// </summary>
        Bottom = 2
    }

    /// <summary>
    /// Specifies the size of a RibbonMenuItem of the Type RibbonMenuItemType.ColorPicker.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum RibbonMenuItemSize {
        /// <summary>
        /// The size is calculated automatically.
        /// </summary>
        Auto = 0,
        /// <summary>
        /// The ColorPicker shall be smaller.
        /// </summary>
        Small = 1,
        /// <summary>
        /// The ColorPicker shall be larger.
        /// </summary>
        Large = 2
    }

    /// <summary>
    /// IsChecked (1) agrees with RibbonCheckBoxStateType.IsChecked. Value 2 means SmallImageDataURL
    /// here but ImageDataURL in RibbonButtonStateType, so a state number is only meaningful
    /// together with its enumeration.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum RibbonMenuItemStateType {
        IsChecked = 1,
        SmallImageDataURL = 2
    }

    /// <summary>
    /// Specifies the type of a RibbonMenuItem.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum RibbonMenuItemType {
        /// <summary>
        /// The menu item is either a menu item with image or without image.
        /// </summary>
        Default = 0,
        /// <summary>
        /// The menu item is a category item for a symbol list.
        /// </summary>
        Category = 1,
        /// <summary>
        /// The menu item contains a symbol list.
        /// </summary>
        Symbol = 2,
        /// <summary>
        /// The menu item contains a color picker.
        /// </summary>
        ColorPicker = 3,
        /// <summary>
        /// The menu item is a table wizard.
        /// </summary>
        TableWizard = 4,
        /// <summary>
        /// The menu item can be checked.
        /// </summary>
        CheckMark = 5,
        /// <summary>
        /// The menu item contains a file upload button.
        /// </summary>
        ImageUploader = 6,
        /// <summary>
        /// The list types continue after ImageUploader (6) as 7 and 8. Default (0) remains the
        /// value of an unset item type.
        /// </summary>
        ListType_Bullet = 7,
        ListType_Number = 8
    }

    /// <summary>
    /// Specifies for a <see cref="NorvoZo.Web.Server.Process.Ribbon.RibbonMenu" />, if the size of the menu is already predefined by the user or to be calculated
    /// by the client when it is opened.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum RibbonMenuSizeCalculation {
        /// <summary>
        /// The size of the menu shall be calculated by the client automatically for every item.
        /// </summary>
        Calculated = 0,
        /// <summary>
        /// The size of the menu is predefined and will not be automatically calculated.
        /// </summary>
        Auto = 1
    }


    /// <summary>
    /// Indicates a special type for the RibbonTabs.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum RibbonTabType {
        /// <summary>
        /// A special tab with default permission controls.
        /// </summary>
        RibbonPermissionsTab = 1
    }
}
