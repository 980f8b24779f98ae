/*
 * Two field sources, each with a merge-named alias.
 */
namespace Frames
{
    enum FieldSourceKind
    {
        Primary,
        Secondary,
        /// <summary>
        /// MergeBlock equals Primary (0); MergeField equals Secondary (1).
        /// </summary>
        MergeBlock = Primary,
        MergeField = Secondary
    }
}
