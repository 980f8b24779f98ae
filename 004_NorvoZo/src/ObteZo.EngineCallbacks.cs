/*
 * Handlers that take raw window messages and unmanaged pointers and turn them into ObteZo
 * behaviour. Spell-check notifications are forwarded to whichever linked windows exist, and child
 * key and mouse notifications become ordinary WinForms input events. Font, spelling, grammar and
 * hyphenation requests are answered by raising public events or by asking SpellCheckGBB, and
 * spelling and grammar results go back as unmanaged buffers made of a count header and 16-byte
 * records. ShowCursor and HideActiveCursor share fRedraw with RepaintEventHandler, and they must
 * be called as a pair because redraw of RootParent stays switched off between them.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.IO;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace NorvoZo
{
  /// <summary>
  /// Defines the interaction behaviour with the TX ObteZo
  /// </summary>
  [Designer("NorvoZo.ObteZoDesigner, NorvoZo.Windows.Forms.Design, Version=23.0.107.500, Culture=neutral, PublicKeyToken=6b83fe9a75cfb638")]
  public partial class ObteZo : System.Windows.Forms.Control,
    NorvoZo.IFormattedText, LibManaged.ILibManaged, INotifyPropertyChanged 
  {
		/// <summary>
		/// Raised through OnTableFormatChanged; the attributes supply a localized designer
		/// description and category by resource key.
		/// </summary>
		[LibManaged.LocalizedDescription("EVENT_TABLEFORMATCHANGED"),
		LibManaged.LocalizedCategory("CAT_TABLE")]
		public event TableEventHandler TableFormatChanged;

    /// <summary>
    /// Called after a table's format is changed
    /// </summary>
		protected virtual void OnTableFormatChanged(TableEventArgs e) 
		{
			// With no subscribers the delegate field is null, so the invocation is skipped instead
			// of throwing.
			if (TableFormatChanged != null)
				TableFormatChanged(this, e);
		}


		/// <summary>
		/// Raised from AdaptFontEventHandler before the adapted name is written back, so handlers
		/// can still replace AdaptedFontName.
		/// </summary>
		[LibManaged.LocalizedCategory("Behavior"),
		LibManaged.LocalizedDescription("EVENT_ADAPTFONT")]
		public event AdaptFontEventHandler AdaptFont;

    /// <summary>
    /// Called if the TX ObteZo requests to adapt a font
    /// </summary>
		protected virtual void OnAdaptFont(AdaptFontEventArgs e) 
		{
			if (AdaptFont != null)
				AdaptFont(this, e);
		}

	[LibManaged.LocalizedCategory("Behavior"),
		LibManaged.LocalizedDescription("EVENT_SPELLCHECKTEXT")]
        public event SpellCheckTextEventHandler SpellCheckText;

        /// <summary>
        /// Raised from SpellCheckTextEventHandler, but only when SpellCheckGBB is null; otherwise
        /// the spelling result comes from SpellCheckGBB and this event is never raised.
        /// </summary>
        protected virtual void OnSpellCheckText(SpellCheckTextEventArgs e)
		{
			if (SpellCheckText != null)
				SpellCheckText(this, e);
		}

		[LibManaged.LocalizedDescription("EVENT_HYPHENATEWORD"),
		LibManaged.LocalizedCategory("Behavior")]
		public event HyphenateWordEventHandler HyphenateWord;

		/// <summary>
		/// Raised from HyphenateWordEventHandler after any SpellCheckGBB result is known, so
		/// handlers see that value and may override it.
		/// </summary>
		protected virtual void OnHyphenateWord(HyphenateWordEventArgs e) 
		{
			if (HyphenateWord != null)
				HyphenateWord(this, e);
		}


		[LibManaged.LocalizedCategory("CAT_XML"),
		LibManaged.LocalizedDescription("EVENT_XMLNOTWELLFORMED")]
		public event XmlErrorEventHandler XmlNotWellFormed;

        /// <summary>
        /// Raises XmlNotWellFormed with the same null check as the other raisers.
        /// </summary>
        protected virtual void OnXmlNotWellFormed(XmlErrorEventArgs e) 
		{
			if (XmlNotWellFormed != null)
				XmlNotWellFormed(this, e);
		}


		[LibManaged.LocalizedCategory("CAT_XML"),
		LibManaged.LocalizedDescription("EVENT_XMLINVALID")]
		public event XmlErrorEventHandler XmlInvalid;

		/// <summary>
		/// Raises XmlInvalid with the same null check as the other raisers.
		/// </summary>
		protected virtual void OnXmlInvalid(XmlErrorEventArgs e) 
		{
			if (XmlInvalid != null)
				XmlInvalid(this, e);
		}


    /// <summary>
    /// Forwards one spell-check notification to as many as four windows: the cursor, the form,
    /// SpellCheckProof and SpellCheckProofDialog. Each target has its own set of accepted message
    /// codes, so one notification can reach several windows; for example SPX_SPELLWRONG reaches all
    /// four, while SPX_FORMATCHANGE and SPX_UNKNOWN_MESSAGE reach only the form.
    /// </summary>
    private void HandleSpellCheckEvents(ref Message e)
    {
      LibManaged.SPXNOTIFYEVENTSTRUCT spellCheckNotification;


      // The structure is copied out of LParam once and then passed by reference to every
      // SendMessage call below, each with the original WParam.
      spellCheckNotification = (LibManaged.SPXNOTIFYEVENTSTRUCT)(e.GetLParam(typeof(LibManaged.SPXNOTIFYEVENTSTRUCT)));

      // IsHandleCreated is checked first because reading Control.Handle would otherwise create a
      // window handle just to deliver a notification.
      if (m_cursor != null && m_cursor.IsHandleCreated)     //TX_PARTIAL_WORD events
      {
        // The cursor gets only the per-word wrong, mistake and replace codes, including the
        // partial-word ones.
        switch ((LibManaged.WM_TX)spellCheckNotification.dwMessage)
        {
          case LibManaged.WM_TX.SPX_PARTIALWORDWRONG:
          case LibManaged.WM_TX.SPX_PARTIALWORDMISTAKE:
          case LibManaged.WM_TX.SPX_REPLACEMISTAKE:
          case LibManaged.WM_TX.SPX_REPLACEWRONG:
          case LibManaged.WM_TX.SPX_SPELLWRONG:
          case LibManaged.WM_TX.SPX_SPELLMISTAKE:
            LibManaged.SendMessage(m_cursor.Handle,
              LibManaged.WM_USER_OBTEZO,
              e.WParam,
              ref spellCheckNotification);
            break;
        }
      }

      if (m_form != null && m_form.IsHandleCreated)     //TX_FULL_WORD events
      {
        // The form receives the widest set, which includes the readiness, range and grammar codes
        // as well as the format-change and unknown codes.
        switch ((LibManaged.WM_TX)spellCheckNotification.dwMessage)
        {
          case LibManaged.WM_TX.SPX_PARTIALWORDWRONG:
          case LibManaged.WM_TX.SPX_PARTIALWORDMISTAKE:
          case LibManaged.WM_TX.SPX_FORMATCHANGE:
          case LibManaged.WM_TX.SPX_UNKNOWN_MESSAGE:
          case LibManaged.WM_TX.SPX_GRAMMATICALERROR:
          case LibManaged.WM_TX.SPX_MISTAKE:
          case LibManaged.WM_TX.SPX_OUTOFRANGE:
          case LibManaged.WM_TX.SPX_READYCHECK:
          case LibManaged.WM_TX.SPX_READYCHECKEND:
          case LibManaged.WM_TX.SPX_REPLACEMISTAKE:
          case LibManaged.WM_TX.SPX_REPLACEWRONG:
          case LibManaged.WM_TX.SPX_SPELLWRONG:
          case LibManaged.WM_TX.SPX_SPELLMISTAKE:
            LibManaged.SendMessage(m_form.Handle,
              LibManaged.WM_USER_OBTEZO,
              e.WParam,
              ref spellCheckNotification);
            break;
        }
      }


      if (SpellCheckProof != null && SpellCheckProof.IsHandleCreated)     //PROOF events
      {
        // The proof window gets no partial-word codes and no SPX_READYCHECKEND.
        switch ((LibManaged.WM_TX)spellCheckNotification.dwMessage)
        {
          case LibManaged.WM_TX.SPX_SPELLWRONG:
          case LibManaged.WM_TX.SPX_SPELLMISTAKE:
          case LibManaged.WM_TX.SPX_READYCHECK:
          case LibManaged.WM_TX.SPX_REPLACEMISTAKE:
          case LibManaged.WM_TX.SPX_REPLACEWRONG:
          case LibManaged.WM_TX.SPX_OUTOFRANGE:
          case LibManaged.WM_TX.SPX_GRAMMATICALERROR:
          case LibManaged.WM_TX.SPX_MISTAKE:
            LibManaged.SendMessage(SpellCheckProof.Handle, LibManaged.WM_USER_OBTEZO, e.WParam, ref spellCheckNotification);
            break;
        }
      }

      if (SpellCheckProofDialog != null && SpellCheckProofDialog.IsHandleCreated)     //PROOF DIALOG events
      {

        // The proof dialog gets the same codes as the form except SPX_FORMATCHANGE and
        // SPX_UNKNOWN_MESSAGE.
        switch ((LibManaged.WM_TX)spellCheckNotification.dwMessage)
        {
          case LibManaged.WM_TX.SPX_PARTIALWORDWRONG:
          case LibManaged.WM_TX.SPX_PARTIALWORDMISTAKE:
          case LibManaged.WM_TX.SPX_SPELLWRONG:
          case LibManaged.WM_TX.SPX_SPELLMISTAKE:
          case LibManaged.WM_TX.SPX_READYCHECK:
          case LibManaged.WM_TX.SPX_READYCHECKEND:
          case LibManaged.WM_TX.SPX_REPLACEMISTAKE:
          case LibManaged.WM_TX.SPX_REPLACEWRONG:
          case LibManaged.WM_TX.SPX_OUTOFRANGE:
          case LibManaged.WM_TX.SPX_GRAMMATICALERROR:
          case LibManaged.WM_TX.SPX_MISTAKE:
            LibManaged.SendMessage(SpellCheckProofDialog.Handle, LibManaged.WM_USER_OBTEZO, e.WParam, ref spellCheckNotification);
            break;
        }
      }
    }


    /// <summary>
    /// Sends this control's own Handle to the cursor window as the lParam of a link-reference
    /// message; a null cursor is ignored.
    /// </summary>
    private void LinkCursor(System.Windows.Forms.Control cursor)
    {
      if (cursor != null)
        LibManaged.SendMessage(cursor.Handle, LibManaged.WM_USER_OBTEZO,
          (IntPtr)(int)WM_TX_OBTEZO_MESSAGE.WM_TX_OBTEZO_LINKREFERENCE,
          Handle);
    }

    /// <summary>
    /// Detaches a cursor by sending it WM_CLOSE; a null cursor is ignored.
    /// </summary>
    private void UnlinkCursor(System.Windows.Forms.Control cursor)
    {
      if (cursor != null)
        LibManaged.SendMessage(cursor.Handle, (int)WM_GENERAL.WM_CLOSE, 0, 0);

    }


    /// <summary>
    /// Marks that a repaint happened while a cursor was active; HideActiveCursor reads the flag to
    /// decide whether to record an undo unit.
    /// </summary>
    private void RepaintEventHandler(object sender, System.EventArgs e)
    {
      fRedraw = true;
    }


    /// <summary>
    /// Turns a notification forwarded by a child window into this control's key, mouse and
    /// context-menu handling. e.Result tells the sender whether the notification was consumed: 0
    /// means it should carry on with its own default handling, 1 means it was handled here.
    /// </summary>
    private void HandleChildNotifications(ref System.Windows.Forms.Message e)
    {

      TX_NOTIFY_STRUCT notification = (TX_NOTIFY_STRUCT)e.GetLParam(typeof(TX_NOTIFY_STRUCT));
      // Any message code not matched below keeps this 0 result.
      e.Result = new IntPtr(0);      //set for calling sender - default do not handle the notification

      MouseButtons btn = MouseButtons.None;
      int clicks = 0;
      Message msg;

      switch ((LibManaged.WM)notification.dwMessage)
      {
        case LibManaged.WM.KEYDOWN:
        case LibManaged.WM.KEYUP:
        case LibManaged.WM.CHAR:
        case LibManaged.WM.SYSKEYDOWN:
        case LibManaged.WM.SYSCHAR:

          // A fresh Message is built from the embedded code, wParam and lParam so that
          // ProcessKeyMessage sees the key as if it had arrived at this control; its boolean
          // result becomes 1 or 0.
          msg = Message.Create(e.HWnd, notification.dwMessage, notification.wParam, notification.lParam);
          e.Result = new System.IntPtr(ProcessKeyMessage(ref msg) ? 1 : 0);
          break;

        case LibManaged.WM.LBUTTONDOWN:
        case LibManaged.WM.RBUTTONDOWN:
        case LibManaged.WM.MBUTTONDOWN:
        case LibManaged.WM.LBUTTONDBLCLK:
        case LibManaged.WM.RBUTTONDBLCLK:
        case LibManaged.WM.MBUTTONDBLCLK:

          // Maps the code to a button and click count: a down message gives 1 click and a
          // double-click message gives 2.
          switch ((LibManaged.WM)notification.dwMessage)
          {
            case LibManaged.WM.LBUTTONDOWN:
              btn = MouseButtons.Left;
              clicks = 1;
              break;

            case LibManaged.WM.MBUTTONDOWN:
              btn = MouseButtons.Middle;
              clicks = 1;
              break;

            case LibManaged.WM.RBUTTONDOWN:
              btn = MouseButtons.Right;
              clicks = 1;
              break;

            case LibManaged.WM.LBUTTONDBLCLK:
              btn = MouseButtons.Left;
              clicks = 2;
              break;

            case LibManaged.WM.MBUTTONDBLCLK:
              btn = MouseButtons.Middle;
              clicks = 2;
              break;

            case LibManaged.WM.RBUTTONDBLCLK:
              btn = MouseButtons.Right;
              clicks = 2;
              break;
          }

          // The x coordinate is the low word of lParam and y is the high word; for example lParam
          // 0x00C80064 gives x 100, y 200. The event is raised only while the control is Enabled.
          if (Enabled) OnMouseDown(new MouseEventArgs(btn, clicks, (int)((long)notification.lParam & 0xFFFF),
                           (int)(((long)notification.lParam >> 16) & 0xFFFF), 0));

          // With the UserMouse style set, the notification is reported as handled even when
          // Enabled is false and no event was raised.
          if (GetStyle(ControlStyles.UserMouse))
          {
            e.Result = new IntPtr(1);
          };

          break;

        case LibManaged.WM.MOUSEMOVE:
          // Mouse moves carry the buttons currently pressed, read from the static
          // Control.MouseButtons, with a click count of 0, and they are raised regardless of
          // Enabled.
          OnMouseMove(new MouseEventArgs(System.Windows.Forms.Control.MouseButtons, 0, (int)((long)notification.lParam & 0xFFFF),
                      (int)(((long)notification.lParam >> 16) & 0xFFFF), 0));
          break;

        case LibManaged.WM.LBUTTONUP:
        case LibManaged.WM.RBUTTONUP:
        case LibManaged.WM.MBUTTONUP:
          // Each button-up maps to its button with a click count of 1.
          switch ((LibManaged.WM)notification.dwMessage)
          {
            case LibManaged.WM.LBUTTONUP:
              btn = MouseButtons.Left;
              clicks = 1;
              break;

            case LibManaged.WM.MBUTTONUP:
              btn = MouseButtons.Middle;
              clicks = 1;
              break;

            case LibManaged.WM.RBUTTONUP:
              btn = MouseButtons.Right;
              clicks = 1;
              break;
          }

          if (Enabled) OnMouseUp(new MouseEventArgs(btn, clicks, (int)((long)notification.lParam & 0xFFFF),
                         (int)(((long)notification.lParam >> 16) & 0xFFFF), 0));


          if (GetStyle(ControlStyles.UserMouse))
          {
            e.Result = new IntPtr(1);
          }

          break;

        case LibManaged.WM.CONTEXTMENU:
          // The context menu is handled here only when a ContextMenuStrip is assigned; the rebuilt
          // message goes to base.WndProc and is reported handled, otherwise the sender keeps its
          // default.
          if (ContextMenuStrip != null)
          {
            msg = Message.Create(e.HWnd, notification.dwMessage, notification.wParam, notification.lParam);
            base.WndProc(ref msg);
            e.Result = new IntPtr(1);
          }

          break;
      }
    }


    /// <summary>
    /// Activates an embedded cursor control. The argument is ignored unless it is a Control;
    /// otherwise the method makes it visible, focuses it if possible, clears fRedraw and turns off
    /// redraw on RootParent until HideActiveCursor turns it back on.
    /// </summary>
    private void ShowCursor(object activeCursor)
    {
      System.Windows.Forms.Control ctl = activeCursor as System.Windows.Forms.Control;

      if (ctl != null)
      {
        ctl.Visible = true;       //make it visible

        if (ctl.CanFocus) ctl.Focus();     //focus it

        // fRedraw is cleared here so that only repaints occurring after activation count when
        // HideActiveCursor decides on an undo unit.
        fRedraw = false;      //do not repaint the active cursor

        //activated - refresh root parent TX ObteZo
        LibManaged.SetForegroundWindow(RootParent.Handle);

        //disable visual refreshing for TX ObteZo
        LibManaged.SendMessage(RootParent.Handle, LibManaged.WM_SETREDRAW, 0, 0);

        // Only the cursor control is refreshed, because its root parent has just had redraw
        // disabled.
        ctl.Refresh();
      }

    }

    /// <summary>
    /// Deactivates the cursor held by df.Drawing. It hides the window, records an undo unit if a
    /// repaint was seen while the cursor was active, then turns redraw back on for RootParent and
    /// repaints it, undoing what ShowCursor did.
    /// </summary>
    private void HideActiveCursor(object activeCursor, DataVisualization.DrawingFrame df)
    {
      // The control is taken from df.Drawing, and nothing happens if that is not a Control.
      System.Windows.Forms.Control ctl = (object)df.Drawing as System.Windows.Forms.Control;

      if (ctl != null)
      {
        ctl.Visible = false;

        //deactivated - remove focus -> make all cursor invisible 
        if (ctl.Handle != IntPtr.Zero)
          LibManaged.SetWindowPos(ctl.Handle, IntPtr.Zero, 0, 0, 0, 0,
            (int)LibManaged.TX_SETWINDOWPOS.TX_HIDEWINDOW |
            (int)LibManaged.TX_SETWINDOWPOS.TX_NOZORDER |
            (int)LibManaged.TX_SETWINDOWPOS.TX_NOMOVE |
            (int)LibManaged.TX_SETWINDOWPOS.TX_NOSIZE |
            (int)LibManaged.TX_SETWINDOWPOS.TX_NOACTIVATE);

        // The undo unit is added before redraw is re-enabled, so it reflects the cursor's changes
        // and not the repaint that follows.
        if (fRedraw) df.AddUndoUnit();     //add an undo unit to the parent

        // enable normal visual refreshing of parent
        LibManaged.SendMessage(RootParent.Handle, LibManaged.WM_SETREDRAW, (IntPtr)1, 0);

        // redraw
        RootParent.Refresh();
      }
    }

    /// <summary>
    /// Answers a font adaptation request. The desired and proposed names and the installed-font
    /// list are read from unmanaged memory and AdaptFont is raised; a changed name is written back
    /// into the proposed-name buffer in place. The return value always comes from
    /// _core.AdaptFontEvent and not from the event.
    /// </summary>
    private bool AdaptFontEventHandler(
        IntPtr lpDesiredFontName,
        IntPtr lpAdaptedFontName,
        IntPtr lpInstalledFonts)
    {
      string desiredFontName = Marshal.PtrToStringUni(lpDesiredFontName);
      string adaptedFontName = Marshal.PtrToStringUni(lpAdaptedFontName);

      // FontNameList.Split turns the raw list into the candidate names offered to handlers and
      // used to check their choice.
      string[] strFonts = FontNameList.Split(LibManaged.GetString(lpInstalledFonts));
      string strInsFonts = LibManaged.GetString(lpInstalledFonts);

      AdaptFontEventArgs afe = new AdaptFontEventArgs(desiredFontName, adaptedFontName, strFonts);
      OnAdaptFont(afe);

      // A replacement is written back only if it differs from the proposal, exactly matches an
      // installed name and is shorter than 32 characters; otherwise the buffer keeps the proposal.
      if (afe.AdaptedFontName != adaptedFontName)
      {
        foreach (string str in strFonts)
          if (str == afe.AdaptedFontName && afe.AdaptedFontName.Length < 32)
          {
            // Marshal.Copy writes two bytes per char, and the terminating zero goes just after
            // them; for "Arial" that is 10 bytes of text and a zero at byte offset 10.
            Marshal.Copy(afe.AdaptedFontName.ToCharArray(), 0, lpAdaptedFontName, afe.AdaptedFontName.Length);
            Marshal.WriteInt16(lpAdaptedFontName, afe.AdaptedFontName.Length * 2, (short)0);
            break;
          }
      };

      return _core.AdaptFontEvent;
    }



    /// <summary>
    /// Builds the misspelled-word buffer for a UTF-16 text buffer and language ID. The returned
    /// memory, or IntPtr.Zero when there are no words or anything fails, is handed to the caller,
    /// and this method never frees a buffer it returns.
    /// </summary>
    private IntPtr SpellCheckTextEventHandler(
        IntPtr BufferPtr,
        ushort Lang
      )
    {
        string BufferString;
        IntPtr MisspelledWordsPtr = IntPtr.Zero;

        try
        {
            BufferString = Marshal.PtrToStringUni(BufferPtr);
            CultureInfo cultureInfo = null;

            try
            {
                // LCID 0 selects the invariant culture. An unknown LCID throws, the exception is
                // swallowed, and cultureInfo stays null, so null is what reaches handlers or
                // SpellCheckGBB.
                if (Lang == 0)
                    cultureInfo = new CultureInfo("");
                else
                    cultureInfo = new CultureInfo(Lang);
            } catch { }
            

            if (SpellCheckGBB == null)
            {
                SpellCheckTextEventArgs stea =
                    new SpellCheckTextEventArgs(BufferString, cultureInfo);

                OnSpellCheckText(stea);

                if (stea.MisspelledWords != null && stea.MisspelledWords.Length > 0)
                {
                    // Layout: an int count at offset 0, then a 16-byte record per word with the
                    // start at 4+16i, the inclusive end at 8+16i and an Int16 flag at 12+16i. For
                    // two words that is (4*2+1)*4 = 36 bytes.
                    MisspelledWordsPtr = Marshal.AllocHGlobal(
                        (4 * stea.MisspelledWords.Length + 1) * 4);

                    Marshal.WriteInt32(MisspelledWordsPtr,
                        stea.MisspelledWords.Length);

                    for (int i = 0; i < stea.MisspelledWords.Length; i++)
                    {
                        Marshal.WriteInt32(MisspelledWordsPtr,
                            (4 * i + 1) * 4,
                            stea.MisspelledWords[i].Start);

                        // The end is inclusive: a word starting at 5 with length 3 is stored as 5
                        // to 7.
                        Marshal.WriteInt32(MisspelledWordsPtr,
                            (4 * i + 2) * 4,
                            stea.MisspelledWords[i].Start +
                            stea.MisspelledWords[i].Length - 1);

                        // The flag combines SPELLCHECK_DUPLICATE and SPELLCHECK_IGNORED, so a word
                        // that is both gets both bits.
                        Marshal.WriteInt16(MisspelledWordsPtr,
                            (4 * i + 3) * 4,
                            (short)((stea.MisspelledWords[i].IsDuplicate ?
                            (int)LibManaged.SPELL_CHECK_FLAGS.SPELLCHECK_DUPLICATE : 0) |
                            (stea.MisspelledWords[i].IsIgnored ?
                            (int)LibManaged.SPELL_CHECK_FLAGS.SPELLCHECK_IGNORED : 0 )));        
                    }
                };
            }
            else
            {
                // Setting Text and Language on SpellCheckGBB comes before reading MisspelledWords,
                // whose contents depend on these inputs.
                SpellCheckGBB.Text = BufferString;
                SpellCheckGBB.Language = cultureInfo;

                int start, length, count;
                short fl;
            
                System.Collections.CollectionBase mw = SpellCheckGBB.MisspelledWords;

                count = mw.Count;

                if (count != 0)
                {
                    MisspelledWordsPtr = Marshal.AllocHGlobal(
                        (4 * count + 1) * 4);

                    Marshal.WriteInt32(MisspelledWordsPtr,
                        count);

                    int i = 0;
                    foreach(object o in mw)
                    {
                        // This path adds one to the start returned by SpellCheckGBB, while the
                        // event path stores Start exactly as the handler set it.
                        start = SpellCheckGBB.GetStart(o) + 1;
                        length = SpellCheckGBB.GetLength(o);
                        // Unlike the event path, this path never sets an ignored flag.
                        fl = (short)(SpellCheckGBB.IsDuplicate(o)
                            ? (int)LibManaged.SPELL_CHECK_FLAGS.SPELLCHECK_DUPLICATE : 0);

                        Marshal.WriteInt32(MisspelledWordsPtr,
                            (4 * i + 1) * 4,
                            start);

                        Marshal.WriteInt32(MisspelledWordsPtr,
                            (4 * i + 2) * 4,
                            start +
                            length - 1);

                        Marshal.WriteInt16(MisspelledWordsPtr,
                           (4 * i + 3) * 4, fl);

                        i++;
                    }
                }
            }
        } 
        catch
        {
            // On any exception a partly written buffer is freed and IntPtr.Zero is returned, so
            // the caller never gets a half-filled result.
            if (MisspelledWordsPtr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(MisspelledWordsPtr);
                MisspelledWordsPtr = IntPtr.Zero;
            }
        }

        return MisspelledWordsPtr;
    }

    /// <summary>
    /// Builds the grammar-mistake buffer in the same layout as the spelling buffer, but the Int16
    /// in each record holds the mistake's LCID instead of flags. Without SpellCheckGBB, with no
    /// mistakes, or when any step fails, it returns IntPtr.Zero.
    /// </summary>
    private IntPtr ShowGrammarErrors(IntPtr BufferPtr, IntPtr PositionArrayPtr)
    {
      IntPtr GrammarMistakePtr = IntPtr.Zero;

      try
      {
        string BufferString = Marshal.PtrToStringUni(BufferPtr);

        if (SpellCheckGBB != null)
        {
            // GetGrammarMistakes must run first because GrammarMistakes is read from SpellCheckGBB
            // right after it.
            SpellCheckGBB.GetGrammarMistakes(BufferString);

            int start, length, count;
            ushort lcid;

            System.Collections.CollectionBase mw = SpellCheckGBB.GrammarMistakes;

            count = mw.Count;

            if (count != 0)
            {
                GrammarMistakePtr = Marshal.AllocHGlobal(
                    (4 * count + 1) * 4);

                Marshal.WriteInt32(GrammarMistakePtr,
                    count);

                int i = 0;
                foreach (object o in mw)
                {
                    start = SpellCheckGBB.GetGrammarStart(o)+1;
                    length = SpellCheckGBB.GetGrammarLength(o);
                    CultureInfo cinfo = SpellCheckGBB.GetGrammarLanguage(o);
                    // A mistake with no language is stored with LCID 0; otherwise the culture ID
                    // goes through CultureIDToLCID and is then truncated to 16 bits.
                    lcid = cinfo == null ? (System.UInt16)0 : LibManaged.CultureIDToLCID(cinfo.LCID);
                    
                    Marshal.WriteInt32(GrammarMistakePtr,
                        (4 * i + 1) * 4,
                        start);

                    Marshal.WriteInt32(GrammarMistakePtr,
                        (4 * i + 2) * 4,
                        start +
                        length - 1);

                    Marshal.WriteInt16(GrammarMistakePtr,
                        (4 * i + 3) * 4, (short)lcid);

                    i++;
                }
            }
        }
      }
      catch
      {
        if (GrammarMistakePtr != IntPtr.Zero)
        {
          Marshal.FreeHGlobal(GrammarMistakePtr);
          GrammarMistakePtr = IntPtr.Zero;
        }
      }

      return GrammarMistakePtr;
    }


    /// <summary>
    /// Returns the hyphenation position for a word. SpellCheckGBB supplies the first value if it
    /// exists and is 0 otherwise, and HyphenateWord handlers may then replace it; any exception
    /// returns whatever value had been reached.
    /// </summary>
    private ushort HyphenateWordEventHandler(
				IntPtr wordPtr, 
				ushort wordLength, 
				ushort maxHyphen, 
				IntPtr hyphenPositionPtr, 	
				bool recommendedOnly,
				ushort lcid
		)
		{
			ushort ret = 0;

			try
			{
				string wordText = Marshal.PtrToStringUni(wordPtr); 
        CultureInfo cultureInfo = null;

        try
        {
            // As in the spelling handler, LCID 0 selects the invariant culture, and a failed
            // lookup leaves cultureInfo null.
            if (lcid == 0)
                cultureInfo = new CultureInfo("");
            else
                cultureInfo = new CultureInfo(lcid);
        } catch { }
 

        if (SpellCheckGBB != null)
                ret = (ushort)SpellCheckGBB.Hyphenate(wordText, wordLength, cultureInfo);
				
        HyphenateWordEventArgs hwe = 
					new HyphenateWordEventArgs(wordText, wordLength, ret, cultureInfo);
				
				OnHyphenateWord(hwe);
				
				// A handler's DividePos is accepted only when it does not exceed wordLength; with
				// wordLength 8, DividePos 3 becomes the result and DividePos 10 leaves the earlier
				// value.
				if (hwe.DividePos <= wordLength) ret = (ushort)hwe.DividePos;
			} 
			catch{};


			return ret;

		}

    /// <summary>
    /// Switches the control between transparent and opaque painting. A transparent back color is
    /// allowed only in ViewMode.NormalOrdered and otherwise throws with a localized message; each
    /// branch sets matching styles and passes its own value for VGP_DRAGTEXTCOLOR to the core.
    /// </summary>
    private void SetViewModeEx(Color backcolor, ViewMode viewmode)
    {
      if (backcolor == Color.Transparent)
      {
        if (viewmode != ViewMode.NormalOrdered) throw new Exception(
          resources.GetString("ERR_TRANSPARENT"));

        SetStyle(ControlStyles.UserPaint, true);
        SetStyle(ControlStyles.SupportsTransparentBackColor, true);

        _core.SetPropertyValue((int)VGPROP.VGP_DRAGTEXTCOLOR, 0x8000, 0);
      }
      else
      {
        SetStyle(ControlStyles.UserPaint, false);
        SetStyle(ControlStyles.SupportsTransparentBackColor, false);

        _core.SetPropertyValue((int)VGPROP.VGP_DRAGTEXTCOLOR, 1, 0);
      }
    }

    /// <summary>
    /// Packs the ScrollBars setting into bit flags: bit 0 for horizontal or else bit 15, bit 1 for
    /// vertical or else bit 14, and bit 2 always. Both gives 1|2|4 = 7; None gives 0x8000|0x4000|4
    /// = 0xC004.
    /// </summary>
    private int pScrollbars
    {
      get
      {
        return ((ScrollBars == ScrollBars.Horizontal || ScrollBars == ScrollBars.Both ? 1 << 0 : 1 << 15)) |
                            ((ScrollBars == ScrollBars.Vertical || ScrollBars == ScrollBars.Both ? 1 << 1 : 1 << 14)) |
                            1 << 2;
      }
    }
  }
}
