/*
 * Names every ribbon item of the reporting tab, including gallery, header and drop-down entries
 * that the public enums leave out. Besides naming items, the member names serve as resource keys.
 * The tab turns a member name into a localized string key by swapping its leading part, as it does
 * for the merge field table header.
 */
using System.Reflection;

namespace NorvoZo.WPF
{
    public partial class RibbonReportingTab
    {
        [Obfuscation(Exclude = true)]
        internal enum InternalRibbonItem
        {
            TXITEM_DataSourceGroup,
            TXITEM_DataSource,
            TXITEM_DataSource_LoadXMLFile,
            TXITEM_DataSource_LoadAssembly,
            TXITEM_DataSource_LoadJSON,
            TXITEM_SelectMasterTable,
            TXITEM_SelectMasterTable_Gallery,
            TXITEM_SelectMasterTable_TablesHeader,
            TXITEM_EditDataRelations,
            TXITEM_MergeFieldsGroup,
            TXITEM_InsertMergeField,
            TXITEM_InsertMergeField_Gallery,
            /// <summary>
            /// RibbonReportingTab replaces TXITEM with HEADER in this name to look up the merge
            /// field gallery header text.
            /// </summary>
            TXITEM_InsertMergeField_TablesHeader,
            TXITEM_InsertMergeField_InsertCustomMergeField,
            TXITEM_InsertMergeField_HighlightMergeFields,
            TXITEM_InsertSpecialField,
            TXITEM_InsertSpecialField_IF,
            TXITEM_InsertSpecialField_IncludeText,
            TXITEM_InsertSpecialField_Date,
            TXITEM_InsertSpecialField_Next,
            TXITEM_InsertSpecialField_NextIf,
            TXITEM_FieldProperties,
            TXITEM_DeleteField,
            TXITEM_MergeBlocksGroup,
            TXITEM_InsertMergeBlock,
            TXITEM_InsertMergeBlock_Gallery,
            TXITEM_InsertMergeBlock_TablesHeader,
            TXITEM_InsertMergeBlock_InsertCustomMergeBlock,
            TXITEM_InsertMergeBlock_HighlightMergeBlocks,
            TXITEM_EditMergeBlocks,
            TXITEM_ViewGroup,
            TXITEM_FieldNavigation,
        }
    }
}
