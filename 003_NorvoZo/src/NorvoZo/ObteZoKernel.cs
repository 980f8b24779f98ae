using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Resources;

namespace NorvoZo {
	/// <summary>
	/// Represents the communication intreface between the public class interfaces and the kernel
	/// </summary>
	internal class ObteZoKernel
	{ 
	#region"Import DLL functions"
		/// <summary>
		/// Returns the last error code of the native engine. ThrowKernelError reads it only after
		/// ErrorNotified has been set, and splits it into module, group and ID fields.
		/// </summary>
		[DllImport("tx12.dll")]
		internal static extern int TXGetErrorCode();
	#endregion

		ResourceManager m_rm;
		IntPtr m_hWnd;
		TXLicense m_License;
		bool m_bErrorNotified = false;
		Color m_BackColor = Color.White;
		ViewMode m_iViewMode = ViewMode.Normal;
		PageMargins m_PageMargins = new PageMargins();
		Size m_sizePage = new Size(1, 1);
		Font m_Font = new Font("Verdana", 10);
		FontUnderlineStyle m_iFontUnderlineStyle = FontUnderlineStyle.Single;
		int[] m_iTxSel = new int[2];
		bool m_bSelSaved = false;

		/// <summary>
		/// Represents whether the handle has been created.
		/// </summary>
		internal bool IsHandleCreated
		{
			get
			{
				if(m_hWnd.ToInt32() == 0)
					return false;
				else
					return true;
			}			
		}
		/// <summary>
		/// Represents the window handle that the ObteZo is rendered to.
		/// </summary>
		internal IntPtr Handle
		{
			get{ return m_hWnd; }
			set{ m_hWnd = value; }
		}
		/// <summary>
		/// Represents whether an error on the unmanaged side has occured.
		/// This property is only used internally.
		/// </summary>
		internal bool ErrorNotified
		{
			get{ return m_bErrorNotified; }
			set{ m_bErrorNotified = value; }
		}
		/// <summary>
		/// Represents a Color that implements the background color of the ObteZo.
		/// This property is not used yet.
		/// </summary>
		internal Color BackColor
		{
			get{ return m_BackColor;}
			set{ m_BackColor = value;}
		}
		/// <summary>
		/// Sets or returns the current view mode of the ObteZo (ViewMode).
		/// </summary>
		internal ViewMode ViewMode
		{
			get{ return m_iViewMode;}
			set{ m_iViewMode = value;}
		}
		/// <summary>
		/// Sets or returns the page margin of the ObteZo.
		/// </summary>
		internal PageMargins PageMargins
		{
			get{ return m_PageMargins;}
			set{ value.CopyTo(m_PageMargins);}
		}
		/// <summary>
		/// Sets or returns the page size of the ObteZo.
		/// </summary>
		internal Size PageSize
		{
			get{ return m_sizePage;}
			set{ m_sizePage = value;}
		}
		/// <summary>
		/// Sets or returns the ObteZo font.
		/// </summary>
		internal Font Font
		{
			get{ return m_Font;}
			set{ m_Font = (Font)value.Clone();}
		}
		/// <summary>
		/// Sets or returns the ObteZo font underline style.
		/// </summary>
		internal FontUnderlineStyle FontUnderlineStyle
		{
			get{ return m_iFontUnderlineStyle;}
			set{ m_iFontUnderlineStyle = value;}
		}

		/// <summary>
		/// Selects the whole, or a part of the text in the ObteZo.
		/// </summary>
		/// <param name="iTextPart">TextPart that should be selected</param>
		/// <param name="start">Start position of the selection inside of the text</param>
		/// <param name="length">Length of the selection</param>
		internal void Select( TextPart iTextPart, int start, int length )
		{
			if(this.IsHandleCreated)
			{
				// The native range is passed end first. For start 5 and length 3 the array is {8,
				// 5}, so the caret ends up at the start of the selection.
				int[] selrange = {start + length, start};
				SendToKernel(iTextPart, (int) EM.SETSEL, 1, selrange);
			}
		}

		
		/// <summary>
		/// Checks whether the current license allows the requested saving method.
		/// </summary>
		/// <param name="iStreamType">Stream type that should be used for saving.</param>
		internal void TxCheckStreamTypeLicense( StreamType iStreamType )
		{
			// A license type of 1048576 blocks PDF and Word output. This type and 256 both block
			// stylesheet and XML output. Every other license type passes all stream types.
			if(m_License.LicenseType == 1048576)
			{
				if(iStreamType == StreamType.AdobePDF || 
				   iStreamType == StreamType.MSWord)
					throw new Exception(m_rm.GetString("ERR_NEEDSPROFLICENSE"));
			}

			if(m_License.LicenseType == 256  ||
			   m_License.LicenseType == 1048576)
			{
				if(iStreamType == StreamType.CascadingStylesheet ||
				   iStreamType == StreamType.XMLFormat) 
					throw new Exception(m_rm.GetString("ERR_NEEDSENTERLICENSE"));
			}
		}

