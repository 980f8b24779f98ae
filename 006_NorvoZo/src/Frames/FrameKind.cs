namespace Frames
{
    /// <summary>
    /// The kind of a frame; the values are the client's frame type codes, so Other is 0.
    /// </summary>
    internal enum FrameKind
    {
        Other,
        Text2,
        Drawing2,
        Image2,
        Chart2,
        Barcode2,
        Signature
    }
}
