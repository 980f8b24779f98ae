// Engine stand-in: the text control without a window, as the worker process uses it. It holds one
// document (an ObteZoCore): plain text in paragraphs with a selection, loaded and saved in the
// formats of the document core. Every text change can be undone and redone.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;

namespace NorvoZo
{
    public partial class ServerObteZo : IDisposable
    {
        private readonly ObteZoCore m_core = new ObteZoCore();
        private readonly UndoList m_undo;
        private bool m_created;
        private EditMode m_editMode = EditMode.Edit;

        /// <summary>The text copied or cut last, shared by all controls of the process.</summary>
        private static string s_clipboard;

        public ServerObteZo()
        {
            m_undo = new UndoList(m_core);
            m_core.Changed += OnCoreChanged;
            m_core.SelectionChanged += OnCoreSelectionChanged;
        }

        internal ObteZoCore Core
        {
            get { return m_core; }
        }

        /// <summary>Raised after the text changes.</summary>
        public event EventHandler Changed;

        /// <summary>Raised after the input position (the selection) moves.</summary>
        public event EventHandler InputPositionChanged;

        /// <summary>Raised after a document is loaded.</summary>
        public event EventHandler DocumentLoaded;

        /// <summary>Raised after the contents are reset.</summary>
        public event EventHandler ContentsReset;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Makes the control ready for use.</summary>
        public void Create()
        {
            m_created = true;
        }

        public void Dispose()
        {
            m_core.Changed -= OnCoreChanged;
            m_core.SelectionChanged -= OnCoreSelectionChanged;
            m_created = false;
        }