		/// <summary>
		/// Set font defined for the current control.
		/// </summary>
		internal void InternalSetFont( TextPart iTextPart )
		{
			// set font name
			SendToKernel(iTextPart, (int) EM.SETFONTNAME, (int) (m_Font.SizeInPoints * 20) | (int) FSIZE.TWIPMODE, m_Font.FontFamily.Name);
			int iUnderline = 0;
			
			// The underline style is used only when the Font itself is underlined. A style missing
			// from the switch leaves iUnderline at 0.
			if(m_Font.Underline == true)			
			switch(m_iFontUnderlineStyle)
			{
				case FontUnderlineStyle.Single:
					iUnderline = (int) FUNDERLINE.SINGLE;
					break;
				case FontUnderlineStyle.Doubled:
					iUnderline = (int) FUNDERLINE.DOUBLE;
					break;
				case FontUnderlineStyle.SingleWordsOnly:
					iUnderline = (int) FUNDERLINE.SINGLE_WORDS;
					break;
				case FontUnderlineStyle.DoubledWordsOnly:
					iUnderline = (int) FUNDERLINE.DOUBLE_WORDS;
					break;

			}			
			else
				iUnderline = (int) FUNDERLINE.OFF;

			// set font
			SendToKernel(iTextPart, (int) EM.SETFONT, 
				(m_Font.Bold ? (int) FBOLD.ON : (int) FBOLD.OFF) |
				(m_Font.Italic ? (int) FITALIC.ON : (int) FITALIC.OFF) |
				iUnderline |
				(m_Font.Strikeout ? (int) FSTRIKEOUT.ON : (int) FSTRIKEOUT.OFF) , 0);
		}


		/// <summary>
		/// This is an internal function that has to be used if a new selection
		/// should be set and stays alive after the mouse button is released.
		/// </summary>
		internal void InternalSelect( TextPart iTextPart )
		{
			// Selection-change messages and notifications stay suppressed during the swap, so the
			// temporary full selection does not reach event handlers. Notifications are switched
			// back on at the end.
			SendToKernel(TxMessage.TX_SETMODE, (int) TX_SETMODE.SUPPRESS_SELECT_CHANGE_MSG, 0);
			SendToKernel(TxMessage.TX_SUPPRESSNOTIFICATIONS, 1, 0);	

			// Only the first call stores the user's selection. Nested calls must not overwrite it
			// before InternalResetSel restores it and clears the flag.
			if(!m_bSelSaved)
			{
				SendToKernel(iTextPart, (int) EM.GETSEL, 0, m_iTxSel);
				m_bSelSaved = true;
			}

			// Selects the whole text part, with start 0 and end -1.
			SendToKernel(iTextPart, (int) EM.SETSEL, 0, Win32.MAKELPARAM(0, -1));

			SendToKernel(TxMessage.TX_SUPPRESSNOTIFICATIONS, 0, 0);
		}

		/// <summary>
		/// This is an internal function that has to be used if a new selection
		/// should be set and stays alive after the mouse button is released.
		/// </summary>
		/// <param name="iTextPart">Identifier of object.</param>
		/// <param name="start">Starting character position of the selection.</param>
		/// <param name="length">Length of the selection.</param>
		internal void InternalSelect( TextPart iTextPart, int start, int length )
		{
			// Follows the same protocol as the single-argument overload, but selects the given
			// range instead of the whole text.
			SendToKernel(TxMessage.TX_SETMODE, (int) TX_SETMODE.SUPPRESS_SELECT_CHANGE_MSG, 0);
			SendToKernel(TxMessage.TX_SUPPRESSNOTIFICATIONS, 1, 0);	

			if(!m_bSelSaved)
			{
				SendToKernel(iTextPart, (int) EM.GETSEL, 0, m_iTxSel);
				m_bSelSaved = true;
			}

			// The range is end first, as in Select.
			int[] selrange = {start + length, start};
			SendToKernel(iTextPart, (int) EM.SETSEL, 1, selrange);

			SendToKernel(TxMessage.TX_SUPPRESSNOTIFICATIONS, 0, 0);

		}

