/*
 * Two resize sources: Other is 0 and TrackedChangesViewer is 1.
 */
namespace NorvoZo.Web.Server;

enum WindowResizedEventSource
{
    Other,
    TrackedChangesViewer
}
