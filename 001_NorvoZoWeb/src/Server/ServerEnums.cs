/*
 * Internal enums giving fixed integer codes for server-side editor states, dialog kinds, frame and
 * control properties and formatting events. Every member has an explicit value, so reordering
 * members keeps their integers, while changing a number changes what any code storing or
 * exchanging these values sees.
 */
using System.Reflection;

namespace NorvoZo.Web.Server
{
	/// <summary>
	/// Starts at 1, so an unassigned field (default 0) matches no member.
	/// </summary>
	internal enum AbortReconnectReason
	{
		UnknownConnectionID = 1,
		OtherConnectionExists = 2
	}

	/// <summary>
	/// Deactivated is 2 here but 0 in ItemActivationState, so converting between the two by integer
	/// swaps meanings.
	/// </summary>
	internal enum ActivationState
	{
		Activated = 1,
		Deactivated = 2,
		Disabled = 3
	}

	/// <summary>
	/// Normal is 0, so an unset value means Normal.
	/// </summary>
	internal enum ApplicationMode
	{
		Normal = 0,
		MailMergePreview = 1
	}

	internal enum BarcodeControlProperty
	{
		Transparency = 1,
		ForeColor = 2,
		BackColor = 3,
		HorizontalAlign = 4,
		VerticalAlign = 5,
		Rotation = 6
	}

	/// <summary>
	/// NextLine is 0 and therefore the default value.
	/// </summary>
	internal enum BreakType
	{
		NextLine = 0,
		Column = 1,
		Page = 2,
		SectionNextPage = 3,
		SectionContinuous = 4
	}

	[Obfuscation(Exclude = true)]
	internal enum ClipboardFormatButton
	{
		FormattedText = 1,
		UnformattedText = 2,
		Image = 3,
		TextFrame = 4,
		Chart = 5,
		Barcode = 6,
		Drawing = 7
	}

	/// <summary>
	/// Client is 1 and Server 2; 0 names no mode.
	/// </summary>
	internal enum ClipboardMode
	{
		Client = 1,
		Server = 2
	}

	internal enum ComponentType
	{
		/// <summary>
		/// Unknown is -1, apart from the positive members; default(ComponentType) is 0, which names
		/// none of them.
		/// </summary>
		Unknown = -1,
		TextView = 1,
		HorRuler = 2,
		VertRuler = 3,
		TxDialog = 4,
		TrackChangesView = 5
	}

	[Obfuscation(Exclude = true)]
	internal enum DataBaseType
	{
		XML = 1,
		JSON = 2
	}

	[Obfuscation(Exclude = true)]
	internal enum DialogCategory
	{
		TXDialog = 0,
		HTMLDialog = 1
	}

	[Obfuscation(Exclude = true)]
	internal enum DocumentPermissionsProperty
	{
		AllowCopy = 1,
		AllowFormatting = 2,
		AllowFormattingStyles = 3,
		AllowPrinting = 4,
		AllowEditingFormFields = 5,
		ReadOnly = 6
	}

	internal enum DrawingControlProperty
	{
		FillColor = 1,
		Transparency = 2,
		OutlineColor = 3,
		OutlineWidth = 4,
		Rotation = 5,
		ToggleFlipVertical = 6,
		ToggleFlipHorizontal = 7
	}

	internal enum FieldType
	{
		MergeField = 0,
		IfField = 1,
		IncludeTextField = 2,
		DateField = 3,
		NextField = 4,
		NextIfField = 5
	}

	[Obfuscation(Exclude = true)]
	internal enum FrameEventType
	{
		Moved = 1,
		Sized = 2
	}

	/// <summary>
	/// Starts at 0 with InsertionMode, unlike BarcodeControlProperty, DrawingControlProperty and
	/// DocumentPermissionsProperty, which start at 1.
	/// </summary>
	internal enum FrameProperty
	{
		InsertionMode = 0,
		Name = 1,
		ID = 2,
		HorizontalAlignment = 3,
		ZOrder = 4,
		Width = 5,
		Height = 6
	}

	/// <summary>
	/// None is 0, the default when no frame type is set.
	/// </summary>
	internal enum FrameType
	{
		None = 0,
		TextFrame = 1,
		Drawing = 2,
		Image = 3,
		Chart = 4,
		Barcode = 5,
		SignatureField = 6
	}