		/// <summary>
		/// This is an internal function that has to be used if a new selection
		/// should be set and returned after the mouse button is released.
		/// </summary>
		/// <param name="iTextPart">Identifier of object.</param>
		internal void InternalResetSel( TextPart iTextPart )
		{
			SendToKernel(TxMessage.TX_SUPPRESSNOTIFICATIONS, 1, 0);		
			// Restores the range saved by InternalSelect. If nothing was saved, the array still
			// holds its last contents, or {0, 0} at the start.
			SendToKernel(iTextPart, (int) EM.SETSEL, 1, m_iTxSel);
			m_bSelSaved = false;

			// Sends mode value 256 with notifications still suppressed, then turns them back on.
			SendToKernel(TxMessage.TX_SETMODE, 256, 0);
			SendToKernel(TxMessage.TX_SUPPRESSNOTIFICATIONS, 0, 0);
		}

		/// <summary>
		/// This is an internal function that has to be used if the current selection
		/// should be removed after the mouse button is released.
		/// </summary>
		/// <param name="iTextPart">Identifier of object.</param>
		internal void InternalRemoveSel( TextPart iTextPart )
		{
			// retrive old selection
			int[] iArr = {0, 0};
			// GETSEL fills iArr. If both ends are equal, there is no selection and no message is
			// sent.
			SendToKernel(iTextPart, (int) EM.GETSEL, 0, iArr);
			// remove selection
			if(iArr[0] != iArr[1])
			{
				// Collapses the selection onto its first stored end instead of clearing the text.
				iArr[1] = iArr[0];
				SendToKernel(iTextPart, (int) EM.SETSEL, 1, iArr);
			}
		}

		/// <summary>
		/// Starts an Undo Action and saves this for the undo action-function.
		/// </summary>
		internal void InternalStartUndoAction( TextPart iTextPart )
		{
			SendToKernel(iTextPart, (int) EM.UNDO_ACTION, (int) UNDO_ACTION.START, 0);
		}

		/// <summary>
		/// Ends an Undo Action.
		/// </summary>
		internal void InternalEndUndoAction( TextPart iTextPart )
		{
			SendToKernel(iTextPart, (int) EM.UNDO_ACTION, (int) UNDO_ACTION.END, 0);
		}

		/// <summary>
		/// A TextPart value of 0 sends nothing, and the message goes to whatever part is current. A
		/// nonzero high word is sent as the value for TX_SETALTMODE. MainText uses the alternate
		/// mode with -1. Any other part is selected through TX_TEXTPART.
		/// </summary>
		private void TxSwitchToTextPart( TextPart iTextPart )
		{
			if((int) iTextPart != 0)
			{
				if(Win32.HIWORD((int) iTextPart) != 0)
					Win32.SendMessage(Handle, (int) TxMessage.TX_SETALTMODE, 0, Win32.HIWORD((int) iTextPart));
				else
				{
					if(iTextPart == TextPart.MainText)
						Win32.SendMessage(Handle, (int) TxMessage.TX_SETALTMODE, 0, -1);
					else
						Win32.SendMessage(Handle, (int) TxMessage.TX_TEXTPART, 0, (int) iTextPart);
				}
			}
		}

		/// <summary>
		/// Undoes TxSwitchToTextPart by choosing the same message family and sending 0. Both
		/// methods must keep their branch conditions matched, or the control is left in a different
		/// text part.
		/// </summary>
		private void TxSwitchToMainText( TextPart iTextPart )
		{
			if((int) iTextPart != 0)
			{
				if(Win32.HIWORD((int) iTextPart) != 0 || 
					iTextPart == TextPart.MainText)
					Win32.SendMessage(Handle, (int) TxMessage.TX_SETALTMODE, 0, 0);
				else
					Win32.SendMessage(Handle, (int) TxMessage.TX_TEXTPART, 0, 0);
			}
		}

