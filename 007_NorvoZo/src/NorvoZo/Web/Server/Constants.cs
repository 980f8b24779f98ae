using System.Reflection;

namespace NorvoZo.Web.Server
{
	/// <summary>
	/// Defines the database type.
	/// </summary>
	[Obfuscation(Exclude = true)]
	internal enum DataBaseType
	{
		/// <summary>
		/// XML data base type
		/// </summary>
		XML = 1,
		/// <summary>
		/// JSON data base type
		/// </summary>
		JSON = 2
	}

	/// <summary>
	/// Specifies the category of the dialog
	/// </summary>
	[Obfuscation(Exclude = true)]
	internal enum DialogCategory
	{
		/// <summary>
		/// TurboMerge dialogs
		/// </summary>
		TXDialog = 0,
		/// <summary>
		/// HTML dialogs
		/// </summary>
		HTMLDialog = 1
	}

	/// <summary>
	/// Defines the document permission properties.
	/// </summary>
	[Obfuscation(Exclude = true)]
	internal enum DocumentPermissionsProperty
	{
		/// <summary>
		/// These are plain ids, not flags. AllowFormattingStyles is 3, which equals AllowCopy |
		/// AllowFormatting, so values must not be combined.
		/// </summary>
		AllowCopy = 0x00000001,
		AllowFormatting = 0x00000002,
		AllowFormattingStyles = 0x00000003,
		AllowPrinting = 0x00000004,
		AllowEditingFormFields = 0x00000005,
		ReadOnly = 0x00000006
	}

	[Obfuscation(Exclude = true)]
	internal enum InputFormatEvent
	{
		/// <summary>
		/// Values run from 0 to 47 without gaps, in name order. Each value is explicit, so a new
		/// name needs a new number rather than shifting the existing ones.
		/// </summary>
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
	/// Specifies the type of the frame to be changed. 
	/// </summary>
	[Obfuscation(Exclude = true)]
	internal enum FrameEventType
	{
		/// <summary>
		/// Moves the selected HTML frame.
		/// </summary>
		Moved = 0x00000001,
		/// <summary>
		/// Resizes the selected HTML frame.
		/// </summary>
		Sized = 0x00000002
	}

	/// <summary>
	/// Defines the image format.
	/// </summary>
	[Obfuscation(Exclude = true)]
	internal enum ImageFormat
	{
		/// <summary>
		/// Bmp file.
		/// </summary>
		Bmp = 1,

		/// <summary>
		/// Emf file.
		/// </summary>
		Emf = 2,

		/// <summary>
		/// Gif file.
		/// </summary>
		Gif = 3,

		/// <summary>
		/// Jpeg file.
		/// </summary>
		Jpeg = 4,

		/// <summary>
		/// Png file.
		/// </summary>
		Png = 5,

		/// <summary>
		/// Tiff file.
		/// </summary>
		Tiff = 6,

		/// <summary>
		/// Wmf file.
		/// </summary>
		Wmf = 7
	}

  /// <summary>
  /// Defines the kind of clipboard paste format buttons on the HTMLDialogType.ClientPasteDialog
  /// </summary>
  [Obfuscation(Exclude = true)]
  internal enum ClipboardFormatButton
  {
    /// <summary>
    /// Provides the option to paste formatted text.
    /// </summary>
    FormattedText = 0x00000001,
    /// <summary>
    /// Provides the option to paste unformatted text.
    /// </summary>
    UnformattedText = 0x00000002,
    /// <summary>
    /// Provides the option to paste an image.
    /// </summary>
    Image = 0x00000003,
    /// <summary>
    /// Provides the option to paste a text frame.
    /// </summary>
    TextFrame = 0x00000004,
    /// <summary>
    /// Provides the option to paste a chart.
    /// </summary>
    Chart = 0x00000005,
    /// <summary>
    /// Provides the option to paste a barcode.
    /// </summary>
    Barcode = 0x00000006,
    /// <summary>
    /// Provides the option to paste a drawing object.
    /// </summary>
    Drawing = 0x00000007
  }

	/// <summary>
	/// Defines HTML dialog types.
	/// </summary>
	[Obfuscation(Exclude = true)]
	internal enum HTMLDialogType
	{
		/// <summary>
		/// Returns the actual value.
		/// </summary>
		None = 0,
		/// <summary>
		/// Specifies the Merge Field dialog.
		/// </summary>
		MergeFieldDialog,
		/// <summary>
		/// Specifies the If Field dialog.
		/// </summary>
		IfFieldDialog,
		/// <summary>
		/// Specifies the Include Text Field dialog.
		/// </summary>
		IncludeTextFieldDialog,
		/// <summary>
		/// Specifies the Date Field dialog.
		/// </summary>
		DateFieldDialog,
		/// <summary>
		/// Specifies the NextIf Field dialog.
		/// </summary>
		NextIfFieldDialog,
		/// <summary>
		/// Specifies the Max Preview Rows dialog.
		/// </summary>
		MaxPreviewRowsDialog,
		/// <summary>
		/// Specifies the Input Box dialog.
		/// </summary>
		InputBoxDialog,
		/// <summary>
		/// Implicit values continue from the member before. InputBoxDialog is 7, so this one is 8
		/// and CreateDataRelationDialog is 12.
		/// </summary>
		EditMergeBlocksDialog,

		InsertMergeBlockDialog,

		WaitDialog,

		EditDataRelationsDialog,

		CreateDataRelationDialog,

		/// <summary>
		/// The explicit value skips 13. Reordering members or removing an explicit value renumbers
		/// every implicit member after it.
		/// </summary>
		HyperlinkDialog = 14,

		OptionsDialog,

		/// <summary>
		/// 16 is skipped, so SaveDocumentAsDialog is 18 and LoadDictionaryDialog is 22.
		/// </summary>
		ChartDataRelDialog = 17,

		SaveDocumentAsDialog,

		ClientPasteDialog,

		SpellCheckDialog,

		OpenFileDialog,

		LoadDictionaryDialog,

		/// <summary>
		/// 23 is skipped, so FontDialog is 25 and CannotTrackChangeDialog is 29.
		/// </summary>
		SetChartDataRelationDialog = 24,

		FontDialog,

		ThesaurusDialog,

		LoadThesaurusDialog,

		PermissionsAddUserDialog,

		CannotTrackChangeDialog,

		/// <summary>
		/// 30 is skipped, so TxDialogFrame is 32.
		/// </summary>
		InsertDocumentFileDialog = 31,

		TxDialogFrame,

		MessageBoxDialog,

		FileSaveQuestionDialog,

		ManageConditionalInstructionsDialog,

		ConditionalInstructionDialog,

		AdvancedInstructionSettingsDialog,

		InsertBookmarkDialog,

		DeleteBookmarksDialog,

    /// <summary>
    /// Last member, with the implicit value 40.
    /// </summary>
    MergeBlockFilterAndSortDialog
	}
}
