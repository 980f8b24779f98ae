/*
 * Numbers visual elements from ControlChars at 0 to FrameAnchors at 5.
 */
namespace NorvoZo.Web.Server;

enum VisualElement
{
    ControlChars,
    TextFrameMarkerLines,
    BookmarkMarkers,
    TableGridLines,
    DrawingMarkerLines,
    FrameAnchors
}