		#region "Send to Kernel"
		/// <summary>
		/// Sends a message with two integer values to the unmanaged kernel.
		/// </summary>
		/// <param name="iTextPart">Identifier of object</param>
		/// <param name="msg">control message</param>
		/// <param name="wParam">first message parameter</param>
		/// <param name="lParam">second message parameter</param>
		/// <returns>Returns value from the unmanaged kernel.</returns>
		internal int SendToKernel(TextPart iTextPart, int msg, int wParam, int lParam)
		{
			// Every TextPart overload wraps the message between a switch to the part and a switch
			// back. The kernel error is checked only after the switch back, so an exception never
			// leaves the control in another part.
			TxSwitchToTextPart(iTextPart);
			int iRet = Win32.SendMessage(m_hWnd, msg, wParam, lParam);
			TxSwitchToMainText(iTextPart);

			ThrowKernelError();
			return iRet;
		}

		internal int SendToKernel(TxMessage msg, int wParam, int lParam)
		{
			// pass command to the windows message handling procedure 
			int iRet = Win32.SendMessage(m_hWnd, (int) msg, wParam, lParam);
			ThrowKernelError();

			return iRet;
		}

		internal int SendToKernel(TxMessage msg, int wParam, ref Win32.RECT rect)
		{
			// pass command to the windows message handling procedure 
			int iRet = Win32.SendMessage(m_hWnd, (int) msg, wParam, ref rect);
			ThrowKernelError();
			return iRet;
		}

		internal int SendToKernel(TextPart iTextPart, TxMessage msg, int wParam, ref Win32.POINT point)
		{
			TxSwitchToTextPart(iTextPart);
			int iRet = Win32.SendMessage(m_hWnd, (int) msg, wParam, ref point);
			TxSwitchToMainText(iTextPart);
			ThrowKernelError();
			return iRet;
		}

		internal int SendToKernel(TextPart iTextPart, int msg, int wParam, string str)
		{
			TxSwitchToTextPart(iTextPart);
		
			// The BSTR is freed right after the synchronous SendMessage returns, so the native
			// side must not keep the pointer.
			IntPtr ptrToString = Marshal.StringToBSTR(str);
			int iRet = Win32.SendMessage(m_hWnd, msg, wParam, ptrToString);

			Marshal.FreeBSTR (ptrToString);

			TxSwitchToMainText(iTextPart);
			ThrowKernelError();
			return iRet;
		}

		internal int SendToKernel(TextPart iTextPart, int msg, int wParam, IntPtr ptr)
		{
			TxSwitchToTextPart(iTextPart);
			int iRet = Win32.SendMessage(m_hWnd, msg, wParam, ptr);
			TxSwitchToMainText(iTextPart);
			ThrowKernelError();
			return iRet;
		}

		internal int SendToKernel(TxMessage msg, int wParam, string str)
		{		
			IntPtr ptrToString = Marshal.StringToBSTR(str);
			int iRet = Win32.SendMessage(m_hWnd, (int) msg, wParam, ptrToString);
			
			Marshal.FreeBSTR (ptrToString);
			ThrowKernelError();
			return iRet;
		}

		internal int SendToKernel(TextPart iTextPart, int msg, int wParam, int[] iArr)
		{
			TxSwitchToTextPart(iTextPart);
			int iRet = Win32.SendMessage(m_hWnd, msg, wParam, iArr);
			TxSwitchToMainText(iTextPart);
			ThrowKernelError();
			return iRet;
		}

		internal int SendToKernel(TxMessage msg, int wParam, int[] iArr)
		{
			int iRet = Win32.SendMessage(m_hWnd, (int) msg, wParam, iArr);

			ThrowKernelError();
			return iRet;
		}

		internal int SendToKernel(TextPart iTextPart, int msg, int wParam, short[] sArr)
		{
			TxSwitchToTextPart(iTextPart);
			int iRet = Win32.SendMessage(m_hWnd, msg, wParam, sArr);
			TxSwitchToMainText(iTextPart);
			ThrowKernelError();
			return iRet;
		}

		internal int SendToKernel(TextPart iTextPart, int msg, int wParam, TabType[] iArr)
		{
			TxSwitchToTextPart(iTextPart);

			int iRet = Win32.SendMessage(m_hWnd, msg, wParam, iArr);
			TxSwitchToMainText(iTextPart);
			ThrowKernelError();
			return iRet;
		}

