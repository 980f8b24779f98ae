/*
 * Drives a WPF ribbon tab whose formatting, clipboard and editing controls act on one bound
 * ObteZo. They also switch the Find, Goto, Replace and Styles features between dialogs and
 * sidebars placed elsewhere in the window. The constructor builds a split button with vertical and
 * horizontal menu items for each of Find, Goto and Replace, and keeps them in per-feature
 * dictionaries next to the XAML dialog buttons. Loaded measures the DPI, loads the images and
 * resolves the sidebar names. Setting BoundObteZo tears down the old bindings and handlers through
 * UnregisterObteZo, then RegisterObteZo builds new ones. The Update*Sidebars methods choose the
 * dialog or split button and subscribe to sidebar changes, while flag fields keep the ribbon and
 * sidebar handlers from re-entering one another.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Data;
using System.Windows.Input;

namespace NorvoZo.WPF
{
	public partial class RibbonFormattingTab : RibbonTab
	{
		// ***********************************
		//			CONSTRUCTOR
		// ***********************************
			
		public RibbonFormattingTab()
		{
			// InitializeComponent must run first, because TXITEM_Find, TXITEM_Goto, TXITEM_Replace
			// and the other XAML elements used below only exist after it has loaded the markup.
			InitializeComponent();
			
			// Find

			// dialog
			m_dictionaryFind.Add(TXITEM_Find.Name, TXITEM_Find);
			// The XAML Find button is stored twice. The entry under its own Name is the one
			// UpdateFindSidebars reads back through RibbonItem.TXITEM_Find.ToString(), so that
			// XAML name has to equal the enum name. The entry under the dialog key keeps the
			// dialog button reachable after the split button has taken its place in the ribbon.
			m_dictionaryFind.Add(FindItems.TXITEM_Find_Dialog.ToString(), TXITEM_Find);

			// sidebar
			RibbonSplitButton sp = new RibbonSplitButton();
			// The sidebar split button is built in code rather than XAML. It is checkable, so its
			// checked state can mirror whether a sidebar is showing the Find content.
			sp.IsCheckable = true;
			sp.Name = FindItems.TXITEM_Find_Sidebars.ToString();
            // SetItemTexts runs while Name is still the TXITEM_Find_Sidebars enum name, so the
            // texts are chosen for that name before the name is changed below.
            RibbonTabHelper.SetItemTexts(sp);
			sp.Click += new RoutedEventHandler(TXITEM_Find_Sidebars_Handler);
			// From here on the split button carries the same name as the Find ribbon item it can
			// be swapped in for. The dictionary key on the next line still uses the sidebars enum
			// name, and UpdateLargeImages looks the button up by that key.
			sp.Name = RibbonItem.TXITEM_Find.ToString();
			m_dictionaryFind.Add(FindItems.TXITEM_Find_Sidebars.ToString(), sp);

			// The vertical and horizontal choices are checkable children of the split button.
			// Checked and Unchecked both go to one handler, which tells the two items apart by
			// Name, so Name must stay equal to the enum member's text.
			RibbonMenuItem mi = new RibbonMenuItem();
			mi.IsCheckable = true;
			mi.Name = FindItems.TXITEM_Find_Sidebars_Vertical.ToString();
            RibbonTabHelper.SetItemTexts(mi);
			mi.Checked += new RoutedEventHandler(FindSidebarsMenuItem_CheckedChanged);
			mi.Unchecked += new RoutedEventHandler(FindSidebarsMenuItem_CheckedChanged);
			sp.Items.Add(mi);
			m_dictionaryFind.Add(FindItems.TXITEM_Find_Sidebars_Vertical.ToString(), mi);

			// The variable is reused for the horizontal item; the vertical item stays reachable
			// through its dictionary key.
			mi = new RibbonMenuItem();
			mi.IsCheckable = true;
			mi.Name = FindItems.TXITEM_Find_Sidebars_Horizontal.ToString();
            RibbonTabHelper.SetItemTexts(mi);
			mi.Checked += new RoutedEventHandler(FindSidebarsMenuItem_CheckedChanged);
			mi.Unchecked += new RoutedEventHandler(FindSidebarsMenuItem_CheckedChanged);
			sp.Items.Add(mi);
			m_dictionaryFind.Add(FindItems.TXITEM_Find_Sidebars_Horizontal.ToString(), mi);

			// Goto

			// dialog
			m_dictionaryGoto.Add(TXITEM_Goto.Name, TXITEM_Goto);
			// Goto repeats the Find construction with its own enum, handlers and dictionary. Its
			// XAML button is likewise stored under its Name and under the dialog key.
			m_dictionaryGoto.Add(GotoItems.TXITEM_Goto_Dialog.ToString(), TXITEM_Goto);

			// sidebar
			sp = new RibbonSplitButton();
			sp.IsCheckable = true;
			sp.Name = GotoItems.TXITEM_Goto_Sidebars.ToString();
            RibbonTabHelper.SetItemTexts(sp);
			sp.Click += new RoutedEventHandler(TXITEM_Goto_Sidebars_Handler);
			// As with Find, the split button takes the Goto ribbon item's name after its texts are
			// set.
			sp.Name = RibbonItem.TXITEM_Goto.ToString();
			m_dictionaryGoto.Add(GotoItems.TXITEM_Goto_Sidebars.ToString(), sp);

			mi = new RibbonMenuItem();
			mi.IsCheckable = true;
			mi.Name = GotoItems.TXITEM_Goto_Sidebars_Vertical.ToString();
            RibbonTabHelper.SetItemTexts(mi);
			mi.Checked += new RoutedEventHandler(GotoSidebarsMenuItem_CheckedChanged);
			mi.Unchecked += new RoutedEventHandler(GotoSidebarsMenuItem_CheckedChanged);
			sp.Items.Add(mi);
			m_dictionaryGoto.Add(GotoItems.TXITEM_Goto_Sidebars_Vertical.ToString(), mi);

			mi = new RibbonMenuItem();
			mi.IsCheckable = true;
			mi.Name = GotoItems.TXITEM_Goto_Sidebars_Horizontal.ToString();
            RibbonTabHelper.SetItemTexts(mi);
			mi.Checked += new RoutedEventHandler(GotoSidebarsMenuItem_CheckedChanged);
			mi.Unchecked += new RoutedEventHandler(GotoSidebarsMenuItem_CheckedChanged);
			sp.Items.Add(mi);
			m_dictionaryGoto.Add(GotoItems.TXITEM_Goto_Sidebars_Horizontal.ToString(), mi);

			// Replace

			// dialog
			m_dictionaryReplace.Add(TXITEM_Replace.Name, TXITEM_Replace);
			// Replace follows the same construction, with its own enum, handlers and dictionary.
			m_dictionaryReplace.Add(ReplaceItems.TXITEM_Replace_Dialog.ToString(), TXITEM_Replace);

			// sidebar
			sp = new RibbonSplitButton();
			sp.IsCheckable = true;
			sp.Name = ReplaceItems.TXITEM_Replace_Sidebars.ToString();
            RibbonTabHelper.SetItemTexts(sp);
			sp.Click += new RoutedEventHandler(TXITEM_Replace_Sidebars_Handler);
			// As with Find and Goto, the Replace split button takes the ribbon item's name only
			// after its texts are set.
			sp.Name = RibbonItem.TXITEM_Replace.ToString();
			m_dictionaryReplace.Add(ReplaceItems.TXITEM_Replace_Sidebars.ToString(), sp);

			mi = new RibbonMenuItem();
			mi.IsCheckable = true;
			mi.Name = ReplaceItems.TXITEM_Replace_Sidebars_Vertical.ToString();
            RibbonTabHelper.SetItemTexts(mi);
			mi.Checked += new RoutedEventHandler(ReplaceSidebarsMenuItem_CheckedChanged);
			mi.Unchecked += new RoutedEventHandler(ReplaceSidebarsMenuItem_CheckedChanged);
			sp.Items.Add(mi);
			m_dictionaryReplace.Add(ReplaceItems.TXITEM_Replace_Sidebars_Vertical.ToString(), mi);

			mi = new RibbonMenuItem();
			mi.IsCheckable = true;
			mi.Name = ReplaceItems.TXITEM_Replace_Sidebars_Horizontal.ToString();
            RibbonTabHelper.SetItemTexts(mi);
			mi.Checked += new RoutedEventHandler(ReplaceSidebarsMenuItem_CheckedChanged);
			mi.Unchecked += new RoutedEventHandler(ReplaceSidebarsMenuItem_CheckedChanged);
			sp.Items.Add(mi);
			m_dictionaryReplace.Add(ReplaceItems.TXITEM_Replace_Sidebars_Horizontal.ToString(), mi);

			// m_resourceManager is created by its field initializer, which runs before this
			// constructor body, so the key tip and header can be read here.
			KeyTip = m_resourceManager.GetString("KEYTIP_FormattingTab");
			this.Header = m_resourceManager.GetString("HEADER_RibbonFormattingTab");

            // This runs after the code-built items exist and the header is set, so the helper sees
            // the finished tab.
            RibbonTabHelper.SetRibbonGroupsItemsText(this);
            // The frame line width drop-down gets its item design from the helper. The Tag strings
            // of its items are later read as integers by UpdateRibbonItemsCheckedStatus and
            // TXITEM_LineWidth_Click_Handler.
            RibbonTabHelper.SetLineWidthDropDown_ItemsDesign(TXITEM_FrameLineWidth);

			// Sidebar lookup and DPI-dependent images wait for Loaded, because they need the
			// visual tree and a presentation source. Unloaded detaches from the sidebars again.
			Loaded += new RoutedEventHandler(RibbonTab_Home_Loaded);
			Unloaded += new RoutedEventHandler(RibbonTab_Home_Unloaded);
		}

		// ***********************************
		//      CONSTANTS & ATTRIBUTES
		// ***********************************

		ObteZo								_currentObteZo;
		/// <summary>
		/// This is taken as 96 DPI until Loaded measures the real scale. Icons that the color
		/// handlers draw before Loaded use this value.
		/// </summary>
		Point								m_imageProviderDpi = new Point(96, 96); // 96 DPI

		/// <summary>
		/// The strings are read from the ObteZoCore resources, so the keys used in this class
		/// must exist there.
		/// </summary>
		ResourceManager						m_resourceManager =
													new ResourceManager(typeof(ObteZoCore));

		// connected sidebars
		Sidebar								m_findHorizontalSidebar_sidebar;
		/// <summary>
		/// Each sidebar slot is filled by resolving the matching string property by name. Null
		/// means either that no name is set or that the lookup found nothing. The slots without
		/// "Horizontal" in their names are the vertical counterparts.
		/// </summary>
		Sidebar								m_findSidebar_sidebar;
		Sidebar								m_gotoHorizontalSidebar_sidebar;
		Sidebar								m_gotoSidebar_sidebar;
		Sidebar								m_replaceHorizontalSidebar_sidebar;
		Sidebar								m_replaceSidebar_sidebar;
		/// <summary>
		/// The styles sidebar has a single slot. Only its pin state and dialog bounds are tracked,
		/// and no ribbon item is swapped for it.
		/// </summary>
		Sidebar								m_stylesSidebar_sidebar;

		/// <summary>
		/// This becomes true in Loaded once a presentation source exists. IsReady reads it, so the
		/// property callbacks do nothing before the first successful Loaded.
		/// </summary>
		bool								_activated;
		/// <summary>
		/// This is written only by Sidebar_StylesSidebars_IsPinnedChanged, and only while the
		/// styles sidebar shows the Styles layout.
		/// </summary>
		bool								_stylesSidebarIsPinned;

		// Sidebar
		bool								_suspendRibbonItemCheckedChanged = true;
		/// <summary>
		/// This is cleared between switching a sidebar's ContentLayout and showing it.
		/// Sidebar_DialogClosed stores dialog bounds only while it is true, so a dialog closed
		/// during a layout switch does not overwrite the saved bounds.
		/// </summary>
		bool								_suspendSidebarIsShownChanged = true;
		/// <summary>
		/// False while this class hides or pins a sidebar itself. The sidebar change handlers then
		/// skip the events raised by those assignments and cannot loop back into one another.
		/// </summary>
		bool								_processSidebarEvents = true;
		// sidebar dialog locations/dimensions
		Point?								m_findDialogLocation = null;
		Size?								m_findDialogSize = null;

		Point?								m_gotoDialogLocation = null;
		Size?								m_gotoDialogSize = null;

		Point?								m_replaceDialogLocation = null;
		Size?								m_replaceDialogSize = null;

		Point?								m_stylesDialogLocation = null;
		Size?								m_stylesDialogSize = null;

		/// <summary>
		/// This holds the single modeless Goto dialog, or null when none is open. GotoDialog_Closed
		/// resets it, so the next command creates a fresh dialog.
		/// </summary>
		GotoDialog							m_gotoDialog;
		/// <summary>
		/// This holds the table found at the input position by the last InputPositionChanged, so
		/// moves into and out of tables can be told apart.
		/// </summary>
		Table								m_lastTable;

		// linked RibbonItems
		Dictionary<string, FrameworkElement>	m_dictionaryFind = new Dictionary<string, FrameworkElement>();
		Dictionary<string, FrameworkElement>	m_dictionaryGoto = new Dictionary<string, FrameworkElement>();
		Dictionary<string, FrameworkElement>	m_dictionaryReplace = new Dictionary<string, FrameworkElement>();

		// DependencyPropertyDescriptors to react on sidebar events
		DependencyPropertyDescriptor		dpPinned =
													DependencyPropertyDescriptor.FromProperty(Sidebar.IsPinnedProperty,
																							  typeof(Sidebar));
		/// <summary>
		/// Property descriptors let the tab watch Sidebar dependency properties on other instances.
		/// AddValueChanged registers a callback per sidebar instance, and RemoveValueChanged with
		/// the same method and target removes it again.
		/// </summary>
		DependencyPropertyDescriptor		dpShown =
													DependencyPropertyDescriptor.FromProperty(Sidebar.IsShownProperty,
																							  typeof(Sidebar));
		DependencyPropertyDescriptor		dpContentLayout =
													DependencyPropertyDescriptor.FromProperty(Sidebar.ContentLayoutProperty,
																							  typeof(Sidebar));


		// ***********************************
		//	(XAML) DEPENDENCY PROPERTIES
		// ***********************************

		#region NonStandard DependencyProperties

		public static readonly DependencyProperty 	FindHorizontalSidebarProperty =
			DependencyProperty.Register("FindHorizontalSidebar", typeof(string), typeof(RibbonFormattingTab),
										   new FrameworkPropertyMetadata(String.Empty,
										   FrameworkPropertyMetadataOptions.AffectsRender, OnFindHorizontalSidebarPropertyChanged));
		
		/// <summary>
		/// This is the name of the horizontal Find sidebar, which is looked up outside the ribbon;
		/// an empty string means there is none. After Loaded, changing it reconnects through the
		/// callback below.
		/// </summary>
		[Category("Behavior")]
		[ResourceKeyAttribute("PROP_FINDHORIZONTALSIDEBAR")]
		[DefaultValue(typeof(string), "Empty")]
		public string FindHorizontalSidebar
		{
			get { return (string)this.GetValue(FindHorizontalSidebarProperty); }
			set { this.SetValue(FindHorizontalSidebarProperty, value); }
		}

		/// <summary>
		/// This reconnects the horizontal Find sidebar when its name changes after Loaded. The old
		/// sidebar's ObteZo link is cleared before the new one is looked up, so two sidebars
		/// never point at the obtezo through this slot.
		/// </summary>
		private static void OnFindHorizontalSidebarPropertyChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			// The callback is static and shared by all instances, so the tab whose property
			// changed comes in as d.
			RibbonFormattingTab sender = d as RibbonFormattingTab;

			// Before the first Loaded, or in the designer, nothing is resolved here; Loaded reads
			// the property value itself.
			if (sender.IsReady && sender != null)
			{
				string newId = e.NewValue as string;
				// The old sidebar is kept before the field is cleared, so UpdateFindSidebars can
				// still detach its handlers from it.
				Sidebar oldSidebar = sender.m_findHorizontalSidebar_sidebar;

				if (sender.m_findHorizontalSidebar_sidebar != null)
				{ // remove former sidebar connection
					sender.m_findHorizontalSidebar_sidebar.ObteZo = null;
					sender.m_findHorizontalSidebar_sidebar = null;
				}

				// An empty name only disconnects. The following update then finds no Find sidebars
				// and falls back to the dialog button when an ObteZo is bound.
				if (newId.Length > 0)
				{ // establish new sidebar connection
					sender.m_findHorizontalSidebar_sidebar = RibbonTabHelper.FindItemOutsideRibbon(sender, newId, 
						typeof(Sidebar)) as Sidebar;

					// Without a bound obtezo, the sidebar is linked later, when
					// BoundObteZo is set.
					if (sender.BoundObteZo != null && sender.m_findHorizontalSidebar_sidebar != null)
						sender.m_findHorizontalSidebar_sidebar.ObteZo = sender.BoundObteZo.Name;
				}

                // This rebuilds handlers and ribbon checks for both Find slots, whichever of the
                // two changed.
                sender.UpdateFindSidebars(oldSidebar);
			}
		}

		/// <summary>
		/// This is the vertical counterpart of FindHorizontalSidebarProperty and follows the same
		/// callback pattern.
		/// </summary>
		public static readonly DependencyProperty 	FindSidebarProperty =
			DependencyProperty.Register("FindSidebar", typeof(string), typeof(RibbonFormattingTab),
										   new FrameworkPropertyMetadata(String.Empty,
										   FrameworkPropertyMetadataOptions.AffectsRender, OnFindSidebarPropertyChanged));

		/// <summary>
		/// This is the name of the vertical Find sidebar; an empty string means none.
		/// </summary>
		[Category("Behavior")]
		[ResourceKeyAttribute("PROP_FINDSIDEBAR")]
		[DefaultValue(typeof(string), "Empty")]
		public string FindSidebar
		{
			get { return (string)this.GetValue(FindSidebarProperty); }
			set { this.SetValue(FindSidebarProperty, value); }
		}

		/// <summary>
		/// The vertical Find slot goes through the same steps as the horizontal one: clear the old
		/// sidebar's ObteZo link, resolve the new name, link it when an ObteZo is bound, then
		/// refresh both Find slots.
		/// </summary>
		private static void OnFindSidebarPropertyChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			RibbonFormattingTab sender = d as RibbonFormattingTab;

			if (sender.IsReady && sender != null)
			{
				string newId = e.NewValue as string;
				// The previous sidebar is kept here for handler removal in UpdateFindSidebars.
				Sidebar oldSidebar = sender.m_findSidebar_sidebar;

				if (sender.m_findSidebar_sidebar != null)
				{ // remove former sidebar connection
					sender.m_findSidebar_sidebar.ObteZo = null;
					sender.m_findSidebar_sidebar = null;
				}

				if (newId.Length > 0)
				{ // establish new sidebar connection
					sender.m_findSidebar_sidebar = RibbonTabHelper.FindItemOutsideRibbon(sender, newId, 
						typeof(Sidebar)) as Sidebar;

					if (sender.BoundObteZo != null && sender.m_findSidebar_sidebar != null)
						sender.m_findSidebar_sidebar.ObteZo = sender.BoundObteZo.Name;
				}

                sender.UpdateFindSidebars(oldSidebar);
			}
		}
		
		// Goto Sidebars

		public static readonly DependencyProperty 	GotoHorizontalSidebarProperty =
			DependencyProperty.Register("GotoHorizontalSidebar", typeof(string), typeof(RibbonFormattingTab),
										   new FrameworkPropertyMetadata(String.Empty,
										   FrameworkPropertyMetadataOptions.AffectsRender, OnGotoHorizontalSidebarPropertyChanged));

		/// <summary>
		/// This is the name of the horizontal Goto sidebar; an empty string means none.
		/// </summary>
		[Category("Behavior")]
		[ResourceKeyAttribute("PROP_GOTOHORIZONTALSIDEBAR")]
		[DefaultValue(typeof(string), "Empty")]
		public string GotoHorizontalSidebar
		{
			get { return (string)this.GetValue(GotoHorizontalSidebarProperty); }
			set { this.SetValue(GotoHorizontalSidebarProperty, value); }
		}

		/// <summary>
		/// The horizontal Goto slot is reconnected with the same steps used for Find, ending in
		/// UpdateGotoSidebars.
		/// </summary>
		private static void OnGotoHorizontalSidebarPropertyChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			RibbonFormattingTab sender = d as RibbonFormattingTab;

			if (sender.IsReady && sender != null)
			{
				string newId = e.NewValue as string;
				// Captured before the field is cleared, so its Goto handlers can be removed.
				Sidebar oldSidebar = sender.m_gotoHorizontalSidebar_sidebar;

				if (sender.m_gotoHorizontalSidebar_sidebar != null)
				{ // remove former sidebar connection
					sender.m_gotoHorizontalSidebar_sidebar.ObteZo = null;
					sender.m_gotoHorizontalSidebar_sidebar = null;
				}

				if (newId.Length > 0)
				{ // establish new sidebar connection
					sender.m_gotoHorizontalSidebar_sidebar = RibbonTabHelper.FindItemOutsideRibbon(sender, newId, 
						typeof(Sidebar)) as Sidebar;

					if (sender.BoundObteZo != null && sender.m_gotoHorizontalSidebar_sidebar != null)
						sender.m_gotoHorizontalSidebar_sidebar.ObteZo = sender.BoundObteZo.Name;
				}

                // UpdateGotoSidebars also adjusts the pinned flags before it computes the menu
                // checks.
                sender.UpdateGotoSidebars(oldSidebar);
			}
		}

		/// <summary>
		/// This is the vertical Goto sidebar property, handled like the horizontal one.
		/// </summary>
		public static readonly DependencyProperty 	GotoSidebarProperty =
			DependencyProperty.Register("GotoSidebar", typeof(string), typeof(RibbonFormattingTab),
										   new FrameworkPropertyMetadata(String.Empty,
										   FrameworkPropertyMetadataOptions.AffectsRender, OnGotoSidebarPropertyChanged));

		/// <summary>
		/// This is the name of the vertical Goto sidebar; an empty string means none.
		/// </summary>
		[Category("Behavior")]
		[ResourceKeyAttribute("PROP_GOTOSIDEBAR")]
		[DefaultValue(typeof(string), "Empty")]
		public string GotoSidebar
		{
			get { return (string)this.GetValue(GotoSidebarProperty); }
			set { this.SetValue(GotoSidebarProperty, value); }
		}

		/// <summary>
		/// The vertical Goto slot is reconnected with the same steps as the horizontal Goto slot.
		/// </summary>
		private static void OnGotoSidebarPropertyChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			RibbonFormattingTab sender = d as RibbonFormattingTab;

			if (sender.IsReady && sender != null)
			{
				string newId = e.NewValue as string;
				Sidebar oldSidebar = sender.m_gotoSidebar_sidebar;

				if (sender.m_gotoSidebar_sidebar != null)
				{ // remove former sidebar connection
					sender.m_gotoSidebar_sidebar.ObteZo = null;
					sender.m_gotoSidebar_sidebar = null;
				}

				if (newId.Length > 0)
				{ // establish new sidebar connection
					sender.m_gotoSidebar_sidebar = RibbonTabHelper.FindItemOutsideRibbon(sender, newId, 
						typeof(Sidebar)) as Sidebar;

					if (sender.BoundObteZo != null && sender.m_gotoSidebar_sidebar != null)
						sender.m_gotoSidebar_sidebar.ObteZo = sender.BoundObteZo.Name;
				}

                sender.UpdateGotoSidebars(oldSidebar);
			}
		}
		
		// Replace

		public static readonly DependencyProperty 	ReplaceHorizontalSidebarProperty =
			DependencyProperty.Register("ReplaceHorizontalSidebar", typeof(string), typeof(RibbonFormattingTab),
										   new FrameworkPropertyMetadata(String.Empty,
										   FrameworkPropertyMetadataOptions.AffectsRender, OnReplaceHorizontalSidebarPropertyChanged));

		/// <summary>
		/// This is the name of the horizontal Replace sidebar; an empty string means none.
		/// </summary>
		[Category("Behavior")]
		[ResourceKeyAttribute("PROP_REPLACEHORIZONTALSIDEBAR")]
		[DefaultValue(typeof(string), "Empty")]
		public string ReplaceHorizontalSidebar
		{
			get { return (string)this.GetValue(ReplaceHorizontalSidebarProperty); }
			set { this.SetValue(ReplaceHorizontalSidebarProperty, value); }
		}

		/// <summary>
		/// The horizontal Replace slot is reconnected with the same steps as Find, ending in
		/// UpdateReplaceSidebars.
		/// </summary>
		private static void OnReplaceHorizontalSidebarPropertyChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			RibbonFormattingTab sender = d as RibbonFormattingTab;

			if (sender.IsReady && sender != null)
			{
				string newId = e.NewValue as string;
				// Kept so that UpdateReplaceSidebars can detach handlers from the sidebar being
				// replaced.
				Sidebar oldSidebar = sender.m_replaceHorizontalSidebar_sidebar;

				if (sender.m_replaceHorizontalSidebar_sidebar != null)
				{ // remove former sidebar connection
					sender.m_replaceHorizontalSidebar_sidebar.ObteZo = null;
					sender.m_replaceHorizontalSidebar_sidebar = null;
				}

				if (newId.Length > 0)
				{ // establish new sidebar connection
					sender.m_replaceHorizontalSidebar_sidebar = RibbonTabHelper.FindItemOutsideRibbon(sender, newId, 
						typeof(Sidebar)) as Sidebar;

					if (sender.BoundObteZo != null && sender.m_replaceHorizontalSidebar_sidebar != null)
						sender.m_replaceHorizontalSidebar_sidebar.ObteZo = sender.BoundObteZo.Name;
				}

                sender.UpdateReplaceSidebars(oldSidebar);
			}
		}

		public static readonly DependencyProperty 	ReplaceSidebarProperty =
			DependencyProperty.Register("ReplaceSidebar", typeof(string), typeof(RibbonFormattingTab),
										   new FrameworkPropertyMetadata(String.Empty,
										   FrameworkPropertyMetadataOptions.AffectsRender, OnReplaceSidebarPropertyChanged));

		/// <summary>
		/// This is the name of the vertical Replace sidebar; an empty string means none.
		/// </summary>
		[Category("Behavior")]
		[ResourceKeyAttribute("PROP_REPLACESIDEBAR")]
		[DefaultValue(typeof(string), "Empty")]
		public string ReplaceSidebar
		{
			get { return (string)this.GetValue(ReplaceSidebarProperty); }
			set { this.SetValue(ReplaceSidebarProperty, value); }
		}

		/// <summary>
		/// The vertical Replace slot is reconnected with the same steps as the horizontal Replace
		/// slot.
		/// </summary>
		private static void OnReplaceSidebarPropertyChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			RibbonFormattingTab sender = d as RibbonFormattingTab;

			if (sender.IsReady && sender != null)
			{
				string newId = e.NewValue as string;
				Sidebar oldSidebar = sender.m_replaceSidebar_sidebar;

				if (sender.m_replaceSidebar_sidebar != null)
				{ // remove former sidebar connection
					sender.m_replaceSidebar_sidebar.ObteZo = null;
					sender.m_replaceSidebar_sidebar = null;
				}

				if (newId.Length > 0)
				{ // establish new sidebar connection
					sender.m_replaceSidebar_sidebar = RibbonTabHelper.FindItemOutsideRibbon(sender, newId, 
						typeof(Sidebar)) as Sidebar;

					if (sender.BoundObteZo != null && sender.m_replaceSidebar_sidebar != null)
						sender.m_replaceSidebar_sidebar.ObteZo = sender.BoundObteZo.Name;
				}

                sender.UpdateReplaceSidebars(oldSidebar);
			}
		}

		// Styles Sidebar

		public static readonly DependencyProperty 	StylesSidebarProperty =
			DependencyProperty.Register("StylesSidebar", typeof(string), typeof(RibbonFormattingTab),
										   new FrameworkPropertyMetadata(String.Empty,
										   FrameworkPropertyMetadataOptions.AffectsRender, OnStylesSidebarPropertyChanged));

		/// <summary>
		/// This is the name of the sidebar that the StyleNames command toggles, and whose pin state
		/// and dialog bounds are tracked. An empty string makes the command open the styles dialog
		/// instead.
		/// </summary>
		[Category("Behavior")]
		[ResourceKeyAttribute("PROP_STYLESSIDEBAR")]
		[DefaultValue(typeof(string), "Empty")]
		public string StylesSidebar
		{
			get { return (string)this.GetValue(StylesSidebarProperty); }
			set { this.SetValue(StylesSidebarProperty, value); }
		}

		/// <summary>
		/// The styles slot is reconnected with the same steps as the other slots, then refreshed
		/// through UpdateStylesSidebar.
		/// </summary>
		private static void OnStylesSidebarPropertyChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			RibbonFormattingTab sender = d as RibbonFormattingTab;

			if (sender.IsReady && sender != null)
			{
				string newId = e.NewValue as string;
				Sidebar oldSidebar = sender.m_stylesSidebar_sidebar;

				if (sender.m_stylesSidebar_sidebar != null)
				{ // remove former sidebar connection
					sender.m_stylesSidebar_sidebar.ObteZo = null;
					sender.m_stylesSidebar_sidebar = null;
				}

				if (newId.Length > 0)
				{ // establish new sidebar connection
					sender.m_stylesSidebar_sidebar = RibbonTabHelper.FindItemOutsideRibbon(sender, newId, 
						typeof(Sidebar)) as Sidebar;

					if (sender.BoundObteZo != null && sender.m_stylesSidebar_sidebar != null)
						sender.m_stylesSidebar_sidebar.ObteZo = sender.BoundObteZo.Name;
				}

                // Unlike the Find, Goto and Replace updates, UpdateStylesSidebar also runs its
                // subscriptions when no ObteZo is bound.
                sender.UpdateStylesSidebar(oldSidebar);
			}
		}
		#endregion // NonStandard DependencyProperties

		#region ObteZo Connection

		/// <summary>
		/// This is the obtezo the ribbon operates on. Setting it tears down every binding and
		/// handler of the previous control before binding the new one, so no button follows two
		/// controls at once.
		/// </summary>
		internal ObteZo BoundObteZo
		{
			get { return _currentObteZo; }
			set
			{
				// Assigning the instance that is already bound does nothing, so its bindings are
				// not rebuilt.
				if (_currentObteZo != value)
				{
					if (_currentObteZo != null)
					{ // release old obtezo
						UnregisterObteZo();
					}

					_currentObteZo = value;

					// A null value leaves the ribbon unbound. Command handlers check
					// _currentObteZo and do nothing.
					if (_currentObteZo != null)
					{ // register new obtezo
						RegisterObteZo();
					}

					// update Sidebars
                    RibbonTabHelper.UpdateSidebarConnection(m_findHorizontalSidebar_sidebar, this.BoundObteZo != null ? this.BoundObteZo.Name : null);
                    RibbonTabHelper.UpdateSidebarConnection(m_findSidebar_sidebar, this.BoundObteZo != null ? this.BoundObteZo.Name : null);
                    RibbonTabHelper.UpdateSidebarConnection(m_replaceHorizontalSidebar_sidebar, this.BoundObteZo != null ? this.BoundObteZo.Name : null);
                    RibbonTabHelper.UpdateSidebarConnection(m_replaceSidebar_sidebar, this.BoundObteZo != null ? this.BoundObteZo.Name : null);
                    RibbonTabHelper.UpdateSidebarConnection(m_gotoHorizontalSidebar_sidebar, this.BoundObteZo != null ? this.BoundObteZo.Name : null);
                    RibbonTabHelper.UpdateSidebarConnection(m_gotoSidebar_sidebar, this.BoundObteZo != null ? this.BoundObteZo.Name : null);
                    RibbonTabHelper.UpdateSidebarConnection(m_stylesSidebar_sidebar, this.BoundObteZo != null ? this.BoundObteZo.Name : null);
				}
			}
		}
		
		/// <summary>
		/// This gates the sidebar property callbacks. It is false before the first successful
		/// Loaded and whenever the designer hosts the tab.
		/// </summary>
		internal bool IsReady
		{
			get
			{
				return _activated && !DesignerProperties.GetIsInDesignMode(this);
			}
		}
		
		/// <summary>
		/// Adds one paste menu item for format cf to ic. Its header is read from the resources
		/// under a TxString name derived from menuItemId. Its Tag holds the format as an int for
		/// TXITEM_PasteProvider_Handler, and it is enabled only when formats contains cf.
		/// </summary>
		void PopulateClipboardControl(ItemsControl ic, string name,
			MenuItemId menuItemId, ClipboardFormat cf,
			System.Collections.IList formats)
		{
			TxString txString = (TxString)((int)menuItemId + 300);
			string txHeader = m_resourceManager.GetString(txString.ToString());
			RibbonMenuItem rmenu_item = new RibbonMenuItem { Name = name };

			rmenu_item.Header = txHeader;
			rmenu_item.Tag = (int)cf;
			rmenu_item.IsEnabled = formats.Contains(cf);
			// The item's image is looked up by its Name at the DPI stored by Loaded.
			rmenu_item.ImageSource = ResourceProvider.ProvideImage(rmenu_item.Name, 
				ImageProvider.ImageKind.Bitmap16, m_imageProviderDpi.X);

			rmenu_item.Click += new RoutedEventHandler(TXITEM_PasteProvider_Handler);
			
			ic.Items.Add(rmenu_item);
		}

		/// <summary>
		/// This binds all ribbon items to the current control. It must be undone step by step in
		/// UnregisterObteZo, because it also adds menu items and event handlers that bindings
		/// alone do not remove.
		/// </summary>
		void RegisterObteZo()
		{
			Binding b;

			// FontFamily
			b = new Binding("InputFormat.FontFamily");
			b.Source = _currentObteZo;
			b.Mode = BindingMode.TwoWay;
			b.UpdateSourceTrigger = UpdateSourceTrigger.Explicit;
			TXITEM_FontFamily.SetBinding(ComboBox.TextProperty, b);

			// FontSize
			b = new Binding("InputFormat.FontSize");
			b.Source = _currentObteZo;
			b.Mode = BindingMode.TwoWay;
			b.Converter = new MeasureConverter() { Unit = MeasuringUnit.Point, Decimals = 1,
				ShowAllDecimals = false };
			b.UpdateSourceTrigger = UpdateSourceTrigger.Explicit;
			TXITEM_FontSize.SetBinding(ComboBox.TextProperty, b);
			
			// Styles gallery
			b = new Binding("InputFormat.StyleNames");
			b.Source = _currentObteZo;
			stylesCategory.SetBinding(ItemsControl.ItemsSourceProperty, b);

			// Paste dropdown
			b = new Binding("CanPaste");
			b.Source = _currentObteZo;
			TXITEM_Paste.SetBinding(FrameworkElement.IsEnabledProperty, b);

			// Cut/Copy
			TXITEM_Cut.IsEnabled = _currentObteZo.CanCopy && _currentObteZo.CanEdit;

			// Cut depends on two properties, so it is set directly above and recomputed in
			// ObteZo_PropertyChanged when CanCopy changes. Copy needs only CanCopy and is bound.
			b = new Binding("CanCopy");
			b.Source = _currentObteZo;
			TXITEM_Copy.SetBinding(FrameworkElement.IsEnabledProperty, b);

			// Each ToggleButtons value names a RibbonToggleButton called TXITEM_<name>. Names
			// without such an element are skipped quietly.
			foreach (ToggleButtons to in Enum.GetValues(typeof(ToggleButtons)))
			{
				string name = to.ToString();

				RibbonToggleButton btn = FindName("TXITEM_" + name) as RibbonToggleButton;

				if (btn != null)
				{ // establish data bindings
					// ControlChars is a property of the obtezo itself, while every other
					// toggle maps to an InputFormat property of the same name.
					b = new Binding((to == ToggleButtons.ControlChars ? 
								    string.Empty : "InputFormat.") + name);
					// Example: Bold binds IsChecked to InputFormat.Bold, and ControlChars binds to
					// the ObteZo's own ControlChars. Both are two-way through BooleanConverter, so
					// clicking a toggle writes its state back.
					b.Source = _currentObteZo;
					b.Mode = BindingMode.TwoWay;
					b.Converter = new BooleanConverter();

					btn.SetBinding(RibbonToggleButton.IsCheckedProperty, b);
				}
			}

			// Each split button's checked state binds to InputFormat.<name>. For example,
			// TXITEM_BulletedList binds to InputFormat.BulletedList.
			foreach (SplitButtons sp in Enum.GetValues(typeof(SplitButtons)))
			{
				string name = sp.ToString();

				RibbonSplitButton btn = FindName("TXITEM_" + name) as RibbonSplitButton;

				if (btn != null)
				{ // establish data bindings
					b = new Binding("InputFormat." + name);
					b.Source = _currentObteZo;
					b.Mode = BindingMode.TwoWay;
					b.Converter = new BooleanConverter();

					btn.SetBinding(RibbonSplitButton.IsCheckedProperty, b);

					if (name == "Underline")
					{
						// UnregisterObteZo clears only the bindings of the underline style
						// items, so clearing first keeps a second control from adding another set.
						btn.Items.Clear();
						// One checkable item is built for each underline style the InputFormat
						// offers. All of them bind the same UnderlineStyle property, and each
						// passes its own style name as the converter parameter so the converter
						// can tell the items apart.
						FontUnderlineStyle[] styles = _currentObteZo.InputFormat.UnderlineStyles;
                        TypeConverter converter = new UnderlineStyleConverter();

						foreach (FontUnderlineStyle fus in styles)
						{
							Binding b_FontUnderlineStyle;
							RibbonMenuItem rmenuItem = new RibbonMenuItem();

							rmenuItem.Header = converter.ConvertToString(fus);
							rmenuItem.IsCheckable = true;
							b_FontUnderlineStyle = new Binding("InputFormat.UnderlineStyle");
							b_FontUnderlineStyle.Source = _currentObteZo;
							b_FontUnderlineStyle.Mode = BindingMode.TwoWay;
							b_FontUnderlineStyle.Converter = new BooleanConverter();
							b_FontUnderlineStyle.ConverterParameter = fus.ToString();
							rmenuItem.SetBinding(MenuItem.IsCheckedProperty, b_FontUnderlineStyle);
							btn.Items.Add(rmenuItem);
						}
					}
				}
			}

			// Gallery items are found as TXITEM_<name>, and their IsSelected is bound according to
			// the parsed name.
			foreach (GalleryItems gi in Enum.GetValues(typeof(GalleryItems)))
			{
				string name = gi.ToString();

				RibbonGalleryItem item = FindName("TXITEM_" + name) as RibbonGalleryItem;

				if (item != null)
				{
					// Example: NumberedList_Gallery_ArabicNumbers splits into NumberedList,
					// Gallery and ArabicNumbers; 'G' is not '0', so it binds
					// InputFormat.NumberedListFormat with the parameter ArabicNumbers.
					// BulletCharacter_002D binds InputFormat.BulletCharacter with a one-character
					// string built from hex 2D.
					string[] name_parts = name.Split('_');
					bool is_character = name_parts[1][0] == '0';
					string value_name = is_character ? name_parts[0] : name_parts[0] + "Format";

					// establish data binding
					b = new Binding("InputFormat." + value_name);
					b.Source = _currentObteZo;
					b.Mode = BindingMode.TwoWay;
					b.Converter = new BooleanConverter();
					b.ConverterParameter = is_character ? new string(Convert.ToChar(
						Convert.ToInt32(name_parts[1], 16)), 1) : name_parts[2];
					item.SetBinding(RibbonGalleryItem.IsSelectedProperty, b);
				}
			}

			// The frame line items bind IsChecked two-way with no converter, so the InputFormat
			// value reaches IsChecked unconverted.
			foreach (MenuItems mi in Enum.GetValues(typeof(MenuItems)))
			{
				string name = mi.ToString();

				RibbonMenuItem menuItem = FindName("TXITEM_" + name) as RibbonMenuItem;

				if (menuItem != null)
				{ // establish data binding
					b = new Binding("InputFormat." + name);
					b.Source = _currentObteZo;
					b.Mode = BindingMode.TwoWay;

					menuItem.SetBinding(RibbonMenuItem.IsCheckedProperty, b);
				}
			}

			// The Transparent item passes the color's name as the converter parameter. The change
			// handler is attached and then called once directly, so the text back color icon
			// matches the current color before any change event arrives.
			b = new Binding("InputFormat.TextBackColor");
			b.Source = _currentObteZo;
			b.Mode = BindingMode.TwoWay;
			b.Converter = new BooleanConverter();
			b.ConverterParameter = System.Drawing.Color.Transparent.Name;
			_currentObteZo.InputFormat.TextBackColorChanged += 
				new EventHandler(InputFormat_TextBackColorChanged);
			InputFormat_TextBackColorChanged(null, EventArgs.Empty);
			TXITEM_TextBackColor_Transparent.SetBinding(MenuItem.IsCheckedProperty, b);

			// The Automatic item passes the WindowText system color's name as the parameter. As
			// above, the icon handler runs once right away.
			b = new Binding("InputFormat.TextColor");
			b.Source = _currentObteZo;
			b.Mode = BindingMode.TwoWay;
			b.Converter = new BooleanConverter();
			b.ConverterParameter = System.Drawing.SystemColors.WindowText.Name;
			_currentObteZo.InputFormat.TextColorChanged += new EventHandler(InputFormat_TextColorChanged);
			InputFormat_TextColorChanged(null, EventArgs.Empty);
			TXITEM_TextColor_Automatic.SetBinding(MenuItem.IsCheckedProperty, b);

			// Gallery elements are named TXITEM_<name>Gallery. The two color galleries convert
			// through ColorConverter, while StyleName binds the raw value.
			foreach (Galleries gi in Enum.GetValues(typeof(Galleries)))
			{ // setup gallery data bindings
				string name = gi.ToString();
				RibbonGallery g = FindName("TXITEM_" + name + "Gallery") as RibbonGallery;

				if (g != null)
				{
					b = new Binding("InputFormat." + name);
					b.Source = _currentObteZo;
					b.Mode = BindingMode.TwoWay;

					if (name != "StyleName")
						b.Converter = new ColorConverter();

					g.SetBinding(RibbonGallery.SelectedItemProperty, b);
				}
			}

			// The values are line spacing in percent. Each one becomes a checkable item whose
			// header is the factor: 100 gives "1.0", 115 gives "1.15" (F2, because 115 is not a
			// multiple of 10) and 150 gives "1.5". Clearing first keeps the menu from growing
			// with each registration.
			TXITEM_LineSpacing.Items.Clear();
			foreach (int lineSpacing in new int[] { 100, 115, 150, 200, 250, 300 })
			{
				RibbonMenuItem menuItem = new RibbonMenuItem();
				menuItem.Header = ((double)lineSpacing / (double)100).ToString(
					(lineSpacing % 10 == 0) ? "F1" : "F2");
				menuItem.IsCheckable = true;

				b = new Binding("InputFormat.LineSpacing");
				b.Source = _currentObteZo;
				b.Mode = BindingMode.TwoWay;
				b.Converter = new BooleanConverter();
				// The converter receives the percent as text, for example "115", for this item.
				b.ConverterParameter = lineSpacing.ToString();

				menuItem.SetBinding(RibbonMenuItem.IsCheckedProperty, b);

				TXITEM_LineSpacing.Items.Add(menuItem);
			}

			// The frame fill color uses the same pattern as the text back color, and its palette
			// gallery is bound to the same property.
			b = new Binding("InputFormat.FrameFillColor");
			b.Source = _currentObteZo;
			b.Mode = BindingMode.TwoWay;
			b.Converter = new BooleanConverter();
			b.ConverterParameter = System.Drawing.Color.Transparent.Name;
			_currentObteZo.InputFormat.FrameFillColorChanged += 
				new EventHandler(InputFormat_FrameFillColorChanged);
			InputFormat_FrameFillColorChanged(null, EventArgs.Empty);
			TXITEM_BackColor_Transparent.SetBinding(MenuItem.IsCheckedProperty, b);
			PopulateColorPaletteGallery(frameFillColorGallery, "InputFormat.FrameFillColor");

			// The frame line color mirrors the text color setup, with WindowText as the parameter
			// for the Automatic item.
			b = new Binding("InputFormat.FrameLineColor");
			b.Source = _currentObteZo;
			b.Mode = BindingMode.TwoWay;
			b.Converter = new BooleanConverter();
			b.ConverterParameter = System.Drawing.SystemColors.WindowText.Name;
			_currentObteZo.InputFormat.FrameLineColorChanged += 
				new EventHandler(InputFormat_FrameLineColorChanged);
			InputFormat_FrameLineColorChanged(null, EventArgs.Empty);
			TXITEM_FrameLineColor_Automatic.SetBinding(MenuItem.IsCheckedProperty, b);
			PopulateColorPaletteGallery(frameLineColorGallery, "InputFormat.FrameLineColor");

			// Frame line width has no binding. Its menu checks are set by
			// UpdateRibbonItemsCheckedStatus whenever this event fires.
			_currentObteZo.InputFormat.FrameLineWidthChanged += 
				new EventHandler(InputFormat_FrameLineWidthChanged);

			// The table options item follows the input position through TXITEM_EditTables_Enabler.
			_currentObteZo.InputPositionChanged += 
				new EventHandler(TXITEM_EditTables_Enabler);

			// IsEnabled Bindings

			// enabled if editable
			foreach (CanEditItems cei in Enum.GetValues(typeof(CanEditItems)))
			{
				// These enum names already carry the TXITEM_ prefix, so they go to FindName
				// unchanged. The binding replaces any local IsEnabled value until UnregisterObteZo
				// clears it.
				Control ctl = this.FindName(cei.ToString()) as Control;

				if (ctl != null)
				{ // establish data binding
					ctl.SetBinding(FrameworkElement.IsEnabledProperty, 
						new Binding("CanEdit") { Source = _currentObteZo });
				}
			}

			// enabled if characters can be formatted
			foreach (CanCharacterFormatItems cci in Enum.GetValues(typeof(CanCharacterFormatItems)))
			{
				// Character formatting items are enabled by CanCharacterFormat, found by full
				// element name in the same way.
				Control ctl = this.FindName(cci.ToString()) as Control;

				if (ctl != null)
				{ // establish data binding
					ctl.SetBinding(FrameworkElement.IsEnabledProperty, 
						new Binding("CanCharacterFormat") { Source = _currentObteZo });
				}
			}

			// enabled if paragraphs can be formatted
			foreach (CanParagraphFormatItems cpi in Enum.GetValues(typeof(CanParagraphFormatItems)))
			{
				// Paragraph items are enabled by CanParagraphFormat.
				Control ctl = this.FindName(cpi.ToString()) as Control;

				if (ctl != null)
				{ // establish data binding
					ctl.SetBinding(FrameworkElement.IsEnabledProperty, 
						new Binding("CanParagraphFormat") { Source = _currentObteZo });
				}
			}

			// enabled if styles can be applied
			foreach (CanStyleFormatItems csi in Enum.GetValues(typeof(CanStyleFormatItems)))
			{
				// The style name item is enabled by CanStyleFormat.
				Control ctl = this.FindName(csi.ToString()) as Control;

				if (ctl != null)
				{ // establish data binding
					ctl.SetBinding(FrameworkElement.IsEnabledProperty, 
						new Binding("CanStyleFormat") { Source = _currentObteZo });
				}
			}

			// Of all property changes, only CanCopy is acted on by ObteZo_PropertyChanged.
			_currentObteZo.PropertyChanged += new PropertyChangedEventHandler(ObteZo_PropertyChanged);
			
			// update sidebar related ribbon items
			UpdateFindSidebars(null);
			// Passing null removes no handlers. With an ObteZo now bound, the Find, Replace and
			// Goto updates can place the split or dialog button.
			UpdateReplaceSidebars(null);
			UpdateGotoSidebars(null);
			UpdateStylesSidebar(null);
		}

		/// <summary>
		/// Binds a palette gallery's selection to the named color property through ColorConverter.
		/// Unlike the named galleries, the gallery is passed in directly.
		/// </summary>
		void PopulateColorPaletteGallery(RibbonGallery g, string binding_property)
		{
			Binding b = new Binding(binding_property);
			b.Source = _currentObteZo;
			b.Mode = BindingMode.TwoWay;
			b.Converter = new ColorConverter();
			g.SetBinding(RibbonGallery.SelectedItemProperty, b);
		}

		/// <summary>
		/// This reverses RegisterObteZo for the control that is about to be replaced. It must
		/// run before _currentObteZo changes, because the handlers are removed from that
		/// instance.
		/// </summary>
		void UnregisterObteZo()
		{
			// Each ClearBinding leaves the property at its non-bound value. The order roughly
			// follows what RegisterObteZo set up.
			BindingOperations.ClearBinding(TXITEM_FontFamily, ComboBox.TextProperty);
			BindingOperations.ClearBinding(TXITEM_FontSize, ComboBox.TextProperty);
			BindingOperations.ClearBinding(stylesCategory, ItemsControl.ItemsSourceProperty);
			BindingOperations.ClearBinding(TXITEM_Paste, FrameworkElement.IsEnabledProperty);
			// Removing a new delegate for the same method and target detaches the handler added in
			// RegisterObteZo.
			_currentObteZo.PropertyChanged -= new PropertyChangedEventHandler(ObteZo_PropertyChanged);
			BindingOperations.ClearBinding(TXITEM_Copy, FrameworkElement.IsEnabledProperty);

			foreach (ToggleButtons to in Enum.GetValues(typeof(ToggleButtons)))
			{
				string name = to.ToString();

				RibbonToggleButton btn = FindName("TXITEM_" + name) as RibbonToggleButton;

				if (btn != null)
				{
					BindingOperations.ClearBinding(btn, RibbonToggleButton.IsCheckedProperty);
				}
			}

			foreach (SplitButtons sp in Enum.GetValues(typeof(SplitButtons)))
			{
				string name = sp.ToString();

				RibbonSplitButton btn = FindName("TXITEM_" + name) as RibbonSplitButton;

				if (btn != null)
				{
					BindingOperations.ClearBinding(btn, RibbonSplitButton.IsCheckedProperty);

					// The underline style items stay in the menu and only lose their bindings;
					// RegisterObteZo clears the menu and rebuilds them.
					if (name == "Underline")
					{
						foreach (object o in btn.Items)
						{
							RibbonMenuItem rMenuItem = o as RibbonMenuItem;

							if (rMenuItem != null)
								BindingOperations.ClearBinding(rMenuItem, MenuItem.IsCheckedProperty);
						}
					}
				}
			}

			foreach (GalleryItems gi in Enum.GetValues(typeof(GalleryItems)))
			{
				string name = gi.ToString();

				RibbonGalleryItem item = FindName("TXITEM_" + name) as RibbonGalleryItem;

				if (item != null)
				{
					BindingOperations.ClearBinding(item, RibbonGalleryItem.IsSelectedProperty);
				}
			}

			foreach (MenuItems mi in Enum.GetValues(typeof(MenuItems)))
			{
				string name = mi.ToString();

				RibbonMenuItem menuItem = FindName("TXITEM_" + name) as RibbonMenuItem;

				if (menuItem != null)
				{
					BindingOperations.ClearBinding(menuItem, RibbonMenuItem.IsCheckedProperty);
				}
			}

			BindingOperations.ClearBinding(TXITEM_TextBackColor_Transparent, MenuItem.IsCheckedProperty);
			_currentObteZo.InputFormat.TextBackColorChanged -= 
				new EventHandler(InputFormat_TextBackColorChanged);
			BindingOperations.ClearBinding(TXITEM_TextColor_Automatic, MenuItem.IsCheckedProperty);
			_currentObteZo.InputFormat.TextColorChanged -= new EventHandler(InputFormat_TextColorChanged);

			foreach (Galleries gi in Enum.GetValues(typeof(Galleries)))
			{ // clear gallery data bindings
				string name = gi.ToString();

				RibbonGallery g = FindName("TXITEM_" + name + "Gallery") as RibbonGallery;

				if (g != null)
				{
					BindingOperations.ClearBinding(g, RibbonGallery.SelectedItemProperty);
				}
			}

			// The line spacing items also stay and lose only their bindings, and RegisterObteZo
			// clears and refills the menu.
			foreach (object o in TXITEM_LineSpacing.Items)
			{
				RibbonMenuItem menuItem = o as RibbonMenuItem;

				if (menuItem != null)
				{
					BindingOperations.ClearBinding(menuItem, RibbonMenuItem.IsCheckedProperty);
				}
			}

			BindingOperations.ClearBinding(TXITEM_BackColor_Transparent, MenuItem.IsCheckedProperty);
			BindingOperations.ClearBinding(frameFillColorGallery, RibbonGallery.SelectedItemProperty);
			_currentObteZo.InputFormat.FrameFillColorChanged -= 
				new EventHandler(InputFormat_FrameFillColorChanged);
			BindingOperations.ClearBinding(TXITEM_FrameLineColor_Automatic, MenuItem.IsCheckedProperty);
			BindingOperations.ClearBinding(frameLineColorGallery, RibbonGallery.SelectedItemProperty);
			_currentObteZo.InputFormat.FrameLineColorChanged -= 
				new EventHandler(InputFormat_FrameLineColorChanged);

			_currentObteZo.InputFormat.FrameLineWidthChanged -= 
				new EventHandler(InputFormat_FrameLineWidthChanged);

			_currentObteZo.InputPositionChanged -= 
				new EventHandler(TXITEM_EditTables_Enabler);

			// IsEnabled Bindings
			foreach (CanEditItems cei in Enum.GetValues(typeof(CanEditItems)))
			{
				Control ctl = this.FindName(cei.ToString()) as Control;

				if (ctl != null)
				{ // clear binding
					// Control.IsEnabledProperty is the same dependency property that
					// RegisterObteZo bound as FrameworkElement.IsEnabledProperty.
					BindingOperations.ClearBinding(ctl, Control.IsEnabledProperty);
				}
			}

			foreach (CanCharacterFormatItems cci in Enum.GetValues(typeof(CanCharacterFormatItems)))
			{
				Control ctl = this.FindName(cci.ToString()) as Control;

				if (ctl != null)
				{ // clear binding
					BindingOperations.ClearBinding(ctl, Control.IsEnabledProperty);
				}
			}

			foreach (CanParagraphFormatItems cpi in Enum.GetValues(typeof(CanParagraphFormatItems)))
			{
				Control ctl = this.FindName(cpi.ToString()) as Control;

				if (ctl != null)
				{ // clear binding
					BindingOperations.ClearBinding(ctl, Control.IsEnabledProperty);
				}
			}

			foreach (CanStyleFormatItems csi in Enum.GetValues(typeof(CanStyleFormatItems)))
			{
				Control ctl = this.FindName(csi.ToString()) as Control;

				if (ctl != null)
				{ // clear binding
					BindingOperations.ClearBinding(ctl, Control.IsEnabledProperty);
				}
			}
		}

		/// <summary>
		/// Checks the frame line width item whose Tag, read as integer text, equals
		/// InputFormat.FrameLineWidth, and unchecks the rest. For example, Tag "150" is checked
		/// when the width is 150. Items whose Tag is not a numeric string keep their state, and
		/// without an ObteZo nothing changes.
		/// </summary>
		void UpdateRibbonItemsCheckedStatus()
		{
			if (_currentObteZo != null)
			{ // check the line width item that matches the current frame line width
				foreach (object o in TXITEM_FrameLineWidth.Items)
				{
					RibbonMenuItem mi = o as RibbonMenuItem;

					int width;
					if (mi != null && Int32.TryParse(mi.Tag as string, out width))
						mi.IsChecked = (width == _currentObteZo.InputFormat.FrameLineWidth);
				}
			}
		}

		#endregion // ObteZo Connection

		// ***********************************
		//				METHODS
		// ***********************************

		#region Sidebar Handling

		internal void UpdateFindSidebars(Sidebar oldSidebar)
		{
			// remove event handlers of the former sidebar
			RemoveFindSidebarHandlers(oldSidebar);

			// Without a bound ObteZo nothing more happens here; RegisterObteZo calls this method
			// again once a control is set.
			if (_currentObteZo != null)
			{
				// rElement is whatever currently stands in the ribbon for Find, either the XAML
				// dialog button or the split button.
				FrameworkElement rElement = m_dictionaryFind[RibbonItem.TXITEM_Find.ToString()];
				FrameworkElement newRibbonItem = null;

				if (m_findHorizontalSidebar_sidebar == null &&
					m_findSidebar_sidebar == null)
				{ // no sidebars > update UI
					// With no sidebars and the dialog button already in place, there is nothing to
					// swap.
					if (!(rElement is RibbonSplitButton))
						return;

					// use the dialog button
					newRibbonItem = m_dictionaryFind[FindItems.TXITEM_Find_Dialog.ToString()];
				}
				else
				{ // update sidebar event handling
					bool horizontalAvailable, verticalAvailable;
					bool horizontalShown = false, verticalShown = false, horizontalPinned = false,
						 verticalPinned = false, headerVertDown = false, headerHorzDown = false;

					// The assignment records availability and tests it at once. When both sidebars
					// exist, the vertical one is read second, so its dialog bounds are the ones
					// kept.
					if (horizontalAvailable = m_findHorizontalSidebar_sidebar != null)
					{
						// This is true when the sidebar currently shows the Find content.
						headerHorzDown = m_findHorizontalSidebar_sidebar.ContentLayout ==
										 Sidebar.SidebarContentLayout.Find;

                        m_findDialogLocation = m_findHorizontalSidebar_sidebar.DialogLocation;
                        m_findDialogSize = m_findHorizontalSidebar_sidebar.DialogSize;

						horizontalShown = m_findHorizontalSidebar_sidebar.IsShown;
						horizontalPinned = m_findHorizontalSidebar_sidebar.IsPinned;

						// Removing before adding leaves exactly one subscription of each handler,
						// however often this update runs for the same sidebar.
						dpPinned.RemoveValueChanged(m_findHorizontalSidebar_sidebar,
													new EventHandler(Sidebar_FindSidebars_IsPinnedChanged));
						dpPinned.AddValueChanged(m_findHorizontalSidebar_sidebar,
												 new EventHandler(Sidebar_FindSidebars_IsPinnedChanged));

						dpShown.RemoveValueChanged(m_findHorizontalSidebar_sidebar,
											       new EventHandler(Sidebar_FindSidebars_IsShownChanged));
						dpShown.AddValueChanged(m_findHorizontalSidebar_sidebar,
											    new EventHandler(Sidebar_FindSidebars_IsShownChanged));

						dpContentLayout.RemoveValueChanged(m_findHorizontalSidebar_sidebar,
														   new EventHandler(Sidebar_FindSidebars_ContentLayoutChanged));
						dpContentLayout.AddValueChanged(m_findHorizontalSidebar_sidebar,
														new EventHandler(Sidebar_FindSidebars_ContentLayoutChanged));

						m_findHorizontalSidebar_sidebar.DialogOpening -= new EventHandler(Sidebar_DialogOpening);
						m_findHorizontalSidebar_sidebar.DialogOpening += new EventHandler(Sidebar_DialogOpening);

						m_findHorizontalSidebar_sidebar.DialogClosed -= new EventHandler(Sidebar_DialogClosed);
						m_findHorizontalSidebar_sidebar.DialogClosed += new EventHandler(Sidebar_DialogClosed);
					}

					if (verticalAvailable = m_findSidebar_sidebar != null)
					{
						// The vertical sidebar's values are read in the same way as the horizontal
						// one's above.
						headerVertDown = m_findSidebar_sidebar.ContentLayout == 
										 Sidebar.SidebarContentLayout.Find;

                        m_findDialogLocation = m_findSidebar_sidebar.DialogLocation;
                        m_findDialogSize = m_findSidebar_sidebar.DialogSize;

						verticalShown = m_findSidebar_sidebar.IsShown;
						verticalPinned = m_findSidebar_sidebar.IsPinned;

						dpPinned.RemoveValueChanged(m_findSidebar_sidebar,
													new EventHandler(Sidebar_FindSidebars_IsPinnedChanged));
						dpPinned.AddValueChanged(m_findSidebar_sidebar,
												 new EventHandler(Sidebar_FindSidebars_IsPinnedChanged));

						dpShown.RemoveValueChanged(m_findSidebar_sidebar,
											       new EventHandler(Sidebar_FindSidebars_IsShownChanged));
						dpShown.AddValueChanged(m_findSidebar_sidebar,
											    new EventHandler(Sidebar_FindSidebars_IsShownChanged));

						dpContentLayout.RemoveValueChanged(m_findSidebar_sidebar,
														   new EventHandler(Sidebar_FindSidebars_ContentLayoutChanged));
						dpContentLayout.AddValueChanged(m_findSidebar_sidebar,
														new EventHandler(Sidebar_FindSidebars_ContentLayoutChanged));

						m_findSidebar_sidebar.DialogOpening -= new EventHandler(Sidebar_DialogOpening);
						m_findSidebar_sidebar.DialogOpening += new EventHandler(Sidebar_DialogOpening);

						m_findSidebar_sidebar.DialogClosed -= new EventHandler(Sidebar_DialogClosed);
						m_findSidebar_sidebar.DialogClosed += new EventHandler(Sidebar_DialogClosed);
					}

					// Sets the checks and returns the split button only when it is not yet in the
					// ribbon, otherwise null.
					newRibbonItem = UpdateFindRibbonItems(headerVertDown, headerHorzDown,
						rElement, verticalAvailable, horizontalAvailable,
						verticalShown, horizontalShown, verticalPinned, horizontalPinned);
				}

				if (newRibbonItem != null)
				{ // overwrite ribbon item
                    // Hands the old element, the Find dictionary and the new element to the helper
                    // that performs the swap.
                    RibbonTabHelper.ReplaceItem(rElement, m_dictionaryFind, newRibbonItem);
				}
			}
		}

		/// <summary>
		/// Detaches everything UpdateFindSidebars attached to one sidebar. A null argument is
		/// ignored, so callers can pass empty slots.
		/// </summary>
		void RemoveFindSidebarHandlers(Sidebar oldSidebar)
		{
			if (oldSidebar != null)
			{ // remove event handlers
				dpPinned.RemoveValueChanged(oldSidebar,
											new EventHandler(Sidebar_FindSidebars_IsPinnedChanged));
				dpShown.RemoveValueChanged(oldSidebar,
					   					   new EventHandler(Sidebar_FindSidebars_IsShownChanged));
				dpContentLayout.RemoveValueChanged(oldSidebar,
												  new EventHandler(Sidebar_FindSidebars_ContentLayoutChanged));

				oldSidebar.DialogOpening -= new EventHandler(Sidebar_DialogOpening);
				oldSidebar.DialogClosed -= new EventHandler(Sidebar_DialogClosed);
			}
		}

		/// <summary>
		/// Computes the split button and menu item checks from the two sidebars' states and reports
		/// whether the split button must replace the current ribbon item.
		/// </summary>
		FrameworkElement UpdateFindRibbonItems(bool headerVertDown, bool headerHorzDown,
			FrameworkElement rElement, bool verticalAvailable, bool horizontalAvailable,
			bool verticalShown, bool horizontalShown, bool verticalPinned, bool horizontalPinned)
		{
			// The menu-item and split-button handlers are suspended while checks are set here, so
			// these assignments do not show, hide or pin sidebars.
			_suspendRibbonItemCheckedChanged = false;

			RibbonSplitButton findSplitButton = m_dictionaryFind[FindItems.TXITEM_Find_Sidebars.ToString()]
				as RibbonSplitButton;

			// header button
			findSplitButton.IsChecked = ((headerVertDown && verticalShown) ||
										 (headerHorzDown && horizontalShown));

			// vertical side bar
			RibbonMenuItem verticalSidebars = m_dictionaryFind[FindItems.TXITEM_Find_Sidebars_Vertical.ToString()]
												as RibbonMenuItem;
			
			// A collapsed item cannot be clicked, so user clicks reach the menu handler only for
			// sidebars that exist.
			verticalSidebars.Visibility = (verticalAvailable ? Visibility.Visible : Visibility.Collapsed);

			if (verticalAvailable)
			{
				// Example: with the vertical sidebar unpinned on Find and the horizontal one
				// pinned on Replace, false || !(true && false) gives true. With the horizontal one
				// pinned on Find and the vertical one unpinned, false || !true gives false.
				verticalSidebars.IsChecked = (verticalPinned && headerVertDown) ||
											 !(horizontalPinned && headerHorzDown);
			}

			// horizontal side bar
			RibbonMenuItem horizontalSidebars = m_dictionaryFind[FindItems.TXITEM_Find_Sidebars_Horizontal.ToString()]
												as RibbonMenuItem;

			horizontalSidebars.Visibility = (horizontalAvailable ? Visibility.Visible : Visibility.Collapsed);

			if (horizontalAvailable)
			{
				// Example: with the horizontal sidebar pinned on Find and the vertical one not
				// pinned, true && !false gives true. If both are pinned on Find, the vertical item
				// is checked and this one is not.
				horizontalSidebars.IsChecked = (horizontalPinned && headerHorzDown) &&
											   !(verticalPinned && headerVertDown);
			}

			// The handlers may act again once all checks are set.
			_suspendRibbonItemCheckedChanged = true;

			// does the ribbon item need to be replaced?
			if (rElement == findSplitButton)
				return null;

			// The split button is returned only while the dialog button still stands in the
			// ribbon, so the caller swaps it in.
			return findSplitButton;
		}

		internal void UpdateGotoSidebars(Sidebar oldSidebar)
		{
			// remove event handlers of the former sidebar
			RemoveGotoSidebarHandlers(oldSidebar);

			// Goto follows the same flow as UpdateFindSidebars, plus the pinned-flag adjustment
			// before the checks are computed.
			if (_currentObteZo != null)
			{
				FrameworkElement rElement = m_dictionaryGoto[RibbonItem.TXITEM_Goto.ToString()];
				FrameworkElement newRibbonItem = null;

				if (m_gotoHorizontalSidebar_sidebar == null &&
					m_gotoSidebar_sidebar == null)
				{ // no sidebars > update UI
					if (!(rElement is RibbonSplitButton))
						return;

					// use the dialog button
					newRibbonItem = m_dictionaryGoto[GotoItems.TXITEM_Goto_Dialog.ToString()];
				}
				else
				{ // update sidebar event handling
					bool horizontalAvailable, verticalAvailable;
					bool horizontalShown = false, verticalShown = false, horizontalPinned = false,
						 verticalPinned = false, headerVertDown = false, headerHorzDown = false;

					if (horizontalAvailable = m_gotoHorizontalSidebar_sidebar != null)
					{
                        // Here the location is read before the layout test. Order does not matter,
                        // because both only read the sidebar.
                        m_gotoDialogLocation = m_gotoHorizontalSidebar_sidebar.DialogLocation;

						headerHorzDown = m_gotoHorizontalSidebar_sidebar.ContentLayout ==
										 Sidebar.SidebarContentLayout.Goto;

                        m_gotoDialogSize = m_gotoHorizontalSidebar_sidebar.DialogSize;

						horizontalShown = m_gotoHorizontalSidebar_sidebar.IsShown;
						horizontalPinned = m_gotoHorizontalSidebar_sidebar.IsPinned;

						dpPinned.RemoveValueChanged(m_gotoHorizontalSidebar_sidebar,
													new EventHandler(Sidebar_GotoSidebars_IsPinnedChanged));
						dpPinned.AddValueChanged(m_gotoHorizontalSidebar_sidebar,
												 new EventHandler(Sidebar_GotoSidebars_IsPinnedChanged));

						dpShown.RemoveValueChanged(m_gotoHorizontalSidebar_sidebar,
											       new EventHandler(Sidebar_GotoSidebars_IsShownChanged));
						dpShown.AddValueChanged(m_gotoHorizontalSidebar_sidebar,
											    new EventHandler(Sidebar_GotoSidebars_IsShownChanged));

						dpContentLayout.RemoveValueChanged(m_gotoHorizontalSidebar_sidebar,
														   new EventHandler(Sidebar_GotoSidebars_ContentLayoutChanged));
						dpContentLayout.AddValueChanged(m_gotoHorizontalSidebar_sidebar,
														new EventHandler(Sidebar_GotoSidebars_ContentLayoutChanged));

						m_gotoHorizontalSidebar_sidebar.DialogOpening -= new EventHandler(Sidebar_DialogOpening);
						m_gotoHorizontalSidebar_sidebar.DialogOpening += new EventHandler(Sidebar_DialogOpening);

						m_gotoHorizontalSidebar_sidebar.DialogClosed -= new EventHandler(Sidebar_DialogClosed);
						m_gotoHorizontalSidebar_sidebar.DialogClosed += new EventHandler(Sidebar_DialogClosed);
					}

					if (verticalAvailable = m_gotoSidebar_sidebar != null)
					{
						headerVertDown = m_gotoSidebar_sidebar.ContentLayout == 
										 Sidebar.SidebarContentLayout.Goto;

						m_gotoDialogLocation = m_gotoSidebar_sidebar.DialogLocation;
						m_gotoDialogSize = m_gotoSidebar_sidebar.DialogSize;

						verticalShown = m_gotoSidebar_sidebar.IsShown;
						verticalPinned = m_gotoSidebar_sidebar.IsPinned;

						dpPinned.RemoveValueChanged(m_gotoSidebar_sidebar,
													new EventHandler(Sidebar_GotoSidebars_IsPinnedChanged));
						dpPinned.AddValueChanged(m_gotoSidebar_sidebar,
												 new EventHandler(Sidebar_GotoSidebars_IsPinnedChanged));

						dpShown.RemoveValueChanged(m_gotoSidebar_sidebar,
											       new EventHandler(Sidebar_GotoSidebars_IsShownChanged));
						dpShown.AddValueChanged(m_gotoSidebar_sidebar,
											    new EventHandler(Sidebar_GotoSidebars_IsShownChanged));

						dpContentLayout.RemoveValueChanged(m_gotoSidebar_sidebar,
														   new EventHandler(Sidebar_GotoSidebars_ContentLayoutChanged));
						dpContentLayout.AddValueChanged(m_gotoSidebar_sidebar,
														new EventHandler(Sidebar_GotoSidebars_ContentLayoutChanged));

						m_gotoSidebar_sidebar.DialogOpening -= new EventHandler(Sidebar_DialogOpening);
						m_gotoSidebar_sidebar.DialogOpening += new EventHandler(Sidebar_DialogOpening);

						m_gotoSidebar_sidebar.DialogClosed -= new EventHandler(Sidebar_DialogClosed);
						m_gotoSidebar_sidebar.DialogClosed += new EventHandler(Sidebar_DialogClosed);
					}

					// Example: if the vertical sidebar is pinned and the horizontal one is pinned
					// but hidden, horizontalPinned becomes false. If the vertical one is not
					// pinned, horizontalPinned keeps its own value.
					horizontalPinned = verticalPinned ? horizontalShown : horizontalPinned;
					// Example: a hidden, pinned vertical sidebar keeps its pin when
					// horizontalPinned is false, since !false && true is true. It loses it when
					// the horizontal one is pinned and shown, since !true && true is false. A
					// shown vertical sidebar always keeps its own pin value here.
					verticalPinned = !verticalShown ? (!horizontalPinned && verticalPinned) : verticalPinned;

					newRibbonItem = UpdateGotoRibbonItems(headerVertDown, headerHorzDown,
						rElement, verticalAvailable, horizontalAvailable,
						verticalShown, horizontalShown, verticalPinned, horizontalPinned);
				}

				if (newRibbonItem != null)
				{ // overwrite ribbon item
                    RibbonTabHelper.ReplaceItem(rElement, m_dictionaryGoto, newRibbonItem);
				}
			}
		}

		void RemoveGotoSidebarHandlers(Sidebar oldSidebar)
		{
			if (oldSidebar != null)
			{ // remove event handlers
				dpPinned.RemoveValueChanged(oldSidebar,
											new EventHandler(Sidebar_GotoSidebars_IsPinnedChanged));
				dpShown.RemoveValueChanged(oldSidebar,
					   					   new EventHandler(Sidebar_GotoSidebars_IsShownChanged));
				dpContentLayout.RemoveValueChanged(oldSidebar,
												  new EventHandler(Sidebar_GotoSidebars_ContentLayoutChanged));

				oldSidebar.DialogOpening -= new EventHandler(Sidebar_DialogOpening);
				oldSidebar.DialogClosed -= new EventHandler(Sidebar_DialogClosed);
			}
		}

		/// <summary>
		/// Applies the same check formulas as UpdateFindRibbonItems to the Goto items, using the
		/// pinned flags adjusted by the caller.
		/// </summary>
		FrameworkElement UpdateGotoRibbonItems(bool headerVertDown, bool headerHorzDown,
			FrameworkElement rElement, bool verticalAvailable, bool horizontalAvailable,
			bool verticalShown, bool horizontalShown, bool verticalPinned, bool horizontalPinned)
		{
			_suspendRibbonItemCheckedChanged = false;

			RibbonSplitButton gotoSplitButton = m_dictionaryGoto[GotoItems.TXITEM_Goto_Sidebars.ToString()]
				as RibbonSplitButton;

			// header button
			gotoSplitButton.IsChecked = ((headerVertDown && verticalShown) ||
										 (headerHorzDown && horizontalShown));

			// vertical side bar
			RibbonMenuItem verticalSidebars = m_dictionaryGoto[GotoItems.TXITEM_Goto_Sidebars_Vertical.ToString()]
												as RibbonMenuItem;
			
			// The Goto menu items are collapsed when their sidebar is missing.
			verticalSidebars.Visibility = (verticalAvailable ? Visibility.Visible : Visibility.Collapsed);

			if (verticalAvailable)
			{
				verticalSidebars.IsChecked = (verticalPinned && headerVertDown) ||
											 !(horizontalPinned && headerHorzDown);
			}

			// horizontal side bar
			RibbonMenuItem horizontalSidebars = m_dictionaryGoto[GotoItems.TXITEM_Goto_Sidebars_Horizontal.ToString()]
												as RibbonMenuItem;

			horizontalSidebars.Visibility = (horizontalAvailable ? Visibility.Visible : Visibility.Collapsed);

			if (horizontalAvailable)
			{
				horizontalSidebars.IsChecked = (horizontalPinned && headerHorzDown) &&
											   !(verticalPinned && headerVertDown);
			}

			_suspendRibbonItemCheckedChanged = true;

			// does the ribbon item need to be replaced?
			if (rElement == gotoSplitButton)
				return null;

			return gotoSplitButton;
		}

		internal void UpdateReplaceSidebars(Sidebar oldSidebar)
		{
			// remove event handlers of the former sidebar
			RemoveReplaceSidebarHandlers(oldSidebar);

			// Replace follows the same flow as the Goto update, including the pinned-flag
			// adjustment.
			if (_currentObteZo != null)
			{
				FrameworkElement rElement = m_dictionaryReplace[RibbonItem.TXITEM_Replace.ToString()];
				FrameworkElement newRibbonItem = null;

				if (m_replaceHorizontalSidebar_sidebar == null &&
					m_replaceSidebar_sidebar == null)
				{ // no sidebars > update UI
					if (!(rElement is RibbonSplitButton))
						return;

					// use the dialog button
					newRibbonItem = m_dictionaryReplace[ReplaceItems.TXITEM_Replace_Dialog.ToString()];
				}
				else
				{ // update sidebar event handling
					bool horizontalAvailable, verticalAvailable;
					bool horizontalShown = false, verticalShown = false, horizontalPinned = false,
						 verticalPinned = false, headerVertDown = false, headerHorzDown = false;

					if (horizontalAvailable = m_replaceHorizontalSidebar_sidebar != null)
					{
						headerHorzDown = m_replaceHorizontalSidebar_sidebar.ContentLayout ==
										 Sidebar.SidebarContentLayout.Replace;

                        m_replaceDialogLocation = m_replaceHorizontalSidebar_sidebar.DialogLocation;
                        m_replaceDialogSize = m_replaceHorizontalSidebar_sidebar.DialogSize;

						horizontalShown = m_replaceHorizontalSidebar_sidebar.IsShown;
						horizontalPinned = m_replaceHorizontalSidebar_sidebar.IsPinned;

						dpPinned.RemoveValueChanged(m_replaceHorizontalSidebar_sidebar,
													new EventHandler(Sidebar_ReplaceSidebars_IsPinnedChanged));
						dpPinned.AddValueChanged(m_replaceHorizontalSidebar_sidebar,
												 new EventHandler(Sidebar_ReplaceSidebars_IsPinnedChanged));

						dpShown.RemoveValueChanged(m_replaceHorizontalSidebar_sidebar,
											       new EventHandler(Sidebar_ReplaceSidebars_IsShownChanged));
						dpShown.AddValueChanged(m_replaceHorizontalSidebar_sidebar,
											    new EventHandler(Sidebar_ReplaceSidebars_IsShownChanged));

						dpContentLayout.RemoveValueChanged(m_replaceHorizontalSidebar_sidebar,
														   new EventHandler(Sidebar_ReplaceSidebars_ContentLayoutChanged));
						dpContentLayout.AddValueChanged(m_replaceHorizontalSidebar_sidebar,
														new EventHandler(Sidebar_ReplaceSidebars_ContentLayoutChanged));

						m_replaceHorizontalSidebar_sidebar.DialogOpening -= new EventHandler(Sidebar_DialogOpening);
						m_replaceHorizontalSidebar_sidebar.DialogOpening += new EventHandler(Sidebar_DialogOpening);

						m_replaceHorizontalSidebar_sidebar.DialogClosed -= new EventHandler(Sidebar_DialogClosed);
						m_replaceHorizontalSidebar_sidebar.DialogClosed += new EventHandler(Sidebar_DialogClosed);
					}

					if (verticalAvailable = m_replaceSidebar_sidebar != null)
					{
						headerVertDown = m_replaceSidebar_sidebar.ContentLayout == 
										 Sidebar.SidebarContentLayout.Replace;

                        m_replaceDialogLocation = m_replaceSidebar_sidebar.DialogLocation;
                        m_replaceDialogSize = m_replaceSidebar_sidebar.DialogSize;

						verticalShown = m_replaceSidebar_sidebar.IsShown;
						verticalPinned = m_replaceSidebar_sidebar.IsPinned;

						dpPinned.RemoveValueChanged(m_replaceSidebar_sidebar,
													new EventHandler(Sidebar_ReplaceSidebars_IsPinnedChanged));
						dpPinned.AddValueChanged(m_replaceSidebar_sidebar,
												 new EventHandler(Sidebar_ReplaceSidebars_IsPinnedChanged));

						dpShown.RemoveValueChanged(m_replaceSidebar_sidebar,
											       new EventHandler(Sidebar_ReplaceSidebars_IsShownChanged));
						dpShown.AddValueChanged(m_replaceSidebar_sidebar,
											    new EventHandler(Sidebar_ReplaceSidebars_IsShownChanged));

						dpContentLayout.RemoveValueChanged(m_replaceSidebar_sidebar,
														   new EventHandler(Sidebar_ReplaceSidebars_ContentLayoutChanged));
						dpContentLayout.AddValueChanged(m_replaceSidebar_sidebar,
														new EventHandler(Sidebar_ReplaceSidebars_ContentLayoutChanged));

						m_replaceSidebar_sidebar.DialogOpening -= new EventHandler(Sidebar_DialogOpening);
						m_replaceSidebar_sidebar.DialogOpening += new EventHandler(Sidebar_DialogOpening);

						m_replaceSidebar_sidebar.DialogClosed -= new EventHandler(Sidebar_DialogClosed);
						m_replaceSidebar_sidebar.DialogClosed += new EventHandler(Sidebar_DialogClosed);
					}

					// The same adjustment as for Goto applies: a pinned vertical sidebar makes the
					// horizontal pin follow the horizontal shown state.
					horizontalPinned = verticalPinned ? horizontalShown : horizontalPinned;
					verticalPinned = !verticalShown ? (!horizontalPinned && verticalPinned) : verticalPinned;

					newRibbonItem = UpdateReplaceRibbonItems(headerVertDown, headerHorzDown,
						rElement, verticalAvailable, horizontalAvailable,
						verticalShown, horizontalShown, verticalPinned, horizontalPinned);
				}

				if (newRibbonItem != null)
				{ // overwrite ribbon item
                    RibbonTabHelper.ReplaceItem(rElement, m_dictionaryReplace, newRibbonItem);
				}
			}
		}

		void RemoveReplaceSidebarHandlers(Sidebar oldSidebar)
		{
			if (oldSidebar != null)
			{ // remove event handlers
				dpPinned.RemoveValueChanged(oldSidebar,
											new EventHandler(Sidebar_ReplaceSidebars_IsPinnedChanged));
				dpShown.RemoveValueChanged(oldSidebar,
					   					   new EventHandler(Sidebar_ReplaceSidebars_IsShownChanged));
				dpContentLayout.RemoveValueChanged(oldSidebar,
												  new EventHandler(Sidebar_ReplaceSidebars_ContentLayoutChanged));

				oldSidebar.DialogOpening -= new EventHandler(Sidebar_DialogOpening);
				oldSidebar.DialogClosed -= new EventHandler(Sidebar_DialogClosed);
			}
		}

		/// <summary>
		/// Applies the same check formulas as for Find to the Replace items.
		/// </summary>
		FrameworkElement UpdateReplaceRibbonItems(bool headerVertDown, bool headerHorzDown,
			FrameworkElement rElement, bool verticalAvailable, bool horizontalAvailable,
			bool verticalShown, bool horizontalShown, bool verticalPinned, bool horizontalPinned)
		{
			_suspendRibbonItemCheckedChanged = false;

			RibbonSplitButton replaceSplitButton = m_dictionaryReplace[ReplaceItems.TXITEM_Replace_Sidebars.ToString()]
				as RibbonSplitButton;

			// header button
			replaceSplitButton.IsChecked = ((headerVertDown && verticalShown) ||
											(headerHorzDown && horizontalShown));

			// vertical side bar
			RibbonMenuItem verticalSidebars = m_dictionaryReplace[ReplaceItems.TXITEM_Replace_Sidebars_Vertical.ToString()]
												as RibbonMenuItem;
			
			verticalSidebars.Visibility = (verticalAvailable ? Visibility.Visible : Visibility.Collapsed);

			if (verticalAvailable)
			{
				verticalSidebars.IsChecked = (verticalPinned && headerVertDown) ||
											 !(horizontalPinned && headerHorzDown);
			}

			// horizontal side bar
			RibbonMenuItem horizontalSidebars = m_dictionaryReplace[ReplaceItems.TXITEM_Replace_Sidebars_Horizontal.ToString()]
												as RibbonMenuItem;

			horizontalSidebars.Visibility = (horizontalAvailable ? Visibility.Visible : Visibility.Collapsed);

			if (horizontalAvailable)
			{
				horizontalSidebars.IsChecked = (horizontalPinned && headerHorzDown) &&
											   !(verticalPinned && headerVertDown);
			}

			_suspendRibbonItemCheckedChanged = true;

			// does the ribbon item need to be replaced?
			if (rElement == replaceSplitButton)
				return null;

			return replaceSplitButton;
		}
		
		/// <summary>
		/// Unlike the other updates, this does not require a bound obtezo, because no ribbon
		/// item is swapped. It tracks pinned state and dialog bounds only.
		/// </summary>
		internal void UpdateStylesSidebar(Sidebar oldSidebar)
		{
			// remove event handlers of the former sidebar
			RemoveStylesSidebarHandlers(oldSidebar);

			// Only IsPinned is watched for the styles sidebar; its shown state and content layout
			// are not tracked here.
			if (m_stylesSidebar_sidebar != null)
			{
				m_stylesDialogLocation = m_stylesSidebar_sidebar.DialogLocation;
				m_stylesDialogSize = m_stylesSidebar_sidebar.DialogSize;

				dpPinned.RemoveValueChanged(m_stylesSidebar_sidebar,
											new EventHandler(Sidebar_StylesSidebars_IsPinnedChanged));
				dpPinned.AddValueChanged(m_stylesSidebar_sidebar, 
										 new EventHandler(Sidebar_StylesSidebars_IsPinnedChanged));

				m_stylesSidebar_sidebar.DialogOpening -= new EventHandler(Sidebar_DialogOpening);
				m_stylesSidebar_sidebar.DialogOpening += new EventHandler(Sidebar_DialogOpening);

				m_stylesSidebar_sidebar.DialogClosed -= new EventHandler(Sidebar_DialogClosed);
				m_stylesSidebar_sidebar.DialogClosed += new EventHandler(Sidebar_DialogClosed);
			}
		}

		/// <summary>
		/// Detaches the pin watcher and the dialog handlers from a styles sidebar; null is ignored.
		/// </summary>
		void RemoveStylesSidebarHandlers(Sidebar oldSidebar)
		{
			// remove event handler
			if (oldSidebar != null)
			{
				dpPinned.RemoveValueChanged(oldSidebar, new EventHandler(Sidebar_StylesSidebars_IsPinnedChanged));

				oldSidebar.DialogOpening -= new EventHandler(Sidebar_DialogOpening);
				oldSidebar.DialogClosed -= new EventHandler(Sidebar_DialogClosed);
			}
		}

		void Sidebar_StylesSidebars_IsPinnedChanged(object sender, EventArgs e)
		{
			// Pin changes are recorded only while the sidebar shows Styles, so pinning it for
			// other content does not change the stored value.
			if (_processSidebarEvents)
			{
				Sidebar s = sender as Sidebar;

				if (s.ContentLayout == Sidebar.SidebarContentLayout.Styles)
				{ // only store the state for the styles content layout
					_stylesSidebarIsPinned = s.IsPinned;
				}
			}
		}

		/// <summary>
		/// Reloads every DPI-dependent image at the given DPI. The code-built split buttons and
		/// menu items are reached through their dictionary keys. The split buttons' images are
		/// requested by enum name, even though their Name was changed in the constructor.
		/// </summary>
		void UpdateLargeImages(double dpi)
		{
			string name;

			// header ribbon buttons
			name = FindItems.TXITEM_Find_Sidebars.ToString();
			(m_dictionaryFind[name] as RibbonSplitButton).SmallImageSource =
				ResourceProvider.ProvideImage(name, ImageProvider.ImageKind.Bitmap16, dpi);

			name = FindItems.TXITEM_Find_Sidebars_Vertical.ToString();
			(m_dictionaryFind[name] as RibbonMenuItem).ImageSource =
				ResourceProvider.ProvideImage(name, ImageProvider.ImageKind.Bitmap16, dpi);

			name = FindItems.TXITEM_Find_Sidebars_Horizontal.ToString();
			(m_dictionaryFind[name] as RibbonMenuItem).ImageSource =
				ResourceProvider.ProvideImage(name, ImageProvider.ImageKind.Bitmap16, dpi);

			name = GotoItems.TXITEM_Goto_Sidebars.ToString();
			(m_dictionaryGoto[name] as RibbonSplitButton).SmallImageSource =
				ResourceProvider.ProvideImage(name, ImageProvider.ImageKind.Bitmap16, dpi);

			name = GotoItems.TXITEM_Goto_Sidebars_Vertical.ToString();
			(m_dictionaryGoto[name] as RibbonMenuItem).ImageSource =
				ResourceProvider.ProvideImage(name, ImageProvider.ImageKind.Bitmap16, dpi);

			name = GotoItems.TXITEM_Goto_Sidebars_Horizontal.ToString();
			(m_dictionaryGoto[name] as RibbonMenuItem).ImageSource =
				ResourceProvider.ProvideImage(name, ImageProvider.ImageKind.Bitmap16, dpi);

			name = ReplaceItems.TXITEM_Replace_Sidebars.ToString();
			(m_dictionaryReplace[name] as RibbonSplitButton).SmallImageSource =
				ResourceProvider.ProvideImage(name, ImageProvider.ImageKind.Bitmap16, dpi);

			name = ReplaceItems.TXITEM_Replace_Sidebars_Vertical.ToString();
			(m_dictionaryReplace[name] as RibbonMenuItem).ImageSource =
				ResourceProvider.ProvideImage(name, ImageProvider.ImageKind.Bitmap16, dpi);

			name = ReplaceItems.TXITEM_Replace_Sidebars_Horizontal.ToString();
			(m_dictionaryReplace[name] as RibbonMenuItem).ImageSource =
				ResourceProvider.ProvideImage(name, ImageProvider.ImageKind.Bitmap16, dpi);

			// culture dependent images
			ImageProvider.ImageSetting forceCultureSetting = new ImageProvider.ImageSetting
				{
					CheckCulture = true
				};

			// Bold, Italic and Underline request their images with culture checking turned on in
			// the image settings.
			TXITEM_Bold.SmallImageSource = ResourceProvider.ProvideImage(TXITEM_Bold.Name, 
				ImageProvider.ImageKind.Bitmap16, dpi, forceCultureSetting);
			TXITEM_Italic.SmallImageSource = ResourceProvider.ProvideImage(TXITEM_Italic.Name,
				ImageProvider.ImageKind.Bitmap16, dpi, forceCultureSetting);
			TXITEM_Underline.SmallImageSource = ResourceProvider.ProvideImage(TXITEM_Underline.Name,
				ImageProvider.ImageKind.Bitmap16, dpi, forceCultureSetting);

			// other small images
			ResourceProvider.ProvideImages(this.Items, Enum.GetValues(typeof(NoSmallImageItems)), dpi);

			// drop-down buttons
			ResourceProvider.ProvideImages(new FrameworkElement[] { TXITEM_Paste, TXITEM_StyleName }, dpi);

			// list gallery images
			ResourceProvider.ProvideImage(TXITEM_NumberedList_Gallery_ArabicNumbers, ImageProvider.ImageKind.ListGallery, dpi);
			ResourceProvider.ProvideImage(TXITEM_NumberedList_Gallery_CapitalLetters, ImageProvider.ImageKind.ListGallery, dpi);
			ResourceProvider.ProvideImage(TXITEM_NumberedList_Gallery_Letters, ImageProvider.ImageKind.ListGallery, dpi);
			ResourceProvider.ProvideImage(TXITEM_NumberedList_Gallery_RomanNumbers, ImageProvider.ImageKind.ListGallery, dpi);
			ResourceProvider.ProvideImage(TXITEM_NumberedList_Gallery_SmallRomanNumbers, ImageProvider.ImageKind.ListGallery, dpi);
			ResourceProvider.ProvideImage(TXITEM_StructuredList_Gallery_ArabicNumbers, ImageProvider.ImageKind.ListGallery, dpi);
			ResourceProvider.ProvideImage(TXITEM_StructuredList_Gallery_CapitalLetters, ImageProvider.ImageKind.ListGallery, dpi);
			ResourceProvider.ProvideImage(TXITEM_StructuredList_Gallery_Letters, ImageProvider.ImageKind.ListGallery, dpi);
			ResourceProvider.ProvideImage(TXITEM_StructuredList_Gallery_RomanNumbers, ImageProvider.ImageKind.ListGallery, dpi);
			ResourceProvider.ProvideImage(TXITEM_StructuredList_Gallery_SmallRomanNumbers, ImageProvider.ImageKind.ListGallery, dpi);
		}

		void RibbonTab_Home_Loaded(object sender, RoutedEventArgs e)
		{
			// Without a presentation source nothing happens and _activated stays false, so the
			// property callbacks stay inactive too.
			PresentationSource source = PresentationSource.FromVisual(this);
			if (source != null)
			{
				// Transforming (96, 96) with the device matrix gives the effective DPI. At a scale
				// of 1.5 it yields (144, 144), and X is used for all images.
				m_imageProviderDpi = source.CompositionTarget.TransformToDevice.Transform(
					new Point(96, 96));

				UpdateLargeImages(m_imageProviderDpi.X);

				// This is set before the sidebars are resolved; from now on name changes are
				// handled by the property callbacks.
				_activated = true;

				// establish connections to sidebars
				if (this.FindHorizontalSidebar.Length > 0 || this.FindSidebar.Length > 0)
				{
					// Each configured name is resolved and linked to the bound ObteZo's name, or
					// to null when none is bound. UpdateFindSidebars then runs once for both
					// slots.
					if (this.FindHorizontalSidebar.Length > 0)
					{
						m_findHorizontalSidebar_sidebar = RibbonTabHelper.FindItemOutsideRibbon(this, this.FindHorizontalSidebar,
							typeof(Sidebar)) as Sidebar;

                        RibbonTabHelper.UpdateSidebarConnection(m_findHorizontalSidebar_sidebar, this.BoundObteZo != null ? this.BoundObteZo.Name : null);
					}

					if (this.FindSidebar.Length > 0)
					{
						m_findSidebar_sidebar = RibbonTabHelper.FindItemOutsideRibbon(this, this.FindSidebar,
							typeof(Sidebar)) as Sidebar;

                        RibbonTabHelper.UpdateSidebarConnection(m_findSidebar_sidebar, this.BoundObteZo != null ? this.BoundObteZo.Name : null);
					}

					// A null old sidebar means there are no earlier handlers to remove.
					UpdateFindSidebars(null);
				}

				if (this.ReplaceHorizontalSidebar.Length > 0 || this.ReplaceSidebar.Length > 0)
				{
					// Replace slots are resolved and linked the same way as Find.
					if (this.ReplaceHorizontalSidebar.Length > 0)
					{
						m_replaceHorizontalSidebar_sidebar = RibbonTabHelper.FindItemOutsideRibbon(this, this.ReplaceHorizontalSidebar,
							typeof(Sidebar)) as Sidebar;

                        RibbonTabHelper.UpdateSidebarConnection(m_replaceHorizontalSidebar_sidebar, this.BoundObteZo != null ? this.BoundObteZo.Name : null);
					}

					if (this.ReplaceSidebar.Length > 0)
					{
						m_replaceSidebar_sidebar = RibbonTabHelper.FindItemOutsideRibbon(this, this.ReplaceSidebar,
							typeof(Sidebar)) as Sidebar;

                        RibbonTabHelper.UpdateSidebarConnection(m_replaceSidebar_sidebar, this.BoundObteZo != null ? this.BoundObteZo.Name : null);
					}

					UpdateReplaceSidebars(null);
				}

				if (this.GotoHorizontalSidebar.Length > 0 || this.GotoSidebar.Length > 0)
				{
					// Goto slots are resolved and linked the same way.
					if (this.GotoHorizontalSidebar.Length > 0)
					{
						m_gotoHorizontalSidebar_sidebar = RibbonTabHelper.FindItemOutsideRibbon(this, this.GotoHorizontalSidebar,
							typeof(Sidebar)) as Sidebar;

                        RibbonTabHelper.UpdateSidebarConnection(m_gotoHorizontalSidebar_sidebar, this.BoundObteZo != null ? this.BoundObteZo.Name : null);
					}

					if (this.GotoSidebar.Length > 0)
					{
						m_gotoSidebar_sidebar = RibbonTabHelper.FindItemOutsideRibbon(this, this.GotoSidebar,
							typeof(Sidebar)) as Sidebar;

                        RibbonTabHelper.UpdateSidebarConnection(m_gotoSidebar_sidebar, this.BoundObteZo != null ? this.BoundObteZo.Name : null);
					}

					UpdateGotoSidebars(null);
				}

				if (this.StylesSidebar.Length > 0)
				{
					// The styles sidebar is resolved and linked, then its pin and dialog events
					// are subscribed.
					m_stylesSidebar_sidebar = RibbonTabHelper.FindItemOutsideRibbon(this, this.StylesSidebar,
						typeof(Sidebar)) as Sidebar;

                    RibbonTabHelper.UpdateSidebarConnection(m_stylesSidebar_sidebar, this.BoundObteZo != null ? this.BoundObteZo.Name : null);

					UpdateStylesSidebar(null);
				}
			}
		}

		void RibbonTab_Home_Unloaded(object sender, RoutedEventArgs e)
		{
			// remove sidebar EventHandler
			RemoveFindSidebarHandlers(m_findHorizontalSidebar_sidebar);
			RemoveFindSidebarHandlers(m_findSidebar_sidebar);
			RemoveGotoSidebarHandlers(m_gotoHorizontalSidebar_sidebar);
			RemoveGotoSidebarHandlers(m_gotoSidebar_sidebar);
			RemoveReplaceSidebarHandlers(m_replaceHorizontalSidebar_sidebar);
			RemoveReplaceSidebarHandlers(m_replaceSidebar_sidebar);
			RemoveStylesSidebarHandlers(m_stylesSidebar_sidebar);

			m_findHorizontalSidebar_sidebar = null;
			m_findSidebar_sidebar = null;
			m_gotoHorizontalSidebar_sidebar = null;
			m_gotoSidebar_sidebar = null;
			m_replaceHorizontalSidebar_sidebar = null;
			m_replaceSidebar_sidebar = null;
			m_stylesSidebar_sidebar = null;
		}

		void ObteZo_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Cut needs both CanCopy and CanEdit, and it is recomputed only when CanCopy changes.
			if (e.PropertyName == "CanCopy")
			{ // update Cut item
				TXITEM_Cut.IsEnabled = _currentObteZo.CanCopy && _currentObteZo.CanEdit;
			}
		}

		void FontNameComboBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// Pushes text typed into a combo box with an explicit binding to the ObteZo when focus
			// leaves. Combo boxes without a Text binding are ignored.
			BindingExpression be = (sender as ComboBox).GetBindingExpression(ComboBox.TextProperty);
			if (be != null)
				be.UpdateSource();
		}

		/// <summary>
		/// The font list is filled lazily from the obtezo each time the drop-down opens. A
		/// null FontFamily, which a mixed selection can produce, shows as an empty text.
		/// </summary>
		private void TXITEM_FontFamily_DropDownOpened(object sender, EventArgs e)
		{
			if (_currentObteZo != null)
			{
				// The list is rebuilt on every opening, so it reflects the fonts available at that
				// moment.
				TXITEM_FontFamily.ItemsSource = _currentObteZo.InputFormat.GetFontFamilies();

				string font_name = _currentObteZo.InputFormat.FontFamily;
				// Selecting the current name highlights it in the freshly loaded list.
				TXITEM_FontFamily.SelectedItem = font_name;

				if (font_name == null)
					TXITEM_FontFamily.Text = string.Empty;
			}
		}

		void TXITEM_FontSize_DropDownOpened(object sender, EventArgs e)
		{
			if (_currentObteZo != null)
			{
				// Sizes are reloaded on every opening, like the font list.
				TXITEM_FontSize.ItemsSource = _currentObteZo.InputFormat.GetFontSizes();

				// This reuses the binding's own converter, so the selected item has the same text
				// format as the box. UnsetValue means the size could not be shown as text, and
				// then nothing is selected and the box is emptied.
				object converted_value = BindingOperations.GetBinding(TXITEM_FontSize, ComboBox.TextProperty).Converter.Convert(_currentObteZo.InputFormat.FontSize, 
					typeof(string), null, null);

				TXITEM_FontSize.SelectedItem = (converted_value == DependencyProperty.UnsetValue) ? null : converted_value;

				if (converted_value == DependencyProperty.UnsetValue)
					TXITEM_FontSize.Text = string.Empty;
			}
		}

		private void TXITEM_FontFamily_DropDownClosed(object sender, EventArgs e)
		{
			// move the focus
			TextBox font_size_textbox = TXITEM_FontFamily.Template.FindName("PART_EditableTextBox",
				TXITEM_FontFamily) as TextBox;

			font_size_textbox.SelectionLength = 0;

			if (_currentObteZo != null)
			{
				_currentObteZo.Focus();
			}
		}

		#region Find Sidebar

		void Sidebar_FindSidebars_ContentLayoutChanged(object sender, EventArgs e)
		{
			// Sidebar events raised by this class's own hide or pin assignments are skipped, and
			// the ribbon handlers are suspended while the header check is set.
			if (_processSidebarEvents)
			{
				_suspendRibbonItemCheckedChanged = false;

				Sidebar s = sender as Sidebar;
				if (s.ContentLayout != Sidebar.SidebarContentLayout.Find)
				{ // the find content has been replaced
					// When an unpinned sidebar leaves Find, its dialog bounds are kept for the
					// next Find dialog.
					if (!s.IsPinned && s.PreviousContentLayout == Sidebar.SidebarContentLayout.Find)
					{ // store the last dialog bounds
						m_findDialogLocation = s.DialogLocation;
						m_findDialogSize = s.DialogSize;
					}

					RibbonSplitButton rbi = m_dictionaryFind[RibbonItem.TXITEM_Find.ToString()] as RibbonSplitButton;

					if (rbi != null)
					{
						// This applies only while the split button is in the ribbon. Example: if
						// the vertical sidebar switches to Replace while the horizontal one shows
						// Find and is visible, the header stays checked; if the horizontal one is
						// hidden, the header is unchecked.
						if (rbi == m_dictionaryFind[FindItems.TXITEM_Find_Sidebars.ToString()])
						{ // header button reflects the other sidebar
							if (s == m_findSidebar_sidebar)
							{
								bool otherIsFind = m_findHorizontalSidebar_sidebar != null &&
									m_findHorizontalSidebar_sidebar.ContentLayout == Sidebar.SidebarContentLayout.Find;
								rbi.IsChecked = otherIsFind && m_findHorizontalSidebar_sidebar.IsShown;
							}
							else if (s == m_findHorizontalSidebar_sidebar)
							{
								bool otherIsFind = m_findSidebar_sidebar != null &&
									m_findSidebar_sidebar.ContentLayout == Sidebar.SidebarContentLayout.Find;
								rbi.IsChecked = otherIsFind && m_findSidebar_sidebar.IsShown;
							}
						}
					}
				}

				_suspendRibbonItemCheckedChanged = true;
			}
		}

		void Sidebar_FindSidebars_IsPinnedChanged(object sender, EventArgs e)
		{
			if (_processSidebarEvents)
			{
				_suspendRibbonItemCheckedChanged = false;

				Sidebar s = sender as Sidebar;
				// The changed sidebar is passed first, then the vertical and horizontal ones,
				// together with the current item, the split button and both menu items, for the
				// helper to update the checks.
				if (s.ContentLayout == Sidebar.SidebarContentLayout.Find)
				{ // only update ribbon item if find content layout
					RibbonTabHelper.OnIsPinnedChangedHandler(new Sidebar[]{ s, m_findSidebar_sidebar, m_findHorizontalSidebar_sidebar },
						new FrameworkElement[]{ m_dictionaryFind[RibbonItem.TXITEM_Find.ToString()],
												m_dictionaryFind[FindItems.TXITEM_Find_Sidebars.ToString()],
												m_dictionaryFind[FindItems.TXITEM_Find_Sidebars_Vertical.ToString()],
												m_dictionaryFind[FindItems.TXITEM_Find_Sidebars_Horizontal.ToString()] });
				}

				_suspendRibbonItemCheckedChanged = true;
			}
		}

		void Sidebar_FindSidebars_IsShownChanged(object sender, EventArgs e)
		{
			if (_processSidebarEvents)
			{
				_suspendRibbonItemCheckedChanged = false;

				Sidebar s = sender as Sidebar;
				if (s.ContentLayout == Sidebar.SidebarContentLayout.Find)
				{ // only update ribbon item if find content layout
					FrameworkElement rbi = m_dictionaryFind[RibbonItem.TXITEM_Find.ToString()];

					// Nothing is mirrored while the dialog button stands in the ribbon.
					if (rbi == m_dictionaryFind[FindItems.TXITEM_Find_Sidebars.ToString()])
					{	// Sidebars button displayed

						RibbonMenuItem verticalSidebars = 
							m_dictionaryFind[FindItems.TXITEM_Find_Sidebars_Vertical.ToString()] 
							as RibbonMenuItem;
						RibbonMenuItem horizontalSidebars = 
							m_dictionaryFind[FindItems.TXITEM_Find_Sidebars_Horizontal.ToString()] 
							as RibbonMenuItem;

						if (s == m_findSidebar_sidebar)
						{
							// When the sidebar is shown, its menu item follows the pin state; when
							// it is hidden, the item keeps its check.
							if (s.IsShown)
								verticalSidebars.IsChecked = s.IsPinned;

							// avoid both available sidebars displayed at the same time
							if (m_findHorizontalSidebar_sidebar != null && 
								m_findHorizontalSidebar_sidebar.ContentLayout == Sidebar.SidebarContentLayout.Find)
							{ // conceal sidebar
								// With sidebar events off, hiding the other sidebar does not
								// re-enter this handler for it. This step runs whether s was just
								// shown or hidden.
								_processSidebarEvents = false;
								m_findHorizontalSidebar_sidebar.IsShown = false;
								_processSidebarEvents = true;
							}
						}
						else if (s == m_findHorizontalSidebar_sidebar)
						{
							if (s.IsShown)
								horizontalSidebars.IsChecked = s.IsPinned;

							// avoid both available sidebars displayed at the same time
							if (m_findSidebar_sidebar != null && 
								m_findSidebar_sidebar.ContentLayout == Sidebar.SidebarContentLayout.Find)
							{ // conceal sidebar
								_processSidebarEvents = false;
								m_findSidebar_sidebar.IsShown = false;
								_processSidebarEvents = true;
							}
						}

						(rbi as RibbonSplitButton).IsChecked = s.IsShown;
					}
				}

				_suspendRibbonItemCheckedChanged = true;
			}
		}
		#endregion
		
		#region Replace Sidebar
		void Sidebar_ReplaceSidebars_ContentLayoutChanged(object sender, EventArgs e)
		{
			if (_processSidebarEvents)
			{
				// The Replace handlers follow the Find ones for the Replace layout and the Replace
				// dictionary.
				_suspendRibbonItemCheckedChanged = false;

				Sidebar s = sender as Sidebar;
				if (s.ContentLayout != Sidebar.SidebarContentLayout.Replace)
				{ // the replace content has been replaced
					// Bounds of an unpinned sidebar leaving Replace are kept for the next Replace
					// dialog.
					if (!s.IsPinned && s.PreviousContentLayout == Sidebar.SidebarContentLayout.Replace)
					{ // store the last dialog bounds
						m_replaceDialogLocation = s.DialogLocation;
						m_replaceDialogSize = s.DialogSize;
					}

					RibbonSplitButton rbi = m_dictionaryReplace[RibbonItem.TXITEM_Replace.ToString()] as RibbonSplitButton;

					if (rbi != null)
					{
						if (rbi == m_dictionaryReplace[ReplaceItems.TXITEM_Replace_Sidebars.ToString()])
						{ // header button reflects the other sidebar
							if (s == m_replaceSidebar_sidebar)
							{
								bool otherIsReplace = m_replaceHorizontalSidebar_sidebar != null &&
									m_replaceHorizontalSidebar_sidebar.ContentLayout == Sidebar.SidebarContentLayout.Replace;
								rbi.IsChecked = otherIsReplace && m_replaceHorizontalSidebar_sidebar.IsShown;
							}
							else if (s == m_replaceHorizontalSidebar_sidebar)
							{
								bool otherIsReplace = m_replaceSidebar_sidebar != null &&
									m_replaceSidebar_sidebar.ContentLayout == Sidebar.SidebarContentLayout.Replace;
								rbi.IsChecked = otherIsReplace && m_replaceSidebar_sidebar.IsShown;
							}
						}
					}
				}

				_suspendRibbonItemCheckedChanged = true;
			}
		}

		void Sidebar_ReplaceSidebars_IsPinnedChanged(object sender, EventArgs e)
		{
			if (_processSidebarEvents)
			{
				_suspendRibbonItemCheckedChanged = false;

				Sidebar s = sender as Sidebar;
				if (s.ContentLayout == Sidebar.SidebarContentLayout.Replace)
				{ // only update ribbon item if replace content layout
					// Same helper call as for Find, with the Replace sidebars and items.
					RibbonTabHelper.OnIsPinnedChangedHandler(new Sidebar[]{ s, m_replaceSidebar_sidebar, m_replaceHorizontalSidebar_sidebar },
						new FrameworkElement[]{ m_dictionaryReplace[RibbonItem.TXITEM_Replace.ToString()],
												m_dictionaryReplace[ReplaceItems.TXITEM_Replace_Sidebars.ToString()],
												m_dictionaryReplace[ReplaceItems.TXITEM_Replace_Sidebars_Vertical.ToString()],
												m_dictionaryReplace[ReplaceItems.TXITEM_Replace_Sidebars_Horizontal.ToString()] });
				}

				_suspendRibbonItemCheckedChanged = true;
			}
		}

		void Sidebar_ReplaceSidebars_IsShownChanged(object sender, EventArgs e)
		{
			if (_processSidebarEvents)
			{
				_suspendRibbonItemCheckedChanged = false;

				Sidebar s = sender as Sidebar;
				if (s.ContentLayout == Sidebar.SidebarContentLayout.Replace)
				{ // only update ribbon item if replace content layout
					FrameworkElement rbi = m_dictionaryReplace[RibbonItem.TXITEM_Replace.ToString()];

					if (rbi == m_dictionaryReplace[ReplaceItems.TXITEM_Replace_Sidebars.ToString()])
					{	// Sidebars button displayed

						RibbonMenuItem verticalSidebars = 
							m_dictionaryReplace[ReplaceItems.TXITEM_Replace_Sidebars_Vertical.ToString()] 
							as RibbonMenuItem;
						RibbonMenuItem horizontalSidebars = 
							m_dictionaryReplace[ReplaceItems.TXITEM_Replace_Sidebars_Horizontal.ToString()] 
							as RibbonMenuItem;

						if (s == m_replaceSidebar_sidebar)
						{
							if (s.IsShown)
								verticalSidebars.IsChecked = s.IsPinned;

							// avoid both available sidebars displayed at the same time
							if (m_replaceHorizontalSidebar_sidebar != null && 
								m_replaceHorizontalSidebar_sidebar.ContentLayout == Sidebar.SidebarContentLayout.Replace)
							{ // conceal sidebar
								// Hiding the other Replace sidebar is done with sidebar events
								// off, so it does not re-enter this handler.
								_processSidebarEvents = false;
								m_replaceHorizontalSidebar_sidebar.IsShown = false;
								_processSidebarEvents = true;
							}
						}
						else if (s == m_replaceHorizontalSidebar_sidebar)
						{
							if (s.IsShown)
								horizontalSidebars.IsChecked = s.IsPinned;

							// avoid both available sidebars displayed at the same time
							if (m_replaceSidebar_sidebar != null && 
								m_replaceSidebar_sidebar.ContentLayout == Sidebar.SidebarContentLayout.Replace)
							{ // conceal sidebar
								_processSidebarEvents = false;
								m_replaceSidebar_sidebar.IsShown = false;
								_processSidebarEvents = true;
							}
						}

						(rbi as RibbonSplitButton).IsChecked = s.IsShown;
					}
				}

				_suspendRibbonItemCheckedChanged = true;
			}
		}
		#endregion
		
		#region Goto Sidebar
		void Sidebar_GotoSidebars_ContentLayoutChanged(object sender, EventArgs e)
		{
			if (_processSidebarEvents)
			{
				// The Goto handlers follow the Find ones for the Goto layout and the Goto
				// dictionary.
				_suspendRibbonItemCheckedChanged = false;

				Sidebar s = sender as Sidebar;
				if (s.ContentLayout != Sidebar.SidebarContentLayout.Goto)
				{ // the goto content has been replaced
					// Bounds of an unpinned sidebar leaving Goto are kept for the next Goto
					// dialog.
					if (!s.IsPinned && s.PreviousContentLayout == Sidebar.SidebarContentLayout.Goto)
					{ // store the last dialog bounds
						m_gotoDialogLocation = s.DialogLocation;
						m_gotoDialogSize = s.DialogSize;
					}

					RibbonSplitButton rbi = m_dictionaryGoto[RibbonItem.TXITEM_Goto.ToString()] as RibbonSplitButton;

					if (rbi != null)
					{
						if (rbi == m_dictionaryGoto[GotoItems.TXITEM_Goto_Sidebars.ToString()])
						{ // header button reflects the other sidebar
							if (s == m_gotoSidebar_sidebar)
							{
								bool otherIsGoto = m_gotoHorizontalSidebar_sidebar != null &&
									m_gotoHorizontalSidebar_sidebar.ContentLayout == Sidebar.SidebarContentLayout.Goto;
								rbi.IsChecked = otherIsGoto && m_gotoHorizontalSidebar_sidebar.IsShown;
							}
							else if (s == m_gotoHorizontalSidebar_sidebar)
							{
								bool otherIsGoto = m_gotoSidebar_sidebar != null &&
									m_gotoSidebar_sidebar.ContentLayout == Sidebar.SidebarContentLayout.Goto;
								rbi.IsChecked = otherIsGoto && m_gotoSidebar_sidebar.IsShown;
							}
						}
					}
				}

				_suspendRibbonItemCheckedChanged = true;
			}
		}

		void Sidebar_GotoSidebars_IsPinnedChanged(object sender, EventArgs e)
		{
			if (_processSidebarEvents)
			{
				_suspendRibbonItemCheckedChanged = false;

				Sidebar s = sender as Sidebar;
				if (s.ContentLayout == Sidebar.SidebarContentLayout.Goto)
				{ // only update ribbon item if goto content layout
					RibbonTabHelper.OnIsPinnedChangedHandler(new Sidebar[]{ s, m_gotoSidebar_sidebar, m_gotoHorizontalSidebar_sidebar },
						new FrameworkElement[]{ m_dictionaryGoto[RibbonItem.TXITEM_Goto.ToString()],
												m_dictionaryGoto[GotoItems.TXITEM_Goto_Sidebars.ToString()],
												m_dictionaryGoto[GotoItems.TXITEM_Goto_Sidebars_Vertical.ToString()],
												m_dictionaryGoto[GotoItems.TXITEM_Goto_Sidebars_Horizontal.ToString()] });
				}

				_suspendRibbonItemCheckedChanged = true;
			}
		}

		void Sidebar_GotoSidebars_IsShownChanged(object sender, EventArgs e)
		{
			if (_processSidebarEvents)
			{
				_suspendRibbonItemCheckedChanged = false;

				Sidebar s = sender as Sidebar;
				if (s.ContentLayout == Sidebar.SidebarContentLayout.Goto)
				{ // only update ribbon item if goto content layout
					FrameworkElement rbi = m_dictionaryGoto[RibbonItem.TXITEM_Goto.ToString()];

					if (rbi == m_dictionaryGoto[GotoItems.TXITEM_Goto_Sidebars.ToString()])
					{	// Sidebars button displayed

						RibbonMenuItem verticalSidebars = 
							m_dictionaryGoto[GotoItems.TXITEM_Goto_Sidebars_Vertical.ToString()] 
							as RibbonMenuItem;
						RibbonMenuItem horizontalSidebars = 
							m_dictionaryGoto[GotoItems.TXITEM_Goto_Sidebars_Horizontal.ToString()] 
							as RibbonMenuItem;

						if (s == m_gotoSidebar_sidebar)
						{
							if (s.IsShown)
								verticalSidebars.IsChecked = s.IsPinned;

							// avoid both available sidebars displayed at the same time
							if (m_gotoHorizontalSidebar_sidebar != null && 
								m_gotoHorizontalSidebar_sidebar.ContentLayout == Sidebar.SidebarContentLayout.Goto)
							{ // conceal sidebar
								// Hiding the other Goto sidebar is done with sidebar events off.
								_processSidebarEvents = false;
								m_gotoHorizontalSidebar_sidebar.IsShown = false;
								_processSidebarEvents = true;
							}
						}
						else if (s == m_gotoHorizontalSidebar_sidebar)
						{
							if (s.IsShown)
								horizontalSidebars.IsChecked = s.IsPinned;

							// avoid both available sidebars displayed at the same time
							if (m_gotoSidebar_sidebar != null && 
								m_gotoSidebar_sidebar.ContentLayout == Sidebar.SidebarContentLayout.Goto)
							{ // conceal sidebar
								_processSidebarEvents = false;
								m_gotoSidebar_sidebar.IsShown = false;
								_processSidebarEvents = true;
							}
						}

						(rbi as RibbonSplitButton).IsChecked = s.IsShown;
					}
				}

				_suspendRibbonItemCheckedChanged = true;
			}
		}
		#endregion

		void Sidebar_DialogOpening(object sender, EventArgs e)
		{
			Sidebar s = sender as Sidebar;

			// Before a sidebar shows its content as a dialog, the stored bounds for its current
			// layout go back to it. The last argument is true only for Styles, and other layouts
			// are left as they are.
			switch (s.ContentLayout)
			{
				case Sidebar.SidebarContentLayout.Find:
					RibbonTabHelper.UpdateSidebarDialogBounds(s, m_findDialogLocation, m_findDialogSize, false);
					break;

				case Sidebar.SidebarContentLayout.Goto:
					RibbonTabHelper.UpdateSidebarDialogBounds(s, m_gotoDialogLocation, m_gotoDialogSize, false);
					break;

				case Sidebar.SidebarContentLayout.Replace:
					RibbonTabHelper.UpdateSidebarDialogBounds(s, m_replaceDialogLocation, m_replaceDialogSize, false);
					break;

				case Sidebar.SidebarContentLayout.Styles:
					RibbonTabHelper.UpdateSidebarDialogBounds(s, m_stylesDialogLocation, m_stylesDialogSize, true);
					break;

				default:
					break;
			}
		}

		void Sidebar_DialogClosed(object sender, EventArgs e)
		{
			Sidebar s = sender as Sidebar;
            
			// Bounds are saved on close only while _suspendSidebarIsShownChanged is true, so a
			// close caused during the layout switch in the sidebar handlers keeps the earlier
			// bounds.
			switch (s.ContentLayout)
			{
				case Sidebar.SidebarContentLayout.Find:
					if (_suspendSidebarIsShownChanged)
					{
						m_findDialogLocation = s.DialogLocation;
						m_findDialogSize = s.DialogSize;
					}
					break;

				case Sidebar.SidebarContentLayout.Goto:
					if (_suspendSidebarIsShownChanged)
					{
						m_gotoDialogLocation = s.DialogLocation;
						m_gotoDialogSize = s.DialogSize;
					}
					break;

				case Sidebar.SidebarContentLayout.Replace:
					if (_suspendSidebarIsShownChanged)
					{
						m_replaceDialogLocation = s.DialogLocation;
						m_replaceDialogSize = s.DialogSize;
					}
					break;

				case Sidebar.SidebarContentLayout.Styles:
				{
					if (_suspendSidebarIsShownChanged)
					{
						m_stylesDialogLocation = s.DialogLocation;
						m_stylesDialogSize = s.DialogSize;
					}
				} break;

				default:
					break;
			}
		}
		#endregion
		
		#region Event Handlers

		void TXITEM_Paste_DropDownOpened(object sender, EventArgs e)
		{
			if (_currentObteZo != null)
			{
				// The formats are read when the menu opens, so the items match the clipboard at
				// that moment.
				System.Collections.IList formats = _currentObteZo.GetClipboardFormats();

				// The text paste uses the first available format in the order ObteZoFormat,
				// RichTextFormat, HtmlFormat. For example, a clipboard with HTML and RTF pastes
				// RTF. The image paste prefers EnhancedMetafile over Bitmap.
				ClipboardFormat textFormat = formats.Contains(ClipboardFormat.ObteZoFormat) ? ClipboardFormat.ObteZoFormat
					: formats.Contains(ClipboardFormat.RichTextFormat) ? ClipboardFormat.RichTextFormat
					: formats.Contains(ClipboardFormat.HtmlFormat) ? ClipboardFormat.HtmlFormat
					: ClipboardFormat.None;
				ClipboardFormat imageFormat = formats.Contains(ClipboardFormat.EnhancedMetafile) ? ClipboardFormat.EnhancedMetafile
					: formats.Contains(ClipboardFormat.Bitmap) ? ClipboardFormat.Bitmap
					: ClipboardFormat.None;

				// Items are rebuilt on each opening, so earlier items and their handlers go with
				// them.
				TXITEM_Paste.Items.Clear();

				PopulateClipboardControl(TXITEM_Paste, PasteDropDownItems.TXITEM_PasteText.ToString(),
					MenuItemId.PasteText, textFormat, formats);
				PopulateClipboardControl(TXITEM_Paste, PasteDropDownItems.TXITEM_PastePlainText.ToString(),
					MenuItemId.PastePlainText, ClipboardFormat.PlainText, formats);
				PopulateClipboardControl(TXITEM_Paste, PasteDropDownItems.TXITEM_PasteImage.ToString(),
					MenuItemId.PasteImage, imageFormat, formats);
				PopulateClipboardControl(TXITEM_Paste, PasteDropDownItems.TXITEM_PasteTextFrame.ToString(),
					MenuItemId.PasteTextFrame, ClipboardFormat.TextFrame, formats);
				PopulateClipboardControl(TXITEM_Paste, PasteDropDownItems.TXITEM_PasteChart.ToString(),
					MenuItemId.PasteChart, ClipboardFormat.Chart, formats);
				PopulateClipboardControl(TXITEM_Paste, PasteDropDownItems.TXITEM_PasteBarcode.ToString(),
					MenuItemId.PasteBarcode, ClipboardFormat.Barcode, formats);
				PopulateClipboardControl(TXITEM_Paste, PasteDropDownItems.TXITEM_PasteDrawing.ToString(),
					MenuItemId.PasteDrawing, ClipboardFormat.Drawing, formats);
			}
		}

		void TXITEM_PasteProvider_Handler(object sender, RoutedEventArgs e)
		{
			if (_currentObteZo != null)
			{
				MenuItem menuItem = sender as MenuItem;

				if (menuItem == null)
					return;

				// The Tag holds the format as the boxed int set in PopulateClipboardControl.
				// Anything else gives None, and then nothing is pasted.
				ClipboardFormat format = (menuItem.Tag != null && menuItem.Tag.GetType() == typeof(int))
					? (ClipboardFormat)menuItem.Tag : ClipboardFormat.None;

				if (format != ClipboardFormat.None)
				{
					_currentObteZo.Paste(format);
				}
			}
		}

		private void TXITEM_Paste_Handler(object sender, ExecutedRoutedEventArgs e)
		{
			if (_currentObteZo != null)
			{
				// A plain Paste click passes false to the ObteZo; the drop-down items paste a
				// chosen format instead.
				_currentObteZo.Paste(false);
			}
		}

		private void TXITEM_Cut_Handler(object sender, ExecutedRoutedEventArgs e)
		{
			if (_currentObteZo != null)
			{
				_currentObteZo.Cut(false);
			}
		}

		private void TXITEM_Copy_Handler(object sender, ExecutedRoutedEventArgs e)
		{
			if (_currentObteZo != null)
			{
				_currentObteZo.Copy(false);
			}
		}

		private void TXITEM_ClearFormatting_Handler(object sender, ExecutedRoutedEventArgs e)
		{
			if (_currentObteZo != null)
			{
				_currentObteZo.Selection.RemoveFormatting();
			}
		}

		private void TXITEM_ChangeCase_Handler(object sender, ExecutedRoutedEventArgs e)
		{
			if (_currentObteZo != null)
			{
				// The command parameter selects the mode. A missing parameter, an empty selection
				// or an unknown string does nothing.
				string caseMode = e.Parameter as string;

				if (caseMode == null)
					return;

				if (_currentObteZo.Selection.Length == 0)
					return;

				switch (caseMode)
				{
					case "sentence":
						_currentObteZo.Selection.ChangeCapitalization(CapitalizationSettings.SentenceCase);
						break;

					case "lower":
						_currentObteZo.Selection.ChangeCapitalization(CapitalizationSettings.Lowercase);
						break;

					case "upper":
						_currentObteZo.Selection.ChangeCapitalization(CapitalizationSettings.Uppercase);
						break;

					case "capitalize":
						_currentObteZo.Selection.ChangeCapitalization(CapitalizationSettings.CapitalizeEachWord);
						break;

					case "toggle":
						_currentObteZo.Selection.ChangeCapitalization(CapitalizationSettings.ToggleCase);
						break;
				}
			}
		}

		private void TXITEM_IncreaseFont_Handler(object sender, ExecutedRoutedEventArgs e)
		{
			if (_currentObteZo != null)
			{
				_currentObteZo.Selection.GrowFont();
			}
		}

		private void TXITEM_DecreaseFont_Handler(object sender, ExecutedRoutedEventArgs e)
		{
			if (_currentObteZo != null)
			{
				_currentObteZo.Selection.ShrinkFont();
			}
		}

		private void TXITEM_TextBackColorMoreColors_Handler(object sender, ExecutedRoutedEventArgs e)
		{
			if (_currentObteZo != null)
			{
				_currentObteZo.TextBackColorDialog();
			}
		}

		private void TXITEM_TextColorMoreColors_Handler(object sender, ExecutedRoutedEventArgs e)
		{
			if (_currentObteZo != null)
			{
				_currentObteZo.ForeColorDialog();
			}
		}

		private void TXITEM_CharacterFormatting_Handler(object sender, ExecutedRoutedEventArgs e)
		{
			if (_currentObteZo != null)
			{
				_currentObteZo.FontDialog();
			}
		}

		private void TXITEM_ListFormat_Handler(object sender, ExecutedRoutedEventArgs e)
		{
			if (_currentObteZo != null)
			{
				_currentObteZo.ListFormatDialog();
			}
		}

		private void TXITEM_ParagraphFormatting_Handler(object sender, ExecutedRoutedEventArgs e)
		{
			if (_currentObteZo != null)
			{
				_currentObteZo.ParagraphFormatDialog();
			}
		}

		private void TXITEM_EditTabs_Handler(object sender, ExecutedRoutedEventArgs e)
		{
			if (_currentObteZo != null)
			{
				_currentObteZo.TabDialog();
			}
		}

		private void TXITEM_IncreaseIndent_Handler(object sender, ExecutedRoutedEventArgs e)
		{
			if (_currentObteZo != null)
			{
				_currentObteZo.Selection.IncreaseIndent();
			}
		}

		private void TXITEM_DecreaseIndent_Handler(object sender, ExecutedRoutedEventArgs e)
		{
			if (_currentObteZo != null)
			{
				_currentObteZo.Selection.DecreaseIndent();
			}
		}

		private void TXITEM_StyleNames_Handler(object sender, ExecutedRoutedEventArgs e)
		{
			if (_currentObteZo != null)
			{
				if (!string.IsNullOrEmpty(StylesSidebar))
				{ // toggle the styles sidebar
					// The sidebar is looked up by name from the obtezo's scope, not through
					// the field resolved on Loaded.
					Sidebar s = _currentObteZo.FindName(StylesSidebar) as Sidebar;

					// The first press on a sidebar showing other content switches it to Styles and
					// shows it; later presses toggle its visibility.
					if (s != null)
					{
						if (s.ContentLayout != Sidebar.SidebarContentLayout.Styles)
						{
							s.ContentLayout = Sidebar.SidebarContentLayout.Styles;
							s.IsShown = true;
							return;
						}

						s.IsShown = !s.IsShown;
					}
				}
				else
				{ // no sidebar > open dialog
					// With no styles sidebar name set, the ObteZo's styles dialog opens instead.
					_currentObteZo.FormattingStylesDialog();
				}
			}
		}

		private void TXITEM_Find_Handler(object sender, ExecutedRoutedEventArgs e)
		{
			if (_currentObteZo != null)
			{
				_currentObteZo.Find();
			}
		}

		private void TXITEM_Replace_Handler(object sender, ExecutedRoutedEventArgs e)
		{
			if (_currentObteZo != null)
			{
				_currentObteZo.Replace();
			}
		}

		private void TXITEM_Goto_Handler(object sender, ExecutedRoutedEventArgs e)
		{
			if (_currentObteZo != null)
			{
				// Only one Goto dialog exists at a time. A second command focuses the open dialog
				// instead of creating another.
				if (m_gotoDialog == null)
				{
					m_gotoDialog = new GotoDialog(_currentObteZo);
					m_gotoDialog.Closed += new EventHandler(GotoDialog_Closed);
					m_gotoDialog.Show();
					return;
				}

				m_gotoDialog.Focus();
			}
		}

		void GotoDialog_Closed(object sender, EventArgs e)
		{
			// Clearing the field lets the next Goto command create a new dialog.
			m_gotoDialog = null;
		}

		[Obfuscation(Exclude = true)]
		private void TXITEM_Find_Sidebars_Handler(object sender, RoutedEventArgs e)
		{
			// are we allowed to process sidebar switching?
			if (_currentObteZo != null && _suspendRibbonItemCheckedChanged && e.OriginalSource == sender)
			{
				// This runs only with an ObteZo bound, when the suspension flag allows it, and
				// when the click started on the split button itself rather than arriving from one
				// of its menu items.
				RibbonSplitButton sender_button = sender as RibbonSplitButton;

				if (sender_button.IsChecked)
				{ // activate sidebar
					// The menu checks choose the sidebar. Example: if both exist, only Horizontal
					// is checked and the vertical one is hidden, then verticalIsPinned is false
					// and horizontalIsPinned is true, so the horizontal sidebar is used. With
					// neither checked and the vertical one hidden, the vertical sidebar shows
					// unpinned.
					bool useVertical = (m_dictionaryFind[FindItems.TXITEM_Find_Sidebars_Vertical.ToString()] as RibbonMenuItem).IsChecked;
					bool useHorizontal = (m_dictionaryFind[FindItems.TXITEM_Find_Sidebars_Horizontal.ToString()] as RibbonMenuItem).IsChecked;

					// use vertical sidebar wherever available and preferred
					bool verticalIsPinned = m_findSidebar_sidebar != null && useVertical;

					// use horizontal sidebar wherever available and preferred
					bool horizontalIsPinned = m_findHorizontalSidebar_sidebar != null && useHorizontal;

					if (m_findSidebar_sidebar != null)
					{
						if (verticalIsPinned || 
							(!m_findSidebar_sidebar.IsShown && 
							 !horizontalIsPinned))
						{ // use vertical sidebar
							if (m_findSidebar_sidebar.ContentLayout != Sidebar.SidebarContentLayout.Find)
							{
								// An unpinned sidebar showing other content is hidden before its
								// layout changes.
								if (m_findSidebar_sidebar.IsShown && !m_findSidebar_sidebar.IsPinned)
									m_findSidebar_sidebar.IsShown = false;

								m_findSidebar_sidebar.ContentLayout = Sidebar.SidebarContentLayout.Find;
								// While this is false, a dialog closed by the pin change below
								// does not overwrite the stored Find bounds.
								_suspendSidebarIsShownChanged = false;
							}

							// The pin follows the vertical menu check, so an unchecked item shows
							// the sidebar unpinned.
							m_findSidebar_sidebar.IsPinned = useVertical;
							_suspendSidebarIsShownChanged = true;
							m_findSidebar_sidebar.IsShown = true;

							return;
						}
					}

					if (m_findHorizontalSidebar_sidebar != null)
					{ // use horizontal sidebar
						if (m_findHorizontalSidebar_sidebar.ContentLayout != 
							Sidebar.SidebarContentLayout.Find)
						{
							if (m_findHorizontalSidebar_sidebar.IsShown && !m_findHorizontalSidebar_sidebar.IsPinned)
								m_findHorizontalSidebar_sidebar.IsShown = false;

							m_findHorizontalSidebar_sidebar.ContentLayout = 
								Sidebar.SidebarContentLayout.Find;
							_suspendSidebarIsShownChanged = false;
						}

						// The horizontal sidebar is pinned only when its menu item is checked.
						m_findHorizontalSidebar_sidebar.IsPinned = useHorizontal;
						_suspendSidebarIsShownChanged = true;
						m_findHorizontalSidebar_sidebar.IsShown = true;

						return;
					}

					// no sidebars available
					sender_button.IsChecked = false;
					return;
				}

				// deactivate sidebar
				if (m_findSidebar_sidebar != null &&
					m_findSidebar_sidebar.ContentLayout == 
					Sidebar.SidebarContentLayout.Find)
				{ // just hide the vertical sidebar
					// Only sidebars currently showing Find are hidden; a sidebar with other
					// content stays visible.
					m_findSidebar_sidebar.IsShown = false;
				}

				if (m_findHorizontalSidebar_sidebar != null &&
					m_findHorizontalSidebar_sidebar.ContentLayout ==
					Sidebar.SidebarContentLayout.Find)
				{ // just hide the horizontal sidebar
					m_findHorizontalSidebar_sidebar.IsShown = false;
				}
			}
		}

		private void FindSidebarsMenuItem_CheckedChanged(object sender, RoutedEventArgs e)
		{
			if (_currentObteZo != null && _suspendRibbonItemCheckedChanged)
			{ // are we allowed to process sidebar switching?
				// Runs for both Checked and Unchecked of the Find sidebar items, and tells them
				// apart by Name.
				RibbonMenuItem mi_sender = sender as RibbonMenuItem;

				if (mi_sender == null)
					return;

				switch (mi_sender.Name)
				{
					case "TXITEM_Find_Sidebars_Vertical":
					{
						if (mi_sender.IsChecked)
						{ // mutually exclusive selection
							// The suspension keeps the horizontal item's Unchecked event from
							// acting here, which makes the two items mutually exclusive.
							_suspendRibbonItemCheckedChanged = false;
							(m_dictionaryFind[FindItems.TXITEM_Find_Sidebars_Horizontal.ToString()]
								as RibbonMenuItem).IsChecked = false;
							_suspendRibbonItemCheckedChanged = true;

							// avoid both available sidebars displayed at the same time
							if (m_findHorizontalSidebar_sidebar != null && 
								m_findHorizontalSidebar_sidebar.ContentLayout == Sidebar.SidebarContentLayout.Find)
							{ // conceal sidebar
								_processSidebarEvents = false;
								m_findHorizontalSidebar_sidebar.IsShown = false;
								_processSidebarEvents = true;
							}

							// arrange sidebar content
							if (m_findSidebar_sidebar.ContentLayout != Sidebar.SidebarContentLayout.Find)
							{
								m_findSidebar_sidebar.ContentLayout = Sidebar.SidebarContentLayout.Find;
								_suspendSidebarIsShownChanged = false;
							}

							// Pinning happens with sidebar events off, so IsPinnedChanged does not
							// redo the ribbon checks. The chained assignment then sets both flags
							// back to true.
							_processSidebarEvents = false;
							m_findSidebar_sidebar.IsPinned = true;
							_processSidebarEvents = _suspendSidebarIsShownChanged = true;

							// show sidebar
							m_findSidebar_sidebar.IsShown = true;

							// update ribbon header button
							(m_dictionaryFind[FindItems.TXITEM_Find_Sidebars.ToString()]
								as RibbonSplitButton).IsChecked = true;
						}
						else
						{ // conceal sidebar
							// Unchecking hides the vertical sidebar whatever content it currently
							// shows.
							m_findSidebar_sidebar.IsShown = false;
						}
					} break;

					case "TXITEM_Find_Sidebars_Horizontal":
					{
						if (mi_sender.IsChecked)
						{ // mutually exclusive selection
							// The same exclusive-selection steps apply with the roles of the two
							// sidebars swapped.
							_suspendRibbonItemCheckedChanged = false;
							(m_dictionaryFind[FindItems.TXITEM_Find_Sidebars_Vertical.ToString()] 
								as RibbonMenuItem).IsChecked = false;
							_suspendRibbonItemCheckedChanged = true;

							// avoid both available sidebars displayed at the same time
							if (m_findSidebar_sidebar != null && 
								m_findSidebar_sidebar.ContentLayout == Sidebar.SidebarContentLayout.Find)
							{ // conceal sidebar
								_processSidebarEvents = false;
								m_findSidebar_sidebar.IsShown = false;
								_processSidebarEvents = true;
							}

							// arrange sidebar content
							if (m_findHorizontalSidebar_sidebar.ContentLayout != Sidebar.SidebarContentLayout.Find)
							{
								m_findHorizontalSidebar_sidebar.ContentLayout = Sidebar.SidebarContentLayout.Find;
								_suspendSidebarIsShownChanged = false;
							}

							_processSidebarEvents = false;
							m_findHorizontalSidebar_sidebar.IsPinned = true;
							_processSidebarEvents = _suspendSidebarIsShownChanged = true;

							// show sidebar
							m_findHorizontalSidebar_sidebar.IsShown = true;

							// update ribbon header button
							(m_dictionaryFind[FindItems.TXITEM_Find_Sidebars.ToString()] 
								as RibbonSplitButton).IsChecked = true;
						}
						else
						{ // conceal sidebar
							m_findHorizontalSidebar_sidebar.IsShown = false;
						}
					} break;
				}
			}
		}

		[Obfuscation(Exclude = true)]
		private void TXITEM_Goto_Sidebars_Handler(object sender, RoutedEventArgs e)
		{
			// are we allowed to process sidebar switching?
			if (_currentObteZo != null && _suspendRibbonItemCheckedChanged && e.OriginalSource == sender)
			{
				// The Goto header click follows the same choice logic as the Find header, with the
				// Goto sidebars and layout.
				RibbonSplitButton sender_button = sender as RibbonSplitButton;

				if (sender_button.IsChecked)
				{ // activate sidebar
					// The Goto menu checks decide between the vertical and horizontal sidebar, as
					// for Find.
					bool useVertical = (m_dictionaryGoto[GotoItems.TXITEM_Goto_Sidebars_Vertical.ToString()] as RibbonMenuItem).IsChecked;
					bool useHorizontal = (m_dictionaryGoto[GotoItems.TXITEM_Goto_Sidebars_Horizontal.ToString()] as RibbonMenuItem).IsChecked;

					// use vertical sidebar wherever available and preferred
					bool verticalIsPinned = m_gotoSidebar_sidebar != null && useVertical;

					// use horizontal sidebar wherever available and preferred
					bool horizontalIsPinned = m_gotoHorizontalSidebar_sidebar != null && useHorizontal;

					if (m_gotoSidebar_sidebar != null)
					{
						if (verticalIsPinned || 
							(!m_gotoSidebar_sidebar.IsShown && 
							 !horizontalIsPinned))
						{ // use vertical sidebar
							if (m_gotoSidebar_sidebar.ContentLayout != Sidebar.SidebarContentLayout.Goto)
							{
								if (m_gotoSidebar_sidebar.IsShown && !m_gotoSidebar_sidebar.IsPinned)
									m_gotoSidebar_sidebar.IsShown = false;

								m_gotoSidebar_sidebar.ContentLayout = Sidebar.SidebarContentLayout.Goto;
								// As for Find, the pin change below cannot overwrite the stored
								// Goto bounds.
								_suspendSidebarIsShownChanged = false;
							}

							m_gotoSidebar_sidebar.IsPinned = useVertical;
							_suspendSidebarIsShownChanged = true;
							m_gotoSidebar_sidebar.IsShown = true;

							return;
						}
					}

					if (m_gotoHorizontalSidebar_sidebar != null)
					{ // use horizontal sidebar
						if (m_gotoHorizontalSidebar_sidebar.ContentLayout != 
							Sidebar.SidebarContentLayout.Goto)
						{
							if (m_gotoHorizontalSidebar_sidebar.IsShown && !m_gotoHorizontalSidebar_sidebar.IsPinned)
								m_gotoHorizontalSidebar_sidebar.IsShown = false;

							m_gotoHorizontalSidebar_sidebar.ContentLayout = 
								Sidebar.SidebarContentLayout.Goto;
							_suspendSidebarIsShownChanged = false;
						}

						m_gotoHorizontalSidebar_sidebar.IsPinned = useHorizontal;
						_suspendSidebarIsShownChanged = true;
						m_gotoHorizontalSidebar_sidebar.IsShown = true;

						return;
					}

					// no sidebars available
					sender_button.IsChecked = false;
					return;
				}

				// deactivate sidebar
				if (m_gotoSidebar_sidebar != null &&
					m_gotoSidebar_sidebar.ContentLayout == 
					Sidebar.SidebarContentLayout.Goto)
				{ // just hide the vertical sidebar
					m_gotoSidebar_sidebar.IsShown = false;
				}

				if (m_gotoHorizontalSidebar_sidebar != null &&
					m_gotoHorizontalSidebar_sidebar.ContentLayout ==
					Sidebar.SidebarContentLayout.Goto)
				{ // just hide the horizontal sidebar
					m_gotoHorizontalSidebar_sidebar.IsShown = false;
				}
			}
		}

		private void GotoSidebarsMenuItem_CheckedChanged(object sender, RoutedEventArgs e)
		{
			if (_currentObteZo != null && _suspendRibbonItemCheckedChanged)
			{ // are we allowed to process sidebar switching?
				// The Goto menu items select, pin and show their sidebar exclusively, as the Find
				// items do.
				RibbonMenuItem mi_sender = sender as RibbonMenuItem;

				if (mi_sender == null)
					return;

				switch (mi_sender.Name)
				{
					case "TXITEM_Goto_Sidebars_Vertical":
					{
						if (mi_sender.IsChecked)
						{ // mutually exclusive selection
							_suspendRibbonItemCheckedChanged = false;
							(m_dictionaryGoto[GotoItems.TXITEM_Goto_Sidebars_Horizontal.ToString()]
								as RibbonMenuItem).IsChecked = false;
							_suspendRibbonItemCheckedChanged = true;

							// avoid both available sidebars displayed at the same time
							if (m_gotoHorizontalSidebar_sidebar != null && 
								m_gotoHorizontalSidebar_sidebar.ContentLayout == Sidebar.SidebarContentLayout.Goto)
							{ // conceal sidebar
								_processSidebarEvents = false;
								m_gotoHorizontalSidebar_sidebar.IsShown = false;
								_processSidebarEvents = true;
							}

							// arrange sidebar content
							if (m_gotoSidebar_sidebar.ContentLayout != Sidebar.SidebarContentLayout.Goto)
							{
								m_gotoSidebar_sidebar.ContentLayout = Sidebar.SidebarContentLayout.Goto;
								_suspendSidebarIsShownChanged = false;
							}

							// The Goto sidebar is pinned with sidebar events off, then both flags
							// are restored.
							_processSidebarEvents = false;
							m_gotoSidebar_sidebar.IsPinned = true;
							_processSidebarEvents = _suspendSidebarIsShownChanged = true;

							// show sidebar
							m_gotoSidebar_sidebar.IsShown = true;

							// update ribbon header button
							(m_dictionaryGoto[GotoItems.TXITEM_Goto_Sidebars.ToString()]
								as RibbonSplitButton).IsChecked = true;
						}
						else
						{ // conceal sidebar
							m_gotoSidebar_sidebar.IsShown = false;
						}
					} break;

					case "TXITEM_Goto_Sidebars_Horizontal":
					{
						if (mi_sender.IsChecked)
						{ // mutually exclusive selection
							_suspendRibbonItemCheckedChanged = false;
							(m_dictionaryGoto[GotoItems.TXITEM_Goto_Sidebars_Vertical.ToString()] 
								as RibbonMenuItem).IsChecked = false;
							_suspendRibbonItemCheckedChanged = true;

							// avoid both available sidebars displayed at the same time
							if (m_gotoSidebar_sidebar != null && 
								m_gotoSidebar_sidebar.ContentLayout == Sidebar.SidebarContentLayout.Goto)
							{ // conceal sidebar
								_processSidebarEvents = false;
								m_gotoSidebar_sidebar.IsShown = false;
								_processSidebarEvents = true;
							}

							// arrange sidebar content
							if (m_gotoHorizontalSidebar_sidebar.ContentLayout != Sidebar.SidebarContentLayout.Goto)
							{
								m_gotoHorizontalSidebar_sidebar.ContentLayout = Sidebar.SidebarContentLayout.Goto;
								_suspendSidebarIsShownChanged = false;
							}

							_processSidebarEvents = false;
							m_gotoHorizontalSidebar_sidebar.IsPinned = true;
							_processSidebarEvents = _suspendSidebarIsShownChanged = true;

							// show sidebar
							m_gotoHorizontalSidebar_sidebar.IsShown = true;

							// update ribbon header button
							(m_dictionaryGoto[GotoItems.TXITEM_Goto_Sidebars.ToString()] 
								as RibbonSplitButton).IsChecked = true;
						}
						else
						{ // conceal sidebar
							m_gotoHorizontalSidebar_sidebar.IsShown = false;
						}
					} break;
				}
			}
		}

		[Obfuscation(Exclude = true)]
		private void TXITEM_Replace_Sidebars_Handler(object sender, RoutedEventArgs e)
		{
			// are we allowed to process sidebar switching?
			if (_currentObteZo != null && _suspendRibbonItemCheckedChanged && e.OriginalSource == sender)
			{
				// The Replace header click follows the same choice logic, with the Replace
				// sidebars and layout.
				RibbonSplitButton sender_button = sender as RibbonSplitButton;

				if (sender_button.IsChecked)
				{ // activate sidebar
					bool useVertical = (m_dictionaryReplace[ReplaceItems.TXITEM_Replace_Sidebars_Vertical.ToString()] as RibbonMenuItem).IsChecked;
					bool useHorizontal = (m_dictionaryReplace[ReplaceItems.TXITEM_Replace_Sidebars_Horizontal.ToString()] as RibbonMenuItem).IsChecked;

					// use vertical sidebar wherever available and preferred
					bool verticalIsPinned = m_replaceSidebar_sidebar != null && useVertical;

					// use horizontal sidebar wherever available and preferred
					bool horizontalIsPinned = m_replaceHorizontalSidebar_sidebar != null && useHorizontal;

					if (m_replaceSidebar_sidebar != null)
					{
						if (verticalIsPinned || 
							(!m_replaceSidebar_sidebar.IsShown && 
							 !horizontalIsPinned))
						{ // use vertical sidebar
							if (m_replaceSidebar_sidebar.ContentLayout != Sidebar.SidebarContentLayout.Replace)
							{
								if (m_replaceSidebar_sidebar.IsShown && !m_replaceSidebar_sidebar.IsPinned)
									m_replaceSidebar_sidebar.IsShown = false;

								m_replaceSidebar_sidebar.ContentLayout = Sidebar.SidebarContentLayout.Replace;
								// As for Find, the pin change below cannot overwrite the stored
								// Replace bounds.
								_suspendSidebarIsShownChanged = false;
							}

							m_replaceSidebar_sidebar.IsPinned = useVertical;
							_suspendSidebarIsShownChanged = true;
							m_replaceSidebar_sidebar.IsShown = true;

							return;
						}
					}

					if (m_replaceHorizontalSidebar_sidebar != null)
					{ // use horizontal sidebar
						if (m_replaceHorizontalSidebar_sidebar.ContentLayout != 
							Sidebar.SidebarContentLayout.Replace)
						{
							if (m_replaceHorizontalSidebar_sidebar.IsShown && !m_replaceHorizontalSidebar_sidebar.IsPinned)
								m_replaceHorizontalSidebar_sidebar.IsShown = false;

							m_replaceHorizontalSidebar_sidebar.ContentLayout = 
								Sidebar.SidebarContentLayout.Replace;
							_suspendSidebarIsShownChanged = false;
						}

						m_replaceHorizontalSidebar_sidebar.IsPinned = useHorizontal;
						_suspendSidebarIsShownChanged = true;
						m_replaceHorizontalSidebar_sidebar.IsShown = true;

						return;
					}

					// no sidebars available
					sender_button.IsChecked = false;
					return;
				}

				// deactivate sidebar
				if (m_replaceSidebar_sidebar != null &&
					m_replaceSidebar_sidebar.ContentLayout == 
					Sidebar.SidebarContentLayout.Replace)
				{ // just hide the vertical sidebar
					m_replaceSidebar_sidebar.IsShown = false;
				}

				if (m_replaceHorizontalSidebar_sidebar != null &&
					m_replaceHorizontalSidebar_sidebar.ContentLayout ==
					Sidebar.SidebarContentLayout.Replace)
				{ // just hide the horizontal sidebar
					m_replaceHorizontalSidebar_sidebar.IsShown = false;
				}
			}
		}

		private void ReplaceSidebarsMenuItem_CheckedChanged(object sender, RoutedEventArgs e)
		{
			if (_currentObteZo != null && _suspendRibbonItemCheckedChanged)
			{ // are we allowed to process sidebar switching?
				// The Replace menu items select, pin and show their sidebar exclusively, as the
				// Find items do.
				RibbonMenuItem mi_sender = sender as RibbonMenuItem;

				if (mi_sender == null)
					return;

				switch (mi_sender.Name)
				{
					case "TXITEM_Replace_Sidebars_Vertical":
					{
						if (mi_sender.IsChecked)
						{ // mutually exclusive selection
							_suspendRibbonItemCheckedChanged = false;
							(m_dictionaryReplace[ReplaceItems.TXITEM_Replace_Sidebars_Horizontal.ToString()]
								as RibbonMenuItem).IsChecked = false;
							_suspendRibbonItemCheckedChanged = true;

							// avoid both available sidebars displayed at the same time
							if (m_replaceHorizontalSidebar_sidebar != null && 
								m_replaceHorizontalSidebar_sidebar.ContentLayout == Sidebar.SidebarContentLayout.Replace)
							{ // conceal sidebar
								_processSidebarEvents = false;
								m_replaceHorizontalSidebar_sidebar.IsShown = false;
								_processSidebarEvents = true;
							}

							// arrange sidebar content
							if (m_replaceSidebar_sidebar.ContentLayout != Sidebar.SidebarContentLayout.Replace)
							{
								m_replaceSidebar_sidebar.ContentLayout = Sidebar.SidebarContentLayout.Replace;
								_suspendSidebarIsShownChanged = false;
							}

							// The Replace sidebar is pinned with sidebar events off, then both
							// flags are restored.
							_processSidebarEvents = false;
							m_replaceSidebar_sidebar.IsPinned = true;
							_processSidebarEvents = _suspendSidebarIsShownChanged = true;

							// show sidebar
							m_replaceSidebar_sidebar.IsShown = true;

							// update ribbon header button
							(m_dictionaryReplace[ReplaceItems.TXITEM_Replace_Sidebars.ToString()]
								as RibbonSplitButton).IsChecked = true;
						}
						else
						{ // conceal sidebar
							m_replaceSidebar_sidebar.IsShown = false;
						}
					} break;

					case "TXITEM_Replace_Sidebars_Horizontal":
					{
						if (mi_sender.IsChecked)
						{ // mutually exclusive selection
							_suspendRibbonItemCheckedChanged = false;
							(m_dictionaryReplace[ReplaceItems.TXITEM_Replace_Sidebars_Vertical.ToString()] 
								as RibbonMenuItem).IsChecked = false;
							_suspendRibbonItemCheckedChanged = true;

							// avoid both available sidebars displayed at the same time
							if (m_replaceSidebar_sidebar != null && 
								m_replaceSidebar_sidebar.ContentLayout == Sidebar.SidebarContentLayout.Replace)
							{ // conceal sidebar
								_processSidebarEvents = false;
								m_replaceSidebar_sidebar.IsShown = false;
								_processSidebarEvents = true;
							}

							// arrange sidebar content
							if (m_replaceHorizontalSidebar_sidebar.ContentLayout != Sidebar.SidebarContentLayout.Replace)
							{
								m_replaceHorizontalSidebar_sidebar.ContentLayout = Sidebar.SidebarContentLayout.Replace;
								_suspendSidebarIsShownChanged = false;
							}

							_processSidebarEvents = false;
							m_replaceHorizontalSidebar_sidebar.IsPinned = true;
							_processSidebarEvents = _suspendSidebarIsShownChanged = true;

							// show sidebar
							m_replaceHorizontalSidebar_sidebar.IsShown = true;
							
							// update ribbon header button
							(m_dictionaryReplace[ReplaceItems.TXITEM_Replace_Sidebars.ToString()] 
								as RibbonSplitButton).IsChecked = true;
						}
						else
						{ // conceal sidebar
							m_replaceHorizontalSidebar_sidebar.IsShown = false;
						}
					} break;
				}
			}
		}

		private void TXITEM_SelectAll_Handler(object sender, ExecutedRoutedEventArgs e)
		{
			if (_currentObteZo != null)
			{
				_currentObteZo.SelectAll();
			}
		}

		private void TXITEM_SelectObjects_Handler(object sender, ExecutedRoutedEventArgs e)
		{
			if (_currentObteZo != null)
			{
				// The toggle button's current check is copied into SelectObjects.
				_currentObteZo.SelectObjects = TXITEM_SelectObjects.IsChecked.Value;
			}
		}

		void TXITEM_EditTables_Enabler(object sender, EventArgs e)
		{
			// if switched between a table and non-table - show/hide the table options item
			bool was_table = (m_lastTable != null);
			// m_lastTable is updated on every call. Visibility changes only on a transition, for
			// example from outside a table to inside one, so it is not set on repeated moves
			// within the same state.
			bool is_table = ((m_lastTable = (sender as ObteZo).Tables.GetItem()) != null);

			if (was_table != is_table)
			{ // switching >> show/hide the table options item
				tableOptionsItem.Visibility = is_table ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		private void TXITEM_FrameLineColorMoreColors_Handler(object sender, ExecutedRoutedEventArgs e)
		{
			if (_currentObteZo != null)
			{
				_currentObteZo.FrameLineColorDialog();
			}
		}

		private void TXITEM_FrameFillColorMoreColors_Handler(object sender, ExecutedRoutedEventArgs e)
		{
			if (_currentObteZo != null)
			{
				_currentObteZo.FrameFillColorDialog();
			}
		}

		void TXITEM_LineWidth_Click_Handler(object sender, RoutedEventArgs e)
		{
			if (_currentObteZo != null)
			{
				// OriginalSource is the clicked menu item inside the drop-down. Its Tag text
				// becomes the width, for example "75" sets 75, and the checks are refreshed at
				// once.
				RibbonMenuItem mi_sender = e.OriginalSource as RibbonMenuItem;
				int width;
				if (mi_sender != null && Int32.TryParse(mi_sender.Tag as string, out width))
				{
					_currentObteZo.InputFormat.FrameLineWidth = width;
					UpdateRibbonItemsCheckedStatus();
				}
			}
		}

		void InputFormat_FrameLineWidthChanged(object sender, EventArgs e)
		{
			// A width change made by any means refreshes the menu checks.
			UpdateRibbonItemsCheckedStatus();
		}

		private void LeftAligned_Centered_RightAligned_Justified_Click(object sender, RoutedEventArgs e)
		{
			RibbonToggleButton button_sender = e.OriginalSource as RibbonToggleButton;

			if (button_sender != null)
			{ // keep the clicked button checked
				// Clicking a checked alignment button would uncheck it. Forcing it back keeps one
				// alignment selected, and the two-way binding writes that back.
				if (!button_sender.IsChecked.Value)
				{
					button_sender.IsChecked = true;
				}
			}
		}

		void InputFormat_TextBackColorChanged(object sender, EventArgs e)
		{
			// A null color, a zero alpha, or opaque-alpha white all count as transparent and draw
			// the icon white. Example: ARGB(128, 255, 0, 0) is not transparent, so FromArgb(255,
			// color) draws it as opaque red.
			System.Drawing.Color? color = _currentObteZo.InputFormat.TextBackColor;

			bool isTransparent = true;
			if (color.HasValue && color.Value.A != 0)
			{
				isTransparent = color.Value.R == 255 && color.Value.G == 255 && color.Value.B == 255;
			}

			System.Drawing.Color c = isTransparent ? System.Drawing.Color.White :
				System.Drawing.Color.FromArgb(255, color.Value);

			ResourceProvider.ProvideImage(TXITEM_TextBackColor,
				ImageProvider.ImageKind.Bitmap16, m_imageProviderDpi.X, c);
		}

		void InputFormat_TextColorChanged(object sender, EventArgs e)
		{
			// Redraws the text color icon tinted with the current color.
			ResourceProvider.ProvideImage(TXITEM_TextColor,
				ImageProvider.ImageKind.Bitmap16, m_imageProviderDpi.X,
					_currentObteZo.InputFormat.TextColor);
		}

		void InputFormat_FrameFillColorChanged(object sender, EventArgs e)
		{
			// Redraws the frame fill icon with the current fill color.
			ResourceProvider.ProvideImage(TXITEM_BackColor, 
				ImageProvider.ImageKind.Bitmap16, m_imageProviderDpi.X, 
					_currentObteZo.InputFormat.FrameFillColor);
		}

		void InputFormat_FrameLineColorChanged(object sender, EventArgs e)
		{
			// Redraws the frame line icon with the current line color.
			ResourceProvider.ProvideImage(TXITEM_FrameLineColor,
				ImageProvider.ImageKind.Bitmap16, m_imageProviderDpi.X, 
					_currentObteZo.InputFormat.FrameLineColor);
		}
		#endregion

		// ***********************************
		//				ENUMERATIONS
		// ***********************************

		private enum CanCharacterFormatItems
		{
			/// <summary>
			/// These are full element names whose IsEnabled is bound to CanCharacterFormat; they go
			/// to FindName unchanged.
			/// </summary>
			TXITEM_FontFamily = 0,
			TXITEM_FontSize = 1,
			TXITEM_IncreaseFont = 2,
			TXITEM_DecreaseFont = 3,
			TXITEM_Bold = 4,
			TXITEM_Italic = 5,
			TXITEM_Underline = 6,
			TXITEM_Strikeout = 7,
			TXITEM_Subscript = 8,
			TXITEM_Superscript = 9,
			TXITEM_ChangeCase = 10,
			TXITEM_TextBackColor = 11,
			TXITEM_TextColor = 12,
			TXITEM_CharacterFormatting = 13,
		}

		private enum CanEditItems
		{
			/// <summary>
			/// These are full element names bound to CanEdit.
			/// </summary>
			TXITEM_FontGroup = 0,
			TXITEM_Replace = 1,
		}

		private enum CanParagraphFormatItems
		{
			/// <summary>
			/// These are full element names bound to CanParagraphFormat.
			/// </summary>
			TXITEM_BulletedList = 0,
			TXITEM_NumberedList = 1,
			TXITEM_StructuredList = 2,
			TXITEM_DecreaseIndent = 3,
			TXITEM_IncreaseIndent = 4,
			TXITEM_LeftToRight = 5,
			TXITEM_RightToLeft = 6,
			TXITEM_EditTabs = 7,
			TXITEM_LeftAligned = 8,
			TXITEM_Centered = 9,
			TXITEM_RightAligned = 10,
			TXITEM_Justified = 11,
			TXITEM_LineSpacing = 12,
			TXITEM_Borders = 13,
			TXITEM_LeftFrameLine = 14,
			TXITEM_TopFrameLine = 15,
			TXITEM_RightFrameLine = 16,
			TXITEM_BottomFrameLine = 17,
			TXITEM_BoxFrame = 18,
			TXITEM_AllFrameLines = 19,
			TXITEM_InnerHorizontalFrameLines = 20,
			TXITEM_InnerVerticalFrameLines = 21,
			TXITEM_BackColor = 22,
			TXITEM_FrameLineColor = 23,
			TXITEM_FrameLineWidth = 24,
			TXITEM_ParagraphFormatting = 25,
		}

		private enum CanStyleFormatItems
		{
			/// <summary>
			/// This is the element bound to CanStyleFormat.
			/// </summary>
			TXITEM_StyleName = 0,
		}

		[Obfuscation(Exclude = true)]
		internal enum FindItems
		{
			/// <summary>
			/// These are the keys of m_dictionaryFind and the Names of the code-built items. The
			/// menu handler compares Name against these texts, so renaming a member changes that
			/// match.
			/// </summary>
			TXITEM_Find_Dialog = 0,
			TXITEM_Find_Sidebars = 1,
			TXITEM_Find_Sidebars_Vertical = 2,
			TXITEM_Find_Sidebars_Horizontal = 3,
		}

		private enum Galleries
		{
			/// <summary>
			/// Each member is found as TXITEM_&lt;name&gt;Gallery and bound to
			/// InputFormat.&lt;name&gt;.
			/// </summary>
			TextBackColor = 0,
			TextColor = 1,
			StyleName = 2,
		}

		/// <summary>
		/// The names are parsed in RegisterObteZo. A second part starting with '0' is read as
		/// a hex character code, and otherwise the third part is the list format value.
		/// </summary>
		private enum GalleryItems
		{
			/// <summary>
			/// A second part starting with '0' must be valid hex, because it is parsed in base 16.
			/// </summary>
			BulletCharacter_00B7 = 0,
			BulletCharacter_002D = 1,
			BulletCharacter_002A = 2,
			BulletCharacter_00A8 = 3,
			BulletCharacter_00AE = 4,
			NumberedList_Gallery_ArabicNumbers = 5,
			NumberedList_Gallery_CapitalLetters = 6,
			NumberedList_Gallery_Letters = 7,
			NumberedList_Gallery_RomanNumbers = 8,
			NumberedList_Gallery_SmallRomanNumbers = 9,
			StructuredList_Gallery_ArabicNumbers = 10,
			StructuredList_Gallery_CapitalLetters = 11,
			StructuredList_Gallery_Letters = 12,
			StructuredList_Gallery_RomanNumbers = 13,
			StructuredList_Gallery_SmallRomanNumbers = 14,
		}

		[Obfuscation(Exclude = true)]
		internal enum GotoItems
		{
			/// <summary>
			/// These are the keys and item names for the Goto dictionary, matched by Name in the
			/// Goto menu handler.
			/// </summary>
			TXITEM_Goto_Dialog = 0,
			TXITEM_Goto_Sidebars = 1,
			TXITEM_Goto_Sidebars_Vertical = 2,
			TXITEM_Goto_Sidebars_Horizontal = 3,
		}

		private enum MenuItems
		{
			/// <summary>
			/// Each member is found as TXITEM_&lt;name&gt; and its IsChecked is bound to
			/// InputFormat.&lt;name&gt;.
			/// </summary>
			LeftFrameLine = 0,
			TopFrameLine = 1,
			RightFrameLine = 2,
			BottomFrameLine = 3,
			BoxFrame = 4,
			AllFrameLines = 5,
			InnerHorizontalFrameLines = 6,
			InnerVerticalFrameLines = 7,
		}

		[Obfuscation(Exclude = true)]
		private enum NoSmallImageItems
		{
			/// <summary>
			/// These element names are passed to ResourceProvider.ProvideImages in
			/// UpdateLargeImages.
			/// </summary>
			TXITEM_Bold = 0,
			TXITEM_Italic = 1,
			TXITEM_Underline = 2,
			TXITEM_ChangeCase_Sentence = 3,
			TXITEM_ChangeCase_Lower = 4,
			TXITEM_ChangeCase_Upper = 5,
			TXITEM_ChangeCase_Capitalize = 6,
			TXITEM_ChangeCase_Toggle = 7,
			TXITEM_FrameLineWidth_25 = 8,
			TXITEM_FrameLineWidth_50 = 9,
			TXITEM_FrameLineWidth_75 = 10,
			TXITEM_FrameLineWidth_100 = 11,
			TXITEM_FrameLineWidth_150 = 12,
			TXITEM_FrameLineWidth_225 = 13,
			TXITEM_FrameLineWidth_300 = 14,
			TXITEM_FrameLineWidth_450 = 15,
			TXITEM_FrameLineWidth_600 = 16,
		}

		private enum PasteDropDownItems
		{
			/// <summary>
			/// These are the names given to the paste items built when the drop-down opens, and
			/// their images are looked up by these names.
			/// </summary>
			TXITEM_PasteText = 0,
			TXITEM_PastePlainText = 1,
			TXITEM_PasteImage = 2,
			TXITEM_PasteTextFrame = 3,
			TXITEM_PasteChart = 4,
			TXITEM_PasteBarcode = 5,
			TXITEM_PasteDrawing = 6,
		}

		[Obfuscation(Exclude = true)]
		internal enum ReplaceItems
		{
			/// <summary>
			/// These are the keys and item names for the Replace dictionary, matched by Name in the
			/// Replace menu handler.
			/// </summary>
			TXITEM_Replace_Dialog = 0,
			TXITEM_Replace_Sidebars = 1,
			TXITEM_Replace_Sidebars_Vertical = 2,
			TXITEM_Replace_Sidebars_Horizontal = 3,
		}

		public enum RibbonDropDownItem
		{
			/// <summary>
			/// These are the names of drop-down entries on this tab, including the paste items and
			/// the code-built sidebar menu items.
			/// </summary>
			TXITEM_PasteText = 0,
			TXITEM_PastePlainText = 1,
			TXITEM_PasteImage = 2,
			TXITEM_PasteTextFrame = 3,
			TXITEM_PasteChart = 4,
			TXITEM_PasteBarcode = 5,
			TXITEM_PasteDrawing = 6,
			TXITEM_ChangeCase_Sentence = 7,
			TXITEM_ChangeCase_Lower = 8,
			TXITEM_ChangeCase_Upper = 9,
			TXITEM_ChangeCase_Capitalize = 10,
			TXITEM_ChangeCase_Toggle = 11,
			TXITEM_TextBackColor_Transparent = 12,
			TXITEM_TextBackColor_MoreColors = 13,
			TXITEM_TextColor_Automatic = 14,
			TXITEM_TextColor_MoreColors = 15,
			TXITEM_BulletedList_Characters = 16,
			TXITEM_BulletedList_Format = 17,
			TXITEM_NumberedList_Gallery_ArabicNumbers = 18,
			TXITEM_NumberedList_Gallery_CapitalLetters = 19,
			TXITEM_NumberedList_Gallery_Letters = 20,
			TXITEM_NumberedList_Gallery_RomanNumbers = 21,
			TXITEM_NumberedList_Gallery_SmallRomanNumbers = 22,
			TXITEM_NumberedList_Format = 23,
			TXITEM_StructuredList_Gallery_ArabicNumbers = 24,
			TXITEM_StructuredList_Gallery_CapitalLetters = 25,
			TXITEM_StructuredList_Gallery_Letters = 26,
			TXITEM_StructuredList_Gallery_RomanNumbers = 27,
			TXITEM_StructuredList_Gallery_SmallRomanNumbers = 28,
			TXITEM_StructuredList_Format = 29,
			TXITEM_LeftFrameLine = 30,
			TXITEM_TopFrameLine = 31,
			TXITEM_RightFrameLine = 32,
			TXITEM_BottomFrameLine = 33,
			TXITEM_BoxFrame = 34,
			TXITEM_AllFrameLines = 35,
			TXITEM_InnerHorizontalFrameLines = 36,
			TXITEM_InnerVerticalFrameLines = 37,
			TXITEM_BackColor_Transparent = 38,
			TXITEM_BackColor_MoreColors = 39,
			TXITEM_FrameLineColor_Automatic = 40,
			TXITEM_FrameLineColor_MoreColors = 41,
			TXITEM_StyleNames_Format = 42,
			TXITEM_Find_Sidebars_Vertical = 43,
			TXITEM_Find_Sidebars_Horizontal = 44,
			TXITEM_Replace_Sidebars_Vertical = 45,
			TXITEM_Replace_Sidebars_Horizontal = 46,
			TXITEM_Goto_Sidebars_Vertical = 47,
			TXITEM_Goto_Sidebars_Horizontal = 48,
		}

		public enum RibbonItem
		{
			/// <summary>
			/// These are the names of the tab's ribbon items. The Find, Replace and Goto members
			/// also serve as dictionary keys for the element currently shown.
			/// </summary>
			TXITEM_ClipboardGroup = 0,
			TXITEM_Paste = 1,
			TXITEM_Cut = 2,
			TXITEM_Copy = 3,
			TXITEM_FontGroup = 4,
			TXITEM_FontFamily = 5,
			TXITEM_FontSize = 6,
			TXITEM_IncreaseFont = 7,
			TXITEM_DecreaseFont = 8,
			TXITEM_ClearFormatting = 9,
			TXITEM_Bold = 10,
			TXITEM_Italic = 11,
			TXITEM_Underline = 12,
			TXITEM_Strikeout = 13,
			TXITEM_Subscript = 14,
			TXITEM_Superscript = 15,
			TXITEM_ChangeCase = 16,
			TXITEM_TextBackColor = 17,
			TXITEM_TextColor = 18,
			TXITEM_CharacterFormatting = 19,
			TXITEM_ParagraphGroup = 20,
			TXITEM_BulletedList = 21,
			TXITEM_NumberedList = 22,
			TXITEM_StructuredList = 23,
			TXITEM_DecreaseIndent = 24,
			TXITEM_IncreaseIndent = 25,
			TXITEM_LeftToRight = 26,
			TXITEM_RightToLeft = 27,
			TXITEM_EditTabs = 28,
			TXITEM_ControlChars = 29,
			TXITEM_LeftAligned = 30,
			TXITEM_Centered = 31,
			TXITEM_RightAligned = 32,
			TXITEM_Justified = 33,
			TXITEM_LineSpacing = 34,
			TXITEM_Borders = 35,
			TXITEM_BackColor = 36,
			TXITEM_FrameLineColor = 37,
			TXITEM_FrameLineWidth = 38,
			TXITEM_ParagraphFormatting = 39,
			TXITEM_StylesGroup = 40,
			TXITEM_StyleName = 41,
			TXITEM_EditingGroup = 42,
			TXITEM_Find = 43,
			TXITEM_Find_Sidebars = 44,
			TXITEM_Replace = 45,
			TXITEM_Replace_Sidebars = 46,
			TXITEM_Goto = 47,
			TXITEM_Goto_Sidebars = 48,
			TXITEM_SelectAll = 49,
			TXITEM_SelectObjects = 50,
		}

		private enum SplitButtons
		{
			/// <summary>
			/// Each member is bound as TXITEM_&lt;name&gt;; Underline also gets its style menu
			/// rebuilt.
			/// </summary>
			Underline = 0,
			BulletedList = 1,
			NumberedList = 2,
			StructuredList = 3,
		}

		private enum ToggleButtons
		{
			/// <summary>
			/// Each member binds InputFormat.&lt;name&gt;, except ControlChars, which binds the
			/// ObteZo's own property.
			/// </summary>
			Bold = 0,
			Italic = 1,
			Strikeout = 2,
			Subscript = 3,
			Superscript = 4,
			LeftAligned = 5,
			Centered = 6,
			RightAligned = 7,
			Justified = 8,
			LeftToRight = 9,
			RightToLeft = 10,
			ControlChars = 11,
		}
	}
}
