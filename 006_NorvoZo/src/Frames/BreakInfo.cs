namespace Frames
{
    /// <summary>
    /// The kind of break to insert; the values are the client's break type codes. A text wrapping
    /// break is a line break, a section page break starts the section on the next page.
    /// </summary>
    internal enum BreakInfo
    {
        Line,
        Column,
        Page,
        SectionNextPage,
        SectionContinuous,
        TextWrap = Line,
        SectionPage = SectionNextPage
    }
}