		internal int SendToKernel(TextPart iTextPart, int msg, int wParam, ref TXDATAIO dataIO)
		{
			TxSwitchToTextPart(iTextPart);

			int iRet = Win32.SendMessage(m_hWnd, msg, wParam, ref dataIO);

			TxSwitchToMainText(iTextPart);
			ThrowKernelError();
			return iRet;
		}

		internal int SendToKernel(TextPart iTextPart, int msg, int wParam, ref TXLISTPARA lipa)
		{
			TxSwitchToTextPart(iTextPart);

			int iRet = Win32.SendMessage(m_hWnd, msg, wParam, ref lipa);

			TxSwitchToMainText(iTextPart);
			ThrowKernelError();
			return iRet;
		}

		internal int SendToKernel(TxMessage msg, int wParam, ref PRINTPAGE pp)
		{		
			int iRet = Win32.SendMessage(m_hWnd, (int) msg, wParam, ref pp);
			ThrowKernelError();
			return iRet;
		}

		internal int SendToKernel(TextPart iTextPart, TxMessage msg, int wParam, ref TXFINDTEXT txfindtext)
		{
			TxSwitchToTextPart(iTextPart);

			int iRet = Win32.SendMessage(m_hWnd, (int) msg, wParam, ref txfindtext);
			TxSwitchToMainText(iTextPart);
			ThrowKernelError();
			return iRet;
		}

		internal int SendToKernel(TextPart iTextPart, TxMessage msg, int wParam, ref TXFIELDSETTYPE txfst)
		{
			TxSwitchToTextPart(iTextPart);

			int iRet = Win32.SendMessage(m_hWnd, (int) msg, wParam, ref txfst);
			TxSwitchToMainText(iTextPart);
			ThrowKernelError();
			return iRet;
		}

		internal int SendToKernel(TextPart iTextPart, TxMessage msg, int wParam, ref TXFIELDSETDATA txfsd)
		{
			TxSwitchToTextPart(iTextPart);

			int iRet = Win32.SendMessage(m_hWnd, (int) msg, wParam, ref txfsd);
			TxSwitchToMainText(iTextPart);
			ThrowKernelError();
			return iRet;
		}

		internal int SendToKernel(TextPart iTextPart, TxMessage msg, int wParam, ref TXOBJECT txobj)
		{
			TxSwitchToTextPart(iTextPart);

			int iRet = Win32.SendMessage(m_hWnd, (int) msg, wParam, ref txobj);
			TxSwitchToMainText(iTextPart);
			ThrowKernelError();
			return iRet;
		}

		internal IntPtr SendToKernel(TextPart iTextPart, TxMessage msg, uint wParam, int lParam)
		{
			TxSwitchToTextPart(iTextPart);
			IntPtr iRet = Win32.SendMessage(m_hWnd, (int) msg, wParam, lParam);
			TxSwitchToMainText(iTextPart);

			ThrowKernelError();
			return iRet;
		}

		internal IntPtr SendToKernel(TxMessage msg, uint wParam, int lParam)
		{
			IntPtr iRet = Win32.SendMessage(m_hWnd, (int) msg, wParam, lParam);
			ThrowKernelError();
			return iRet;
		}

		internal IntPtr SendToKernel(TxMessage msg, int wParam, ref TXXMLELEMENT xmlElement)
		{
			IntPtr iRet = Win32.SendMessage(m_hWnd, (int) msg, wParam, ref xmlElement);
			ThrowKernelError();
			return iRet;
		}

		internal int SendToKernel(TxMessage msg, string str, ref TXXMLELEMENT xmlElement)
		{
			IntPtr ptrToString = Marshal.StringToBSTR(str);
			// The string goes in wParam here, as a BSTR, and the structure goes in lParam.
			int iRet = Win32.SendMessage(m_hWnd, (int) msg, ptrToString, ref xmlElement);
			
			Marshal.FreeBSTR (ptrToString);
			ThrowKernelError();
			return iRet;
		}

		internal int SendToKernel(TextPart iTextPart, TxMessage msg, int wParam, ref SETATTROFCELL sac)
		{
			TxSwitchToTextPart(iTextPart);
			int iRet = Win32.SendMessage(m_hWnd, (int) msg, wParam, ref sac);
			TxSwitchToMainText(iTextPart);

			ThrowKernelError();
			return iRet;
		}

