/*
 * Adapts engine pieces for the overlay layer. The resource wrappers look strings up in engine
 * resource sets. The menu adapters expose wrapped server menu items and plain action items through
 * the MenuItem base. MergeBlock2 describes a named merge-block span of the document together with
 * its filters, sort instructions and columns; it can be reduced to an anonymous snapshot and
 * partly rebuilt from a dictionary holding Name, NewName and an optional HashCode. The comparers
 * order blocks or document targets by start position or by length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using NorvoZo.Web.Server.Process;
using NorvoZo.DocumentServer;
using NorvoZo.DocumentServer.DataShaping;
using App.Proofing;

namespace App.Overlays
{
    /// <summary>
    /// Passes the base name of the document server's resource set to the base class, which does the
    /// lookups.
    /// </summary>
    internal sealed class MailMergeResources : ForeignResources<MailMerge> {
        public MailMergeResources()
            : base("NorvoZo.DocumentServer.Properties.Resources") {
        }
    }

    /// <summary>
    /// Takes its resource manager from the spell-checker assembly instead of passing a base name to
    /// the base class, so lookups have a source only when that assembly can be obtained.
    /// </summary>
    internal sealed class SpellResources : ForeignResources
    {
        public SpellResources()
        {
            // Any exception during setup is swallowed, so construction itself never throws; m_rm
            // is then not assigned here.
            try
            {
                Initialize();
            }
            catch { }
        }

        private void Initialize()
        {
            var asm = SpellChecker.SpellAssembly;
            // With no spell assembly there is nothing to load from, and m_rm is left unassigned.
            if (asm == null) return;
            
            m_rm = new System.Resources.ResourceManager("NorvoZo.Proofing.TXSpell", asm);
        }
    }

    internal sealed class ApplicationFieldResources : ForeignResources<NorvoZo.ApplicationField>
    {
        public ApplicationFieldResources()
            : base("NorvoZo.ObteZoCore")
        {
        }

        /// <summary>
        /// The key is built around the prefix, e.g. prefix "Table" looks up "HEADER_TableCategory".
        /// </summary>
        public string GetHeaderCategory(string prefix)
        {
            return GetString(string.Format("HEADER_{0}Category", prefix));
        }

        public string GetChartTitle(ChartTemplateType templateType)
        {
            // The key uses the enum member's name, so a member named X looks up "HEADER_XTitle".
            return GetString(string.Format("HEADER_{0}Title", templateType.ToString()));
        }
    }

    /// <summary>
    /// Checked, Enabled and Execute pass straight through to the wrapped server item; Text is
    /// adjusted for display and the image is converted once at construction.
    /// </summary>
    internal class MenuItemAdapter : MenuItem
    {
        private readonly NorvoZo.ServerVisualisation.MenuItem _menuItem;

        public MenuItemAdapter(NorvoZo.ServerVisualisation.MenuItem menuItem)
        {
            _menuItem = menuItem;
            // The image becomes a PNG data URL with MenuItem.TXTransparentColor rendered
            // transparent; it is computed only here, so later image changes on the wrapped item
            // are not picked up.
            ImageDataURL = Extensions.ToDataURLTransparent(_menuItem.Image, MenuItem.TXTransparentColor, KnownImageFormat.Png);
            // Submenus are wrapped recursively, so the adapter tree reflects the wrapped Items as
            // they are at construction.
            CreateSubmenuItems();
        }

        public override bool Checked
        {
            get { return _menuItem.Checked; }
        }

        public override bool Enabled
        {
            get
            {
                return _menuItem.Enabled;
            }
            set
            {
                _menuItem.Enabled = value;
            }
        }

        public override string Text
        {
            get
            {
                var s = _menuItem.Text;
                // An item with no text but with an image or submenu still gets a visible
                // placeholder label; an item with neither passes its empty or null text on to
                // StripAccelerators.
                if (string.IsNullOrEmpty(s) && (_menuItem.Image != null || (_menuItem.Items != null && _menuItem.Items.Length != 0)))
                    return "<MISSING TEXT>";
                return ResourceExtensions.StripAccelerators(s);
            }
        }

        public override NorvoZo.ServerVisualisation.DialogViewGenerator Execute()
        {
            return _menuItem.Execute();
        }

        private void CreateSubmenuItems()
        {
            if (_menuItem.Items == null) return;

            foreach (var mi in _menuItem.Items)
            {
                Items.Add(new MenuItemAdapter(mi));
            }
        }
    }

    /// <summary>
    /// A menu item that opens no dialog: Execute only raises Executed and returns null, and the
    /// enabled state is kept in this object instead of a wrapped one.
    /// </summary>
    internal class ActionMenuItem : MenuItemWithText
    {
        public ActionMenuItem(string text, string imageDataUrl, MenuItem parent)
            : base(parent, text)
        {
            ImageDataURL = imageDataUrl;
            // Starts enabled; callers turn it off through the Enabled setter.
            Enabled = true;
        }
        
        public ActionMenuItem(string text, string imageDataUrl)
            : this(text, imageDataUrl, null)
        {}

        /// <summary>
        /// Raised on every call to Execute; Execute itself does not look at Enabled.
        /// </summary>
        public event EventHandler Executed;

        public override bool Checked
        {
            get { return false; }
        }

        private bool _enabled;
        
        public override bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
            }
        }

        public override NorvoZo.ServerVisualisation.DialogViewGenerator Execute()
        {
            OnExecuted();
            return null;
        }

        protected virtual void OnExecuted()
        {
            // The handler is copied first so that a subscriber removed between the null check and
            // the call cannot lead to invoking null.
            var e = Executed;
            if (e != null)
                e(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Information about a chunk of text within the document that comes with a merge block name
    /// </summary>
    internal class MergeBlock2
    {
        /// <summary>
        /// When set, overrides the text part's own hash, e.g. with a value restored by
        /// FromSnapshot.
        /// </summary>
        private int? _cachedHashCode;
        private readonly NorvoZo.SubTextPart _textPart;

        private readonly FilterInstruction[] _filters;
        private readonly SortingInstruction[] _sortingInstructions;
        private readonly string[] _columnNames;
        private string _fileName;

        public MergeBlock2(NorvoZo.SubTextPart textPart)
        {
            _textPart = textPart;
            // Blocks read from the document start with an empty NewName; filters, sortings and
            // columns are copied into arrays once, so later changes to the text part do not alter
            // them.
            NewName = "";
            var mergeBlock = new NorvoZo.DocumentServer.DataSources.MergeBlockInfo(textPart);
            _filters = mergeBlock.Filters.ToArray();
            _sortingInstructions = mergeBlock.SortingInstructions.ToArray();
            _columnNames = mergeBlock.ColumnNames.ToArray();
        }

        /// <summary>
        /// Builds a detached block from snapshot data: the prefix is put back in front of the name,
        /// and filters, sortings and columns stay empty because snapshots do not restore them.
        /// </summary>
        private MergeBlock2(string name, string newName)
        {
            _textPart = new NorvoZo.SubTextPart(MailMerge.MergeBlockNamePrefix + name, 0);
            NewName = newName;
            _filters = new FilterInstruction[0];
            _sortingInstructions = new SortingInstruction[0];
            _columnNames = new string[0];
        }
        
        public string Name { 
            get
            {
                if (_textPart == null) return String.Empty;
                // Strips the merge block prefix, e.g. a full name of "txmb_Orders" gives "Orders".
                return _textPart.Name.Substring(MailMerge.MergeBlockNamePrefix.Length);
            }
            set
            {
                // A null or empty name is ignored; otherwise the prefix is added again, e.g.
                // "Items" is stored as "txmb_Items".
                if (_textPart == null || string.IsNullOrEmpty(value)) return;
                _textPart.Name = MailMerge.MergeBlockNamePrefix + value;
            }
        }
        public string FullName {
            get
            {
                if (_textPart == null) return "";
                return _textPart.Name;
            }
        }
        public NorvoZo.SubTextPart SubText { get { return _textPart; } }
        public FilterInstruction[] Filters { get { return _filters; } }
        public SortingInstruction[] Sortings { get { return _sortingInstructions; } }
        public string[] ColumnNames { get { return _columnNames; } }
        public string NewName { get { return _fileName; } set { _fileName = value; } }
		
        /// <summary>
        /// Each access returns a new comparer; both comparers sort ascending.
        /// </summary>
        public static IComparer<MergeBlock2> ByStart
        {
            get { return new MergeBlockStartComparer(); }
        }
        public static IComparer<MergeBlock2> ByLength
        {
            get { return new MergeBlockLengthComparer(); }
        }

        public int Start
        {
            get
            {
                if (_textPart == null) return 0;
                return _textPart.Start;
            }
        }

        public int End
        {
            get
            {
                if (_textPart == null) return 0;
                // End is Start plus Length, e.g. Start 10 and Length 5 give 15.
                return _textPart.Start + _textPart.Length;
            }
        }

        public int Length
        {
            get
            {
                if (_textPart == null) return 0;
                return _textPart.Length;
            }
        }
        
        /// <summary>
        /// Gives the cached value when one was set, otherwise the text part's hash, or null when
        /// there is neither.
        /// </summary>
        public int? HashCode { get { return _cachedHashCode ?? _textPart?.GetHashCode(); } set { _cachedHashCode = value; } }

        /// <summary>
        /// Builds an anonymous object for display or transfer; enum values and CompareTo are turned
        /// into strings, and Filters and SortingInstructions are lazy Select sequences evaluated
        /// only when read. FromSnapshot reads back only Name, NewName and HashCode.
        /// </summary>
        internal object ToSnapshot()
        {
            return new
            {
                Name = Name,
                NewName = NewName,
                Start = Start,
                Length = Length,
                ColumnNames = ColumnNames,
                Filters = Filters.Select(f => new
                {
                    ColumnName = f.ColumnName,
                    CompareTo = f.CompareTo.ToString(),
                    LogicalOperator = f.LogicalOperator.ToString(),
                    ComparisonOperator = f.ComparisonOperator.ToString(),
                }),
                SortingInstructions = Sortings.Select(s => new
                {
                    OrderBy = s.OrderBy,
                    SortOrder = s.SortOrder.ToString(),
                }),
                HashCode = HashCode
            };
        }

        internal static MergeBlock2 FromSnapshot(Dictionary<string, object> dictionary)
        {
            MergeBlock2 mergeBlock = null;
            int? hashCode = null;
            try
            {
                string name = (string)dictionary["Name"];
                string newName = (string)dictionary["NewName"];
                if (dictionary.ContainsKey("HashCode"))
                    hashCode = (int)dictionary["HashCode"];
                mergeBlock = new MergeBlock2(name, newName) { HashCode = hashCode };
            }
            catch { }
            // A missing Name or NewName key, or a value of the wrong type, ends in the empty
            // catch, so the result is null instead of an exception.
            return mergeBlock;
        }
    }

    internal class MergeBlockLengthComparer : IComparer<MergeBlock2>
    {
        public int Compare(MergeBlock2 x, MergeBlock2 y)
        {
            // Ascending by length: a 3-character block sorts before a 7-character one because 3 -
            // 7 is negative.
            return x.Length - y.Length;
        }
    }

    internal class MergeBlockStartComparer : IComparer<MergeBlock2>
    {
        public int Compare(MergeBlock2 x, MergeBlock2 y)
        {
            // Ascending by start position; blocks with equal starts compare as 0.
            return x.Start - y.Start;
        }
    }

    internal class DocumentTargetStartComparer : IComparer<NorvoZo.DocumentTarget>
    {
        public int Compare(NorvoZo.DocumentTarget x, NorvoZo.DocumentTarget y)
        {
            // Orders document targets by Start in the same ascending way.
            return x.Start - y.Start;
        }
    }
}
