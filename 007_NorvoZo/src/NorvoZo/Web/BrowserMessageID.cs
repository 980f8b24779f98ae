/*
 * Numbers the kinds of messages sent to the browser. The values skip some integers, so each member
 * keeps an explicit number and does not rely on declaration order.
 */
namespace NorvoZo.Web
{
	/// <summary>
	/// Contains the IDs of the messages sent to the browser.
	/// </summary>
	public enum BrowserMessageID
	{
		/// <summary>
		/// The values start at 2, so the default value 0 matches no member.
		/// </summary>
		FontList = 2,
		FileList = 4,
		StyleList = 6,
		Image = 7,
		PrintResult = 8,
		FontSizes = 9,
		InputFormat = 11,
		DocumentSizeChanged = 12,
		Zoomed = 13,
		InputPositionChanged = 16,
		TextViewLocation = 19,
		TextMessage = 20,
		DBScheme = 21,
		SetCursor = 22,
		DocumentTargets = 23,
		Item = 24,
		DialogResources = 25,
		SetAppMode = 26,
		ShowDialog = 27,
		FieldDisplayModeChanged = 28,
		SetRibbonButtonState = 29,
		WaitDialog = 30,
		SelectMasterTable = 31,
		MergeFieldHighlightingChanged = 32,
		CaretStateChanged = 33,
		CloseDialog = 34,
		ImageRegions = 35,
		MoveAndUpdate = 36,
		ContextMenuData = 37,
		ConsoleLog = 38,
		DrawShape = 39,
		FieldPropertiesDialog = 40,
		HyperlinkClicked = 41,
		Pong = 42,
		UnknownProtocol = 43,
		StringResource = 44,
		ProofingSettings = 45,
		/// <summary>
		/// This is the highest value; 1, 3, 5, 10, 14, 15, 17 and 18 are unused.
		/// </summary>
		ItemActivationStateChangedEvent = 46
	};
}