		internal int SendToKernel(TextPart iTextPart, TxMessage msg, int wParam, ref SETTEXTOFCELL stc)
		{
			TxSwitchToTextPart(iTextPart);
			int iRet = Win32.SendMessage(m_hWnd, (int) msg, wParam, ref stc);
			TxSwitchToMainText(iTextPart);

			ThrowKernelError();
			return iRet;
		}


		internal int SendToKernel(TxMessage msg, string str, ref TXSTYLEATTR txsa)
		{
			IntPtr ptrToString = Marshal.StringToBSTR(str);
			int iRet = Win32.SendMessage(m_hWnd, (int) msg, ptrToString, ref txsa);
			
			Marshal.FreeBSTR (ptrToString);
			ThrowKernelError();
			return iRet;
		}

		/// <summary>
		/// Gets the character bounding rectangle, in control coordinates, for the
		/// current internal caret position.
		/// </summary>
		/// <param name="iTextPart">Identifier of object.</param>
		/// <param name="msg">The control message.</param>
		/// <param name="wParam">The function operation.</param>
		/// <param name="lcrect">Pointer to a LINECHARRECT structure.
		/// The rectangle is put into this structure.</param>
		/// <returns>Returns an integer value of the unmanaged kernel.</returns>
		internal int SendToKernel(TextPart iTextPart, TxMessage msg, int wParam, ref LINECHARRECT lcrect)
		{
			TxSwitchToTextPart(iTextPart);
			int iRet = Win32.SendMessage(m_hWnd, (int) msg, wParam, ref lcrect);
			TxSwitchToMainText(iTextPart);

			ThrowKernelError();
			return iRet;
		}

		internal int SendToKernel(TxMessage msg, int wParam, 
			HandleNotificationsCallback nh)
		{
			int iRet = Win32.SendMessage(m_hWnd, (int) msg, wParam, nh);		
			
			ThrowKernelError();
			return iRet;
		}
		#endregion

		internal String GetErrorString(String strError)
		{
			return m_rm.GetString(strError);
		}

