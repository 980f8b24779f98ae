using System.Reflection;

namespace NorvoZo.Web.Server.Process.Sidebars
{
    /// <summary>
    /// The events of the comments side bar sent by the client; numbering starts at 1.
    /// </summary>
    [Obfuscation(Exclude = true)]
    enum CommentsSidebarEventType
    {
        ReplySent = 1,
        CommentDeleted,
        EditComment,
        CommentClicked
    }
}
