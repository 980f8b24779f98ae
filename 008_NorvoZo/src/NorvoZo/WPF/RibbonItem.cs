/*
 * Publicly lists the reporting tab's item names in two sets: one for the tab's top-level groups
 * and buttons, and one for entries inside their drop-downs. Gallery entries that appear in the
 * internal item list are not part of either set. Each name matches the internal item of the same
 * name.
 */
namespace NorvoZo.WPF
{
    public partial class RibbonReportingTab
    {

        /// <summary>
        /// Specifies ribbon tab item name.
        /// </summary>
        public enum RibbonItem
        {
            TXITEM_DataSourceGroup,
            TXITEM_DataSource,
            TXITEM_SelectMasterTable,
            TXITEM_EditDataRelations,
            TXITEM_MergeFieldsGroup,
            TXITEM_InsertMergeField,
            TXITEM_InsertSpecialField,
            TXITEM_FieldProperties,
            TXITEM_DeleteField,
            TXITEM_MergeBlocksGroup,
            TXITEM_InsertMergeBlock,
            TXITEM_EditMergeBlocks,
            TXITEM_ViewGroup,
            TXITEM_FieldNavigation,
        }

        /// <summary>
        /// Specifies a drop-down item name.
        /// </summary>
        public enum RibbonDropDownItem
        {
            /// <summary>
            /// Drop-down entries are named after their parent item plus a suffix, so each entry can
            /// be matched to its button.
            /// </summary>
            TXITEM_DataSource_LoadXMLFile,
            TXITEM_DataSource_LoadAssembly,
            TXITEM_DataSource_LoadJSON,
            TXITEM_SelectMasterTable_TablesHeader,
            TXITEM_InsertMergeField_TablesHeader,
            TXITEM_InsertMergeField_InsertCustomMergeField,
            TXITEM_InsertMergeField_HighlightMergeFields,
            TXITEM_InsertSpecialField_IF,
            TXITEM_InsertSpecialField_IncludeText,
            TXITEM_InsertSpecialField_Date,
            TXITEM_InsertSpecialField_Next,
            TXITEM_InsertSpecialField_NextIf,
            TXITEM_InsertMergeBlock_TablesHeader,
            TXITEM_InsertMergeBlock_InsertCustomMergeBlock,
            TXITEM_InsertMergeBlock_HighlightMergeBlocks,
        }
    }
}
