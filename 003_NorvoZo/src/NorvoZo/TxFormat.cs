/*
 * Numbers text formats consecutively, each member one more than the one before.
 */
namespace NorvoZo
{
    internal enum TxFormat
    {
        /// <summary>
        /// Starts at 1, so 0 matches no member, and TF_FORMAT_DOCX ends at 16.
        /// </summary>
        TF_FORMAT_AUTO = 1,
        TF_FORMAT_USER,
    
        TF_FORMAT_TEXTA,
        TF_FORMAT_ANSI,
    
        TF_FORMAT_TXA,
               
        TF_FORMAT_HTML,
        TF_FORMAT_RTF,
    
        TF_FORMAT_UNICODE,
        TF_FORMAT_TEXTW,
        TF_FORMAT_TXW,
        TF_FORMAT_WORD,
 
        TF_FORMAT_XML,
        TF_FORMAT_CSS,
        TF_FORMAT_PDF,
        TF_FORMAT_HTML_UTF8,
        TF_FORMAT_DOCX,
    }
}