		/// <summary>
		/// Does nothing unless the native side set ErrorNotified. The flag is cleared before
		/// anything else, so the SendToKernel calls below do not run this check again in a loop.
		/// </summary>
		private void ThrowKernelError()
		{
			if(m_bErrorNotified)
			{				
				m_bErrorNotified = false;
				int errorCode = TXGetErrorCode();
				if(errorCode != 0)
				{					
					// The code is split into fields. The low 16 bits are the ID. Bits 16 to 23 are
					// the module, and bits 24 to 31 are the group. For example, 0x0302000A gives
					// group 3, module 2 and ID 0x000A.
					ushort uID = (ushort) errorCode;
					ushort uModuleID = (ushort)((errorCode >> 16) & 0xFFFF);
					TxErrorModule m = (TxErrorModule) ((byte) uModuleID);
					TxErrorGroup g = (TxErrorGroup) ((byte) ((uModuleID >> 8) & 0xFF));
					// Any combination not mapped below keeps ERR_UNKNOWN. Some cases assign
					// ERR_NOERROR, but an exception is still thrown for them.
					TxError iTxError = TxError.ERR_UNKNOWN;
					
					switch(g)
					{
						case TxErrorGroup.TX_E_OUTOFMEMORY:
						case TxErrorGroup.TX_E_NOMEMORYACCESS:
							iTxError = TxError.ERR_OUTOFMEMORY; break;

						case TxErrorGroup.TX_E_UNEXPECTED:
							iTxError = TxError.ERR_INTERNAL; break;

						case TxErrorGroup.TX_E_FILEIO:
							iTxError = TxError.ERR_FILEIO; break;
	
						case TxErrorGroup.TX_E_64K:
							iTxError = TxError.ERR_64K; break;

						case TxErrorGroup.TX_E_CLIPBOARD:
							iTxError = TxError.ERR_CLIPBOARD; break;

						case TxErrorGroup.TX_E_NOTIMPL:
							iTxError = TxError.ERR_INVALIDPROPVAL; break;

						case TxErrorGroup.TX_E_INVALIDFORMAT:
							iTxError = TxError.ERR_INVALIDFORMAT; break;

						case TxErrorGroup.TX_E_NOTLICENSED:
							iTxError = TxError.ERR_NOTLICENSED; break;

						case TxErrorGroup.TX_E_UNGROUPED:
						case TxErrorGroup.TX_E_DLLNOTLOADED:
						case TxErrorGroup.TX_E_DLLINCOMPATIBLE:
						case TxErrorGroup.TX_E_DLLOBSOLETE:
						case TxErrorGroup.TX_E_INVALIDARG:
							// For these groups the group alone is not enough, so the module and
							// then the ID decide the error.
							switch(m)
							{
								case TxErrorModule.MID_TX:
									switch(g)
									{
										case TxErrorGroup.TX_E_DLLNOTLOADED:
											switch(uID)
											{
												case (ushort) TxErrorID.ICMOD_NOTAVAIL: 	iTxError = TxError.ERR_IC_NOTAVAILABLE; break;
												case (ushort) TxErrorID.TXFLT_NOTAVAIL: 	iTxError = TxError.ERR_TXFLT_NOTAVAILABLE; break;
												case (ushort) TxErrorID.TXOBJ_NOTAVAIL: 	iTxError = TxError.ERR_TXOBJVERSION; break;
											}
											break;

										case TxErrorGroup.TX_E_DLLINCOMPATIBLE:
											switch(uID)
											{
												case (ushort) TxErrorID.ICMOD_VERSION:		iTxError = TxError.ERR_IC_INCOMPATIBLE; break;
												case (ushort) TxErrorID.TXFLT_VERSION:
												case (ushort) TxErrorID.TXOBJ_SIZE:			iTxError = TxError.ERR_TXFLT_INCOMPATIBLE; break;
												case (ushort) TxErrorID.TXOBJ_INTERNAL:
												case (ushort) TxErrorID.TXOB_NOTSUPPORTED:
												case (ushort) TxErrorID.TXOBJ_WRONGCONTROL:	iTxError = TxError.ERR_TXOBJVERSION; break;
											}
											break;

										case TxErrorGroup.TX_E_DLLOBSOLETE:
											switch(uID)
											{
												case (ushort) TxErrorID.TXOBJ_OBSOLETE:		iTxError = TxError.ERR_NOERROR; break;
												case (ushort) TxErrorID.TXFLT_OBSOLETE: 	iTxError = TxError.ERR_NOERROR; break;
											}
											break;

										case TxErrorGroup.TX_E_INVALIDARG:
											switch(uID)
											{
												case (ushort) TxErrorID.TXOBJ_LOADSIZE:
												case (ushort) TxErrorID.TXOBJ_SAVEONSIZE:
												case (ushort) TxErrorID.TXOBJ_ADDSIZE:		iTxError = TxError.ERR_OBJECTTOOLARGE; break;

												case (ushort) TxErrorID.TXOBJ_NOTALLOWED:	iTxError = TxError.ERR_OBJECTMODE; break;
												case (ushort) TxErrorID.TXOBJ_INVALID:		iTxError = TxError.ERR_OBJECTINVALID; break;

												case (ushort) TxErrorID.LINETOOBIG:		iTxError = TxError.ERR_TEXTAREATOOSMALL; break;
												// Unlisted IDs with invalid arguments are reported
												// as an invalid property value.
												default:								iTxError = TxError.ERR_INVALIDPROPVAL; break;
											}
											break;

										case TxErrorGroup.TX_E_UNGROUPED:
											switch(uID)
											{
												case (ushort) TxErrorID.TEXTTOOLARGE:	iTxError = TxError.ERR_OBJECTSAVE; break;
												case (ushort) TxErrorID.PRINTERROR:		iTxError = TxError.ERR_DEVICE; break;
												case (ushort) TxErrorID.TXT_FORMAT:		iTxError = TxError.ERR_TXT_FORMAT; break;
												case (ushort) TxErrorID.TXT_TOKEN:		iTxError = TxError.ERR_TXT_TOKEN; break;
												case (ushort) TxErrorID.TXT_READ:		iTxError = TxError.ERR_TXT_READ; break;
												case (ushort) TxErrorID.TXT_WRITE:		iTxError = TxError.ERR_TXT_WRITE; break;
												case (ushort) TxErrorID.TXT_OPEN:		iTxError = TxError.ERR_TXT_OPEN; break;
												case (ushort) TxErrorID.TXT_SIZE:		iTxError = TxError.ERR_TXT_SIZE; break;
												case (ushort) TxErrorID.TXT_UNSUPPORTED:iTxError = TxError.ERR_TXT_UNSUPPORTED; break;
												case (ushort) TxErrorID.TXT_OUTDATED:	iTxError = TxError.ERR_TXT_OUTDATED; break;
												case (ushort) TxErrorID.NODEVICE:		iTxError = TxError.ERR_ZOOM; break;
												// Unlisted ungrouped IDs are reported as an internal
												// error.
												default:								iTxError = TxError.ERR_INTERNAL; break;
											}
											break;

									}
									break;

								case TxErrorModule.MID_IC:
									switch(g)
									{
										case TxErrorGroup.TX_E_UNGROUPED:			
										case TxErrorGroup.TX_E_DLLOBSOLETE:			break;

										case TxErrorGroup.TX_E_DLLNOTLOADED: 	 	iTxError = TxError.ERR_ICFLT_NOTAVAILABLE; break;
										case TxErrorGroup.TX_E_DLLINCOMPATIBLE:		iTxError = TxError.ERR_IMG_INTERFACE; break;
										case TxErrorGroup.TX_E_INVALIDARG:			iTxError = TxError.ERR_INVALIDPROPVAL; break;
									}
									break;

								case TxErrorModule.MID_ICFLT:
									// Image filter errors are keyed only by ID, whatever their
									// group. The IDs listed together at the top keep the preceding
									// value.
									switch(uID)
									{	
										case (ushort) TxImageError.INVALID:			
										case (ushort) TxImageError.NOTSUPPORTED:   
										case (ushort) TxImageError.WRONGITEM:    
										case (ushort) TxImageError.PGDONOTEXIST:	
										case (ushort) TxImageError.OUTOFMEMORY:		
										case (ushort) TxImageError.READFILE:			break;

										case (ushort) TxImageError.BADFILE:   	      	iTxError = TxError.ERR_IMG_BADFILE; break;
										case (ushort) TxImageError.TOLARGE:
										case (ushort) TxImageError.IMAGESIZE:      		iTxError = TxError.ERR_IMG_SIZE; break;
										case (ushort) TxImageError.NOALPHACHANNEL:		
										case (ushort) TxImageError.NOMASK:           
										case (ushort) TxImageError.INTERNALERROR:  		iTxError = TxError.ERR_IMG_UNKNOWN; break;
										case (ushort) TxImageError.NOGRAPHIC:
										case (ushort) TxImageError.BITMAPFORMAT:
										case (ushort) TxImageError.UNKNOWNFORMAT: 		iTxError = TxError.ERR_IMG_UNSUPPORTED; break;
										case (ushort) TxImageError.ABORT:              	iTxError = TxError.ERR_IMG_ABORT; break;
									}
									break;

								case TxErrorModule.MID_TXOBJ:
									switch(g)
									{
										case TxErrorGroup.TX_E_UNGROUPED:
										case TxErrorGroup.TX_E_DLLNOTLOADED:	
										case TxErrorGroup.TX_E_DLLINCOMPATIBLE:	
										case TxErrorGroup.TX_E_DLLOBSOLETE:		break;

										case TxErrorGroup.TX_E_INVALIDARG:		iTxError = TxError.ERR_INVALIDPROPVAL;	break;
									}
									break;
							}
							break;
					}
	
					// These three messages are sent while the flag is already cleared. If one of
					// them raises a new native error, it is reported on a later call.
					SendToKernel(TxMessage.TX_SETMODE, (int) TX_SETMODE.ALLOW_ERROR_MESSAGEBOX, 0);
					SendToKernel(TxMessage.TX_SPELLMSG, 0, 0);
					SendToKernel(TxMessage.TX_SUPPRESSNOTIFICATIONS, 2, 0);

					// The localized text is looked up by the TxError name. The module and ID are
					// then added in hex, for example "(2-000A)".
					String strError = this.GetErrorString(((TxError)(iTxError)).ToString())+ 
						String.Format("\n({0:X}-{1:X4})", m, uID);
					throw new Exception(strError);
				}
			}
		}

		internal delegate bool HandleNotificationsCallback(IntPtr lParam);
	}
}