        protected virtual void OnCoreChanged(object sender, EventArgs e)
        {
            m_undo.TextChanged();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnCoreSelectionChanged(object sender, EventArgs e)
        {
            m_undo.SelectionChanged();
            InputPositionChanged?.Invoke(this, EventArgs.Empty);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Text and selection

        /// <summary>The whole text; paragraphs end with a line break ("\r\n").</summary>
        public string Text
        {
            get { return m_core.Text.Replace("\n", "\r\n"); }
            set { m_core.Text = value; }
        }

        public void Select(int start, int length)
        {
            m_core.Select(start, length);
        }

        public void SelectAll()
        {
            m_core.Select(0, m_core.Text.Length);
        }

        /// <summary>Selects the word at the input position.</summary>
        public void SelectWord()
        {
            string text = m_core.Text;
            int start = Math.Min(m_core.SelStart, text.Length), end = start;
            while (start > 0 && char.IsLetterOrDigit(text[start - 1]))
                start--;
            while (end < text.Length && char.IsLetterOrDigit(text[end]))
                end++;
            m_core.Select(start, end - start);
        }

        /// <summary>Deletes the selected text.</summary>
        public void Clear()
        {
            if (CanEdit)
                m_core.ReplaceSelection(string.Empty);
        }

        /// <summary>Removes the whole contents.</summary>
        public void ResetContents()
        {
            m_core.Text = string.Empty;
            m_undo.Clear();
            ContentsReset?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Edit mode

        public EditMode EditMode
        {
            get { return m_editMode; }
            set
            {
                if (m_editMode == value)
                    return;
                m_editMode = value;
                OnPropertyChanged("EditMode");
            }
        }

        /// <summary>Whether the text can be changed: only in the Edit mode.</summary>
        public bool CanEdit
        {
            get { return m_editMode == EditMode.Edit; }
        }

        #endregion

        #region Undo

        public bool AllowUndo
        {
            get { return m_undo.Enabled; }
            set { m_undo.Enabled = value; }
        }

        public bool CanUndo
        {
            get { return m_undo.CanUndo; }
        }

        public bool CanRedo
        {
            get { return m_undo.CanRedo; }
        }

        public string UndoActionName
        {
            get { return m_undo.UndoName; }
        }

        public string RedoActionName
        {
            get { return m_undo.RedoName; }
        }

        public void Undo()
        {
            m_undo.Undo();
        }

        public void Redo()
        {
            m_undo.Redo();
        }

        public void ClearUndo()
        {
            m_undo.Clear();
        }

        /// <summary>Makes all changes until EndUndoAction one step, undone at once.</summary>
        public void BeginUndoAction(string name)
        {
            m_undo.Begin(name);
        }

        public void EndUndoAction()
        {
            m_undo.End();
        }

        #endregion

        #region Clipboard

        public bool CanCopy
        {
            get { return m_core.SelLength > 0; }
        }

        public bool CanPaste
        {
            get { return CanEdit && !string.IsNullOrEmpty(s_clipboard); }
        }

        public void Copy()
        {
            if (m_core.SelLength > 0)
                s_clipboard = m_core.SelText;
        }

        public void Cut()
        {
            if (m_core.SelLength == 0 || !CanEdit)
                return;
            s_clipboard = m_core.SelText;
            m_core.ReplaceSelection(string.Empty);
        }

        public void Paste()
        {
            if (CanPaste)
                m_core.ReplaceSelection(s_clipboard);
        }

        #endregion

        #region Load and save

        /// <summary>Loads a document, replacing the contents.</summary>
        public void Load(string text, StringStreamType streamType)
        {
            Load(text, streamType, null);
        }

        public void Load(string text, StringStreamType streamType, LoadSettings settings)
        {
            m_core.Load(text, (StreamType)streamType, settings);
            OnDocumentLoaded();
        }

        public void Load(byte[] data, BinaryStreamType streamType)
        {
            Load(data, streamType, null);
        }

        public void Load(byte[] data, BinaryStreamType streamType, LoadSettings settings)
        {
            m_core.Load(data, (StreamType)streamType, settings);
            OnDocumentLoaded();
        }

        private void OnDocumentLoaded()
        {
            m_undo.Clear();
            DocumentLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Adds a document at the end of the contents.</summary>
        public void Append(byte[] data, BinaryStreamType streamType, AppendSettings settings)
        {
            AppendText(ObteZoCore.ReadBytes(data, (StreamType)streamType, null));
        }

        public void Append(string text, StringStreamType streamType, AppendSettings settings)
        {
            AppendText(ObteZoCore.ReadString(text, (StreamType)streamType, null));
        }

        private void AppendText(string text)
        {
            int end = m_core.Text.Length;
            m_core.ReplaceRange(end, 0, (end > 0 ? "\n" : string.Empty) + text);
        }

        public void Save(out string text, StringStreamType streamType)
        {
            Save(out text, streamType, null);
        }

        public void Save(out string text, StringStreamType streamType, SaveSettings settings)
        {
            m_core.Save(out text, (StreamType)streamType, settings);
        }

        public void Save(out byte[] data, BinaryStreamType streamType)
        {
            Save(out data, streamType, null);
        }

        public void Save(out byte[] data, BinaryStreamType streamType, SaveSettings settings)
        {
            m_core.Save(out data, (StreamType)streamType, settings);
        }

        #endregion

        /// <summary>
        /// The undo steps of a document: each step is the text and selection before a change.
        /// </summary>
        private sealed class UndoList
        {
            private sealed class Step
            {
                internal string Text;
                internal int SelStart;
                internal int SelLength;
                internal string Name;
            }

            private readonly ObteZoCore m_core;
            private readonly Stack<Step> m_undo = new Stack<Step>();
            private readonly Stack<Step> m_redo = new Stack<Step>();
            private Step m_current;
            private bool m_restoring;
            private int m_groupDepth;
            private bool m_groupRecorded;
            private string m_groupName;

            internal UndoList(ObteZoCore core)
            {
                m_core = core;
                Enabled = true;
                m_current = Snapshot(null);
            }

            internal bool Enabled { get; set; }
            internal bool CanUndo => m_undo.Count > 0;
            internal bool CanRedo => m_redo.Count > 0;
            internal string UndoName => m_undo.Count > 0 ? m_undo.Peek().Name : string.Empty;
            internal string RedoName => m_redo.Count > 0 ? m_redo.Peek().Name : string.Empty;

            private Step Snapshot(string name)
            {
                return new Step { Text = m_core.Text, SelStart = m_core.SelStart, SelLength = m_core.SelLength, Name = name ?? string.Empty };
            }

            /// <summary>The text has changed: the state before it becomes an undo step.</summary>
            internal void TextChanged()
            {
                if (m_restoring)
                    return;
                if (Enabled && !(m_groupDepth > 0 && m_groupRecorded))
                {
                    m_current.Name = m_groupName ?? string.Empty;
                    m_undo.Push(m_current);
                    m_redo.Clear();
                    m_groupRecorded = m_groupDepth > 0;
                }
                m_current = Snapshot(null);
            }

            internal void SelectionChanged()
            {
                if (m_restoring)
                    return;
                m_current.SelStart = m_core.SelStart;
                m_current.SelLength = m_core.SelLength;
            }

            internal void Begin(string name)
            {
                if (m_groupDepth++ == 0)
                {
                    m_groupRecorded = false;
                    m_groupName = name;
                }
            }

            internal void End()
            {
                if (m_groupDepth > 0 && --m_groupDepth == 0)
                    m_groupName = null;
            }

            internal void Undo()
            {
                if (m_undo.Count > 0)
                    Restore(m_undo.Pop(), m_redo);
            }

            internal void Redo()
            {
                if (m_redo.Count > 0)
                    Restore(m_redo.Pop(), m_undo);
            }

            private void Restore(Step step, Stack<Step> other)
            {
                var now = Snapshot(step.Name);
                m_restoring = true;
                try
                {
                    m_core.Text = step.Text;
                    m_core.Select(step.SelStart, step.SelLength);
                }
                finally
                {
                    m_restoring = false;
                }
                other.Push(now);
                m_current = Snapshot(null);
            }

            internal void Clear()
            {
                m_undo.Clear();
                m_redo.Clear();
                m_current = Snapshot(null);
            }
        }
    }
}