	/// <summary>
	/// Numbering has gaps at 13, 16, 18, 19, 21, 23, 30, 31 and 34; casting any of those integers
	/// gives a value that Enum.IsDefined rejects and that prints as a bare number.
	/// </summary>
	[Obfuscation(Exclude = true)]
	internal enum HTMLDialogType
	{
		None = 0,
		MergeFieldDialog = 1,
		IfFieldDialog = 2,
		IncludeTextFieldDialog = 3,
		DateFieldDialog = 4,
		NextIfFieldDialog = 5,
		MaxPreviewRowsDialog = 6,
		InputBoxDialog = 7,
		EditMergeBlocksDialog = 8,
		InsertMergeBlockDialog = 9,
		WaitDialog = 10,
		EditDataRelationsDialog = 11,
		CreateDataRelationDialog = 12,
		HyperlinkDialog = 14,
		OptionsDialog = 15,
		ChartDataRelDialog = 17,
		SpellCheckDialog = 20,
		LoadDictionaryDialog = 22,
		SetChartDataRelationDialog = 24,
		FontDialog = 25,
		ThesaurusDialog = 26,
		LoadThesaurusDialog = 27,
		PermissionsAddUserDialog = 28,
		CannotTrackChangeDialog = 29,
		TxDialogFrame = 32,
		MessageBoxDialog = 33,
		ManageConditionalInstructionsDialog = 35,
		ConditionalInstructionDialog = 36,
		AdvancedInstructionSettingsDialog = 37,
		InsertBookmarkDialog = 38,
		DeleteBookmarksDialog = 39,
		MergeBlockFilterAndSortDialog = 40
	}

	/// <summary>
	/// Codes 1 to 7 follow the alphabetical order of the format names.
	/// </summary>
	[Obfuscation(Exclude = true)]
	internal enum ImageFormat
	{
		Bmp = 1,
		Emf = 2,
		Gif = 3,
		Jpeg = 4,
		Png = 5,
		Tiff = 6,
		Wmf = 7
	}

	/// <summary>
	/// Numbered 0 to 47 without gaps, alphabetically by member name.
	/// </summary>
	[Obfuscation(Exclude = true)]
	internal enum InputFormatEvent
	{
		AllFrameLinesChanged = 0,
		BoldChanged = 1,
		BottomAlignedChanged = 2,
		BottomDistanceChanged = 3,
		BottomFrameLineChanged = 4,
		BoxFrameChanged = 5,
		BulletCharacterChanged = 6,
		BulletedListChanged = 7,
		CenteredChanged = 8,
		FontFamilyChanged = 9,
		FontSizeChanged = 10,
		FrameFillColorChanged = 11,
		FrameLineColorChanged = 12,
		FrameLineWidthChanged = 13,
		HangingIndentChanged = 14,
		InnerHorizontalFrameLinesChanged = 15,
		InnerVerticalFrameLinesChanged = 16,
		ItalicChanged = 17,
		JustifiedChanged = 18,
		LeftAlignedChanged = 19,
		LeftFrameLineChanged = 20,
		LeftIndentChanged = 21,
		LeftToRightChanged = 22,
		LineSpacingChanged = 23,
		NumberedListChanged = 24,
		NumberedListFormatChanged = 25,
		NumberFormatChanged = 26,
		NumberTextTypeChanged = 27,
		RightAlignedChanged = 28,
		RightFrameLineChanged = 29,
		RightIndentChanged = 30,
		RightToLeftChanged = 31,
		StandardTextTypeChanged = 32,
		StrikeoutChanged = 33,
		StructuredListChanged = 34,
		StructuredListFormatChanged = 35,
		StyleNameChanged = 36,
		StyleNamesChanged = 37,
		SubscriptChanged = 38,
		SuperscriptChanged = 39,
		TextBackColorChanged = 40,
		TextColorChanged = 41,
		TopAlignedChanged = 42,
		TopDistanceChanged = 43,
		TopFrameLineChanged = 44,
		UnderlineChanged = 45,
		UnderlineStyleChanged = 46,
		VerticallyCenteredChanged = 47
	}

	/// <summary>
	/// Deactivated is 0, so a default value reads as Deactivated.
	/// </summary>
	internal enum ItemActivationState
	{
		Deactivated = 0,
		Activated = 1
	}
}
