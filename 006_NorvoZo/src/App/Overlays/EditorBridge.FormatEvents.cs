/*
 * Serves editor requests that remove a sub text part from a formatted text or scroll to one, and
 * passes changes of the input formatting on to the client as event commands. A remove request
 * arrives as a DataContainer with a UTF-8 JSON payload. The part is matched by name and ID,
 * removed with the requested keep flags, and a boolean CommandResponse goes back under the request
 * id. A scroll request goes through InvokeSubTextPartAction, which uses ParseSubTextPartInfo2 to
 * find the part by start, length, nesting level and number before running its action.
 * SubscribeFormatEvent and UnsubscribeFormatEvent attach and detach one On... handler per
 * InputFormatEvent on InputFormatting, and each handler sends the property's current value through
 * SendObteZoEventCommand.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;
using Frames;
using NorvoZo;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;

namespace App.Overlays
{
    internal partial class EditorBridge : CommandSender, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Removes one sub text part from the text part named in the container and always answers
        /// with a RemoveItem response whose value is the success flag. The only exception is a text
        /// part that cannot be found, which throws. Every response carries the request id taken
        /// from Param3, so the client can pair it with its request. The steps run in a fixed order:
        /// resolve the text part, look up the named sub part, read the two keep flags, and only
        /// then remove.
        /// </summary>
        void RemoveSubTextPart(DataContainer container)
        {
            // Param3 carries the request id, and it is echoed in every SendCommandResponse call
            // below.
            int id = container.Param3;

            TextPartKind textPartType;
            int textPartIndex;
            // The returned bool is not checked; GetTextPart below decides whether the text part
            // exists.
            TryParseTextPartInfo(container.Data, out textPartType, out textPartIndex);

            SubTextPart foundSubTextPart = null;
            bool success = false;
            string errorMessage;
            // formattedText stays null when the kind and index from the payload do not address an
            // existing text part.
            IFormattedText formattedText = GetTextPart(textPartType, textPartIndex);

            if (formattedText == null)
            {
                // This path throws without sending a response, so the caller of RemoveSubTextPart
                // sees the exception instead of a false result.
                throw new IndexOutOfRangeException();
            }

            // The same payload bytes are read here a second time, now as a JSON object. The
            // "SubTextPart", "KeepText" and "KeepNested" entries are taken from it.
            string argumentString = Encoding.UTF8.GetString(container.Data);
            // JavaScriptSerializer.DeserializeObject turns a JSON object into a Dictionary<string,
            // object>. The cast therefore needs the payload's top level to be an object.
            Dictionary<string, object> dict = (Dictionary<string, object>) m_jsSerializer.DeserializeObject(argumentString);

            // These defaults only matter when no "SubTextPart" entry is given. In that case the
            // name/ID search below is skipped entirely.
            string name = "";
            int subTextPartID = -1;
            if (dict.ContainsKey("SubTextPart"))
            {
                Dictionary<string, object> d = (Dictionary<string, object>)dict["SubTextPart"];
                // Every key of the nested object must be a SubTextPartProperty name. Enum.Parse
                // throws ArgumentException for any other key, and that exception is not caught
                // here.
                Dictionary<SubTextPartProperty, object> subTextPartDict = d.ToDictionary(kvp => (SubTextPartProperty)Enum.Parse(typeof(SubTextPartProperty), kvp.Key), kvp => kvp.Value);
                // Only a missing Name or ID key is turned into a failure response. A value of the
                // wrong type throws InvalidCastException out of the method, because unboxing to
                // int succeeds only when the deserializer produced an int.
                try
                {
                    name = (string)subTextPartDict[SubTextPartProperty.Name];
                    subTextPartID = (int)subTextPartDict[SubTextPartProperty.ID];
                }
                catch (KeyNotFoundException)
                {
                    // success is still false at this point, so the response reports a failed
                    // removal along with this message.
                    errorMessage = "SubTextPart_AddItem: Required information for removing the SubTextPart not found.";
                    SendCommandResponse(container.Command, new CommandResponse<SubTextPartCommand, Boolean>(SubTextPartCommand.RemoveItem, success), errorMessage, id);
                    return;
                }
                // The search stops at the first part that matches both Name and ID. If nothing
                // matches, foundSubTextPart stays null, and later nothing is removed while the
                // response reports false.
                foreach (SubTextPart subTextPart in formattedText.SubTextParts)
                {
                    if (subTextPart.Name == name && subTextPart.ID == subTextPartID)
                    {
                        foundSubTextPart = subTextPart;
                        break;
                    }
                }
            }

            bool keepText;
            bool keepNested;
            // Both flags are required even when the sub part was already found. If either is
            // missing, the method reports failure and removes nothing. Their values must be JSON
            // true/false so that the unboxing casts succeed.
            try
            {
                keepText = (Boolean)dict["KeepText"];
                keepNested = (Boolean)dict["KeepNested"];
            }
            catch (KeyNotFoundException)
            {
                errorMessage = "SubTextPart_AddItem: No information found whether keeping text and or keeping nested at removing the SubTextPart.";
                SendCommandResponse(container.Command, new CommandResponse<SubTextPartCommand, Boolean>(SubTextPartCommand.RemoveItem, success), errorMessage, id);
                return;
            }

            // When no "SubTextPart" entry was given, the request falls back to the item returned
            // by GetItem() with no arguments; a named part that did not match removes nothing.
            if (foundSubTextPart == null && !dict.ContainsKey("SubTextPart"))
            {
                foundSubTextPart = formattedText.SubTextParts.GetItem();
            }

            // The success flag becomes whatever Remove returns. If no part was found, success
            // keeps its initial false.
            if (foundSubTextPart != null)
            {
                success = formattedText.SubTextParts.Remove(foundSubTextPart, keepText, keepNested);
            }

            // The success response carries an empty error message, unlike the two early failure
            // responses above.
            CommandResponse<SubTextPartCommand, Boolean> resp = new CommandResponse<SubTextPartCommand, Boolean>(SubTextPartCommand.RemoveItem, success);
            SendCommandResponse(container.Command, resp, "", id);
        }

        /// <summary>
        /// Scrolls the located sub part into view. If the payload cannot be parsed or the part is
        /// not found, nothing happens and no response is sent.
        /// </summary>
        void ScrollToSubTextPart(string payload)
        {
            InvokeSubTextPartAction(payload, (SimpleSubTextPart part, SubTextPart subTextPart) => { subTextPart.ScrollTo(); });
        }

        /// <summary>
        /// Parses a JSON payload whose "subTextPart" entry describes a part, then resolves it to a
        /// live SubTextPart. It returns true only when both the text part and a matching sub part
        /// were found. On false, simpleSubTextPart may already be set, for example when the text
        /// part is missing, so callers must rely on the return value rather than on null checks.
        /// Exceptions other than InvalidCastException and KeyNotFoundException, such as invalid
        /// JSON, propagate to the caller.
        /// </summary>
        bool ParseSubTextPartInfo2(out SimpleSubTextPart simpleSubTextPart, out SubTextPart subTextPart, string payload)
        {
            // Both outputs are cleared first, so the out parameters hold a defined value on every
            // return path.
            simpleSubTextPart = null;
            subTextPart = null;

            try
            {
                Dictionary<string, object> dict = (Dictionary<string, object>) m_jsSerializer.DeserializeObject(payload);
                // The key here is "subTextPart", lower camel case, unlike the "SubTextPart" key
                // that RemoveSubTextPart reads.
                simpleSubTextPart = new SimpleSubTextPart((Dictionary<string, object>) dict["subTextPart"]);

                IFormattedText part = GetTextPart(simpleSubTextPart.TextPartType, simpleSubTextPart.TextPartIndex);

                if (part == null)
                {
                    // The client console is told only IndexOutOfRangeException's default message.
                    // Which lookup failed is not reported.
                    SendConsoleLog(new IndexOutOfRangeException().Message, ConsoleMessageLevel.Error, this);
                    return false;
                }

                // The lookup goes by position and numbering, not by name or ID. See
                // FindSubTextPart.
                subTextPart = FindSubTextPart(simpleSubTextPart, part);

                if (subTextPart == null)
                {
                    SendConsoleLog(new IndexOutOfRangeException().Message, ConsoleMessageLevel.Error, this);
                    return false;
                }
            }
            catch (InvalidCastException e)
            {
                Console.WriteLine("InvalidCastException in ParseSubTextPartInfo(): " + e.Message);
                return false;
            }
            catch (KeyNotFoundException e)
            {
                Console.WriteLine("KeyNotFoundException in ParseSubTextPartInfo(): " + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the first sub part, in GetSubTextPartArray order, whose Start, Length,
        /// NestedLevel and Number all equal the description, or null if none does. Name and ID are
        /// not compared. For example, two parts that both have Start 5, Length 3, NestedLevel 0 and
        /// Number 1 cannot be told apart, and the earlier one is returned.
        /// </summary>
        SubTextPart FindSubTextPart(SimpleSubTextPart part, IFormattedText formattedText)
        {
            return formattedText.GetSubTextPartArray().FirstOrDefault(p => p.Start == part.Start &&
                    p.Length == part.Length &&
                    p.NestedLevel == part.NestedLevel &&
                    p.Number == part.Number);
        }
        
        /// <summary>
        /// Runs the given action only after ParseSubTextPartInfo2 has found both the description
        /// and the live part, so the action never receives a null SubTextPart.
        /// </summary>
        void InvokeSubTextPartAction(string parameters, Action<SimpleSubTextPart, SubTextPart> part_subTextPart)
        {
            SimpleSubTextPart simpleSubTextPart;
            SubTextPart subTextPart;
            if (!ParseSubTextPartInfo2(out simpleSubTextPart, out subTextPart, parameters))
                return;

            part_subTextPart(simpleSubTextPart, subTextPart);
        }

		#region Event Handling

		/// <summary>
		/// Applies the new flag to spell checking first and then refreshes the proofing buttons.
		/// The refresh therefore runs after the spell-checking state has changed.
		/// </summary>
		void HandleKeepFlagChanged(object sender, GenericEventArgs<bool> e)
		{
			SetSpellChecking(e.Value);
			UpdateProofingButtons();
		}

		/// <summary>
		/// Mirrors the flag onto the formula tab's FormulaCalculationButton check state.
		/// </summary>
		void HandleViewFlagChanged(object sender, GenericEventArgs<bool> e)
		{
			formulaTab.FormulaCalculationButton.IsChecked = e.Value;
		}

		/// <summary>
		/// Mirrors the flag onto the review tab's EnableLangDetectButton check state.
		/// </summary>
		void HandleFormatFlagChanged(object sender, GenericEventArgs<bool> e)
		{
			reviewTab.EnableLangDetectButton.IsChecked = e.Value;
		}

		/// <summary>
		/// Mirrors the flag onto the review tab's EnableHyphenationButton check state.
		/// </summary>
		void HandleNestedFlagChanged(object sender, GenericEventArgs<bool> e)
		{
			reviewTab.EnableHyphenationButton.IsChecked = e.Value;
		}

		#endregion Event Handling

        /// <summary>
        /// Detaches the On... handler that belongs to the given event from InputFormatting. It
        /// returns false only for InputFormatEvent values with no case here. Removing a handler
        /// that was never attached is harmless in C#. A new delegate for the same instance method
        /// on this object equals the one that was added earlier, so the removal finds it.
        /// </summary>
        internal bool UnsubscribeFormatEvent(InputFormatEvent eventCommand)
        {
            switch (eventCommand)
            {
                // Each case pairs an InputFormatEvent value with the InputFormatting event and
                // handler of the same name. A case added here needs the matching case in
                // SubscribeFormatEvent.
                case InputFormatEvent.AllFrameLinesChanged:
                    this.InputFormatting.AllFrameLinesChanged -= new EventHandler(OnAllFrameLinesChanged);
                    break;
                case InputFormatEvent.BoldChanged:
                    this.InputFormatting.BoldChanged -= new EventHandler(OnBoldChanged);
                    break;
                case InputFormatEvent.BottomAlignedChanged:
                    this.InputFormatting.BottomAlignedChanged -= new EventHandler(OnBottomAlignedChanged);
                    break;
                case InputFormatEvent.BottomDistanceChanged:
                    this.InputFormatting.BottomDistanceChanged -= new EventHandler(OnBottomDistanceChanged);
                    break;
                case InputFormatEvent.BottomFrameLineChanged:
                    this.InputFormatting.BottomFrameLineChanged -= new EventHandler(OnBottomFrameLineChanged);
                    break;
                case InputFormatEvent.BoxFrameChanged:
                    this.InputFormatting.BoxFrameChanged -= new EventHandler(OnBoxFrameChanged);
                    break;
                case InputFormatEvent.BulletCharacterChanged:
                    this.InputFormatting.BulletCharacterChanged -= new EventHandler(OnBulletCharacterChanged);
                    break;
                case InputFormatEvent.BulletedListChanged:
                    this.InputFormatting.BulletedListChanged -= new EventHandler(OnBulletedListChanged);
                    break;
                case InputFormatEvent.CenteredChanged:
                    this.InputFormatting.CenteredChanged -= new EventHandler(OnCenteredChanged);
                    break;
                case InputFormatEvent.FontFamilyChanged:
                    this.InputFormatting.FontFamilyChanged -= new EventHandler(OnFontFamilyChanged);
                    break;
                case InputFormatEvent.FontSizeChanged:
                    this.InputFormatting.FontSizeChanged -= new EventHandler(OnFontSizeChanged);
                    break;
                case InputFormatEvent.FrameFillColorChanged:
                    this.InputFormatting.FrameFillColorChanged -= new EventHandler(OnFrameFillColorChanged);
                    break;
                case InputFormatEvent.FrameLineColorChanged:
                    this.InputFormatting.FrameLineColorChanged -= new EventHandler(OnFrameLineColorChanged);
                    break;
                case InputFormatEvent.FrameLineWidthChanged:
                    this.InputFormatting.FrameLineWidthChanged -= new EventHandler(OnFrameLineWidthChanged);
                    break;
                case InputFormatEvent.HangingIndentChanged:
                    this.InputFormatting.HangingIndentChanged -= new EventHandler(OnHangingIndentChanged);
                    break;
                case InputFormatEvent.InnerHorizontalFrameLinesChanged:
                    this.InputFormatting.InnerHorizontalFrameLinesChanged -= new EventHandler(OnInnerHorizontalFrameLinesChanged);
                    break;
                case InputFormatEvent.InnerVerticalFrameLinesChanged:
                    this.InputFormatting.InnerVerticalFrameLinesChanged -= new EventHandler(OnInnerVerticalFrameLinesChanged);
                    break;
                case InputFormatEvent.ItalicChanged:
                    this.InputFormatting.ItalicChanged -= new EventHandler(OnItalicChanged);
                    break;
                case InputFormatEvent.JustifiedChanged:
                    this.InputFormatting.JustifiedChanged -= new EventHandler(OnJustifiedChanged);
                    break;
                case InputFormatEvent.LeftAlignedChanged:
                    this.InputFormatting.LeftAlignedChanged -= new EventHandler(OnLeftAlignedChanged);
                    break;
                case InputFormatEvent.LeftFrameLineChanged:
                    this.InputFormatting.LeftFrameLineChanged -= new EventHandler(OnLeftFrameLineChanged);
                    break;
                case InputFormatEvent.LeftIndentChanged:
                    this.InputFormatting.LeftIndentChanged -= new EventHandler(OnLeftIndentChanged);
                    break;
                case InputFormatEvent.LeftToRightChanged:
                    this.InputFormatting.LeftToRightChanged -= new EventHandler(OnLeftToRightChanged);
                    break;
                case InputFormatEvent.LineSpacingChanged:
                    this.InputFormatting.LineSpacingChanged -= new EventHandler(OnLineSpacingChanged);
                    break;
                case InputFormatEvent.NumberedListChanged:
                    this.InputFormatting.NumberedListChanged -= new EventHandler(OnNumberedListChanged);
                    break;
                case InputFormatEvent.NumberedListFormatChanged:
                    this.InputFormatting.NumberedListFormatChanged -= new EventHandler(OnNumberedListFormatChanged);
                    break;
                case InputFormatEvent.NumberFormatChanged:
                    this.InputFormatting.NumberFormatChanged -= new EventHandler(OnNumberFormatChanged);
                    break;
                case InputFormatEvent.NumberTextTypeChanged:
                    this.InputFormatting.NumberTextTypeChanged -= new EventHandler(OnNumberTextTypeChanged);
                    break;
                case InputFormatEvent.RightAlignedChanged:
                    this.InputFormatting.RightAlignedChanged -= new EventHandler(OnRightAlignedChanged);
                    break;
                case InputFormatEvent.RightFrameLineChanged:
                    this.InputFormatting.RightFrameLineChanged -= new EventHandler(OnRightFrameLineChanged);
                    break;
                case InputFormatEvent.RightIndentChanged:
                    this.InputFormatting.RightIndentChanged -= new EventHandler(OnRightIndentChanged);
                    break;
                case InputFormatEvent.RightToLeftChanged:
                    this.InputFormatting.RightToLeftChanged -= new EventHandler(OnRightToLeftChanged);
                    break;
                case InputFormatEvent.StandardTextTypeChanged:
                    this.InputFormatting.StandardTextTypeChanged -= new EventHandler(OnStandardTextTypeChanged);
                    break;
                case InputFormatEvent.StrikeoutChanged:
                    this.InputFormatting.StrikeoutChanged -= new EventHandler(OnStrikeoutChanged);
                    break;
                case InputFormatEvent.StructuredListChanged:
                    this.InputFormatting.StructuredListChanged -= new EventHandler(OnStructuredListChanged);
                    break;
                case InputFormatEvent.StructuredListFormatChanged:
                    this.InputFormatting.StructuredListFormatChanged -= new EventHandler(OnStructuredListFormatChanged);
                    break;
                case InputFormatEvent.StyleNameChanged:
                    this.InputFormatting.StyleNameChanged -= new EventHandler(OnStyleNameChanged);
                    break;
                case InputFormatEvent.StyleNamesChanged:
                    this.InputFormatting.StyleNamesChanged -= new EventHandler(OnStyleNamesChanged);
                    break;
                case InputFormatEvent.SubscriptChanged:
                    this.InputFormatting.SubscriptChanged -= new EventHandler(OnSubscriptChanged);
                    break;
                case InputFormatEvent.SuperscriptChanged:
                    this.InputFormatting.SuperscriptChanged -= new EventHandler(OnSuperscriptChanged);
                    break;
                case InputFormatEvent.TextBackColorChanged:
                    this.InputFormatting.TextBackColorChanged -= new EventHandler(OnTextBackColorChanged);
                    break;
                case InputFormatEvent.TextColorChanged:
                    this.InputFormatting.TextColorChanged -= new EventHandler(OnTextColorChanged);
                    break;
                case InputFormatEvent.TopAlignedChanged:
                    this.InputFormatting.TopAlignedChanged -= new EventHandler(OnTopAlignedChanged);
                    break;
                case InputFormatEvent.TopDistanceChanged:
                    this.InputFormatting.TopDistanceChanged -= new EventHandler(OnTopDistanceChanged);
                    break;
                case InputFormatEvent.TopFrameLineChanged:
                    this.InputFormatting.TopFrameLineChanged -= new EventHandler(OnTopFrameLineChanged);
                    break;
                case InputFormatEvent.UnderlineChanged:
                    this.InputFormatting.UnderlineChanged -= new EventHandler(OnUnderlineChanged);
                    break;
                case InputFormatEvent.UnderlineStyleChanged:
                    this.InputFormatting.UnderlineStyleChanged -= new EventHandler(OnUnderlineStyleChanged);
                    break;
                case InputFormatEvent.VerticallyCenteredChanged:
                    this.InputFormatting.VerticallyCenteredChanged -= new EventHandler(OnVerticallyCenteredChanged);
                    break;
                // Unlisted values change nothing and report false.
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Attaches the handler for one format event and returns whether the value was known.
        /// Detaching first keeps at most one handler from this method per event. For example,
        /// calling it twice for BoldChanged still sends one event command per Bold change, not two.
        /// </summary>
        internal bool SubscribeFormatEvent (InputFormatEvent eventCommand)
        {
            // The result is ignored here. For an unknown value both switches fall through to
            // default, and the method returns false without touching any event.
            UnsubscribeFormatEvent(eventCommand);

            switch (eventCommand)
            {
                // The cases must stay in step with UnsubscribeFormatEvent, otherwise the
                // detach-first step above does not undo an earlier subscription.
                case InputFormatEvent.AllFrameLinesChanged:
                    this.InputFormatting.AllFrameLinesChanged += new EventHandler(OnAllFrameLinesChanged);
                    break;
                case InputFormatEvent.BoldChanged:
                    this.InputFormatting.BoldChanged += new EventHandler(OnBoldChanged);
                    break;
                case InputFormatEvent.BottomAlignedChanged:
                    this.InputFormatting.BottomAlignedChanged += new EventHandler(OnBottomAlignedChanged);
                    break;
                case InputFormatEvent.BottomDistanceChanged:
                    this.InputFormatting.BottomDistanceChanged += new EventHandler(OnBottomDistanceChanged);
                    break;
                case InputFormatEvent.BottomFrameLineChanged:
                    this.InputFormatting.BottomFrameLineChanged += new EventHandler(OnBottomFrameLineChanged);
                    break;
                case InputFormatEvent.BoxFrameChanged:
                    this.InputFormatting.BoxFrameChanged += new EventHandler(OnBoxFrameChanged);
                    break;
                case InputFormatEvent.BulletCharacterChanged:
                    this.InputFormatting.BulletCharacterChanged += new EventHandler(OnBulletCharacterChanged);
                    break;
                case InputFormatEvent.BulletedListChanged:
                    this.InputFormatting.BulletedListChanged += new EventHandler(OnBulletedListChanged);
                    break;
                case InputFormatEvent.CenteredChanged:
                    this.InputFormatting.CenteredChanged += new EventHandler(OnCenteredChanged);
                    break;
                case InputFormatEvent.FontFamilyChanged:
                    this.InputFormatting.FontFamilyChanged += new EventHandler(OnFontFamilyChanged);
                    break;
                case InputFormatEvent.FontSizeChanged:
                    this.InputFormatting.FontSizeChanged += new EventHandler(OnFontSizeChanged);
                    break;
                case InputFormatEvent.FrameFillColorChanged:
                    this.InputFormatting.FrameFillColorChanged += new EventHandler(OnFrameFillColorChanged);
                    break;
                case InputFormatEvent.FrameLineColorChanged:
                    this.InputFormatting.FrameLineColorChanged += new EventHandler(OnFrameLineColorChanged);
                    break;
                case InputFormatEvent.FrameLineWidthChanged:
                    this.InputFormatting.FrameLineWidthChanged += new EventHandler(OnFrameLineWidthChanged);
                    break;
                case InputFormatEvent.HangingIndentChanged:
                    this.InputFormatting.HangingIndentChanged += new EventHandler(OnHangingIndentChanged);
                    break;
                case InputFormatEvent.InnerHorizontalFrameLinesChanged:
                    this.InputFormatting.InnerHorizontalFrameLinesChanged += new EventHandler(OnInnerHorizontalFrameLinesChanged);
                    break;
                case InputFormatEvent.InnerVerticalFrameLinesChanged:
                    this.InputFormatting.InnerVerticalFrameLinesChanged += new EventHandler(OnInnerVerticalFrameLinesChanged);
                    break;
                case InputFormatEvent.ItalicChanged:
                    this.InputFormatting.ItalicChanged += new EventHandler(OnItalicChanged);
                    break;
                case InputFormatEvent.JustifiedChanged:
                    this.InputFormatting.JustifiedChanged += new EventHandler(OnJustifiedChanged);
                    break;
                case InputFormatEvent.LeftAlignedChanged:
                    this.InputFormatting.LeftAlignedChanged += new EventHandler(OnLeftAlignedChanged);
                    break;
                case InputFormatEvent.LeftFrameLineChanged:
                    this.InputFormatting.LeftFrameLineChanged += new EventHandler(OnLeftFrameLineChanged);
                    break;
                case InputFormatEvent.LeftIndentChanged:
                    this.InputFormatting.LeftIndentChanged += new EventHandler(OnLeftIndentChanged);
                    break;
                case InputFormatEvent.LeftToRightChanged:
                    this.InputFormatting.LeftToRightChanged += new EventHandler(OnLeftToRightChanged);
                    break;
                case InputFormatEvent.LineSpacingChanged:
                    this.InputFormatting.LineSpacingChanged += new EventHandler(OnLineSpacingChanged);
                    break;
                case InputFormatEvent.NumberedListChanged:
                    this.InputFormatting.NumberedListChanged += new EventHandler(OnNumberedListChanged);
                    break;
                case InputFormatEvent.NumberedListFormatChanged:
                    this.InputFormatting.NumberedListFormatChanged += new EventHandler(OnNumberedListFormatChanged);
                    break;
                case InputFormatEvent.NumberFormatChanged:
                    this.InputFormatting.NumberFormatChanged += new EventHandler(OnNumberFormatChanged);
                    break;
                case InputFormatEvent.NumberTextTypeChanged:
                    this.InputFormatting.NumberTextTypeChanged += new EventHandler(OnNumberTextTypeChanged);
                    break;
                case InputFormatEvent.RightAlignedChanged:
                    this.InputFormatting.RightAlignedChanged += new EventHandler(OnRightAlignedChanged);
                    break;
                case InputFormatEvent.RightFrameLineChanged:
                    this.InputFormatting.RightFrameLineChanged += new EventHandler(OnRightFrameLineChanged);
                    break;
                case InputFormatEvent.RightIndentChanged:
                    this.InputFormatting.RightIndentChanged += new EventHandler(OnRightIndentChanged);
                    break;
                case InputFormatEvent.RightToLeftChanged:
                    this.InputFormatting.RightToLeftChanged += new EventHandler(OnRightToLeftChanged);
                    break;
                case InputFormatEvent.StandardTextTypeChanged:
                    this.InputFormatting.StandardTextTypeChanged += new EventHandler(OnStandardTextTypeChanged);
                    break;
                case InputFormatEvent.StrikeoutChanged:
                    this.InputFormatting.StrikeoutChanged += new EventHandler(OnStrikeoutChanged);
                    break;
                case InputFormatEvent.StructuredListChanged:
                    this.InputFormatting.StructuredListChanged += new EventHandler(OnStructuredListChanged);
                    break;
                case InputFormatEvent.StructuredListFormatChanged:
                    this.InputFormatting.StructuredListFormatChanged += new EventHandler(OnStructuredListFormatChanged);
                    break;
                case InputFormatEvent.StyleNameChanged:
                    this.InputFormatting.StyleNameChanged += new EventHandler(OnStyleNameChanged);
                    break;
                case InputFormatEvent.StyleNamesChanged:
                    this.InputFormatting.StyleNamesChanged += new EventHandler(OnStyleNamesChanged);
                    break;
                case InputFormatEvent.SubscriptChanged:
                    this.InputFormatting.SubscriptChanged += new EventHandler(OnSubscriptChanged);
                    break;
                case InputFormatEvent.SuperscriptChanged:
                    this.InputFormatting.SuperscriptChanged += new EventHandler(OnSuperscriptChanged);
                    break;
                case InputFormatEvent.TextBackColorChanged:
                    this.InputFormatting.TextBackColorChanged += new EventHandler(OnTextBackColorChanged);
                    break;
                case InputFormatEvent.TextColorChanged:
                    this.InputFormatting.TextColorChanged += new EventHandler(OnTextColorChanged);
                    break;
                case InputFormatEvent.TopAlignedChanged:
                    this.InputFormatting.TopAlignedChanged += new EventHandler(OnTopAlignedChanged);
                    break;
                case InputFormatEvent.TopDistanceChanged:
                    this.InputFormatting.TopDistanceChanged += new EventHandler(OnTopDistanceChanged);
                    break;
                case InputFormatEvent.TopFrameLineChanged:
                    this.InputFormatting.TopFrameLineChanged += new EventHandler(OnTopFrameLineChanged);
                    break;
                case InputFormatEvent.UnderlineChanged:
                    this.InputFormatting.UnderlineChanged += new EventHandler(OnUnderlineChanged);
                    break;
                case InputFormatEvent.UnderlineStyleChanged:
                    this.InputFormatting.UnderlineStyleChanged += new EventHandler(OnUnderlineStyleChanged);
                    break;
                case InputFormatEvent.VerticallyCenteredChanged:
                    this.InputFormatting.VerticallyCenteredChanged += new EventHandler(OnVerticallyCenteredChanged);
                    break;
                // Unknown values leave all subscriptions unchanged.
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Like every On... handler here, this one ignores sender and args. It reads the current
        /// value from InputFormatting when the event fires and sends it under the matching
        /// InputFormatEvent.
        /// </summary>
        void OnVerticallyCenteredChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(InputFormatEvent.VerticallyCenteredChanged, new ValueArgs<System.Nullable<Boolean>>(InputFormatting.VerticallyCentered));
        }

        void OnUnderlineStyleChanged(object sender, EventArgs e)
        {
            // UnderlineStyle is sent as a NorvoZo.FontUnderlineStyle enum value, not as a bool.
            SendObteZoEventCommand(InputFormatEvent.UnderlineStyleChanged, new ValueArgs<NorvoZo.FontUnderlineStyle>(InputFormatting.UnderlineStyle));
        }

        void OnUnderlineChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(InputFormatEvent.UnderlineChanged, new ValueArgs<System.Nullable<bool>>(InputFormatting.Underline));
        }

        void OnTopFrameLineChanged(object sender, EventArgs e)
        {
            // TopFrameLine is read as a plain bool, so this value can never be null, unlike the
            // nullable flags around it.
            SendObteZoEventCommand(InputFormatEvent.TopFrameLineChanged, new ValueArgs<bool>(InputFormatting.TopFrameLine));
        }

        void OnTopDistanceChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(InputFormatEvent.TopDistanceChanged, new ValueArgs<System.Nullable<int>>(InputFormatting.TopDistance));
        }

        void OnTopAlignedChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(InputFormatEvent.TopAlignedChanged, new ValueArgs<System.Nullable<bool>>(InputFormatting.TopAligned));
        }

        void OnTextColorChanged(object sender, EventArgs e)
        {
            // The colour goes out as a nullable System.Drawing.Color, so a null colour reaches
            // SendObteZoEventCommand unchanged.
            SendObteZoEventCommand(InputFormatEvent.TextColorChanged, new ValueArgs<System.Nullable<System.Drawing.Color>>(InputFormatting.TextColor));
        }

        void OnTextBackColorChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(InputFormatEvent.TextBackColorChanged, new ValueArgs<System.Nullable<System.Drawing.Color>>(InputFormatting.TextBackColor));
        }

        void OnSuperscriptChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(InputFormatEvent.SuperscriptChanged, new ValueArgs<System.Nullable<bool>>(InputFormatting.Superscript));
        }

        void OnSubscriptChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(InputFormatEvent.SubscriptChanged, new ValueArgs<System.Nullable<bool>>(InputFormatting.Subscript));
        }

        void OnStyleNamesChanged(object sender, EventArgs e)
        {
            // The whole array of style names is sent, unlike StyleNameChanged below, which sends
            // the single current name.
            SendObteZoEventCommand(InputFormatEvent.StyleNamesChanged, new ValueArgs<string[]>(InputFormatting.StyleNames));
        }

        void OnStyleNameChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(InputFormatEvent.StyleNameChanged, new ValueArgs<string>(InputFormatting.StyleName));
        }

        void OnStructuredListFormatChanged(object sender, EventArgs e)
        {
            // The structured-list format is sent as the NorvoZo.NumberFormat enum.
            SendObteZoEventCommand(InputFormatEvent.StructuredListFormatChanged, new ValueArgs<NorvoZo.NumberFormat>(InputFormatting.StructuredListFormat));
        }

        void OnStructuredListChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(InputFormatEvent.StructuredListChanged, new ValueArgs<System.Nullable<bool>>(InputFormatting.StructuredList));
        }

        void OnStrikeoutChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(InputFormatEvent.StrikeoutChanged, new ValueArgs<System.Nullable<bool>>(InputFormatting.Strikeout));
        }

        void OnStandardTextTypeChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(InputFormatEvent.StandardTextTypeChanged, new ValueArgs<System.Nullable<bool>>(InputFormatting.StandardTextType));
        }

        void OnRightToLeftChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(InputFormatEvent.RightToLeftChanged, new ValueArgs<System.Nullable<bool>>(InputFormatting.RightToLeft));
        }

        void OnRightIndentChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(InputFormatEvent.RightIndentChanged, new ValueArgs<System.Nullable<int>>(InputFormatting.RightIndent));
        }

        void OnRightFrameLineChanged(object sender, EventArgs e)
        {
            // The nullable RightFrameLine is reduced to a plain bool here: null and false both
            // become false, and only true stays true.
            SendObteZoEventCommand(InputFormatEvent.RightFrameLineChanged, new ValueArgs<bool>(InputFormatting.RightFrameLine == true));
        }

        void OnRightAlignedChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(InputFormatEvent.RightAlignedChanged, new ValueArgs<System.Nullable<bool>>(InputFormatting.RightAligned));
        }

        void OnNumberTextTypeChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(InputFormatEvent.NumberTextTypeChanged, new ValueArgs<System.Nullable<bool>>(InputFormatting.NumberTextType));
        }

        void OnNumberFormatChanged(object sender, EventArgs e)
        {
            // NumberFormat here is a string property, whereas NumberedListFormat below sends the
            // NorvoZo.NumberFormat enum.
            SendObteZoEventCommand(InputFormatEvent.NumberFormatChanged, new ValueArgs<string>(InputFormatting.NumberFormat));
        }

        void OnNumberedListFormatChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(InputFormatEvent.NumberedListFormatChanged, new ValueArgs<NorvoZo.NumberFormat>(InputFormatting.NumberedListFormat));
        }

        void OnNumberedListChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(InputFormatEvent.NumberedListChanged, new ValueArgs<System.Nullable<bool>>(InputFormatting.NumberedList));
        }

        void OnLineSpacingChanged(object sender, EventArgs e)
        {
            // LineSpacing is sent as a nullable int, just as InputFormatting returns it.
            SendObteZoEventCommand(InputFormatEvent.LineSpacingChanged, new ValueArgs<System.Nullable<int>>(InputFormatting.LineSpacing));
        }

        void OnLeftToRightChanged(object sender, EventArgs e)
        {
            // LeftToRight is sent separately from RightToLeft. Each direction flag has its own
            // event and message.
            SendObteZoEventCommand(InputFormatEvent.LeftToRightChanged, new ValueArgs<System.Nullable<bool>>(InputFormatting.LeftToRight));
        }
    }
}
