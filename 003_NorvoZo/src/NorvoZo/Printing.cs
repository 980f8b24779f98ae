/*
 * Prints or previews the content of an ObteZoCore control through System.Drawing.Printing, turning
 * each page the PrintDocument asks for into a kernel message that draws that page on the printer
 * device context. ConnectTo caches the page count. Print then attaches four event handlers to the
 * document, sets the page range and copy state, prints, and detaches the handlers again. Copies
 * are produced by these handlers rather than by the printer: the document's copy count is forced
 * to 1 and OnPrintPage walks pages and copies in collated or uncollated order. The begin and end
 * events bracket the job with start and end kernel messages that share one PRINTINFO.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace NorvoZo
{
	internal class  Printing {

		/// <summary>
		/// Control whose kernel receives every print message; set by ConnectTo.
		/// </summary>
		private ObteZoCore m_tx;
		private int				m_iPages;
		/// <summary>
		/// Page and copy cursors advanced by OnPrintPage and reset to 1 when a job finishes.
		/// </summary>
		private int				m_iCurrentPage = 1;
		private int				m_iFirstPage = 1;
		private int				m_iLastPage;
		/// <summary>
		/// Copies requested in the printer settings, replayed by OnPrintPage while the document
		/// itself prints a single copy.
		/// </summary>
		private short			m_iCopies = 1;
		private int				m_iCurrentCopy = 1;
		private bool			m_bCollate;
		/// <summary>
		/// Shared by the start and end messages of a job and passed by reference to both.
		/// </summary>
		private PRINTINFO m_pi = new PRINTINFO();
		/// <summary>
		/// True only when the start message returned nonzero, so the end message is sent only for a
		/// job that started.
		/// </summary>
		private bool			m_bBeginPrint;


		//***********************************************************************************
		//* Constructors
		//***********************************************************************************
		internal Printing(ObteZoCore tx)

		{
			// The control needs a created window handle before the kernel can be asked for the
			// page count.
			if (tx == null || !tx.IsHandleCreated) throw new Exception();

			this.ConnectTo(tx);
		}

		internal Printing()

		{
		}

		internal void ConnectTo(ObteZoCore tx)

		{
			this.m_tx = tx;

			// Simple-control mode counts as one page. Otherwise the kernel is asked for a page
			// count based on the printable height (page height minus the top and bottom margins),
			// converted with In2Tw.
			if(tx.ViewMode == ViewMode.SimpleControl) 
				this.m_iPages = 1;
			else
				this.m_iPages = tx.SendToKernel(TxMessage.TX_GETPAGECOUNT, 0, Tx.In2Tw(tx.PageSize.Height - tx.PageMargins.Top - tx.PageMargins.Bottom));

			// By default the whole document is printed.
			this.m_iLastPage = this.m_iPages;
		}


		//***********************************************************************************
		//* Shows a print dialog box and prints the content of the obtezo.
		//* All the appropriate print events are generated.
		//***********************************************************************************
		internal void Print(string strDocName)

		{
			if (this.m_tx == null || !this.m_tx.IsHandleCreated) throw new Exception();

		
			PrintDocument  prndoc = new PrintDocument();

			// Setting docname for the printmanager
			prndoc.DocumentName = strDocName;

			// StandardPrintController prints without the status dialog that the default controller
			// shows.
			prndoc.PrintController = new StandardPrintController();

			// Show print dialog
			PrintDialog prndialog = new PrintDialog();
			prndialog.Document = prndoc;
			prndialog.AllowSomePages = true;
			prndialog.PrinterSettings.MinimumPage = 1;
			// The dialog's page range is limited to the page count cached at connect time.
			prndialog.PrinterSettings.MaximumPage = this.m_iPages;
			prndialog.PrinterSettings.FromPage = 1;
			prndialog.PrinterSettings.ToPage = this.m_iPages;

			// A 64-bit process, where IntPtr is 8 bytes, uses the newer-style dialog.
			if ( System.IntPtr.Size == 8) 
				prndialog.UseEXDialog = true;


			// Printing happens only on OK. The dialog writes the chosen range and copies into
			// prndoc.PrinterSettings, which the next Print reads.
			if(prndialog.ShowDialog() == DialogResult.OK) 
				this.Print(prndoc);
		}

		/// <summary>
		/// Handlers are attached for the duration of this call only and removed afterwards, so a
		/// caller-supplied document is left without them.
		/// </summary>
		internal void Print(System.Drawing.Printing.PrintDocument  prndoc)

		{

			if (this.m_tx == null || !this.m_tx.IsHandleCreated) throw new Exception();

			// Add events
			prndoc.PrintPage += this.OnPrintPage;
			prndoc.QueryPageSettings += this.OnQueryPageSettings;
			prndoc.BeginPrint += this.OnBeginPrint;
			prndoc.EndPrint += this.OnEndPrint;

			// setting print parameters
			switch(prndoc.PrinterSettings.PrintRange) 
			{
				// AllPages resets to the full document and SomePages takes FromPage and ToPage;
				// any other range, such as Selection, keeps the previous values.
				case(PrintRange.AllPages):
					this.m_iFirstPage = 1;
					this.m_iLastPage = this.m_iPages;
					this.m_iCurrentPage = 1;
					break;
				case(PrintRange.SomePages):
					this.m_iFirstPage = prndoc.PrinterSettings.FromPage;
					this.m_iLastPage = prndoc.PrinterSettings.ToPage;
					this.m_iCurrentPage = prndoc.PrinterSettings.FromPage;
					break;
			}
			
			this.m_iCopies = prndoc.PrinterSettings.Copies;
			this.m_bCollate = prndoc.PrinterSettings.Collate;

			// The printer is sent one copy, and OnPrintPage emits every copy itself so that
			// collation follows m_bCollate. The original count is written back after printing.
			prndoc.PrinterSettings.Copies = 1;

			// Print raises the BeginPrint, QueryPageSettings, PrintPage and EndPrint events before
			// it returns, which is why the handlers can be removed right afterwards.
			prndoc.Print();

			prndoc.PrinterSettings.Copies = this.m_iCopies;

			prndoc.PrintPage -= this.OnPrintPage;
			prndoc.QueryPageSettings -= this.OnQueryPageSettings;
			prndoc.BeginPrint -= this.OnBeginPrint;
			prndoc.EndPrint -= this.OnEndPrint;
		}

		internal void PrintPreview(string strDocName)

		{
			if (this.m_tx == null || !this.m_tx.IsHandleCreated) throw new Exception();


			PrintDocument  prndoc = new PrintDocument();
			prndoc.DocumentName = strDocName;

			this.PrintPreview(prndoc);
		}

		//***********************************************************************************
		//* Shows the content of the obtezo in a print preview dialog box
		//* for the given PrintDocument.
		//* All the appropriate print events are generated.
		//***********************************************************************************

		internal void PrintPreview(System.Drawing.Printing.PrintDocument  prndoc)
		{
			// Add events
			prndoc.PrintPage += this.OnPrintPage;
			// The preview dialog drives the same handlers, so the page loop runs whenever the
			// preview renders. The range and copy fields keep the values from the last Print call,
			// or their defaults.
			prndoc.QueryPageSettings += this.OnQueryPageSettings;
			prndoc.BeginPrint += this.OnBeginPrint;
			prndoc.EndPrint += this.OnEndPrint;

			PrintPreviewDialog prevprint = new PrintPreviewDialog();
			prevprint.AutoScale = false;

			prevprint.Document = prndoc;
			prevprint.PrintPreviewControl.AutoZoom = false;
			// Fixed 100% zoom instead of fitting the page into the window.
			prevprint.PrintPreviewControl.Zoom = 1.0;

			// Modal, so the handlers are removed only after the dialog closes.
			prevprint.ShowDialog();

			prndoc.PrintPage -= this.OnPrintPage;
			prndoc.QueryPageSettings -= this.OnQueryPageSettings;
			prndoc.BeginPrint -= this.OnBeginPrint;
			prndoc.EndPrint -= this.OnEndPrint;
		}

		//***********************************************************************************
		//* Print event handlers. OnPrintPage invokes Print(int iPage, PrintPageEventArgs ppe)
		//* for every page.
		//***********************************************************************************

		//Print Event
		private void OnPrintPage(Object obj, PrintPageEventArgs ppe)

		{
			// Prints the current page first and then advances the cursors.
			this.Print(this.m_iCurrentPage, ppe);

			//Set some variables to next page and check if another page should be printed
			
			if (this.m_bCollate)
			{
				// Collated: pages run from first to last, then wrap to the first page for the next
				// copy. Example with pages 2–3 and 2 copies: 2, 3, 2, 3. After the second 3 the
				// copy counter is 3, which exceeds 2, so printing stops.
				if (this.m_iCurrentPage == this.m_iLastPage)
					this.m_iCurrentCopy ++;
				
				this.m_iCurrentPage = (this.m_iCurrentPage < this.m_iLastPage) ?
					this.m_iCurrentPage + 1 : this.m_iFirstPage;

				ppe.HasMorePages = (this.m_iCurrentCopy <= this.m_iCopies);
			}
			else
			{
				// Uncollated: each page repeats m_iCopies times before moving on. Example with
				// pages 2–3 and 2 copies: 2, 2, 3, 3. After the second 3 the page becomes 4, past
				// the last page, so printing stops.
				if (this.m_iCurrentCopy == this.m_iCopies)
					this.m_iCurrentPage	++;

				this.m_iCurrentCopy = (this.m_iCurrentCopy < this.m_iCopies) ?
					this.m_iCurrentCopy + 1 : 1;

				ppe.HasMorePages = (this.m_iCurrentPage <= this.m_iLastPage);
			}

			// Resets to page 1 and copy 1 for the next job; Print reassigns the start page for
			// each range it handles.
			if (!ppe.HasMorePages) {
				this.m_iCurrentPage = 1;
				this.m_iCurrentCopy = 1;
			}
		}


		private void OnQueryPageSettings(Object obj, QueryPageSettingsEventArgs qpe)

		{

			// Asks the kernel for the parameters of the page about to print. QueryPageSettings
			// fires before each PrintPage, so m_iCurrentPage already holds that page number.
			int iPageParams = this.m_tx.SendToKernel(TxMessage.TX_GETPAGEPARAMS, this.m_iCurrentPage);
			// Landscape is set from a single bit of the returned value.
			qpe.PageSettings.Landscape = (iPageParams &
				0x40000000) != 0;
		}

		//BeginPrint Event  
		private void OnBeginPrint(Object obj, PrintEventArgs pe)

		{
		
			// Reinitialized for each job before it is passed by reference to the start message.
			this.m_pi.Init();
			this.m_bBeginPrint = false;

			// A nonzero return marks the job as started, and OnEndPrint checks this flag.
			if(this.m_tx.SendToKernel(TxMessage.TX_PRINTSTART, 0, ref m_pi) != 0)

				this.m_bBeginPrint = true;
		}

		//EndPrint Event  
		private void OnEndPrint(Object obj, PrintEventArgs pe)

		{
			if(this.m_bBeginPrint)

				this.m_tx.SendToKernel(TxMessage.TX_PRINTEND, 0, ref m_pi);
		}

		//***********************************************************************************
		//* The Print(int iPage, PrintPageEventArgs ppe) method prints the given page
		//* on the Graphics object of the PrintPageEventArgs.
		//***********************************************************************************
		internal void Print(int iPage, System.Drawing.Printing.PrintPageEventArgs ppe)

		{
			// Both branches take the printer HDC from the Graphics, pass it to the kernel and
			// release it in finally, because the Graphics cannot be used while the HDC is held.
			if (this.m_tx == null || !this.m_tx.IsHandleCreated) throw new Exception();

	
			if (this.m_tx.ViewMode == ViewMode.SimpleControl) {
				System.Drawing.Graphics g = ppe.Graphics;
				IntPtr hDC = g.GetHdc();

				try
				{
					// Simple-control mode prints the whole content with one message and ignores
					// iPage.
					this.m_tx.SendToKernel(TxMessage.TX_PRINT, (int)hDC);

				}
				catch( Exception e)
				{
					throw( e );
				}
				finally
				{
					g.ReleaseHdc( hDC );
				}
			}
			else {
				PRINTPAGE pp = new PRINTPAGE();

				pp.Init();
				// The page number is narrowed to 16 bits for the PRINTPAGE structure.
				pp.wPageNo = (ushort)iPage;

				// Option value 2 is sent when the page settings ask for color, and 0 otherwise.
				if (ppe.PageSettings.Color)
					pp.wOptions = 2;
				else
					pp.wOptions = 0;

				System.Drawing.Graphics g = ppe.Graphics;
				IntPtr hDC = g.GetHdc();

				try
				{
					// The HDC is passed as an int, with the page structure passed by reference.
					this.m_tx.SendToKernel(TxMessage.TX_PRINTPAGE, (int)hDC, ref pp);

				}
				catch( Exception e)
				{
					throw( e );
				}
				finally
				{
					g.ReleaseHdc( hDC );
				}
			}
		}
	}
}
