/*
 * Orders the navigation steps from First at 0 to Last at 3.
 */
namespace NorvoZo.Web.Server;

enum MailMergeNavButton
{
    First,
    Previous,
    Next,
    Last
}
