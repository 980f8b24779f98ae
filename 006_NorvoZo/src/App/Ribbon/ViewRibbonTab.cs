/*
 * Connects the View ribbon tab's controls to the editor wrapper in both directions. Clicks,
 * checkbox changes and zoom choices become property writes or commands on m_txWrapper.
 * PropertyChanged events from the wrapper and from its ruler and status-bar handlers flow back to
 * set the toggle and check states. RefreshAll pulls the whole state at once. The event wiring
 * dereferences every control field, so GetControlInstances must have filled them before it runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using NorvoZo;
using NorvoZo.Web.Server.Process.Ribbon;

using App.Overlays;
using DialogViewers;
using ZoomOption = NorvoZo.ServerVisualisation.ZoomOption;

namespace App.Ribbon
{
    class ViewRibbonTab : RibbonTab
    {
        /// <summary>
        /// The tab is built even without a obtezo, but no handlers are wired in that case, so
        /// its buttons stay inert.
        /// </summary>
        public ViewRibbonTab(Dictionary<string, object> p_dictUIHandlersVisible, EditorBridge p_rhProcess, int? _webClientId) : base(p_dictUIHandlersVisible, p_rhProcess, _webClientId)
        {
            if (m_tx == null) return;
            this._2_new_instance_constructor();
        }

        /// <summary>
        /// Subscribes each control event and wrapper event this tab handles, once per construction.
        /// </summary>
        private void _2_new_instance_constructor()
        {
            // Wrapper changes come back through this event. It keeps the Show buttons and the
            // view-mode buttons in step after their own clicks.
            this.m_txWrapper.PropertyChanged += new PropertyChangedEventHandler(this._view_PropertyChanged);

            this.btnViewModeDraftLayout.Clicked += new EventHandler(this._btnViewModeDraftLayout_Clicked);
            this.btnViewModePrintLayout.Clicked += new EventHandler(this._btnViewModePrintLayout_Clicked);

            this.mnuZoom.ItemSelected += new EventHandler<SourceEventArgs>(this._mnuZoom_ItemSelected);

            // These fixed-zoom buttons bypass the menu, and the menu's checked item catches up on
            // its next Opening.
            this.btnZoom100.Clicked += new EventHandler(this._btnZoom100_Clicked);
            this.btnZoomFullPage.Clicked += new EventHandler(this._btnZoomFullPage_Clicked);
            this.btnZoomPageWidth.Clicked += new EventHandler(this._btnZoomPageWidth_Clicked);
            this.btnZoomTextWidth.Clicked += new EventHandler(this._btnZoomTextWidth_Clicked);

            mnuZoom.Opening += new EventHandler(this._mnuZoom_Opening);

            // Each Show button writes one wrapper setting. Bookmarks drives DocumentTargetMarkers,
            // ControlCharacters drives ControlChars, DrawingMarkerLines drives DrawingMarkerLines,
            // TableGridlines drives TableGridLines, TextframeMarkerLines drives
            // TextFrameMarkerLines, and FrameAnchors drives the TextFieldBounds bit of
            // PermanentControlChars.
            this.btnShowBookmarks.Clicked += new EventHandler(this._btnViewSectionMarkers_Clicked);
            this.btnShowControlCharacters.Clicked += new EventHandler(this._btnViewHiddenText_Clicked);
            this.btnShowDrawingMarkerLines.Clicked += new EventHandler(this._btnViewFieldCodes_Clicked);
            this.btnShowTableGridlines.Clicked += new EventHandler(this._btnViewTableGridlines_Clicked);
            this.btnShowTextframeMarkerLines.Clicked += new EventHandler(this._btnViewTextframeMarkerLines_Clicked);
            this.btnShowFrameAnchors.Clicked += new EventHandler(this._btnViewTextfieldShading_Clicked);
            

            // Each checkbox is wired to the handler that reads that same checkbox. The status-bar
            // box goes to the handler that calls the status-bar commands, and the horizontal-ruler
            // box goes to the one that calls the horizontal-ruler commands.
            this.chkShowVerticalRuler.IsCheckedChanged += new EventHandler(this._chkShowVRuler_IsCheckedChanged);
            this.chkShowStatusBar.IsCheckedChanged += new EventHandler(this._chkShowHRuler_IsCheckedChanged);
            this.chkShowHorizontalRuler.IsCheckedChanged += new EventHandler(this._chkShowStatusBar_IsCheckedChanged);

            // Visibility changes reported by the three handlers feed back into the checkboxes, so
            // a ruler hidden by other means also unchecks its box.
            this.m_txWrapper.StatusBarHandler.PropertyChanged += new PropertyChangedEventHandler(this._status_bar_property_changed);
            this.m_txWrapper.HorizontalRulerHandler.PropertyChanged += new PropertyChangedEventHandler(this._hRuler_property_changed);
            this.m_txWrapper.VerticalRulerHandler.PropertyChanged += new PropertyChangedEventHandler(this._vRuler_property_changed);
        }

        /// <summary>
        /// Shows or hides the vertical ruler to match the box's new checked state. The reverse path
        /// is _vRuler_property_changed.
        /// </summary>
        private void _chkShowVRuler_IsCheckedChanged(object sender, EventArgs e)
        {
            if (this.chkShowVerticalRuler.IsChecked)
            {
                this.m_txWrapper.ShowVerticalRulerBarCommand();
            }
            else
            {
                this.m_txWrapper.HideVerticalRulerBarCommand();
            }
        }

        /// <summary>
        /// Reads the horizontal-ruler checkbox, which is the box wired to this handler, and shows
        /// or hides the horizontal ruler to match.
        /// </summary>
        private void _chkShowStatusBar_IsCheckedChanged(object sender, EventArgs e)
        {
            if (this.chkShowHorizontalRuler.IsChecked)
            {
                this.m_txWrapper.ShowHorizontalRulerBarCommand();
            }
            else
            {
                this.m_txWrapper.HideHorizontalRulerBarCommand();
            }
        }

        /// <summary>
        /// Reads the status-bar checkbox, which is the box wired to this handler, and shows or
        /// hides the status bar to match.
        /// </summary>
        private void _chkShowHRuler_IsCheckedChanged(object sender, EventArgs e)
        {
            if (this.chkShowStatusBar.IsChecked)
            {
                this.m_txWrapper.ShowStatusBarCommand();
            }
            else
            {
                this.m_txWrapper.HideStatusBarCommand();
            }
        }

        /// <summary>
        /// Only IsVisible changes are mirrored. The sender is cast to ImageViewer to read that
        /// value, and the checkbox is set to match it.
        /// </summary>
        private void _vRuler_property_changed(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsVisible") return;
            var _w = (ImageViewer)sender;
            this.chkShowVerticalRuler.IsChecked = _w.IsVisible;
        }

        private void _hRuler_property_changed(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsVisible") return;
            var _e = (ImageViewer)sender;
            this.chkShowHorizontalRuler.IsChecked = _e.IsVisible;
        }

        private void _status_bar_property_changed(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsVisible") return;
            var _w = (ImageViewer)sender;
            this.chkShowStatusBar.IsChecked = _w.IsVisible;
        }

        /// <summary>
        /// Sets or clears only the TextFieldBounds bit and leaves the other PermanentControlChars
        /// flags as they are. For example, with the button untoggled, a value that holds some other
        /// flag gains TextFieldBounds and keeps that flag. With the button toggled, only
        /// TextFieldBounds is removed.
        /// </summary>
        private void _btnViewTextfieldShading_Clicked(object sender, EventArgs e)
        {
            var _s = (RibbonButton)sender;
            if (!_s.IsToggled)
            {
                m_txWrapper.PermanentControlChars |= PermanentControlChar.TextFieldBounds;
            }
            else
            {
                m_txWrapper.PermanentControlChars &= ~PermanentControlChar.TextFieldBounds;
            }
        }

        /// <summary>
        /// Writes the opposite of the button's IsToggled as read here. The button itself is toggled
        /// again by _view_PropertyChanged once the wrapper reports that TextFrameMarkerLines
        /// changed. The four handlers below follow the same pattern.
        /// </summary>
        private void _btnViewTextframeMarkerLines_Clicked(object sender, EventArgs e)
        {
            var _sender = (RibbonButton)sender;
            m_txWrapper.TextFrameMarkerLines = !_sender.IsToggled;
        }
        private void _btnViewTableGridlines_Clicked(object sender, EventArgs e)
        {
            var _sender = (RibbonButton)sender;
            m_txWrapper.TableGridLines = !_sender.IsToggled;
        }
        private void _btnViewFieldCodes_Clicked(object sender, EventArgs e)
        {
            var _sender = (RibbonButton)sender;
            m_txWrapper.DrawingMarkerLines = !_sender.IsToggled;
        }
        private void _btnViewHiddenText_Clicked(object sender, EventArgs e)
        {
            var _sender = (RibbonButton)sender;
            m_txWrapper.ControlChars = !_sender.IsToggled;
        }
        private void _btnViewSectionMarkers_Clicked(object sender, EventArgs e)
        {
            var _sender = (RibbonButton)sender;
            m_txWrapper.DocumentTargetMarkers = !_sender.IsToggled;
        }
        
        /// <summary>
        /// Maps each wrapper property name to the control that shows it. Names not listed are
        /// ignored, and ViewMode refreshes both layout buttons together.
        /// </summary>
        private void _view_PropertyChanged(object p_oSender, PropertyChangedEventArgs p_e)
        {
            
            switch (p_e.PropertyName)
            {
                
                case "PermanentControlChars":
                    // HasFlag tests only the TextFieldBounds bit, so other flags in
                    // PermanentControlChars do not affect this button.
                    this.btnShowFrameAnchors.IsToggled = m_txWrapper.PermanentControlChars.HasFlag(PermanentControlChar.TextFieldBounds);
                    break;
                case "TextFrameMarkerLines":
                    this.btnShowTextframeMarkerLines.IsToggled = this.m_txWrapper.TextFrameMarkerLines;
                    break;
                
                case "TableGridLines":
                    this.btnShowTableGridlines.IsToggled = m_txWrapper.TableGridLines;
                    break;
                case "DrawingMarkerLines":
                    this.btnShowDrawingMarkerLines.IsToggled = this.m_txWrapper.DrawingMarkerLines;
                    break;
                case "ControlChars":
                    this.btnShowControlCharacters.IsToggled = this.m_txWrapper.ControlChars;
                    break;
                case "DocumentTargetMarkers":
                    this.btnShowBookmarks.IsToggled = this.m_txWrapper.DocumentTargetMarkers;
                    break;

                case "ViewMode":
                    this._update_radiobuttons();
                    break;
                
            }
        }

        /// <summary>
        /// The selected item's message is parsed as an integer zoom factor. A message of "200"
        /// zooms to 200, and a non-numeric message is ignored with no zoom change.
        /// </summary>
        private void _mnuZoom_ItemSelected(object sender, SourceEventArgs e)
        {
            
            int _zoomFactor;
            if (int.TryParse(e.Message, out _zoomFactor))
            {
                this.m_txWrapper.ZoomTo(_zoomFactor);
            }
        }

        private void _btnZoom100_Clicked(object sender, EventArgs e)
        {
            this.m_txWrapper.ZoomTo(100);
        }

        /// <summary>
        /// TextWidth, PageWidth and WholePage go through the ZoomOption overload of ZoomTo rather
        /// than a fixed factor.
        /// </summary>
        private void _btnZoomTextWidth_Clicked(object sender, EventArgs e)
        {
            this.m_txWrapper.ZoomTo(ZoomOption.TextWidth);
        }

        private void _btnZoomPageWidth_Clicked(object sender, EventArgs e)
        {
            this.m_txWrapper.ZoomTo(ZoomOption.PageWidth);
        }

        private void _btnZoomFullPage_Clicked(object sender, EventArgs e)
        {
            this.m_txWrapper.ZoomTo(ZoomOption.WholePage);
        }

        /// <summary>
        /// The zoom menu's checked item is refreshed here and in RefreshAll. No property-change
        /// case in this class updates it.
        /// </summary>
        private void _mnuZoom_Opening(object sender, EventArgs e)
        {
            this._update_zoom_radiobuttons();
        }


        private void _btnViewModePrintLayout_Clicked(object sender, EventArgs e)
        {
            this.m_txWrapper.ViewMode = ViewMode.PrintLayout;
        }

        private void _btnViewModeDraftLayout_Clicked(object sender, EventArgs e)
        {
            this.m_txWrapper.ViewMode = ViewMode.DraftLayout;
        }




        /// <summary>
        /// Pulls the current view mode, ruler and status-bar visibility, Show settings and zoom
        /// factor from the wrapper into the controls in one pass.
        /// </summary>
        public void RefreshAll()
        {

            this._update_radiobuttons();


            this._update_statusbar_viewoptions();


            this._update_checkboxes();


            this._update_zoom_radiobuttons();
        }


        
        private void _update_checkboxes()
        {
            // Uses the same property-to-button mapping as _view_PropertyChanged, applied to all
            // six buttons at once.
            this.btnShowFrameAnchors.IsToggled = this.m_txWrapper.PermanentControlChars.HasFlag(PermanentControlChar.TextFieldBounds);
            this.btnShowTextframeMarkerLines.IsToggled = this.m_txWrapper.TextFrameMarkerLines;
            this.btnShowTableGridlines.IsToggled = this.m_txWrapper.TableGridLines;
            this.btnShowDrawingMarkerLines.IsToggled = this.m_txWrapper.DrawingMarkerLines;
            this.btnShowControlCharacters.IsToggled = this.m_txWrapper.ControlChars;
            this.btnShowBookmarks.IsToggled = this.m_txWrapper.DocumentTargetMarkers;
        }

        private void _update_radiobuttons()
        {
            // If ViewMode is neither layout, both buttons end up untoggled. Otherwise exactly one
            // is toggled.
            this.btnViewModeDraftLayout.IsToggled = (this.m_txWrapper.ViewMode == ViewMode.DraftLayout);
            this.btnViewModePrintLayout.IsToggled = (this.m_txWrapper.ViewMode == ViewMode.PrintLayout);
            
        }

        
        private void _update_zoom_radiobuttons()
        {
            // The factor's text is appended to the item-name prefix, so a factor of 150 looks up
            // mnuItemZoom150. When no item has that name, for example for 120, every item keeps
            // its current check.
            var _c_zoom = this.m_txWrapper.ViewZoomFactor;
            var _current_item_name = "mnuItemZoom" + _c_zoom.ToString();

            if (this.mnuZoom.ItemsByName.ContainsKey(_current_item_name))
            {
                var _c_item = this.mnuZoom.ItemsByName[_current_item_name];
                foreach (var _item in this.mnuZoom.ItemsByName)
                {
                    // Comparing each item against the matched one leaves exactly that item checked
                    // and all others unchecked.
                    _item.Value.IsChecked = (_item.Value == _c_item);
                }
            }

        }
        
        private void _update_statusbar_viewoptions()
        {
            this.chkShowHorizontalRuler.IsChecked = this.m_txWrapper.HorizontalRulerHandler.IsVisible;
            this.chkShowVerticalRuler.IsChecked = this.m_txWrapper.VerticalRulerHandler.IsVisible;
            this.chkShowStatusBar.IsChecked = this.m_txWrapper.StatusBarHandler.IsVisible;
        }

        /// <summary>
        /// Resolves every control field by name from the tab's groups and popups, and the event
        /// wiring relies on all of them being set. The checkboxes are found with Single, which
        /// throws unless exactly one checkbox in the toolbar group has that name.
        /// </summary>
        protected override void GetControlInstances()
        {
            this.grpDocumentViews = this.Groups["ribbonGroupDocumentViews"];
            this.btnViewModeDraftLayout = this.grpDocumentViews.Sections["btnViewModeDraftLayout"];
            this.btnViewModePrintLayout = this.grpDocumentViews.Sections["btnViewModePrintLayout"];
            
            this.grpZoom = this.Groups["ribbonGroupZoom"];
            this.btnZoom = this.grpZoom.Sections["btnZoom"];
            this.mnuZoom = this.grpZoom.Popups["mnuZoom"];
            this.mnuItemZoom25 = this.mnuZoom["mnuItemZoom25"];
            this.mnuItemZoom50 = this.mnuZoom["mnuItemZoom50"];
            this.mnuItemZoom100 = this.mnuZoom["mnuItemZoom100"];
            this.mnuItemZoom150 = this.mnuZoom["mnuItemZoom150"];
            this.mnuItemZoom200 = this.mnuZoom["mnuItemZoom200"];
            this.mnuItemZoom400 = this.mnuZoom["mnuItemZoom400"];
            this.btnZoom100 = this.grpZoom.Sections["btnZoom100"];
            this.btnZoomFullPage = this.grpZoom.Sections["btnZoomFullPage"];
            this.btnZoomPageWidth = this.grpZoom.Sections["btnZoomPageWidth"];
            this.btnZoomTextWidth = this.grpZoom.Sections["btnZoomTextWidth"];
            this.grpToolbars = this.Groups["ribbonGroupToolbars"];
            this.chkShowHorizontalRuler = this.grpToolbars.GetChildrenOfType<RibbonCheckBox>().Single(b => b.Name == "chkShowHorizontalRuler");
            this.chkShowVerticalRuler = this.grpToolbars.GetChildrenOfType<RibbonCheckBox>().Single(b => b.Name == "chkShowVerticalRuler");

            this.chkShowStatusBar = this.grpToolbars.GetChildrenOfType<RibbonCheckBox>().Single(b => b.Name == "chkShowStatusBar");
            this.grpShow = this.Groups["ribbonGroupShow"];
            this.btnShowTableGridlines = this.grpShow.Sections["btnShowTableGridlines"];
            this.btnShowBookmarks = this.grpShow.Sections["btnShowBookmarks"];
            this.btnShowTextframeMarkerLines = this.grpShow.Sections["btnShowTextframeMarkerLines"];
            this.btnShowDrawingMarkerLines = this.grpShow.Sections["btnShowDrawingMarkerLines"];
            this.btnShowControlCharacters = this.grpShow.Sections["btnShowControlCharacters"];
            this.btnShowFrameAnchors = this.grpShow.Sections["btnShowFrameAnchors"];
        }

        /// <summary>
        /// GetControlInstances fills these references. The mnuItemZoom fields are assigned there,
        /// while the zoom-menu code reaches its items through ItemsByName.
        /// </summary>
        private RibbonGroup2 grpDocumentViews;
        private RibbonButton btnViewModeDraftLayout;
        private RibbonButton btnViewModePrintLayout;
        private RibbonGroup2 grpZoom;
        private RibbonButton btnZoom;
        private RibbonMenu mnuZoom;
        private RibbonMenuItem mnuItemZoom25;
        private RibbonMenuItem mnuItemZoom50;
        private RibbonMenuItem mnuItemZoom100;
        private RibbonMenuItem mnuItemZoom150;
        private RibbonMenuItem mnuItemZoom200;
        private RibbonMenuItem mnuItemZoom400;
        private RibbonButton btnZoom100;
        private RibbonButton btnZoomFullPage;
        private RibbonButton btnZoomPageWidth;
        private RibbonButton btnZoomTextWidth;
        private RibbonGroup2 grpToolbars;
        private RibbonCheckBox chkShowHorizontalRuler;
        private RibbonCheckBox chkShowVerticalRuler;
        private RibbonCheckBox chkShowStatusBar;
        private RibbonGroup2 grpShow;
        private RibbonButton btnShowTableGridlines;
        private RibbonButton btnShowBookmarks;
        private RibbonButton btnShowTextframeMarkerLines;
        private RibbonButton btnShowDrawingMarkerLines;
        private RibbonButton btnShowControlCharacters;
        private RibbonButton btnShowFrameAnchors;
    }
}
