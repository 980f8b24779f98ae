namespace NorvoZo.Web
{
    /// <summary>
    /// Defines properties that the formatted text provider needs to expose in order to be 
    /// used with clear click-able options.
    /// </summary>
    public interface IFormattedText
    {
        /// <summary>
        /// Gets or sets the selection.
        /// </summary>
        Selection Selection { get; set; }
    }
}
