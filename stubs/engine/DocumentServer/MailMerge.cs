// Engine stand-in: the mail merge of the document server. A merge block is a sub text part whose
// name starts with the merge block prefix.
namespace NorvoZo.DocumentServer
{
    public class MailMerge
    {
        public const string MergeBlockNamePrefix = "txmb_";
    }
}
