namespace NorvoZo.Web
{
    /// <summary>
    /// Defines the component render mode.
    /// </summary>
    public enum ComponentRenderMode
    {
        /// <summary>
        /// Renders the component image as bitmap. Selected components will be scaled.
        /// </summary>
        Bitmap = 1,
        /// <summary>
        /// Renders the component image as vectors. 
        /// Drawings and charts will preserve their quality for selection.
        /// </summary>
        Vector = 2,
        /// <summary>
        /// Automatically switches between Vector and Bitmap depending on the document content. 
        /// For selection with many shapes, the render mode switches to Bitmap to reduce CPU usage.
        /// Note: If changed, the scale factor for the selection changes.
        /// </summary>
        Auto = 3
    }
}
