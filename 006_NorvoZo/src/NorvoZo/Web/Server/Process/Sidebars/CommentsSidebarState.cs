using System.Reflection;

namespace NorvoZo.Web.Server.Process.Sidebars
{
    /// <summary>
    /// The states of the comments side bar sent to the client: the list of comments, then the focused one.
    /// </summary>
    [Obfuscation(Exclude = true)]
    enum CommentsSidebarState
    {
        Comments = 1,
        FocusedComment
    }
}
