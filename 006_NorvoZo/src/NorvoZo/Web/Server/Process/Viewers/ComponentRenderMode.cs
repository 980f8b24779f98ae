namespace NorvoZo.Web.Server.Process.Viewers
{
    /// <summary>
    /// How a viewer sends its image: as bitmap tiles, as SVG, or chosen from the measured network
    /// speed. The values are the render mode codes of the client's settings.
    /// </summary>
    internal enum ComponentRenderMode
    {
        Bitmap = 1,
        Vector = 2,
        Auto = 3
    }
}
