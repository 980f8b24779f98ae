/*
 * Builds one ribbon tab from a dictionary description, tracks where editing currently happens in
 * the document, and routes client ribbon events to the matching control. The constructor parses
 * the title, header name and groups, lets the derived tab collect its controls through
 * GetControlInstances, and then subscribes to the visualisation provider's events. The editor
 * event handlers keep flags for header/footer, text frame, footnote and main-text positions and
 * call overridable hooks. Property-change notifications enable or disable control lists that
 * derived tabs fill. The Process methods find a control by name in the groups and forward the
 * event, and a seeded Random produces reproducible random strings whose seed is serialized with
 * the tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using App.Overlays;
using App.Ribbon;
using NorvoZo;
using NorvoZo.ServerVisualisation;
using static NorvoZo.Web.Server.Process.Extensions;

namespace NorvoZo.Web.Server.Process.Ribbon
{
    /// <summary>
    /// Derived tabs supply GetControlInstances and may override the TX_ handlers and the two change
    /// hooks.
    /// </summary>
    internal abstract class RibbonTab : RibbonControl
    {
        /// <summary>
        /// Raised by the protected OnRequest helpers so a host can show dialogs, client message
        /// boxes or sidebars; with no subscriber the request is dropped.
        /// </summary>
        public event EventHandler<DialogCategoryEventArgs> RequestShowDialog;
        public event EventHandler<NamedValueEventArgs> RequestShowClientMessageBox;
        public event EventHandler<SideBarCancelEventArgs> RequestShowSidebar;

        /// <summary>
        /// Groups in description order, without debug entries; filled only during construction and
        /// used by serialization and by every Process lookup.
        /// </summary>
        private readonly List<RibbonGroup2> m_groups = new List<RibbonGroup2>();
        /// <summary>
        /// Built lazily by Groups; once built it is not refreshed from m_groups.
        /// </summary>
        protected Dictionary<string, RibbonGroup2> m_dictGroups;

        /// <summary>
        /// Each list is enabled or disabled as a whole by TX_CanFormatPropertyChanged when the
        /// matching provider property changes; the lists start empty.
        /// </summary>
        protected readonly List<RibbonControl> m_canEditDependentControls = new List<RibbonControl>();
        protected readonly List<RibbonControl> m_canCharacterFormatDependentControls = new List<RibbonControl>();
        protected readonly List<RibbonControl> m_canDocumentFormatDependentControls = new List<RibbonControl>();
        protected readonly List<RibbonControl> m_canParagraphFormatDependentControls = new List<RibbonControl>();
        protected readonly List<RibbonControl> m_canStyleFormatDependentControls = new List<RibbonControl>();

        public string Title { get; set; }
        public string TabHeaderName { get; set; }
        public Dictionary<string, RibbonGroup2> Groups
        {
            get
            {
                // Built on first read. ToDictionary throws ArgumentException if two groups share a
                // Name.
                if (m_dictGroups == null)
                {
                    m_dictGroups = m_groups.ToDictionary(g => g.Name, g => g);
                }
                return m_dictGroups;
            }
        }

        public override RibbonControlType ControlType
        {
            get { return RibbonControlType.RibbonTab; }
        }

        /// <summary>
        /// The seed m_rnd was actually created with, either the one passed in or a drawn one; it is
        /// written out as randomSeed on serialization.
        /// </summary>
        public int Seed
        {
            get { return m_nSeed; }
        }

        public Random Random
        {
            get { return m_rnd; }
        }

        protected readonly EditorBridge m_txWrapper;
        protected readonly TextViewGenerator m_tx;

        /// <summary>
        /// Position flags maintained by the TX_ handlers. m_bInsideMainText starts true and is
        /// cleared only by entering a header/footer, a text frame or a footnote section.
        /// </summary>
        protected bool m_bHeaderFooterActive;
        protected bool m_bTextFrameActive;
        protected bool m_bInsideFootnoteReferenceMark;
        protected bool m_bInsideFootnoteText;
        protected bool m_bInsideMainText = true;

        protected readonly int m_nSeed;
        protected readonly Random m_rnd;

        public RibbonTab(Dictionary<string, object> dictTab, EditorBridge txWrapper, int? nSeed) 
            : base(dictTab, txWrapper, null)
        {
            // The base constructor has already received txWrapper before this check runs.
            if (txWrapper == null)
            {
                throw new ArgumentNullException();
            }

            // A null nSeed draws a non-negative seed from an unseeded Random. A given seed makes
            // GetRandomString repeatable: two tabs built with seed 42 produce the same strings in
            // the same call order.
            m_nSeed = nSeed ?? new Random().Next();
            m_rnd = new Random(m_nSeed);

            m_txWrapper = txWrapper;
            // May be null; then no editor handlers or permission updates are attached and the
            // position flags keep their initial values.
            m_tx = txWrapper.VisualisationProvider;

            if (StringResourceOrigin == ResourceOrigin.Undefined)
            {
                StringResourceOrigin = ResourceOrigin.Local;
            }

            // Groups must exist before GetControlInstances so the derived tab can look its
            // controls up in Groups. That call runs before any derived constructor body, so
            // derived code there can rely only on field initializers.
            ParseDictionary(dictTab);

            GetControlInstances();
            AttachTxEventHandlers();

            if (m_tx != null)
            {
                m_tx.PropertyChanged += TX_CanFormatPropertyChanged;
            }
        }

        /// <summary>
        /// All three keys are required, and a missing one throws KeyNotFoundException. "groups"
        /// must be an object[] of Dictionary&lt;string, object&gt;, otherwise the cast throws
        /// InvalidCastException while enumerating. The title passes through ToLocalizedTXString,
        /// while the header name is taken as is.
        /// </summary>
        private void ParseDictionary(Dictionary<string, object> dict)
        {
            Title = ((string)dict["title"]).ToLocalizedTXString();
            TabHeaderName = (string)dict["tabHeaderName"];
            AddGroups(((object[])dict["groups"]).Cast<Dictionary<string, object>>());
        }

        private void AddGroups(IEnumerable<Dictionary<string, object>> groupDicts)
        {
            foreach (Dictionary<string, object> grpDict in groupDicts)
            {
                // Skipped entries are absent from Groups, are not serialized and cannot be reached
                // by client events.
                if (IsDebug(grpDict))
                {
                    continue;
                }

                m_groups.Add(new RibbonGroup2(grpDict, m_commandSender, this));
            }
        }

        private void AttachTxEventHandlers()
        {
            if (m_tx == null)
            {
                return;
            }

            m_tx.DocumentLoaded += TX_DocumentLoaded;
            m_tx.ContentsReset += TX_ContentsReset;
            m_tx.HeaderFooterActivated += TX_HeaderFooterActivated;
            m_tx.HeaderFooterDeactivated += TX_HeaderFooterDeactivated;
            m_tx.TextFrameActivated += TX_TextFrameActivated;
            m_tx.TextFrameDeactivated += TX_TextFrameDeactivated;
            m_tx.FootnoteSectionActivated += TX_FootnoteSectionActivated;
            m_tx.FootnoteSectionDeactivated += TX_FootnoteSectionDeactivated;
            m_tx.FootnoteReferenceMarkEntered += TX_FootnoteReferenceMarkEntered;
            m_tx.FootnoteReferenceMarkLeft += TX_FootnoteReferenceMarkLeft;
            m_tx.FootnoteCreated += TX_FootnoteCreated;
            m_tx.FootnoteDeleted += TX_FootnoteDeleted;

            m_tx.MainTextActivated += TX_MainTextActivated;
        }

        /// <summary>
        /// Leaving main text calls OnMainTextActivationChanged only on the true-to-false
        /// transition, so repeated activations don't repeat it; the footnote hook fires every time.
        /// </summary>
        protected virtual void TX_HeaderFooterActivated(object sender, HeaderFooterEventArgs e)
        {
            m_bHeaderFooterActive = true;
            if (m_bInsideMainText)
            {
                m_bInsideMainText = false;
                OnMainTextActivationChanged();
            }
            OnFootnoteRelatedStuffChanged();
        }

        /// <summary>
        /// Deactivation does not set m_bInsideMainText back; only TX_MainTextActivated does.
        /// </summary>
        protected virtual void TX_HeaderFooterDeactivated(object sender, HeaderFooterEventArgs e)
        {
            m_bHeaderFooterActive = false;
            OnFootnoteRelatedStuffChanged();
        }

        protected virtual void TX_TextFrameActivated(object sender, TextFrameEventArgs e)
        {
            m_bTextFrameActive = true;
            if (m_bInsideMainText)
            {
                m_bInsideMainText = false;
                OnMainTextActivationChanged();
            }
            OnFootnoteRelatedStuffChanged();
        }

        protected virtual void TX_TextFrameDeactivated(object sender, TextFrameEventArgs e)
        {
            m_bTextFrameActive = false;
            OnFootnoteRelatedStuffChanged();
        }

        /// <summary>
        /// Clears the four position flags but leaves m_bInsideMainText as it was.
        /// </summary>
        protected virtual void TX_ContentsReset(object sender, EventArgs e)
        {
            m_bHeaderFooterActive = m_bTextFrameActive = m_bInsideFootnoteReferenceMark = m_bInsideFootnoteText = false;
            OnFootnoteRelatedStuffChanged();
        }

        /// <summary>
        /// Resets only two flags and calls neither hook.
        /// </summary>
        protected virtual void TX_DocumentLoaded(object sender, EventArgs e)
        {
            m_bHeaderFooterActive = m_bTextFrameActive = false;
        }

        protected virtual void TX_FootnoteDeleted(object sender, FootnoteEventArgs e)
        {
            m_bInsideFootnoteReferenceMark = m_bInsideFootnoteText = false;
            OnFootnoteRelatedStuffChanged();
        }

        /// <summary>
        /// A newly created footnote counts as being both on its reference mark and in its text.
        /// </summary>
        protected virtual void TX_FootnoteCreated(object sender, FootnoteEventArgs e)
        {
            m_bInsideFootnoteReferenceMark = m_bInsideFootnoteText = true;
            OnFootnoteRelatedStuffChanged();
        }

        protected virtual void TX_FootnoteReferenceMarkLeft(object sender, FootnoteEventArgs e)
        {
            m_bInsideFootnoteReferenceMark = m_bInsideFootnoteText = false;
            OnFootnoteRelatedStuffChanged();
        }

        /// <summary>
        /// On the mark itself, not inside the footnote's text.
        /// </summary>
        protected virtual void TX_FootnoteReferenceMarkEntered(object sender, FootnoteEventArgs e)
        {
            m_bInsideFootnoteReferenceMark = true;
            m_bInsideFootnoteText = false;
            OnFootnoteRelatedStuffChanged();
        }

        /// <summary>
        /// m_tx is non-null here because this handler is attached only when it exists. The
        /// reference-mark flag follows whether Footnotes.GetItem() returns an item.
        /// </summary>
        protected virtual void TX_FootnoteSectionDeactivated(object sender, EventArgs e)
        {
            m_bInsideFootnoteReferenceMark = m_tx.Footnotes.GetItem() != null;
            m_bInsideFootnoteText = false;
            OnFootnoteRelatedStuffChanged();
        }

        protected virtual void TX_FootnoteSectionActivated(object sender, EventArgs e)
        {
            m_bInsideFootnoteReferenceMark = false;
            m_bInsideFootnoteText = true;
            if (m_bInsideMainText)
            {
                m_bInsideMainText = false;
                OnMainTextActivationChanged();
            }
            OnFootnoteRelatedStuffChanged();
        }

        /// <summary>
        /// Unlike the other activations, this sets the flag and calls the hook unconditionally,
        /// even when already in main text, and it cannot be overridden.
        /// </summary>
        private void TX_MainTextActivated(object sender, EventArgs e)
        {
            m_bInsideMainText = true;
            OnMainTextActivationChanged();
        }

        /// <summary>
        /// Empty here; derived tabs override it to refresh controls from the position flags.
        /// </summary>
        protected virtual void OnFootnoteRelatedStuffChanged()
        {
        }

        protected virtual void OnMainTextActivationChanged()
        {
        }

        #region prepare for & restore after serialization

        /// <summary>
        /// Groups are serialized at the same depth as the tab, and visible comes from the inherited
        /// property.
        /// </summary>
        protected override void PrepareForSerializationInternal(dynamic expando, RibbonControl.SerializationDepth fetchType = SerializationDepth.Deep)
        {
            expando.title = Title;
            expando.tabHeaderName = TabHeaderName;
            expando.visible = Visible;
            expando.groups = m_groups.Select(g => g.PrepareForSerialization(fetchType)).ToArray();
            expando.randomSeed = m_nSeed;
        }

        #endregion

        /// <summary>
        /// 26 upper-case letters, 26 lower-case letters, then 10 digits, 62 characters in all;
        /// GetRandomString relies on the digits coming last.
        /// </summary>
        private readonly string PossibleRandomStringChar = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        #region client message processing

        internal void ProcessRibbonMenuEvent(RibbonMenuEventType eventType, RibbonMenu.RibbonMenuEventInfo inf)
        {
            // Takes the first popup with a matching name across all groups; unknown names are
            // ignored silently.
            RibbonMenu menu = m_groups.SelectMany(g => g.AllPopups).FirstOrDefault(m => (m.Name == inf.menuName));

            if (menu == null)
            {
                return;
            }
            menu.HandleMenuEvent(eventType, inf);
        }

        [Obfuscation(Exclude = true)]
        public class RibbonButtonEventInfo
        {
            public string tabName { get; set; }
            public string buttonName { get; set; }
        }

        internal void ProcessButtonEvent(RibbonButtonEventType eventType, RibbonButtonEventInfo inf)
        {
            // Maps names to objects over every group's Sections values and fetches the
            // RibbonButton; duplicate names make ToDictionary throw ArgumentException, and a null
            // result ends the call.
            RibbonButton button = m_groups.SelectMany(g => g.Sections.Values).ToDictionary(b => b.Name, b => b as object).GetValue<RibbonButton>(inf.buttonName);

            if (button == null)
            {
                return;
            }
            // Only Click is handled; other event types are ignored.
            if (eventType == RibbonButtonEventType.Click)
            {
                // For a button without a menu, the view is switched to edit activation before
                // RaiseClick, so click handlers run in that state; menu buttons leave activation
                // unchanged.
                if (button.Menu == null)
                {
                    m_txWrapper.ViewActivation = ActivationState.Edit;
                }

                button.RaiseClick();
            }
        }

        [Obfuscation(Exclude = true)]
        public class RibbonPropertyChangedEventInfo
        {
            public string tabName { get; set; }
            public string ribbonControlName { get; set; }
            public string propertyName { get; set; }
            public object newValue { get; set; }
            public object oldValue { get; set; }
        }

        internal void ProcessCheckBoxPropertyChangedEvent(RibbonPropertyChangedEventInfo inf)
        {
            // SingleOrDefault throws InvalidOperationException if checkboxes in different groups
            // share the name.
            RibbonCheckBox checkBox = m_groups
                .SelectMany(g => g.GetChildrenOfType<RibbonCheckBox>())
                .SingleOrDefault(cb => cb.Name == inf.ribbonControlName);

            if (checkBox == null)
            {
                return;
            }

            // Only a "checked" change carrying a bool is applied; other properties or value types
            // are ignored.
            if ((inf.propertyName == "checked") && (inf.newValue.GetType() == typeof(bool)))
            {
                checkBox.SetChecked((bool)inf.newValue);
            }
        }

        [Obfuscation(Exclude = true)]
        public class RibbonTextBoxEventInfo
        {
            /// <summary>
            /// -1 remains as the selection value whenever the fields are not set.
            /// </summary>
            public RibbonTextBoxEventInfo()
            {
                selectionStart = -1;
                selectionEnd = -1;
            }

            public string tabName { get; set; }
            public string textBoxName { get; set; }
            public string text { get; set; }
            public double number { get; set; }
            public int selectionStart { get; set; }
            public int selectionEnd { get; set; }
            public string key { get; set; }
        }

        internal void ProcessTextBoxEvent(RibbonTextBoxEventType eventType, RibbonTextBoxEventInfo inf)
        {
            // Looked up by name among each group's ComboBoxes values and kept only as a
            // RibbonTextBox; duplicate names throw in ToDictionary.
            RibbonTextBox tb = m_groups.SelectMany(g => g.ComboBoxes.Values).ToDictionary(t => t.Name, t => t as object).GetValue<RibbonTextBox>(inf.textBoxName);

            if (tb == null)
            {
                return;
            }

            // Event types not listed below do nothing.
            switch (eventType)
            {
                case RibbonTextBoxEventType.Changed:
                    // Passes both the text and the number; SetValue decides which of them it uses.
                    tb.SetValue(inf.text, inf.number);
                    break;
                case RibbonTextBoxEventType.Entered:
                    tb.NotifyEntered();
                    break;
                case RibbonTextBoxEventType.Left:
                    tb.NotifyLeft();
                    break;
                case RibbonTextBoxEventType.KeyPress:
                    tb.NotifyKeyPressed(inf.key);
                    break;
            }
        }

        [Obfuscation(Exclude = true)]
        public class ListBoxEventInfo
        {
            public string tabName { get; set; }
            public string listBoxName { get; set; }
            public int itemIndex { get; set; }
            public bool isChecked { get; set; }
            public string text { get; set; }
            public string itemUid { get; set; }
        }

        internal void ProcessListBoxEvent(ListBoxEventType eventType, ListBoxEventInfo inf)
        {
            // Looked up by name among each group's ToggleButtons values and kept only as a
            // RibbonStringListBox2.
            RibbonStringListBox2 lb = m_groups.SelectMany(g => g.ToggleButtons.Values).ToDictionary(b => b.Name, b => b as object).GetValue<RibbonStringListBox2>(inf.listBoxName);
            if (lb == null)
            {
                return;
            }

            switch (eventType)
            {
                case ListBoxEventType.ItemCheckChanged:
                    // Checking and clicking address items by index, while text changes address
                    // them by itemUid.
                    lb.SetItemChecked(inf.itemIndex, inf.isChecked);
                    break;
                case ListBoxEventType.ItemClicked:
                    lb.ClickItem(inf.itemIndex);
                    break;
                case ListBoxEventType.ItemTextChanged:
                    lb.ChangeItemText(inf.itemUid, inf.text);
                    break;
                case ListBoxEventType.Focused:
                    lb.Focus();
                    break;
            }
        }

        [Obfuscation(Exclude = true)]
        public class ComboBoxEventInfo
        {
            public string tabName { get; set; }
            public string comboBoxName { get; set; }
            public string value { get; set; }
        }

        internal void ProcessComboBoxEvent(InputControlEventType eventType, ComboBoxEventInfo inf)
        {
            // Looked up among each group's Galleries values; only Change events are applied.
            RibbonComboBox cb = m_groups.SelectMany(g => g.Galleries.Values).ToDictionary(b => b.Name, b => b as object).GetValue<RibbonComboBox>(inf.comboBoxName);
            if (cb == null)
            {
                return;
            }

            if (eventType == InputControlEventType.Change)
            {
                cb.ChangeSelectedValue(inf.value);
            }
        }

        [Obfuscation(Exclude = true)]
        public class ParagraphStructureLevelEntryEventInfo
        {
            public string tabName { get; set; }
            public string elementName { get; set; }
            public int level { get; set; }
        }

        internal void ProcessParagraphStructureLevelEntryEvent(ParagraphStructureLevelEntryEventType eventType, ParagraphStructureLevelEntryEventInfo inf)
        {
            // Looked up among each group's Edits values and kept only as a
            // ParagraphStructureLevelEntry2.
            ParagraphStructureLevelEntry2 e = m_groups.SelectMany(g => g.Edits.Values).ToDictionary(b => b.Name, b => b as object).GetValue<ParagraphStructureLevelEntry2>(inf.elementName);
            if (e == null)
            {
                return;
            }

            if (eventType == ParagraphStructureLevelEntryEventType.StructureLevelChanged)
            {
                e.SetLevel(inf.level);
            }
        }

        #endregion

        /// <summary>
        /// The enum is passed as an int together with its category, so one event carries both
        /// dialog kinds; HTML dialogs always get tab 0.
        /// </summary>
        protected void ShowHTMLDialog(HTMLDialogType dialogType)
        {
            OnRequestShowDialog(DialogCategory.HTMLDialog, (int)dialogType);
        }

        protected void ShowTXDialog(TXDialogType dialogType, int tab = 0)
        {
            OnRequestShowDialog(DialogCategory.TXDialog, (int)dialogType, tab);
        }

        /// <summary>
        /// The args object is created only when someone has subscribed.
        /// </summary>
        protected virtual void OnRequestShowDialog(DialogCategory dialogCategory, int dialogType, int tab = 0)
        {
            if (RequestShowDialog != null)
            {
                DialogCategoryEventArgs args = new DialogCategoryEventArgs(dialogCategory, dialogType, tab);
                RequestShowDialog.Invoke(this, args);
            }
        }

        protected virtual void OnRequestShowClientMessageBox(string caption, string text)
        {
            NamedValueEventArgs args = new NamedValueEventArgs(caption, text);
            if (RequestShowClientMessageBox != null)
            {
                RequestShowClientMessageBox(this, args);
            }
        }

        protected virtual void OnRequestShowSidebar(SideBarType sideBarType, bool show = true)
        {
            SideBarCancelEventArgs args = new SideBarCancelEventArgs(sideBarType, show);
            if (RequestShowSidebar != null)
            {
                RequestShowSidebar(this, args);
            }
        }

        /// <summary>
        /// Appends length characters drawn from m_rnd, so length 0 returns an empty string. The
        /// first index comes from Next(0, Length - 11), which is 0 to 50, all letters. Later
        /// characters are drawn from a range that includes digits. For example, length 3 gives one
        /// letter followed by two letters or digits. Because m_rnd is seeded, the output sequence
        /// repeats for the same seed and call order.
        /// </summary>
        public string GetRandomString(uint length)
        {
            StringBuilder sb = new StringBuilder();

            for (uint _ = 0; _ < length; ++_)
            {
                if (_ == 0)
                {
                    // 32.0.900.220: leading character must not be a number
                    sb.Append(PossibleRandomStringChar[m_rnd.Next(0, PossibleRandomStringChar.Length - 11)]);
                }
                else
                {
                    sb.Append(PossibleRandomStringChar[m_rnd.Next(0, PossibleRandomStringChar.Length - 1)]);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Permission changes on the obtezo enable or disable the registered control lists.
        /// Derived tabs fill those lists. Property names not listed here are ignored.
        /// </summary>
        private void TX_CanFormatPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "CanEdit":
                    // PropertyChangedEventArgs carries only the name, so the current value is read
                    // back from the provider and passed to Enable for the whole list.
                    m_canEditDependentControls.Enable(m_txWrapper.VisualisationProvider.CanEdit);
                    break;
                case "CanCharacterFormat":
                    m_canCharacterFormatDependentControls.Enable(m_txWrapper.VisualisationProvider.CanCharacterFormat);
                    break;
                case "CanDocumentFormat":
                    m_canDocumentFormatDependentControls.Enable(m_txWrapper.VisualisationProvider.CanDocumentFormat);
                    break;
                case "CanParagraphFormat":
                    m_canParagraphFormatDependentControls.Enable(m_txWrapper.VisualisationProvider.CanParagraphFormat);
                    break;
                case "CanStyleFormat":
                    m_canStyleFormatDependentControls.Enable(m_txWrapper.VisualisationProvider.CanStyleFormat);
                    break;
            }
        }

        /// <summary>
        /// Called once from the base constructor after ParseDictionary; an implementation fetches
        /// its controls from Groups and fills the m_can lists.
        /// </summary>
        protected abstract void GetControlInstances();

    }
}
