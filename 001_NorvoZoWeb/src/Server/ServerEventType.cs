/*
 * Two event kinds: TXComponentsLoaded is 0 and DocumentLoaded is 1.
 */
namespace NorvoZo.Web.Server;

enum ServerEventType
{
    TXComponentsLoaded,
    DocumentLoaded
}
