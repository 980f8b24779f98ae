using System;
using System.Linq;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using NorvoZo;
using NorvoZo.DataVisualization;
using NorvoZo.ServerVisualisation;
using NorvoZo.Web.Server.Process;

using System.Runtime.Serialization.Json;
using System.Web;
using NorvoZo.Web.Server.Process.Adapters;

namespace App.Overlays
{
	internal partial class EditorBridge : CommandSender, IDisposable, INotifyPropertyChanged
	{
		/// <summary>
		/// The supported events to forward to the client
		/// </summary>
		/// <param name="eventName">holds the event name</param>
		private void SubscribeToEvent(string eventName)
		{
			
			// The view is read once here, so every handler below is attached to this one instance
			// of it.
			var tx = viewport.TextView;

			// This runs before the attach below. A C# event calls a handler once for each time it
			// was added, so detaching first keeps a repeated subscription for the same name from
			// sending the event twice, provided DetachEvent removes the handler this switch adds.
			DetachEvent(eventName);
			
			// The names are compared case-sensitively and exactly. A name with no matching case
			// falls through and subscribes to nothing, with no error or log.
			switch (eventName)
			{
				// Each case string is the name the client subscribes with, and it matches the name
				// its handler sends back. Renaming one side alone leaves the client listening for
				// an event that never arrives.
				case "barcodeCreated":
					tx.BarcodeCreated += OnBarcodeCreated;
					break;
				case "barcodeDeleted":
					tx.BarcodeDeleted += OnBarcodeDeleted;
					break;
				case "barcodeDeselected": 
					tx.BarcodeDeselected += OnBarcodeDeselected;
					break;
				case "barcodeSelected":
					tx.BarcodeSelected += OnBarcodeSelected;
					break;

				case "changed":
					tx.Changed += OnChanged;
					break;

				case "cannotTrackChange":
					tx.CannotTrackChange += OnCannotTrackChange;
					break;

				case "charFormatChanged":
					tx.CharFormatChanged += OnCharFormatChanged;
					break;

				case "chartCreated":
					tx.ChartCreated += OnChartCreated;
					break;

				case "chartDeleted":
					tx.ChartDeleted += OnChartDeleted;
					break;

				case "chartDeselected":
					tx.ChartDeselected += OnChartDeselected;
					break;

				case "chartSelected":
					tx.ChartSelected += OnChartSelected;
					break;

				case "commentChanged": 
					tx.CommentChanged += OnCommentChanged;
					break;

				case "commentCreated":
					tx.CommentCreated += OnCommentCreated;
					break;

				case "commentDeleted":
					tx.CommentDeleted += OnCommentDeleted;
					break;

				case "commentedTextEntered": 
					tx.CommentedTextEntered += OnCommentedTextEntered;
					break;

				case "commentedTextLeft":
					tx.CommentedTextLeft += OnCommentedTextLeft;
					break;

				case "commentStateChanged": 
					tx.CommentStateChanged += OnCommentStateChanged;
					break;

				// The handler for this name is OnContentsReset2. Keep this pairing if the handlers
				// are renamed.
				case "contentsReset": 
					tx.ContentsReset += OnContentsReset2;
					break;

				case "documentLinkClicked":	
					tx.DocumentLinkClicked += OnDocumentLinkClicked;
					break;

				case "documentSizeChanged":	
					tx.DocumentSizeChanged += OnDocumentSizeChanged;
					break;

				case "drawingActivated":
					tx.DrawingActivated += OnDrawingActivated;
					break;

				case "drawingCreated":	
					tx.DrawingCreated += OnDrawingCreated;
					break;

				case "drawingDeactivated":
					tx.DrawingDeactivated += OnDrawingDeactivated;
					break;

				case "drawingDeleted": 	
					tx.DrawingDeleted += OnDrawingDeleted;
					break;

				case "drawingDeselected":
					tx.DrawingDeselected += OnDrawingDeselected;
					break;

				case "drawingSelected":	
					tx.DrawingSelected += OnDrawingSelected;
					break;

				case "editableRegionCreated": 
					tx.EditableRegionCreated += OnEditableRegionCreated;
					break;

				case "editableRegionDeleted":	
					tx.EditableRegionDeleted += OnEditableRegionDeleted;
					break;

				case "editableRegionEntered":	
					tx.EditableRegionEntered += OnEditableRegionEntered;
					break;

				case "editableRegionLeft": 	
					tx.EditableRegionLeft += OnEditableRegionLeft;
					break;

				case "footnoteCreated":	
					tx.FootnoteCreated += OnFootnoteCreated;
					break;

				case "footnoteDeleted":	
					tx.FootnoteDeleted += OnFootnoteDeleted;
					break;

				case "footnoteReferenceMarkEntered":
					tx.FootnoteReferenceMarkEntered += OnFootnoteReferenceMarkEntered;
					break;

				case "footnoteReferenceMarkLeft":
					tx.FootnoteReferenceMarkLeft += OnFootnoteReferenceMarkLeft;
					break;

				case "footnoteSectionActivated": 	
					tx.FootnoteSectionActivated += OnFootnoteSectionActivated;
					break;

				case "footnoteSectionDeactivated":	
					tx.FootnoteSectionDeactivated += OnFootnoteSectionDeactivated;
					break;

				case "formFieldCheckChanged":	
					tx.FormFieldCheckChanged += OnFormFieldCheckChanged;
					break;

				case "formFieldDateChanged":	
					tx.FormFieldDateChanged += OnFormFieldDateChanged;
					break;

				case "formFieldSelectionChanged":
					tx.FormFieldSelectionChanged += OnFormFieldSelectionChanged;
					break;

				case "formFieldTextChanged": 	
					tx.FormFieldTextChanged += OnFormFieldTextChanged;
					break;

				case "frameDeselected": 	
					tx.FrameDeselected += OnFrameDeselected;
					break;

				case "frameMoved":	
					tx.FrameMoved += OnFrameMoved;
					break;

				case "frameSelected":	
					tx.FrameSelected += OnFrameSelected;
					break;

				case "frameSized":	
					tx.FrameSized += OnFrameSized;
					break;

				case "headerFooterActivated":	
					tx.HeaderFooterActivated += OnHeaderFooterActivated;
					break;

				case "headerFooterDeactivated":
					tx.HeaderFooterDeactivated += OnHeaderFooterDeactivated;
					break;

				case "hypertextLinkClicked":	
					tx.HypertextLinkClicked += OnHypertextLinkClicked;
					break;

				case "hyphenateWord":	
					tx.HyphenateWord += OnHyphenateWord;
					break;

				case "imageCreated":	
					tx.ImageCreated += OnImageCreated;
					break;

				case "imageDeleted":	
					tx.ImageDeleted += OnImageDeleted;
					break;

				case "imageDeselected": 	
					tx.ImageDeselected += OnImageDeselected;
					break;

				case "imageSelected": 	
					tx.ImageSelected += OnImageSelected;
					break;

				case "inputParagraphChanged": 	
					tx.InputParagraphChanged += OnInputParagraphChanged;
					break;

				case "mainTextActivated":	
					tx.MainTextActivated += OnMainTextActivated;
					break;

				case "pageFormatChanged":	
					tx.PageFormatChanged += OnPageFormatChanged;
					break;

				case "paragraphFormatChanged":	
					tx.ParagraphFormatChanged += OnParagraphFormatChanged;
					break;

				case "removeCombobox":	
					tx.RemoveCombobox += OnRemoveCombobox;
					break;

				case "signatureFieldCreated":	
					tx.SignatureFieldCreated += OnSignatureFieldCreated;
					break;

				case "signatureFieldDeleted":	
					tx.SignatureFieldDeleted += OnSignatureFieldDeleted;
					break;

				case "signatureFieldDeselected":
					tx.SignatureFieldDeselected += OnSignatureFieldDeselected;
					break;

				case "signatureFieldSelected": 	
					tx.SignatureFieldSelected += OnSignatureFieldSelected;
					break;

				// After this subscription, every spell-check pass on the view sends a message to
				// the client.
				case "spellCheckText":	
					tx.SpellCheckText += OnSpellCheckText;
					break;

				case "subTextPartCreated": 	
					tx.SubTextPartCreated += OnSubTextPartCreated;
					break;

				case "subTextPartDeleted":
					tx.SubTextPartDeleted += OnSubTextPartDeleted;
					break;

				case "subTextPartClicked":
					tx.SubTextPartClicked += OnSubTextPartClicked;
					break;

				case "subTextPartDoubleClicked":
					tx.SubTextPartDoubleClicked += OnSubTextPartDoubleClicked;
					break;

				case "subTextPartEntered":
					tx.SubTextPartEntered += OnSubTextPartEntered;
					break;

				case "subTextPartLeft":
					tx.SubTextPartLeft += OnSubTextPartLeft;
					break;

				case "tableCreated": 	
					tx.TableCreated += OnTableCreated;
					break;

				case "tableDeleted":
					tx.TableDeleted += OnTableDeleted;
					break;

				case "tableOfContentsCreated":	
					tx.TableOfContentsCreated += OnTableOfContentsCreated;
					break;

				case "tableOfContentsDeleted":	
					tx.TableOfContentsDeleted += OnTableOfContentsDeleted;
					break;

				case "tableOfContentsEntered": 	
					tx.TableOfContentsEntered += OnTableOfContentsEntered;
					break;

				case "tableOfContentsLeft":	
					tx.TableOfContentsLeft += OnTableOfContentsLeft;
					break;

				case "textFieldClicked": 	
					tx.TextFieldClicked += OnTextFieldClicked;
					break;

				case "textFieldCreated":
					tx.TextFieldCreated += OnTextFieldCreated;
					break;

				case "textFieldDeleted":	
					tx.TextFieldDeleted += OnTextFieldDeleted;
					break;

				case "textFieldEntered":	
					tx.TextFieldEntered += OnTextFieldEntered;
					break;

				case "textFieldLeft":	
					tx.TextFieldLeft += OnTextFieldLeft;
					break;

				case "textFrameActivated": 	
					tx.TextFrameActivated += OnTextFrameActivated;
					break;

				case "textFrameCreated":	
					tx.TextFrameCreated += OnTextFrameCreated;
					break;

				case "textFrameDeactivated":	
					tx.TextFrameDeactivated += OnTextFrameDeactivated;
					break;

				case "textFrameDeleted":	
					tx.TextFrameDeleted += OnTextFrameDeleted;
					break;

				case "textFrameDeselected": 	
					tx.TextFrameDeselected += OnTextFrameDeselected;
					break;

				case "textFrameSelected":	
					tx.TextFrameSelected += OnTextFrameSelected;
					break;

				case "trackedChangeChanged":	
					tx.TrackedChangeChanged += OnTrackedChangeChanged;
					break;

				case "trackedChangeCreated":	
					tx.TrackedChangeCreated += OnTrackedChangeCreated;
					break;

				case "trackedChangeDeleted":	
					tx.TrackedChangeDeleted += OnTrackedChangeDeleted;
					break;

				case "trackedChangeStateChanged": 	
					tx.TrackedChangeStateChanged += OnTrackedChangeStateChanged;
					break;
			}

		}


