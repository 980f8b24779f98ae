/*
 * Lists the controls whose IsEnabled follows the tracked editor's CanEdit.
 */
namespace NorvoZo.WPF
{
    partial class RibbonReportingTab
    {
		private enum CanEditItems
		{
			TXITEM_InsertSpecialField,
			TXITEM_FieldProperties,
			TXITEM_DeleteField,
			TXITEM_EditMergeBlocks,
		}
	}
}
