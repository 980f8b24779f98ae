/*
 * Builds a WPF ribbon tab of table editing controls in code and links them to an ObteZo editor
 * that is handed in through ConnectedObteZo. The constructor creates and names every control, then
 * sets text from resources and hooks Loaded, where the display DPI is measured and images are
 * rescaled. Setting ConnectedObteZo detaches the old editor and attaches the new one, which
 * subscribes to its events, binds checked states and colour galleries to its InputFormat, and
 * listens for tab selection on the parent Ribbon. Click handlers find out which item was clicked
 * from its Name, act on the table at the input position, and the Update methods then recompute
 * which items are enabled and checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Controls.Ribbon;
using System.Resources;
using System.ComponentModel;
using System.Windows.Interop;

namespace NorvoZo.WPF
{
	/// <summary>
	/// Ribbon tab providing the table layout commands.
	/// </summary>
	public class RibbonTableLayoutTab : RibbonTab
	{
        /// <summary>
        /// This enum encapsulates the names assigned to the controls of this tab.
        /// </summary>
        public enum RibbonItem
        {
            /// <summary>
            /// Members are spelled exactly like the Name strings given to the top-level controls in
            /// InitializeComponent, because InsertRowsAndColumns_Click turns a clicked control's
            /// Name back into this enum with Enum.Parse, which throws ArgumentException for a name
            /// that is not a member.
            /// </summary>
            TXITEM_TableLayoutGroup,
            TXITEM_SelectTable,
            TXITEM_TableGridLines,
            TXITEM_TableProperties,
            TXITEM_RowsAndColumnsGroup,
            TXITEM_DeleteTable,
            TXITEM_InsertTableRowAbove,
            TXITEM_InsertTableRowBelow,
            TXITEM_InsertTableColLeft,
            TXITEM_InsertTableColRight,
            TXITEM_MergeGroup,
            TXITEM_MergeTableCells,
            TXITEM_SplitTableCells,
            TXITEM_SplitTable,
            TXITEM_BordersAndBackgroundGroup,
            TXITEM_TableFrameLines,
            TXITEM_TableLineColor,
            TXITEM_TableBackColor,
            TXITEM_TableLineWidth,
            TXITEM_TableAlignmentGroup,
            TXITEM_CellAlignTopLeft,
            TXITEM_CellAlignMiddleLeft,
            TXITEM_CellAlignBottomLeft,
            TXITEM_CellAlignTopCentered,
            TXITEM_CellAlignMiddleCentered,
            TXITEM_CellAlignBottomCentered,
            TXITEM_CellAlignTopRight,
            TXITEM_CellAlignMiddleRight,
            TXITEM_CellAlignBottomRight,
            TXITEM_CellAlignTopJustified,
            TXITEM_CellAlignMiddleJustified,
            TXITEM_CellAlignBottomJustified
        }

        /// <summary>
        /// Names of the items inside drop-down menus. SelectTable_Click, DeleteTable_Click and
        /// MoreColors_Click parse the clicked item's Name into this enum, so every item they handle
        /// needs a matching member here.
        /// </summary>
        public enum RibbonDropDownItem
        {
            TXITEM_SelectTableCell,
            TXITEM_SelectTableCol,
            TXITEM_SelectTableRow,
            TXITEM_SelectTableAll,
            TXITEM_DeleteTableCell,
            TXITEM_DeleteTableCol,
            TXITEM_DeleteTableRow,
            TXITEM_DeleteTableAll,
            TXITEM_SplitTableAbove,
            TXITEM_SplitTableBelow,
            TXITEM_TableLeftFrameLine,
            TXITEM_TableTopFrameLine,
            TXITEM_TableRightFrameLine,
            TXITEM_TableBottomFrameLine,
            TXITEM_TableBoxFrame,
            TXITEM_TableAllFrameLines,
            TXITEM_TableInnerHorizontalFrameLines,
            TXITEM_TableInnerVerticalFrameLines,
            TXITEM_TableLineColor_Automatic,
            TXITEM_TableLineColor_MoreColors,
            TXITEM_TableBackColor_Transparent,
            TXITEM_TableBackColor_MoreColors,
        }

        // Enum for those items with no small images.
        [System.Reflection.Obfuscation(Exclude = true)]
        private enum NoSmallImageItems
        {
            /// <summary>
            /// The nine line width entries, matching the Names of the LineWidth items. ScaleImages
            /// passes the full value list of this enum together with the tab's items.
            /// </summary>
            TXITEM_TableLineWidth_25,
            TXITEM_TableLineWidth_50,
            TXITEM_TableLineWidth_75,
            TXITEM_TableLineWidth_100,
            TXITEM_TableLineWidth_150,
            TXITEM_TableLineWidth_225,
            TXITEM_TableLineWidth_300,
            TXITEM_TableLineWidth_450,
            TXITEM_TableLineWidth_600
        }

        /// <summary>
        /// Every control field is assigned in InitializeComponent, which the constructor calls
        /// before anything else. The fields are internal, so other code in the same assembly can
        /// reach them.
        /// </summary>
        internal RibbonGroup TableLayoutGroup;
        internal RibbonMenuButton SelectTableMenuButton;
        internal RibbonMenuItem SelectTableCellItem;
        internal RibbonMenuItem SelectTableColItem;
        internal RibbonMenuItem SelectTableRowItem;
        internal RibbonMenuItem SelectTableAllItem;
        internal RibbonToggleButton GridLinesToggle;
        internal RibbonButton TablePropertiesButton;
        internal RibbonGroup RowsAndColumnsGroup;
        internal RibbonMenuButton DeleteTableMenuButton;
        internal RibbonMenuItem DeleteTableCellItem;
        internal RibbonMenuItem DeleteTableColItem;
        internal RibbonMenuItem DeleteTableRowItem;
        internal RibbonMenuItem DeleteTableAllItem;
        internal RibbonButton InsertTableRowAboveButton;
        internal RibbonButton InsertTableRowBelowButton;
        internal RibbonButton InsertTableColLeftButton;
        internal RibbonButton InsertTableColRightButton;
        internal RibbonGroup MergeGroup;
        internal RibbonButton MergeTableCellsButton;
        internal RibbonButton SplitTableCellsButton;
        internal RibbonMenuButton SplitTableMenuButton;
        internal RibbonMenuItem SplitTableAboveItem;
        internal RibbonMenuItem SplitTableBelowItem;
        internal RibbonGroup BordersAndBackgroundGroup;
        internal RibbonMenuButton TableFrameLinesMenuButton;
        /// <summary>
        /// The frame line items have no Click handler. Their IsChecked is bound to InputFormat in
        /// AttachObteZo and cleared in DetachObteZo.
        /// </summary>
        internal RibbonMenuItem LeftFrameLineItem;
        internal RibbonMenuItem TopFrameLineItem;
        internal RibbonMenuItem RightFrameLineItem;
        internal RibbonMenuItem BottomFrameLineItem;
        internal RibbonSeparator FirstFrameSeparator;
        internal RibbonMenuItem BoxFrameItem;
        internal RibbonMenuItem AllFrameLinesItem;
        internal RibbonSeparator SecondFrameSeparator;
        internal RibbonMenuItem InnerHorizontalFrameLinesItem;
        internal RibbonMenuItem InnerVerticalFrameLinesItem;
        internal RibbonMenuButton LineColorMenuButton;
        internal RibbonMenuItem LineColorAutomaticItem;
        /// <summary>
        /// SelectedItem of each gallery is bound TwoWay to a colour path of the connected editor by
        /// BindGallerySelectedItem.
        /// </summary>
        internal RibbonGallery LineColorGallery;
        internal RibbonMenuItem LineColorMoreItem;
        internal RibbonMenuButton BackColorMenuButton;
        internal RibbonMenuItem BackColorTransparentItem;
        internal RibbonGallery BackColorGallery;
        internal RibbonMenuItem BackColorMoreItem;
        internal RibbonMenuButton LineWidthMenuButton;
        /// <summary>
        /// InitializeComponent gives these items no Tag. TableLineWidth_Click and
        /// UpdateLineWidthCheckState read Tag as an integer string and skip any item whose Tag does
        /// not parse.
        /// </summary>
        internal RibbonMenuItem LineWidth25Item;
        internal RibbonMenuItem LineWidth50Item;
        internal RibbonMenuItem LineWidth75Item;
        internal RibbonMenuItem LineWidth100Item;
        internal RibbonMenuItem LineWidth150Item;
        internal RibbonMenuItem LineWidth225Item;
        internal RibbonMenuItem LineWidth300Item;
        internal RibbonMenuItem LineWidth450Item;
        internal RibbonMenuItem LineWidth600Item;
        internal RibbonGroup TableAlignmentGroup;
        /// <summary>
        /// Each of the twelve toggles has its own click handler. UpdateCellAlignmentState sets all
        /// of them from the input format.
        /// </summary>
        internal RibbonToggleButton TopLeftAlignButton;
        internal RibbonToggleButton MiddleLeftAlignButton;
        internal RibbonToggleButton BottomLeftAlignButton;
        internal RibbonToggleButton TopCenterAlignButton;
        internal RibbonToggleButton MiddleCenterAlignButton;
        internal RibbonToggleButton BottomCenterAlignButton;
        internal RibbonToggleButton TopRightAlignButton;
        internal RibbonToggleButton MiddleRightAlignButton;
        internal RibbonToggleButton BottomRightAlignButton;
        internal RibbonToggleButton TopJustifiedAlignButton;
        internal RibbonToggleButton MiddleJustifiedAlignButton;
        internal RibbonToggleButton BottomJustifiedAlignButton;

        /// <summary>
        /// Starts at 96 by 96 so that colour images drawn before Loaded use the neutral resolution.
        /// Only X is passed on, to ScaleImages and to the colour image calls.
        /// </summary>
        private Point deviceIndependentDPI = new Point(96, 96);
        /// <summary>
        /// Reads the resources bundled with the ObteZoCore type. GetString returns null for a key
        /// that is absent.
        /// </summary>
        private System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager(typeof(ObteZoCore));

        /// <summary>
        /// One descriptor for Selector.SelectedItem on Ribbon. It is used to add and remove the
        /// selection listener per Ribbon instance, because Ribbon offers no plain event for this
        /// here.
        /// </summary>
        private DependencyPropertyDescriptor selectedRibbonItemDPD = DependencyPropertyDescriptor.FromProperty(Selector.SelectedItemProperty, typeof(Ribbon));

		/// <summary>
        /// The parameterless constructor performing the RibbonTab init tasks.
		/// </summary>
        public RibbonTableLayoutTab() 
        {
			// Must run first, because the helper calls below use fields such as
			// LineWidthMenuButton, which would still be null before it.
			InitializeComponent();

            // The key tip and header text come from the resource manager of ObteZoCore. A
            // missing key gives null.
            KeyTip = resourceManager.GetString("KEYTIP_TableLayoutTab");
            this.Header = resourceManager.GetString("HEADER_RibbonTableLayoutTab");

            // Gets the whole tab only after every group and item exists, so each control is
            // reachable through the tab's Items.
            RibbonTabHelper.SetRibbonGroupsItemsText(this);
            RibbonTabHelper.SetLineWidthDropDown_ItemsDesign(this.LineWidthMenuButton);

            // Scaling waits for Loaded because no PresentationSource exists before then. Loaded
            // can fire again when the tab is reloaded, and each time the images are rescaled with
            // the DPI measured then.
            Loaded += new RoutedEventHandler(this.RibbonTableLayoutTab_Loaded);
        }

        /// <summary>
        /// Creates the groups and items of this tab. Each control gets the name that the ribbon helpers
        /// and the click handlers use to identify it.
        /// </summary>
        private void InitializeComponent()
        {
            // Table layout group
            this.TableLayoutGroup = new RibbonGroup() { Name = "TXITEM_TableLayoutGroup" };
            this.SelectTableMenuButton = new RibbonMenuButton() { Name = "TXITEM_SelectTable" };
            this.SelectTableCellItem = new RibbonMenuItem() { Name = "TXITEM_SelectTableCell" };
            this.SelectTableColItem = new RibbonMenuItem() { Name = "TXITEM_SelectTableCol" };
            this.SelectTableRowItem = new RibbonMenuItem() { Name = "TXITEM_SelectTableRow" };
            this.SelectTableAllItem = new RibbonMenuItem() { Name = "TXITEM_SelectTableAll" };
            this.GridLinesToggle = new RibbonToggleButton() { Name = "TXITEM_TableGridLines" };
            this.TablePropertiesButton = new RibbonButton() { Name = "TXITEM_TableProperties" };

            this.SelectTableCellItem.Click += this.SelectTable_Click;
            this.SelectTableColItem.Click += this.SelectTable_Click;
            this.SelectTableRowItem.Click += this.SelectTable_Click;
            this.SelectTableAllItem.Click += this.SelectTable_Click;
            this.GridLinesToggle.Click += this.TableGridLines_Click;
            this.TablePropertiesButton.Click += this.TableProperties_Click;

            this.SelectTableMenuButton.Items.Add(this.SelectTableCellItem);
            this.SelectTableMenuButton.Items.Add(this.SelectTableColItem);
            this.SelectTableMenuButton.Items.Add(this.SelectTableRowItem);
            this.SelectTableMenuButton.Items.Add(this.SelectTableAllItem);
            this.TableLayoutGroup.Items.Add(this.SelectTableMenuButton);
            this.TableLayoutGroup.Items.Add(this.GridLinesToggle);
            this.TableLayoutGroup.Items.Add(this.TablePropertiesButton);
            this.Items.Add(this.TableLayoutGroup);

            // Rows and columns group
            this.RowsAndColumnsGroup = new RibbonGroup() { Name = "TXITEM_RowsAndColumnsGroup" };
            this.DeleteTableMenuButton = new RibbonMenuButton() { Name = "TXITEM_DeleteTable" };
            this.DeleteTableCellItem = new RibbonMenuItem() { Name = "TXITEM_DeleteTableCell" };
            this.DeleteTableColItem = new RibbonMenuItem() { Name = "TXITEM_DeleteTableCol" };
            this.DeleteTableRowItem = new RibbonMenuItem() { Name = "TXITEM_DeleteTableRow" };
            this.DeleteTableAllItem = new RibbonMenuItem() { Name = "TXITEM_DeleteTableAll" };
            this.InsertTableRowAboveButton = new RibbonButton() { Name = "TXITEM_InsertTableRowAbove" };
            this.InsertTableRowBelowButton = new RibbonButton() { Name = "TXITEM_InsertTableRowBelow" };
            this.InsertTableColLeftButton = new RibbonButton() { Name = "TXITEM_InsertTableColLeft" };
            this.InsertTableColRightButton = new RibbonButton() { Name = "TXITEM_InsertTableColRight" };

            this.DeleteTableCellItem.Click += this.DeleteTable_Click;
            this.DeleteTableColItem.Click += this.DeleteTable_Click;
            this.DeleteTableRowItem.Click += this.DeleteTable_Click;
            this.DeleteTableAllItem.Click += this.DeleteTable_Click;
            this.InsertTableRowAboveButton.Click += this.InsertRowsAndColumns_Click;
            this.InsertTableRowBelowButton.Click += this.InsertRowsAndColumns_Click;
            this.InsertTableColLeftButton.Click += this.InsertRowsAndColumns_Click;
            this.InsertTableColRightButton.Click += this.InsertRowsAndColumns_Click;

            this.DeleteTableMenuButton.Items.Add(this.DeleteTableCellItem);
            this.DeleteTableMenuButton.Items.Add(this.DeleteTableColItem);
            this.DeleteTableMenuButton.Items.Add(this.DeleteTableRowItem);
            this.DeleteTableMenuButton.Items.Add(this.DeleteTableAllItem);
            this.RowsAndColumnsGroup.Items.Add(this.DeleteTableMenuButton);
            this.RowsAndColumnsGroup.Items.Add(this.InsertTableRowAboveButton);
            this.RowsAndColumnsGroup.Items.Add(this.InsertTableRowBelowButton);
            this.RowsAndColumnsGroup.Items.Add(this.InsertTableColLeftButton);
            this.RowsAndColumnsGroup.Items.Add(this.InsertTableColRightButton);
            this.Items.Add(this.RowsAndColumnsGroup);

            // Merge group
            this.MergeGroup = new RibbonGroup() { Name = "TXITEM_MergeGroup" };
            this.MergeTableCellsButton = new RibbonButton() { Name = "TXITEM_MergeTableCells" };
            this.SplitTableCellsButton = new RibbonButton() { Name = "TXITEM_SplitTableCells" };
            this.SplitTableMenuButton = new RibbonMenuButton() { Name = "TXITEM_SplitTable" };
            this.SplitTableAboveItem = new RibbonMenuItem() { Name = "TXITEM_SplitTableAbove" };
            this.SplitTableBelowItem = new RibbonMenuItem() { Name = "TXITEM_SplitTableBelow" };

            this.MergeTableCellsButton.Click += this.MergeAndSplit_Click;
            this.SplitTableCellsButton.Click += this.MergeAndSplit_Click;
            this.SplitTableAboveItem.Click += this.MergeAndSplit_Click;
            this.SplitTableBelowItem.Click += this.MergeAndSplit_Click;

            this.SplitTableMenuButton.Items.Add(this.SplitTableAboveItem);
            this.SplitTableMenuButton.Items.Add(this.SplitTableBelowItem);
            this.MergeGroup.Items.Add(this.MergeTableCellsButton);
            this.MergeGroup.Items.Add(this.SplitTableCellsButton);
            this.MergeGroup.Items.Add(this.SplitTableMenuButton);
            this.Items.Add(this.MergeGroup);

            // Borders and background group
            this.BordersAndBackgroundGroup = new RibbonGroup() { Name = "TXITEM_BordersAndBackgroundGroup" };
            this.TableFrameLinesMenuButton = new RibbonMenuButton() { Name = "TXITEM_TableFrameLines" };
            this.LeftFrameLineItem = new RibbonMenuItem() { Name = "TXITEM_TableLeftFrameLine", IsCheckable = true };
            this.TopFrameLineItem = new RibbonMenuItem() { Name = "TXITEM_TableTopFrameLine", IsCheckable = true };
            this.RightFrameLineItem = new RibbonMenuItem() { Name = "TXITEM_TableRightFrameLine", IsCheckable = true };
            this.BottomFrameLineItem = new RibbonMenuItem() { Name = "TXITEM_TableBottomFrameLine", IsCheckable = true };
            this.FirstFrameSeparator = new RibbonSeparator();
            this.BoxFrameItem = new RibbonMenuItem() { Name = "TXITEM_TableBoxFrame", IsCheckable = true };
            this.AllFrameLinesItem = new RibbonMenuItem() { Name = "TXITEM_TableAllFrameLines", IsCheckable = true };
            this.SecondFrameSeparator = new RibbonSeparator();
            this.InnerHorizontalFrameLinesItem = new RibbonMenuItem() { Name = "TXITEM_TableInnerHorizontalFrameLines", IsCheckable = true };
            this.InnerVerticalFrameLinesItem = new RibbonMenuItem() { Name = "TXITEM_TableInnerVerticalFrameLines", IsCheckable = true };

            this.TableFrameLinesMenuButton.Items.Add(this.LeftFrameLineItem);
            this.TableFrameLinesMenuButton.Items.Add(this.TopFrameLineItem);
            this.TableFrameLinesMenuButton.Items.Add(this.RightFrameLineItem);
            this.TableFrameLinesMenuButton.Items.Add(this.BottomFrameLineItem);
            this.TableFrameLinesMenuButton.Items.Add(this.FirstFrameSeparator);
            this.TableFrameLinesMenuButton.Items.Add(this.BoxFrameItem);
            this.TableFrameLinesMenuButton.Items.Add(this.AllFrameLinesItem);
            this.TableFrameLinesMenuButton.Items.Add(this.SecondFrameSeparator);
            this.TableFrameLinesMenuButton.Items.Add(this.InnerHorizontalFrameLinesItem);
            this.TableFrameLinesMenuButton.Items.Add(this.InnerVerticalFrameLinesItem);

            this.LineColorMenuButton = new RibbonMenuButton() { Name = "TXITEM_TableLineColor" };
            this.LineColorAutomaticItem = new RibbonMenuItem() { Name = "TXITEM_TableLineColor_Automatic", IsCheckable = true };
            this.LineColorGallery = new RibbonGallery();
            this.LineColorMoreItem = new RibbonMenuItem() { Name = "TXITEM_TableLineColor_MoreColors" };
            this.LineColorMoreItem.Click += this.MoreColors_Click;

            this.LineColorMenuButton.Items.Add(this.LineColorAutomaticItem);
            this.LineColorMenuButton.Items.Add(this.LineColorGallery);
            this.LineColorMenuButton.Items.Add(this.LineColorMoreItem);

            this.BackColorMenuButton = new RibbonMenuButton() { Name = "TXITEM_TableBackColor" };
            this.BackColorTransparentItem = new RibbonMenuItem() { Name = "TXITEM_TableBackColor_Transparent", IsCheckable = true };
            this.BackColorGallery = new RibbonGallery();
            this.BackColorMoreItem = new RibbonMenuItem() { Name = "TXITEM_TableBackColor_MoreColors" };
            this.BackColorMoreItem.Click += this.MoreColors_Click;

            this.BackColorMenuButton.Items.Add(this.BackColorTransparentItem);
            this.BackColorMenuButton.Items.Add(this.BackColorGallery);
            this.BackColorMenuButton.Items.Add(this.BackColorMoreItem);

            this.LineWidthMenuButton = new RibbonMenuButton() { Name = "TXITEM_TableLineWidth" };
            this.LineWidth25Item = new RibbonMenuItem() { Name = "TXITEM_TableLineWidth_25" };
            this.LineWidth50Item = new RibbonMenuItem() { Name = "TXITEM_TableLineWidth_50" };
            this.LineWidth75Item = new RibbonMenuItem() { Name = "TXITEM_TableLineWidth_75" };
            this.LineWidth100Item = new RibbonMenuItem() { Name = "TXITEM_TableLineWidth_100" };
            this.LineWidth150Item = new RibbonMenuItem() { Name = "TXITEM_TableLineWidth_150" };
            this.LineWidth225Item = new RibbonMenuItem() { Name = "TXITEM_TableLineWidth_225" };
            this.LineWidth300Item = new RibbonMenuItem() { Name = "TXITEM_TableLineWidth_300" };
            this.LineWidth450Item = new RibbonMenuItem() { Name = "TXITEM_TableLineWidth_450" };
            this.LineWidth600Item = new RibbonMenuItem() { Name = "TXITEM_TableLineWidth_600" };

            this.LineWidth25Item.Click += this.TableLineWidth_Click;
            this.LineWidth50Item.Click += this.TableLineWidth_Click;
            this.LineWidth75Item.Click += this.TableLineWidth_Click;
            this.LineWidth100Item.Click += this.TableLineWidth_Click;
            this.LineWidth150Item.Click += this.TableLineWidth_Click;
            this.LineWidth225Item.Click += this.TableLineWidth_Click;
            this.LineWidth300Item.Click += this.TableLineWidth_Click;
            this.LineWidth450Item.Click += this.TableLineWidth_Click;
            this.LineWidth600Item.Click += this.TableLineWidth_Click;

            this.LineWidthMenuButton.Items.Add(this.LineWidth25Item);
            this.LineWidthMenuButton.Items.Add(this.LineWidth50Item);
            this.LineWidthMenuButton.Items.Add(this.LineWidth75Item);
            this.LineWidthMenuButton.Items.Add(this.LineWidth100Item);
            this.LineWidthMenuButton.Items.Add(this.LineWidth150Item);
            this.LineWidthMenuButton.Items.Add(this.LineWidth225Item);
            this.LineWidthMenuButton.Items.Add(this.LineWidth300Item);
            this.LineWidthMenuButton.Items.Add(this.LineWidth450Item);
            this.LineWidthMenuButton.Items.Add(this.LineWidth600Item);

            this.BordersAndBackgroundGroup.Items.Add(this.TableFrameLinesMenuButton);
            this.BordersAndBackgroundGroup.Items.Add(this.LineColorMenuButton);
            this.BordersAndBackgroundGroup.Items.Add(this.BackColorMenuButton);
            this.BordersAndBackgroundGroup.Items.Add(this.LineWidthMenuButton);
            this.Items.Add(this.BordersAndBackgroundGroup);

            // Table alignment group
            this.TableAlignmentGroup = new RibbonGroup() { Name = "TXITEM_TableAlignmentGroup" };
            this.TopLeftAlignButton = new RibbonToggleButton() { Name = "TXITEM_CellAlignTopLeft" };
            this.MiddleLeftAlignButton = new RibbonToggleButton() { Name = "TXITEM_CellAlignMiddleLeft" };
            this.BottomLeftAlignButton = new RibbonToggleButton() { Name = "TXITEM_CellAlignBottomLeft" };
            this.TopCenterAlignButton = new RibbonToggleButton() { Name = "TXITEM_CellAlignTopCentered" };
            this.MiddleCenterAlignButton = new RibbonToggleButton() { Name = "TXITEM_CellAlignMiddleCentered" };
            this.BottomCenterAlignButton = new RibbonToggleButton() { Name = "TXITEM_CellAlignBottomCentered" };
            this.TopRightAlignButton = new RibbonToggleButton() { Name = "TXITEM_CellAlignTopRight" };
            this.MiddleRightAlignButton = new RibbonToggleButton() { Name = "TXITEM_CellAlignMiddleRight" };
            this.BottomRightAlignButton = new RibbonToggleButton() { Name = "TXITEM_CellAlignBottomRight" };
            this.TopJustifiedAlignButton = new RibbonToggleButton() { Name = "TXITEM_CellAlignTopJustified" };
            this.MiddleJustifiedAlignButton = new RibbonToggleButton() { Name = "TXITEM_CellAlignMiddleJustified" };
            this.BottomJustifiedAlignButton = new RibbonToggleButton() { Name = "TXITEM_CellAlignBottomJustified" };

            this.TopLeftAlignButton.Click += this.CellAlignTopLeft_Click;
            this.MiddleLeftAlignButton.Click += this.CellAlignMiddleLeft_Click;
            this.BottomLeftAlignButton.Click += this.CellAlignBottomLeft_Click;
            this.TopCenterAlignButton.Click += this.CellAlignTopCentered_Click;
            this.MiddleCenterAlignButton.Click += this.CellAlignMiddleCentered_Click;
            this.BottomCenterAlignButton.Click += this.CellAlignBottomCentered_Click;
            this.TopRightAlignButton.Click += this.CellAlignTopRight_Click;
            this.MiddleRightAlignButton.Click += this.CellAlignMiddleRight_Click;
            this.BottomRightAlignButton.Click += this.CellAlignBottomRight_Click;
            this.TopJustifiedAlignButton.Click += this.CellAlignTopJustified_Click;
            this.MiddleJustifiedAlignButton.Click += this.CellAlignMiddleJustified_Click;
            this.BottomJustifiedAlignButton.Click += this.CellAlignBottomJustified_Click;

            this.TableAlignmentGroup.Items.Add(this.TopLeftAlignButton);
            this.TableAlignmentGroup.Items.Add(this.MiddleLeftAlignButton);
            this.TableAlignmentGroup.Items.Add(this.BottomLeftAlignButton);
            this.TableAlignmentGroup.Items.Add(this.TopCenterAlignButton);
            this.TableAlignmentGroup.Items.Add(this.MiddleCenterAlignButton);
            this.TableAlignmentGroup.Items.Add(this.BottomCenterAlignButton);
            this.TableAlignmentGroup.Items.Add(this.TopRightAlignButton);
            this.TableAlignmentGroup.Items.Add(this.MiddleRightAlignButton);
            this.TableAlignmentGroup.Items.Add(this.BottomRightAlignButton);
            this.TableAlignmentGroup.Items.Add(this.TopJustifiedAlignButton);
            this.TableAlignmentGroup.Items.Add(this.MiddleJustifiedAlignButton);
            this.TableAlignmentGroup.Items.Add(this.BottomJustifiedAlignButton);
            this.Items.Add(this.TableAlignmentGroup);
        }

        /// <summary>
        /// Null while no editor is connected. Each click handler tests it and does nothing when it
        /// is null.
        /// </summary>
        private ObteZo internalObteZo = null;       
        /// <summary>
        /// The setter is the only place where AttachObteZo and DetachObteZo run, so assign through
        /// this property and never to the field directly.
        /// </summary>
        internal ObteZo ConnectedObteZo
        {    // Expected to be set externally!
            get  { return this.internalObteZo; }
            // The old control is detached before the field changes, because DetachObteZo
            // reads the field to find the handlers and bindings it must remove. Assigning the same
            // instance again does nothing, so handlers are never attached twice.
            set  { if (this.internalObteZo != value) 
                   {
                       if (this.internalObteZo != null) this.DetachObteZo();      // Unassign event handler table of "old" ObteZo.
                       this.internalObteZo = value;                    // Assign RibbonTab to new internal ObteZo, should be within a ObteZo.
                       if (this.internalObteZo != null) this.AttachObteZo();      // Assign event handler table to new ObteZo.
                   }
            }
        }

		/// <summary>
        /// Assigns an internal ObteZo element which should be complete and all tab items synchron to it.
		/// </summary>
        private void AttachObteZo()
        {
            // Subscribed so that a change of CanEdit re-evaluates the groups, as
            // ObteZo_PropertyChanged shows.
            this.internalObteZo.PropertyChanged += this.ObteZo_PropertyChanged;
            // Source is the InputFormat object read at attach time, and the Path strings must
            // match property names on it. WPF reports a misspelled path as a binding error and
            // does not throw, so the item would simply never be checked.
            this.LeftFrameLineItem.SetBinding(System.Windows.Controls.MenuItem.IsCheckedProperty, new Binding() { Source = this.internalObteZo.InputFormat, Path = new PropertyPath("LeftFrameLine") });
            this.TopFrameLineItem.SetBinding(System.Windows.Controls.MenuItem.IsCheckedProperty, new Binding() { Source = this.internalObteZo.InputFormat, Path = new PropertyPath("TopFrameLine") });
            this.RightFrameLineItem.SetBinding(System.Windows.Controls.MenuItem.IsCheckedProperty, new Binding() { Source = this.internalObteZo.InputFormat, Path = new PropertyPath("RightFrameLine") });
            this.BottomFrameLineItem.SetBinding(System.Windows.Controls.MenuItem.IsCheckedProperty, new Binding() { Source = this.internalObteZo.InputFormat, Path = new PropertyPath("BottomFrameLine") });
            this.BoxFrameItem.SetBinding(System.Windows.Controls.MenuItem.IsCheckedProperty, new Binding() { Source = this.internalObteZo.InputFormat, Path = new PropertyPath("BoxFrame") });
            this.AllFrameLinesItem.SetBinding(System.Windows.Controls.MenuItem.IsCheckedProperty, new Binding() { Source = this.internalObteZo.InputFormat, Path = new PropertyPath("AllFrameLines") });
            this.InnerHorizontalFrameLinesItem.SetBinding(System.Windows.Controls.MenuItem.IsCheckedProperty, new Binding() { Source = this.internalObteZo.InputFormat, Path = new PropertyPath("InnerHorizontalFrameLines") });
            this.InnerVerticalFrameLinesItem.SetBinding(System.Windows.Controls.MenuItem.IsCheckedProperty, new Binding() { Source = this.internalObteZo.InputFormat, Path = new PropertyPath("InnerVerticalFrameLines") });

            // One variable holds both colour bindings in turn. Each binding is handed to
            // SetBinding before the variable is reassigned.
            Binding b;
            // This binding goes through the ObteZo path "InputFormat.FrameFillColor", unlike
            // the frame line bindings, and is TwoWay, so checking the item can write the colour
            // back.
            b = new Binding("InputFormat.FrameFillColor") { Source = this.internalObteZo, Mode = BindingMode.TwoWay };
            // ConverterParameter is the System.Drawing name string of the colour this item stands
            // for, not a Color value. The line colour binding below passes the WindowText name in
            // the same way.
            b.Converter = new BooleanConverter();   b.ConverterParameter = System.Drawing.Color.Transparent.Name;
            this.internalObteZo.InputFormat.FrameFillColorChanged += this.InputFormat_FrameFillColorChanged;
            // The handler ignores its sender and arguments, so null and EventArgs.Empty are
            // enough. The subscription comes first so that no change between the two steps is
            // lost.
            this.InputFormat_FrameFillColorChanged(null, EventArgs.Empty);                                          // initial dynamic resource assignment
            this.BackColorTransparentItem.SetBinding(System.Windows.Controls.MenuItem.IsCheckedProperty, b);
            // The path is relative to the ObteZo, not to InputFormat, because the gallery
            // binding's Source is the editor itself.
            this.BindGallerySelectedItem(this.BackColorGallery, "InputFormat.FrameFillColor");

            b = new Binding("InputFormat.FrameLineColor") { Source = this.internalObteZo, Mode = BindingMode.TwoWay };
            // Same pattern as the fill colour, with the WindowText name as the parameter for the
            // automatic line colour item.
            b.Converter = new BooleanConverter();   b.ConverterParameter = System.Drawing.SystemColors.WindowText.Name;
            this.internalObteZo.InputFormat.FrameLineColorChanged += this.InputFormat_FrameLineColorChanged;
            this.InputFormat_FrameLineColorChanged(null, EventArgs.Empty);                                          // initial dynamic resource assignment
            this.LineColorAutomaticItem.SetBinding(System.Windows.Controls.MenuItem.IsCheckedProperty, b);
            this.BindGallerySelectedItem(this.LineColorGallery, "InputFormat.FrameLineColor");

            // All seven alignment events, four horizontal and three vertical, go to one handler,
            // which recomputes all twelve toggles rather than just the one that changed.
            this.internalObteZo.InputFormat.LeftAlignedChanged += this.InputFormat_AlignmentChanged;
            this.internalObteZo.InputFormat.CenteredChanged += this.InputFormat_AlignmentChanged;
            this.internalObteZo.InputFormat.RightAlignedChanged += this.InputFormat_AlignmentChanged;
            this.internalObteZo.InputFormat.JustifiedChanged += this.InputFormat_AlignmentChanged;

            this.internalObteZo.InputFormat.TopAlignedChanged += this.InputFormat_AlignmentChanged;
            this.internalObteZo.InputFormat.VerticallyCenteredChanged += this.InputFormat_AlignmentChanged;
            this.internalObteZo.InputFormat.BottomAlignedChanged += this.InputFormat_AlignmentChanged;

            this.UpdateCellAlignmentState();                                                               // initial value assignments to RibbonToggleButtons
            
            // The tab must already sit inside a Ribbon when a ObteZo is attached, because the
            // selected-item listener is registered on that Ribbon.
            Ribbon pRibbon = this.Ribbon;
            // A DependencyPropertyDescriptor value-changed handler is held by the descriptor, not
            // by this tab, so it must be removed in DetachObteZo.
            this.selectedRibbonItemDPD.AddValueChanged(pRibbon, this.Ribbon_SelectedItemChanged);   
            this.internalObteZo.InputPositionChanged += this.ObteZo_InputPositionChanged;               // justified status may be changed dynamically within a table

            // Keeps the checkmarks in the width drop-down in step when the width changes from
            // outside the ribbon, for example when the input moves into a cell with another width.
            this.internalObteZo.InputFormat.FrameLineWidthChanged += this.InputFormat_FrameLineWidthChanged;   // indicate the actual assigned table line width
        }

        /// <summary>
        /// The gallery's SelectedItem will be bound to the desired property of the internally connected ObteZo.
        /// </summary>
        /// <param name="gallery">The gallery to bind.</param>
        /// <param name="path">The binding path relative to the ObteZo.</param>
        private void BindGallerySelectedItem(RibbonGallery gallery, string path) 
        {
            // TwoWay, so picking a colour in the gallery writes it into the ObteZo, and
            // colour changes in the editor reselect the gallery item. ColorConverter translates
            // between the two representations.
            Binding b = new Binding() { Source = this.internalObteZo, Path = new System.Windows.PropertyPath(path), Mode = BindingMode.TwoWay };
            b.Converter = new ColorConverter();
            // DetachObteZo clears this SelectedItem binding, so a gallery follows only one editor
            // at a time.
            gallery.SetBinding(RibbonGallery.SelectedItemProperty, b);
        }

        /// <summary>
        /// React on change of CanEdit property
        /// </summary>
        private void ObteZo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every other property name is ignored. GetItem may return null, and UpdateTableItems
            // treats that as the input position being outside any table.
            if (e.PropertyName == "CanEdit")  this.UpdateTableItems(this.internalObteZo.Tables.GetItem());
        }

        /// <summary>
		/// Unassigns an internal ObteZo element and sets all tab items synchron to it.
		/// </summary>
        private void DetachObteZo()
        {
            // ConnectedObteZo still returns the old control here, because the setter only
            // replaces the field after this method returns.
            this.ConnectedObteZo.PropertyChanged -= this.ObteZo_PropertyChanged;
            // Clears each IsChecked binding set in AttachObteZo, so the frame items no longer
            // follow the old InputFormat.
            BindingOperations.ClearBinding(this.LeftFrameLineItem, System.Windows.Controls.MenuItem.IsCheckedProperty);
            BindingOperations.ClearBinding(this.TopFrameLineItem, System.Windows.Controls.MenuItem.IsCheckedProperty);
            BindingOperations.ClearBinding(this.RightFrameLineItem, System.Windows.Controls.MenuItem.IsCheckedProperty);
            BindingOperations.ClearBinding(this.BottomFrameLineItem, System.Windows.Controls.MenuItem.IsCheckedProperty);
            BindingOperations.ClearBinding(this.BoxFrameItem, System.Windows.Controls.MenuItem.IsCheckedProperty);
            BindingOperations.ClearBinding(this.AllFrameLinesItem, System.Windows.Controls.MenuItem.IsCheckedProperty);
            BindingOperations.ClearBinding(this.InnerHorizontalFrameLinesItem, System.Windows.Controls.MenuItem.IsCheckedProperty);
            BindingOperations.ClearBinding(this.InnerVerticalFrameLinesItem, System.Windows.Controls.MenuItem.IsCheckedProperty);
                        
            BindingOperations.ClearBinding(this.BackColorTransparentItem, System.Windows.Controls.MenuItem.IsCheckedProperty);
            BindingOperations.ClearBinding(this.BackColorGallery, System.Windows.Controls.Ribbon.RibbonGallery.SelectedItemProperty);
            // The colour change subscriptions are removed after their bindings. Left in place, the
            // old editor's events would still redraw this tab's button images.
            this.internalObteZo.InputFormat.FrameFillColorChanged -= this.InputFormat_FrameFillColorChanged;

            BindingOperations.ClearBinding(this.LineColorAutomaticItem, System.Windows.Controls.MenuItem.IsCheckedProperty);
            BindingOperations.ClearBinding(this.LineColorGallery, System.Windows.Controls.Ribbon.RibbonGallery.SelectedItemProperty);
            this.internalObteZo.InputFormat.FrameLineColorChanged -= this.InputFormat_FrameLineColorChanged;

            // These seven removals must mirror the subscriptions in AttachObteZo exactly. One left
            // behind would keep the old editor calling InputFormat_AlignmentChanged, which then
            // reads the state of whichever editor is attached now.
            this.internalObteZo.InputFormat.LeftAlignedChanged -= this.InputFormat_AlignmentChanged;
            this.internalObteZo.InputFormat.CenteredChanged -= this.InputFormat_AlignmentChanged;
            this.internalObteZo.InputFormat.RightAlignedChanged -= this.InputFormat_AlignmentChanged;
            this.internalObteZo.InputFormat.JustifiedChanged -= this.InputFormat_AlignmentChanged;

            this.internalObteZo.InputFormat.TopAlignedChanged -= this.InputFormat_AlignmentChanged;
            this.internalObteZo.InputFormat.VerticallyCenteredChanged -= this.InputFormat_AlignmentChanged;
            this.internalObteZo.InputFormat.BottomAlignedChanged -= this.InputFormat_AlignmentChanged;

            // The same Ribbon instance that received the handler in AttachObteZo must be
            // passed here. If the tab moved to another Ribbon in between, the old handler is not
            // removed.
            Ribbon pRibbon = this.Ribbon;
            this.selectedRibbonItemDPD.RemoveValueChanged(pRibbon, this.Ribbon_SelectedItemChanged);

            this.internalObteZo.InputPositionChanged -= this.ObteZo_InputPositionChanged;

            this.internalObteZo.InputFormat.FrameLineWidthChanged -= this.InputFormat_FrameLineWidthChanged;   // indicate the actual assigned table line width
        }

		/// <summary>
		/// Loaded handler to determine device independent resolution.        
		/// </summary>
		private void RibbonTableLayoutTab_Loaded(object sender, RoutedEventArgs e)
		{
            // FromVisual returns null while the tab is not yet in a presentation source. The DPI
            // then keeps its previous value and no scaling happens.
            PresentationSource p = PresentationSource.FromVisual(this);
            if (p != null)
            {     // Determine device independent DPI of present host display device.                
                // TransformToDevice maps device-independent units to pixels. At 100% scaling the
                // result stays 96, at 125% it becomes 120 by 120, and at 150% 144 by 144.
                this.deviceIndependentDPI = p.CompositionTarget.TransformToDevice.Transform(new Point(96, 96));
                // Only X is used, under the square pixel assumption stated on ScaleImages.
                this.ScaleImages(this.deviceIndependentDPI.X);
            }
		}

        /// <summary>
        /// Runs on every tab change of the Ribbon. It refreshes only when this tab has just become
        /// the selected one and an editor is attached, so the states are up to date when the tab is
        /// shown.
        /// </summary>
        private void Ribbon_SelectedItemChanged(object sender, EventArgs e)
        {
            if (this.Ribbon.SelectedItem == this && this.internalObteZo != null) this.UpdateTableItems(this.internalObteZo.Tables.GetItem());
        }

        #region dispatched to appropriate Windows.Controls.Ribbon.RibbonControls private methods
		/// <summary>
		/// Selects the current table cell, column, row or the whole table.
		/// </summary>
        private void SelectTable_Click(object sender, RoutedEventArgs e)
        {
			// Same shape as the other handlers: nothing happens without an editor, a menu item as
			// OriginalSource, and a table at the input position.
			if (this.internalObteZo != null)
			{
				RibbonMenuItem menuItem = e.OriginalSource as RibbonMenuItem;
				if (menuItem != null)
				{
					Table pTable = this.internalObteZo.Tables.GetItem();
					if (pTable != null)
					{
                        // Enum.Parse throws ArgumentException if the item's Name is not a
                        // RibbonDropDownItem member. Names that parse but are not among the four
                        // selection cases fall through to default and do nothing.
                        switch ((RibbonDropDownItem)Enum.Parse(typeof(RibbonDropDownItem), menuItem.Name))
                        {
                            case RibbonDropDownItem.TXITEM_SelectTableCell:
                                // The cell, column or row at the input position may be null, for
                                // example with a selection that is not a single cell. In that case
                                // nothing is selected.
                                TableCell pCell = pTable.Cells.GetItem();
                                if (pCell != null) pCell.Select();
                                break;

                            case RibbonDropDownItem.TXITEM_SelectTableCol:
                                TableColumn pColumn = pTable.Columns.GetItem();
                                if (pColumn != null) pColumn.Select();
                                break;

                            case RibbonDropDownItem.TXITEM_SelectTableRow:
                                TableRow pRow = pTable.Rows.GetItem();
                                if (pRow != null) pRow.Select();
                                break;

                            case RibbonDropDownItem.TXITEM_SelectTableAll:
                                pTable.Select();
                                break;

                            default:
                                break;
                        }
					}
				}
			}       
        }

		/// <summary>
		/// Switches the table grid lines on or off.
		/// </summary>
        private void TableGridLines_Click(object sender, RoutedEventArgs e)
        {
			if (this.internalObteZo != null)
			{
				// The toggle already flips IsChecked before Click is raised, so the new state is
				// read from it.
				RibbonToggleButton toggleButton = e.OriginalSource as RibbonToggleButton;
				if (toggleButton != null)
				{
					// Comparing with true turns a null IsChecked into false.
					// UpdateTableLayoutGroup later reads this value back from the editor to set
					// the toggle.
					this.internalObteZo.Tables.GridLines = toggleButton.IsChecked == true;
				}
			}
        }

		/// <summary>
		/// Opens the table format dialog.
		/// </summary>
        private void TableProperties_Click(object sender, RoutedEventArgs e)
        {
			// Requires a table at the input position. Whether formatting is allowed is handled
			// separately, by the enabled state that UpdateTableLayoutGroup gives this button.
			if (this.internalObteZo != null && this.internalObteZo.Tables.GetItem() != null)
			{
				this.internalObteZo.TableFormatDialog();
			}
        }

		/// <summary>
		/// Deletes the current table cell, column, row or the whole table.
		/// </summary>
        private void DeleteTable_Click(object sender, RoutedEventArgs e)
        {
			if (this.internalObteZo != null)
			{
				RibbonMenuItem pItem = e.OriginalSource as RibbonMenuItem;
				if (pItem != null)
				{
					Table pTable = this.internalObteZo.Tables.GetItem();
					if (pTable != null)
					{
                        switch ((RibbonDropDownItem)Enum.Parse(typeof(RibbonDropDownItem), pItem.Name))
                        {
                            case RibbonDropDownItem.TXITEM_DeleteTableCell:
                                // Each remove runs only if the matching CanRemove allows it, so a
                                // click on an item that should be disabled has no effect.
                                if (pTable.Cells.CanRemove) pTable.Cells.Remove();
                                break;

                            case RibbonDropDownItem.TXITEM_DeleteTableCol:
                                if (pTable.Columns.CanRemove) pTable.Columns.Remove();
                                break;

                            case RibbonDropDownItem.TXITEM_DeleteTableRow:
                                if (pTable.Rows.CanRemove) pTable.Rows.Remove();
                                break;

                            case RibbonDropDownItem.TXITEM_DeleteTableAll:
                                // Unlike the three cases above, no Can check comes before this
                                // call.
                                pTable.ᜀ();
                                break;

                            default:
                                break;
                        }
					}
				}
			}
        }

		/// <summary>
		/// Inserts a table row above or below or a column left or right of the current position.
		/// </summary>
        private void InsertRowsAndColumns_Click(object sender, RoutedEventArgs e)
        {
			if (this.internalObteZo != null)
			{
				Table pTable = this.internalObteZo.Tables.GetItem();
				if (pTable != null)
				{
                    // OriginalSource is expected to be one of the four insert buttons, whose Names
                    // are RibbonItem members. The enum differs from the drop-down handlers because
                    // these are top-level controls.
                    switch ((RibbonItem)Enum.Parse(typeof(RibbonItem), (e.OriginalSource as Control).Name))
                    {
                        case RibbonItem.TXITEM_InsertTableRowAbove:
                            // Rows.Add takes a count as well, here one row. Columns.Add below
                            // takes only the position.
                            pTable.Rows.Add(TableAddPosition.Before, 1);
                            break;

                        case RibbonItem.TXITEM_InsertTableRowBelow:
                            pTable.Rows.Add(TableAddPosition.After, 1);
                            break;

                        case RibbonItem.TXITEM_InsertTableColLeft:
                            // Before inserts to the left of the current column, and After inserts
                            // to the right.
                            pTable.Columns.Add(TableAddPosition.Before);
                            break;

                        case RibbonItem.TXITEM_InsertTableColRight:
                            pTable.Columns.Add(TableAddPosition.After);
                            break;

                        default:
                            break;
                    }
				}
			}
        }
        
		/// <summary>
		/// Merges or splits table cells or splits the table.
		/// </summary>
        private void MergeAndSplit_Click(object sender, RoutedEventArgs e)
        {
			if (this.internalObteZo != null)
			{
				Table pTable = this.internalObteZo.Tables.GetItem();
				if (pTable != null)
				{
                    // Matches raw Name strings instead of parsing an enum, so these literals must
                    // stay identical to the Names set in InitializeComponent. Any other name
                    // reaches default and is ignored.
                    switch ((e.OriginalSource as Control).Name)
                    {
                        case "TXITEM_MergeTableCells":
                            pTable.MergeCells();
                            break;

                        case "TXITEM_SplitTableCells":
                            pTable.SplitCells();
                            break;

                        case "TXITEM_SplitTableAbove":
                            // Before and After select on which side of the current row the table
                            // is split, matching the Above and Below items.
                            pTable.Split(TableAddPosition.Before);
                            break;

                        case "TXITEM_SplitTableBelow":
                            pTable.Split(TableAddPosition.After);
                            break;

                        default:
                            break;
                    }
				}
			}
        }

		/// <summary>
		/// Sets the table frame line width given by the item's tag.
		/// </summary>
        private void TableLineWidth_Click(object sender, RoutedEventArgs e)
        {
			// A width is applied only with a table at the input position.
			if (this.internalObteZo != null && this.internalObteZo.Tables.GetItem() != null)
			{
				RibbonMenuItem menuItem = e.OriginalSource as RibbonMenuItem;
				if (menuItem != null)
				{
					int parseValue;
					// The Tag must be a string holding an integer. For example, Tag "50" sets
					// FrameLineWidth to 50. A null Tag, a Tag that is not a string, or non-numeric
					// text makes TryParse fail, and nothing happens.
					if (int.TryParse(menuItem.Tag as string, out parseValue))
					{
						this.internalObteZo.InputFormat.FrameLineWidth = parseValue;

                        // Refreshes the checkmarks at once instead of relying only on
                        // FrameLineWidthChanged.
                        this.UpdateLineWidthCheckState();
					}
				}
			}
        }

        /// <summary>
        /// Opens the frame line or frame fill color dialog.
        /// </summary>
        private void MoreColors_Click(object sender, RoutedEventArgs e)
        {
            if (this.internalObteZo != null && this.internalObteZo.Tables.GetItem() != null)
            {
                RibbonMenuItem pItem = e.OriginalSource as RibbonMenuItem;
                if (pItem != null)
                {
                    // Only the two More Colors items are hooked to this handler. The parse still
                    // throws for a Name outside the enum.
                    switch ((RibbonDropDownItem)Enum.Parse(typeof(RibbonDropDownItem), pItem.Name))
                    {
                        case RibbonDropDownItem.TXITEM_TableLineColor_MoreColors:
                            this.internalObteZo.FrameLineColorDialog();
                            break;

                        case RibbonDropDownItem.TXITEM_TableBackColor_MoreColors:
                            this.internalObteZo.FrameFillColorDialog();
                            break;

                        default: break;
                    }
                }
            }
        }
        #endregion

        #region cell alignment toggle buttons
        /// <summary>
        /// Sets the cell alignment and updates the state of the clicked toggle button.
        /// </summary>
        private void CellAlignTopLeft_Click(object sender, RoutedEventArgs e)
        {
            // Sets the vertical flag first and then the horizontal one. Either setter may raise a
            // Changed event that runs UpdateCellAlignmentState. The clicked toggle flips itself on
            // click, so its state is then read back from the format. Clicking an already checked
            // button would otherwise leave it unchecked while the alignment stays in force.
            if (this.internalObteZo != null)
            {
                this.internalObteZo.InputFormat.TopAligned = true;
                this.internalObteZo.InputFormat.LeftAligned = true;
                this.TopLeftAlignButton.IsChecked = this.internalObteZo.InputFormat.TopAligned == true && this.internalObteZo.InputFormat.LeftAligned == true;
            }
        }
        
        /// <summary>
        /// Same pattern as CellAlignTopLeft_Click, with Centered as the horizontal flag.
        /// </summary>
        private void CellAlignTopCentered_Click(object sender, RoutedEventArgs e)
        {
            if (this.internalObteZo != null)
            {
                this.internalObteZo.InputFormat.TopAligned = true;
                this.internalObteZo.InputFormat.Centered = true;
                this.TopCenterAlignButton.IsChecked = this.internalObteZo.InputFormat.TopAligned == true && this.internalObteZo.InputFormat.Centered == true;
            }
        }

        /// <summary>
        /// Same pattern, with RightAligned as the horizontal flag.
        /// </summary>
        private void CellAlignTopRight_Click(object sender, RoutedEventArgs e)
        {
            if (this.internalObteZo != null)
            {
                this.internalObteZo.InputFormat.TopAligned = true;
                this.internalObteZo.InputFormat.RightAligned = true;
                this.TopRightAlignButton.IsChecked = this.internalObteZo.InputFormat.TopAligned == true && this.internalObteZo.InputFormat.RightAligned == true;
            }
        }

        /// <summary>
        /// Same pattern, with Justified as the horizontal flag.
        /// </summary>
        private void CellAlignTopJustified_Click(object sender, RoutedEventArgs e)
        {
            if (this.internalObteZo != null)
            {
                this.internalObteZo.InputFormat.TopAligned = true;
                this.internalObteZo.InputFormat.Justified = true;
                this.TopJustifiedAlignButton.IsChecked = this.internalObteZo.InputFormat.TopAligned == true && this.internalObteZo.InputFormat.Justified == true;
            }
        }

        /// <summary>
        /// The middle row uses VerticallyCentered as its vertical flag. Otherwise it follows the
        /// top row handlers.
        /// </summary>
        private void CellAlignMiddleLeft_Click(object sender, RoutedEventArgs e)
        {
            if (this.internalObteZo != null)
            {
                this.internalObteZo.InputFormat.VerticallyCentered = true;
                this.internalObteZo.InputFormat.LeftAligned = true;
                this.MiddleLeftAlignButton.IsChecked = this.internalObteZo.InputFormat.VerticallyCentered == true && this.internalObteZo.InputFormat.LeftAligned == true;
            }
        }

        /// <summary>
        /// VerticallyCentered and Centered. The checked state is read back from the format
        /// afterwards.
        /// </summary>
        private void CellAlignMiddleCentered_Click(object sender, RoutedEventArgs e)
        {
            if (this.internalObteZo != null)
            {
                this.internalObteZo.InputFormat.VerticallyCentered = true;
                this.internalObteZo.InputFormat.Centered = true;
                this.MiddleCenterAlignButton.IsChecked = this.internalObteZo.InputFormat.VerticallyCentered == true && this.internalObteZo.InputFormat.Centered == true;
            }
        }

        /// <summary>
        /// VerticallyCentered and RightAligned.
        /// </summary>
        private void CellAlignMiddleRight_Click(object sender, RoutedEventArgs e)
        {
            if (this.internalObteZo != null)
            {
                this.internalObteZo.InputFormat.VerticallyCentered = true;
                this.internalObteZo.InputFormat.RightAligned = true;
                this.MiddleRightAlignButton.IsChecked = this.internalObteZo.InputFormat.VerticallyCentered == true && this.internalObteZo.InputFormat.RightAligned == true;
            }
        }

        /// <summary>
        /// VerticallyCentered and Justified.
        /// </summary>
        private void CellAlignMiddleJustified_Click(object sender, RoutedEventArgs e)
        {
            if (this.internalObteZo != null)
            {
                this.internalObteZo.InputFormat.VerticallyCentered = true;
                this.internalObteZo.InputFormat.Justified = true;
                this.MiddleJustifiedAlignButton.IsChecked = this.internalObteZo.InputFormat.VerticallyCentered == true && this.internalObteZo.InputFormat.Justified == true;
            }
        }

        /// <summary>
        /// The bottom row uses BottomAligned as its vertical flag. Otherwise it follows the top row
        /// handlers.
        /// </summary>
        private void CellAlignBottomLeft_Click(object sender, RoutedEventArgs e)
        {
            if (this.internalObteZo != null)
            {
                this.internalObteZo.InputFormat.BottomAligned = true;
                this.internalObteZo.InputFormat.LeftAligned = true;
                this.BottomLeftAlignButton.IsChecked = this.internalObteZo.InputFormat.BottomAligned == true && this.internalObteZo.InputFormat.LeftAligned == true;
            }
        }

        /// <summary>
        /// BottomAligned and Centered.
        /// </summary>
        private void CellAlignBottomCentered_Click(object sender, RoutedEventArgs e)
        {
            if (this.internalObteZo != null)
            {
                this.internalObteZo.InputFormat.BottomAligned = true;
                this.internalObteZo.InputFormat.Centered = true;
                this.BottomCenterAlignButton.IsChecked = this.internalObteZo.InputFormat.BottomAligned == true && this.internalObteZo.InputFormat.Centered == true;
            }
        }

        /// <summary>
        /// BottomAligned and RightAligned.
        /// </summary>
        private void CellAlignBottomRight_Click(object sender, RoutedEventArgs e)
        {
            if (this.internalObteZo != null)
            {
                this.internalObteZo.InputFormat.BottomAligned = true;
                this.internalObteZo.InputFormat.RightAligned = true;
                this.BottomRightAlignButton.IsChecked = this.internalObteZo.InputFormat.BottomAligned == true && this.internalObteZo.InputFormat.RightAligned == true;
            }
        }

        /// <summary>
        /// BottomAligned and Justified.
        /// </summary>
        private void CellAlignBottomJustified_Click(object sender, RoutedEventArgs e)
        {
            if (this.internalObteZo != null)
            {
                this.internalObteZo.InputFormat.BottomAligned = true;
                this.internalObteZo.InputFormat.Justified = true;
                this.BottomJustifiedAlignButton.IsChecked = this.internalObteZo.InputFormat.BottomAligned == true && this.internalObteZo.InputFormat.Justified == true;
            }
        }
        #endregion

        #region event handlers for delayed tasks        
        private void ObteZo_InputPositionChanged(object sender, EventArgs e)
        {
            // This handler is registered only while a control is attached, so internalObteZo
            // is not null here.
            this.UpdateTableItems(this.internalObteZo.Tables.GetItem());
        }

        /// <summary>
        /// Subscribed only while an editor is attached, so the width read inside
        /// UpdateLineWidthCheckState has a non-null source.
        /// </summary>
        private void InputFormat_FrameLineWidthChanged(object sender, EventArgs e)
        {
            this.UpdateLineWidthCheckState();
        }

        /// <summary>
        /// Passes the fill colour menu button, the Standard image kind, the horizontal DPI and the
        /// current fill colour to ResourceProvider.ᜀ. It reads internalObteZo, which is non-null
        /// here because the handler is subscribed and first called only after the field is set.
        /// </summary>
        private void InputFormat_FrameFillColorChanged(object sender, EventArgs e)
        {
            ResourceProvider.ᜀ(this.BackColorMenuButton, ImageProvider.ImageKind.Standard, this.deviceIndependentDPI.X, this.internalObteZo.InputFormat.FrameFillColor);
        }

        /// <summary>
        /// Same call as for the fill colour, using the line colour menu button and FrameLineColor.
        /// </summary>
        private void InputFormat_FrameLineColorChanged(object sender, EventArgs e)
        {
            ResourceProvider.ᜀ(this.LineColorMenuButton, ImageProvider.ImageKind.Standard, this.deviceIndependentDPI.X, this.internalObteZo.InputFormat.FrameLineColor);
        }

        /// <summary>
        /// One handler for seven events. Several of them may fire for a single alignment click, and
        /// each time all twelve toggles are recomputed.
        /// </summary>
        private void InputFormat_AlignmentChanged(object sender, EventArgs e)
        {
            this.UpdateCellAlignmentState();
        }
        #endregion
        
        /// <summary>
		/// Handler to manage display resolution dependent scaling of the svg images assigned to the ribbon items in this tab.
		/// </summary>
		/// <remarks>
		/// Supports only identical scale in X and Y (square shaped pixels) and no skew. Thus we simply assume X.
		/// To avoid scaling of "small" images such as the Label defaulted to RibbonItemSize.Small this is handled manually.
		/// </remarks>
		/// <param name="e">The horizontal device resolution.</param>
		private void ScaleImages(double e)
		{
            // Passes all of the tab's items, the nine NoSmallImageItems values and the horizontal
            // DPI in one call.
            ResourceProvider.ᜀ(this.Items, Enum.GetValues(typeof(NoSmallImageItems)), e);

            // Twelve controls from the first four groups go into a second call with the same DPI.
            // The alignment toggles and the colour and width buttons are not in this array.
            FrameworkElement[] captionsToScale = new FrameworkElement[] 
            {this.SelectTableMenuButton, this.GridLinesToggle, this.TablePropertiesButton, this.DeleteTableMenuButton, this.InsertTableRowAboveButton, this.InsertTableRowBelowButton, this.InsertTableColLeftButton, this.InsertTableColRightButton, this.MergeTableCellsButton, this.SplitTableCellsButton, this.SplitTableMenuButton, this.TableFrameLinesMenuButton};

            ResourceProvider.ᜀ(captionsToScale, e);
		}

        /// <summary>
        /// Needs an attached editor, because it reads CanTableFormat and CanEdit. Its callers are
        /// the PropertyChanged and InputPositionChanged handlers, which exist only while an editor
        /// is attached, and Ribbon_SelectedItemChanged, which checks for one.
        /// </summary>
        private void UpdateTableItems(Table e)
        {
            // The layout group gets the table before it is nulled below, so selection and grid
            // lines stay usable even when table formatting is prohibited.
            this.UpdateTableLayoutGroup(e);
                     
            e = this.internalObteZo.CanTableFormat ? e : null; // check for format state as well because we can have a table but formatting may be prohibited
            // All four remaining groups are updated only when editing is allowed and a formattable
            // table exists. For example, with a table but CanEdit false, only the layout group is
            // refreshed and the other four are disabled.
            if (this.internalObteZo.CanEdit && e != null)
            {
                this.UpdateRowsAndColumnsGroup(e);
                this.UpdateMergeGroup(e);
                this.UpdateBordersAndBackgroundGroup(e);
                this.UpdateTableAlignmentGroup(e);
            }
            else
            {                
                // One chained assignment sets all four IsEnabled values to false.
                this.RowsAndColumnsGroup.IsEnabled      
                    = this.MergeGroup.IsEnabled 
                    = this.BordersAndBackgroundGroup.IsEnabled 
                    = this.TableAlignmentGroup.IsEnabled 
                    = false;
            }
        }

        /// <summary>
        /// Support for table selection, grid lines and table properties.
        /// </summary>
        /// <param name="e"></param>
        private void UpdateTableLayoutGroup(Table e)
        {
            bool bTableIsAvailable = e != null;
            // With a table, each select item is enabled only if its cell, column or row exists.
            // Without one, the items are left enabled and the group's own IsEnabled below turns
            // them all off together.
            this.SelectTableCellItem.IsEnabled  = bTableIsAvailable ? e.Cells.GetItem() != null : true;
            this.SelectTableColItem.IsEnabled  = bTableIsAvailable ? e.Columns.GetItem() != null : true;
            this.SelectTableRowItem.IsEnabled  = bTableIsAvailable ? e.Rows.GetItem() != null : true;
            // Follows CanTableFormat, not table presence. Without an editor it stays enabled.
            this.TablePropertiesButton.IsEnabled  = this.internalObteZo == null || this.internalObteZo.CanTableFormat;
            
            // Shows the editor's GridLines value only inside a table. Outside one it is shown
            // unchecked, whatever the setting is.
            this.GridLinesToggle.IsChecked  = e != null ? this.internalObteZo.Tables.GridLines : false;

            // Without a connected ObteZo the group stays enabled, so the tab looks active
            // before it is connected. With one, the group needs a table at the input position.
            this.TableLayoutGroup.IsEnabled = e != null || this.internalObteZo == null;  //just in case.
        }
		
        /// <summary>
        /// Support for row and column insertion.
        /// </summary>
        /// <param name="e"></param>
        private void UpdateRowsAndColumnsGroup(Table e)
        {
            // UpdateTableItems calls this only with a table, so from there each pair of insert
            // buttons follows Rows.CanAdd or Columns.CanAdd.
            this.InsertTableRowAboveButton.IsEnabled = this.InsertTableRowBelowButton.IsEnabled = e != null ? e.Rows.CanAdd : true;
            this.InsertTableColLeftButton.IsEnabled = this.InsertTableColRightButton.IsEnabled = e != null ? e.Columns.CanAdd : true;
            
            this.RowsAndColumnsGroup.IsEnabled = e != null || this.internalObteZo == null;  //just in case.
        }

        /// <summary>
        /// Support for table cells/split.
        /// </summary>
        /// <param name="e"></param>
        private void UpdateMergeGroup(Table e)
        {
            // Each button follows the matching CanMergeCells, CanSplitCells or CanSplit flag of
            // the current table.
            this.MergeTableCellsButton.IsEnabled = e != null ? e.CanMergeCells : true;
            this.SplitTableCellsButton.IsEnabled = e != null ? e.CanSplitCells : true;
            this.SplitTableMenuButton.IsEnabled = e != null ? e.CanSplit : true;

            // Same rule as the other groups: a table is required once a ObteZo is connected.
            this.MergeGroup.IsEnabled = e != null || this.internalObteZo == null;  //just in case.
        }

        /// <summary>
        /// Support for table borders and background.
        /// </summary>
        /// <param name="e"></param>
        private void UpdateBordersAndBackgroundGroup(Table e)
        {
            // Only the group's enabled state is set. The items inside have no rule of their own
            // here, and their checked states come from the bindings and from
            // UpdateLineWidthCheckState.
            this.BordersAndBackgroundGroup.IsEnabled = e != null || this.internalObteZo == null;  //just in case.
        }

        private void UpdateLineWidthCheckState()
        {
            // Separators or other non-menu items are skipped. With distinct integer Tags, at most
            // one item ends up checked. For example, a width of 75 checks only the item tagged
            // "75", and a width of 80 checks none.
            foreach (Object o in this.LineWidthMenuButton.Items)
            {
                RibbonMenuItem menuItem = o as RibbonMenuItem;
                int value;

                if (menuItem != null)
                {
                    if (int.TryParse(menuItem.Tag as string, out value))
                    {
                        // Reads internalObteZo without a null check. Both callers run only with an
                        // editor attached.
                        menuItem.IsChecked = (value == this.internalObteZo.InputFormat.FrameLineWidth);
                    }
                }
            }
        }


        /// <summary>
        /// Support for table cell alignment qualifiers.
        /// </summary>
        /// <param name="e"></param>
        private void UpdateTableAlignmentGroup(Table e)
        {
            // Like UpdateBordersAndBackgroundGroup, this sets only the group's enabled state. The
            // toggles inside are handled by UpdateCellAlignmentState.
            this.TableAlignmentGroup.IsEnabled = e != null || this.internalObteZo == null;  //just in case.
        }

		/// <summary>
		/// Support for display of table cell alignment qualifier status.
		/// </summary>
        private void UpdateCellAlignmentState()
        {
			// Each toggle is checked only when both its horizontal and its vertical flag are true.
			// With LeftAligned and TopAligned set, only the top left button is checked. If the
			// format reports two horizontal flags together, two buttons in the same row would both
			// be checked.
			if (this.internalObteZo != null)
			{
                this.TopLeftAlignButton.IsChecked = this.internalObteZo.InputFormat.LeftAligned == true && this.internalObteZo.InputFormat.TopAligned == true;
                this.TopCenterAlignButton.IsChecked = this.internalObteZo.InputFormat.Centered == true && this.internalObteZo.InputFormat.TopAligned == true;
                this.TopRightAlignButton.IsChecked = this.internalObteZo.InputFormat.RightAligned == true && this.internalObteZo.InputFormat.TopAligned == true;
                this.TopJustifiedAlignButton.IsChecked = this.internalObteZo.InputFormat.Justified == true && this.internalObteZo.InputFormat.TopAligned == true;

                this.MiddleLeftAlignButton.IsChecked = this.internalObteZo.InputFormat.LeftAligned == true && this.internalObteZo.InputFormat.VerticallyCentered == true;
                this.MiddleCenterAlignButton.IsChecked = this.internalObteZo.InputFormat.Centered == true && this.internalObteZo.InputFormat.VerticallyCentered == true;
                this.MiddleRightAlignButton.IsChecked = this.internalObteZo.InputFormat.RightAligned == true && this.internalObteZo.InputFormat.VerticallyCentered == true;
                this.MiddleJustifiedAlignButton.IsChecked = this.internalObteZo.InputFormat.Justified == true && this.internalObteZo.InputFormat.VerticallyCentered == true;

                this.BottomLeftAlignButton.IsChecked = this.internalObteZo.InputFormat.LeftAligned == true && this.internalObteZo.InputFormat.BottomAligned == true;
                this.BottomCenterAlignButton.IsChecked = this.internalObteZo.InputFormat.Centered == true && this.internalObteZo.InputFormat.BottomAligned == true;
                this.BottomRightAlignButton.IsChecked = this.internalObteZo.InputFormat.RightAligned == true && this.internalObteZo.InputFormat.BottomAligned == true;
                this.BottomJustifiedAlignButton.IsChecked = this.internalObteZo.InputFormat.Justified == true && this.internalObteZo.InputFormat.BottomAligned == true;
			}
        }           
    }
}
