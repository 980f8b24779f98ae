/*
 * Two actions: Subscribe is 0 and Unsubscribe is 1.
 */
namespace NorvoZo.Web.Server;

enum ObteZoEventAction
{
    Subscribe,
    Unsubscribe
}
