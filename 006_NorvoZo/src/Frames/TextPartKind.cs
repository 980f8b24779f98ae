namespace Frames
{
    /// <summary>
    /// The kind of a text part. The values of Unknown to TextFrame are the client's text part
    /// type codes (Undefined -1, Auto 0, MainText 1, HeaderFooter 2, TextFrame 3); Body is the
    /// main text, Any matches a part of every kind.
    /// </summary>
    enum TextPartKind
    {
        Unknown = -1,
        Current,
        MainText,
        HeaderFooter,
        TextFrame,
        Any,
        Body = MainText
    }
}
