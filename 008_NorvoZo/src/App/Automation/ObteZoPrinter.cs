/*
 * Wraps an ObteZoCore control to send print requests. Either the checking constructor or Attach
 * alone binds the control. Each print method then fills a TX_OBTEZO_TX_PRINT_OPTIONS struct,
 * starting from its defaults, and hands it to the control through AddString with the
 * PRINTSETSTRUCT function code. Both print methods throw InvalidOperationException while no
 * initialized control is attached, so the parameterless constructor needs a later Attach call
 * before printing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Printing;
using NorvoZo;

namespace App.Automation
{
    internal class ObteZoPrinter
    {
        /// <summary>
        /// Control that every print request goes to; null until Attach runs.
        /// </summary>
        ObteZoCore m_control;
        /// <summary>
        /// Set in Attach: 1 in print-layout view, otherwise the control's SHOWPAGEBREAKS attribute
        /// value.
        /// </summary>
        int m_pageFrom;

        /// <summary>
        /// Leaves the control unset, so both print methods throw until Attach is called.
        /// </summary>
        internal ObteZoPrinter()
        {
        }

        internal ObteZoPrinter(ObteZoCore control)
        {
            // Rejects a null or uninitialized control up front; Attach itself stores whatever it
            // is given.
            if(control == null || !control.IsInitialized())
            {
                throw new InvalidOperationException();
            }

            Attach(control);
        }

        /// <summary>
        /// Captures m_pageFrom from the view mode current at this call; a later view change leaves
        /// it as it was until Attach runs again.
        /// </summary>
        internal void Attach(ObteZoCore control)
        {
            m_control = control;
            m_pageFrom = (control.GetViewMode() == NorvoZo.ViewMode.PrintLayout) ? 1 : control.IntAttributeValue(SelectionAction.TX_OBTEZO_ATTR_SHOWPAGEBREAKS, 0, 0); 
        }


        internal void PrintDocument(string printer, bool landscape)
        {
            if(m_control == null || !m_control.IsInitialized())
            {
                throw new InvalidOperationException();
            }

            // InitializeDefaults runs first so every field not set below keeps its default value.
            TX_OBTEZO_TX_PRINT_OPTIONS tx_TX_OBTEZO_TX_PRINT_OPTIONS = default(TX_OBTEZO_TX_PRINT_OPTIONS);

            tx_TX_OBTEZO_TX_PRINT_OPTIONS.InitializeDefaults();
            tx_TX_OBTEZO_TX_PRINT_OPTIONS.printer = printer;
            tx_TX_OBTEZO_TX_PRINT_OPTIONS.printerFortxDocuments = landscape;
            m_control.AddString(SelectionAction.TX_OBTEZO_FUNCTION_PRINTSETSTRUCT, 0, ref tx_TX_OBTEZO_TX_PRINT_OPTIONS);
        }

        internal void PrintDocumentRange(string printer, string printQueue, PageRange pageRange, int copies, Collation collate)
        {
            if(m_control == null || !m_control.IsInitialized())
            {
                throw new InvalidOperationException();
            }

            TX_OBTEZO_TX_PRINT_OPTIONS tx_TX_OBTEZO_TX_PRINT_OPTIONS = default(TX_OBTEZO_TX_PRINT_OPTIONS);

            tx_TX_OBTEZO_TX_PRINT_OPTIONS.InitializeDefaults();
            tx_TX_OBTEZO_TX_PRINT_OPTIONS.printer = printer;
            tx_TX_OBTEZO_TX_PRINT_OPTIONS.printQueue = printQueue;
            tx_TX_OBTEZO_TX_PRINT_OPTIONS.printerFortxDocuments = false;
            // The copy count goes into the start field; negative ints cast to uint wrap to large
            // values.
            tx_TX_OBTEZO_TX_PRINT_OPTIONS.start = (uint)copies;
            tx_TX_OBTEZO_TX_PRINT_OPTIONS.printPages_rangeFrom = (uint)pageRange.PageFrom;
            tx_TX_OBTEZO_TX_PRINT_OPTIONS.printPages_rangeTo = (uint)pageRange.PageTo;
            // Only Collation.Collated sets collate; Uncollated and Unknown both clear it, and the
            // print dialog stays off.
            tx_TX_OBTEZO_TX_PRINT_OPTIONS.collate = collate == Collation.Collated ? true : false;
            tx_TX_OBTEZO_TX_PRINT_OPTIONS.printDisplayDialog = false;
            
            m_control.AddString(SelectionAction.TX_OBTEZO_FUNCTION_PRINTSETSTRUCT, 0, ref tx_TX_OBTEZO_TX_PRINT_OPTIONS);
        }
    }
}