        /// <summary>
        /// Send the TextFieldLeft ObteZo event to the client
        /// </summary>
        /// <param name="sender">ServerObteZo</param>
        /// <param name="e">holds the event data</param>
        void OnTextFieldLeft(object sender, TextFieldEventArgs e)
        {

            // Serialize and the send both run inside the try. Any exception from either is written
            // to the console and not rethrown, so one failed event does not break the editor's
            // event dispatch, and the client simply misses that message.
            try
            {
                // The event name string must equal the "textFieldLeft" case in SubscribeToEvent.
                SendObteZoEventCommand("textFieldLeft", e.Serialize());
            }
            catch (Exception ex)
            {
                // The full exception text goes only to the console. The client receives no notice
                // that the event was dropped.
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Send the TextFieldEntered ObteZo event to the client
        /// </summary>
        /// <param name="sender">ServerObteZo</param>
        /// <param name="e">holds the event data</param>
        void OnTextFieldEntered(object sender, TextFieldEventArgs e)
        {
            try
            {

                // The event name string must equal the "textFieldEntered" case in
                // SubscribeToEvent.
                SendObteZoEventCommand("textFieldEntered", e.Serialize());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Send the TextFieldDeleted ObteZo event to the client
        /// </summary>
        /// <param name="sender">ServerObteZo</param>
        /// <param name="e">holds the event data</param>
        void OnTextFieldDeleted(object sender, TextFieldEventArgs e)
        {
            try
            {

                SendObteZoEventCommand("textFieldDeleted", e.Serialize());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Send the TextFieldCreated ObteZo event to the client
        /// </summary>
        /// <param name="sender">ServerObteZo</param>
        /// <param name="e">holds the event data</param>
        void OnTextFieldCreated(object sender, TextFieldEventArgs e)
        {
            try
            {

                SendObteZoEventCommand("textFieldCreated", e.Serialize());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Send the TextFieldClicked ObteZo event to the client
        /// </summary>
        /// <param name="sender">ServerObteZo</param>
        /// <param name="e">holds the event data</param>
        void OnTextFieldClicked(object sender, TextFieldEventArgs e)
        {
            try
            {
                SendObteZoEventCommand("textFieldClicked", e.Serialize());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }	

      


        /// <summary>
		/// Send the TrackedChangeDeleted ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnTrackedChangeDeleted(object sender, TrackedChangeEventArgs e)
		{
			try
			{
                // The failure handling here is the same as in the other handlers: errors are
                // logged and the event is dropped.
                SendObteZoEventCommand("trackedChangeDeleted", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the TrackedChangeCreated ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnTrackedChangeCreated(object sender, TrackedChangeEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("trackedChangeCreated", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the TrackedChangeChanged ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnTrackedChangeChanged(object sender, TrackedChangeEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("trackedChangeChanged", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}	

		/// <summary>
		/// Send the TextFrameSelected ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnTextFrameSelected(object sender, TextFrameEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("textFrameSelected", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the TextFrameDeselected ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnTextFrameDeselected(object sender, TextFrameEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("textFrameDeselected", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the TextFrameDeleted ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnTextFrameDeleted(object sender, TextFrameEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("textFrameDeleted", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the TextFrameDeactivated ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnTextFrameDeactivated(object sender, TextFrameEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("textFrameDeactivated", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the TextFrameCreated ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnTextFrameCreated(object sender, TextFrameEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("textFrameCreated", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the TextFrameActivated ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnTextFrameActivated(object sender, TextFrameEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("textFrameActivated", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the TableDeleted ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnTableDeleted(object sender, TableEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("tableDeleted", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the TableCreated ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnTableCreated(object sender, TableEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("tableCreated", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the SignatureFieldSelected ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnSignatureFieldSelected(object sender, SignatureFieldEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("signatureFieldSelected", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the SignatureFieldDeselected ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnSignatureFieldDeselected(object sender, SignatureFieldEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("signatureFieldDeselected", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the SignatureFieldDeleted ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnSignatureFieldDeleted(object sender, SignatureFieldEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("signatureFieldDeleted", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the SignatureFieldCreated ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnSignatureFieldCreated(object sender, SignatureFieldEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("signatureFieldCreated",  e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the SpellCheckText ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnSpellCheckText(object sender, SpellCheckTextEventArgs e)
		{
			try
			{
				// This name must match the "spellCheckText" case in SubscribeToEvent.
				var eventName = "spellCheckText";

				var text = e.Text;
				// If MisspelledWords is null, the "?." makes this null rather than an empty array,
				// and the client receives null. When the list is empty, the client receives an
				// empty array.
				var misspelledWords = e.MisspelledWords?.Select(mw => new MisspelledWordAdapter(mw, -1).Serialize()).ToArray();

                // The anonymous type's property names become the client-side field names "text"
                // and "misspelledWords". Renaming either one changes the payload the client reads.
                SendObteZoEventCommand(eventName, new {text = text, misspelledWords = misspelledWords});
			}			

			catch (Exception ex)
			{
				Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the SubTextPartDeleted ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnSubTextPartDeleted(object sender, SubTextPartEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("subTextPartDeleted",e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the SubTextPartCreated ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnSubTextPartCreated(object sender, SubTextPartEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("subTextPartCreated", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the SubTextPartLeft ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnSubTextPartLeft(object sender, SubTextPartEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("subTextPartLeft", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the SubTextPartEntered ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnSubTextPartEntered(object sender, SubTextPartEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("subTextPartEntered", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the SubTextPartDoubleClicked ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnSubTextPartDoubleClicked(object sender, SubTextPartEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("subTextPartDoubleClicked", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the SubTextPartClicked ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnSubTextPartClicked(object sender, SubTextPartEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("subTextPartClicked", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the ImageSelected ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnImageSelected(object sender, ImageEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("imageSelected", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the ImageDeselected ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnImageDeselected(object sender, ImageEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("imageDeselected", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the ImageDeleted ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnImageDeleted(object sender, ImageEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("imageDeleted", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the ImageCreated ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnImageCreated(object sender, ImageEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("imageCreated", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the HyphenateWord ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnHyphenateWord(object sender, HyphenateWordEventArgs e)
		{
			try
			{
                // The three values are copied into a new object and sent. Nothing here writes
                // DividePos back to e, so the client cannot change the hyphenation point through
                // this handler.
                SendObteZoEventCommand("hyphenateWord", new {word = e.Word, maxDividePos = e.MaxDividePos, dividePos = e.DividePos});
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the HypertextLinkClicked ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnHypertextLinkClicked(object sender, HypertextLinkEventArgs e)
		{
			try
			{
                // The link is wrapped in an adapter and nested under "hypertextLink", rather than
                // sending e.Serialize() as the other handlers do. The client reads the link from
                // that nested field.
                SendObteZoEventCommand("hypertextLinkClicked", new {hypertextLink = new HypertextLinkAdapter(e.HypertextLink, -1).Serialize()});
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the HeaderFooterDeactivated ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnHeaderFooterDeactivated(object sender, HeaderFooterEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("headerFooterDeactivated", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the HeaderFooterActivated ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnHeaderFooterActivated(object sender, HeaderFooterEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("headerFooterActivated", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the FrameSized ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnFrameSized(object sender, FrameEventArgs e)
		{
			try
			{
                // The payload is the event's own serialized form, sent unchanged.
                SendObteZoEventCommand("frameSized", e.Serialize());			
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the FrameSelected ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnFrameSelected(object sender, FrameEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("frameSelected", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the FrameMoved ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnFrameMoved(object sender, FrameEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("frameMoved", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the FrameDeselected ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnFrameDeselected(object sender, FrameEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("frameDeselected", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the FormFieldCheckChanged ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnFormFieldCheckChanged(object sender, CheckFormFieldEventArgs e)
		{
			try
			{
                // Each form-field handler takes its own event-args type, but they all forward
                // e.Serialize() the same way.
                SendObteZoEventCommand("formFieldCheckChanged", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the FormFieldDateChanged ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnFormFieldDateChanged(object sender, DateFormFieldEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("formFieldDateChanged", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the FormFieldSelectionChanged ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnFormFieldSelectionChanged(object sender, SelectionFormFieldEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("formFieldSelectionChanged", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the FormFieldTextChanged ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnFormFieldTextChanged(object sender, TextFormFieldEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("formFieldTextChanged", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the FootnoteDeleted ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnFootnoteDeleted(object sender, FootnoteEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("footnoteDeleted", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the FootnoteCreated ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnFootnoteCreated(object sender, FootnoteEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("footnoteCreated", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the FootnoteReferenceMarkLeft ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnFootnoteReferenceMarkLeft(object sender, FootnoteEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("footnoteReferenceMarkLeft", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the FootnoteReferenceMarkEntered ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnFootnoteReferenceMarkEntered(object sender, FootnoteEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("footnoteReferenceMarkEntered", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the FootnoteSectionDeactivated ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnFootnoteSectionDeactivated(object sender, EventArgs e)
		{
			try
			{
                // This event carries plain EventArgs with no data, so the payload is null.
                SendObteZoEventCommand("footnoteSectionDeactivated", null);
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the FootnoteSectionActivated ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnFootnoteSectionActivated(object sender, EventArgs e)
		{
			try
			{
                // As with the deactivated event, this has no event data and the payload is null.
                SendObteZoEventCommand("footnoteSectionActivated", null);
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the EditableRegionLeft ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnEditableRegionLeft(object sender, EditableRegionEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("editableRegionLeft", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the EditableRegionEntered ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnEditableRegionEntered(object sender, EditableRegionEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("editableRegionEntered", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the EditableRegionDeleted ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnEditableRegionDeleted(object sender, EditableRegionEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("editableRegionDeleted", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Send the EditableRegionCreated ObteZo event to the client
		/// </summary>
		/// <param name="sender">ServerObteZo</param>
		/// <param name="e">holds the event data</param>
		void OnEditableRegionCreated(object sender, EditableRegionEventArgs e)
		{
			try
			{
                SendObteZoEventCommand("editableRegionCreated", e.Serialize());
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.ToString());
			}
		}
	}
}
