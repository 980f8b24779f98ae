// Engine stand-in: loading and saving. Plain text is read and written as it is, HTML as
// paragraphs (<p> per paragraph; tags are dropped on reading), the internal formats as the text
// in UTF-16 (with the objects of Worker/InternalFormat.cs), and PDF is written as the text lines
// on pages. Other formats are not supported.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace NorvoZo
{
    public partial class LoadSettings
    {
        internal EngineValues m_values = new EngineValues();

        public LoadSettings()
        {
        }

        public TextPart TextPart { get { return m_values.Get<TextPart>(); } set { m_values.Set(value); } }

        public bool AddParagraph { get { return m_values.Get<bool>(); } set { m_values.Set(value); } }

        public bool LoadHypertextLinks { get { return m_values.Get<bool>(); } set { m_values.Set(value); } }

        public bool LoadSubTextParts { get { return m_values.Get<bool>(); } set { m_values.Set(value); } }

        public bool LoadImages { get { return m_values.Get<bool>(); } set { m_values.Set(value); } }

        public bool LoadDocumentBackColor { get { return m_values.Get<bool>(); } set { m_values.Set(value); } }

        public ApplicationFieldFormat ApplicationFieldFormat { get { return m_values.Get<ApplicationFieldFormat>(); } set { m_values.Set(value); } }

        public string[] ApplicationFieldTypeNames { get { return m_values.Get<string[]>(); } set { m_values.Set(value); } }

        public ReportingMergeBlockFormat ReportingMergeBlockFormat { get { return m_values.Get<ReportingMergeBlockFormat>(); } set { m_values.Set(value); } }

        public string DocumentPartName { get { return m_values.Get<string>(); } set { m_values.Set(value); } }

        public string DocumentBasePath { get { return m_values.Get<string>(); } set { m_values.Set(value); } }

        public string ImageSearchPath { get { return m_values.Get<string>(); } set { m_values.Set(value); } }

        public string UserPassword { get { return m_values.Get<string>(); } set { m_values.Set(value); } }

        public string MasterPassword { get { return m_values.Get<string>(); } set { m_values.Set(value); } }

        public DocumentAccessPermissions DocumentAccessPermissions { get { return m_values.Get<DocumentAccessPermissions>(); } set { m_values.Set(value); } }

        public PDFImportSettings PDFImportSettings { get { return m_values.Get<PDFImportSettings>(); } set { m_values.Set(value); } }

        // What the load found out.
        public int BytesRead { get; internal set; }

        public StreamType LoadedStreamType { get; internal set; }

        public string LoadedFile { get; internal set; }

        public string DocumentTitle { get; internal set; }

        public string DocumentSubject { get; internal set; }

        public string DocumentKeywords { get; internal set; }

        public string Author { get; internal set; }

        public string CreatorApplication { get; internal set; }

        public string CssFileName { get; internal set; }

        public DateTime CreationDate { get; internal set; }

        public DateTime LastModificationDate { get; internal set; }

        public PageSize PageSize { get; internal set; }

        public PageMargins PageMargins { get; internal set; }
    }

    /// <summary>
    /// A certificate to sign a saved document with, and the time stamp server to ask.
    /// </summary>
    public partial class DigitalSignature
    {
        public DigitalSignature(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate, string timeServerUrl)
        {
            Certificate = certificate;
            TimeServerUrl = timeServerUrl;
        }

        public System.Security.Cryptography.X509Certificates.X509Certificate2 Certificate { get; private set; }

        public string TimeServerUrl { get; private set; }
    }

    public partial class SaveSettings
    {
        internal EngineValues m_values = new EngineValues();

        public SaveSettings()
        {
        }

        public TextPart TextPart { get { return m_values.Get<TextPart>(); } set { m_values.Set(value); } }

        public OmittedContent OmittedContent { get { return m_values.Get<OmittedContent>(); } set { m_values.Set(value); } }

        public ImageSaveMode ImageSaveMode { get { return m_values.Get<ImageSaveMode>(); } set { m_values.Set(value); } }

        public ReportingMergeBlockFormat ReportingMergeBlockFormat { get { return m_values.Get<ReportingMergeBlockFormat>(); } set { m_values.Set(value); } }

        public bool SaveDocumentBackColor { get { return m_values.Get<bool>(); } set { m_values.Set(value); } }

        public string DocumentTitle { get { return m_values.Get<string>(); } set { m_values.Set(value); } }

        public string DocumentSubject { get { return m_values.Get<string>(); } set { m_values.Set(value); } }

        public string[] DocumentKeywords { get { return m_values.Get<string[]>(); } set { m_values.Set(value); } }

        public string Author { get { return m_values.Get<string>(); } set { m_values.Set(value); } }

        public string CreatorApplication { get { return m_values.Get<string>(); } set { m_values.Set(value); } }

        public DateTime CreationDate { get { return m_values.Get<DateTime>(); } set { m_values.Set(value); } }

        public DateTime LastModificationDate { get { return m_values.Get<DateTime>(); } set { m_values.Set(value); } }

        public string UserPassword { get { return m_values.Get<string>(); } set { m_values.Set(value); } }

        public string MasterPassword { get { return m_values.Get<string>(); } set { m_values.Set(value); } }

        public string[] DocumentLevelJavaScriptActions { get { return m_values.Get<string[]>(); } set { m_values.Set(value); } }

        public int ImageCompressionQuality { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public int ImageExportFilterIndex { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public int ImageMaxResolution { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public CssSaveMode CssSaveMode { get { return m_values.Get<CssSaveMode>(); } set { m_values.Set(value); } }

        public DocumentAccessPermissions DocumentAccessPermissions { get { return m_values.Get<DocumentAccessPermissions>(); } set { m_values.Set(value); } }

        public DigitalSignature DigitalSignature { get { return m_values.Get<DigitalSignature>(); } set { m_values.Set(value); } }

        // What the save found out.
        public int BytesWritten { get; internal set; }
    }

    public partial class ObteZoCore
    {
        /// <summary>
        /// Replaces the text with a document given as a string.
        /// </summary>
        internal void Load(string data, StreamType streamType, LoadSettings settings)
        {
            string text = ReadString(data, streamType, settings);
            ClearItems();
            Text = text;
        }

        internal void Load(byte[] data, StreamType streamType, LoadSettings settings)
        {
            string text = ReadBytes(data, streamType, settings);
            ClearItems();
            Text = text;
            ReadItems(data, streamType);
        }

        internal void Save(out string data, StreamType streamType, SaveSettings settings)
        {
            data = WriteString(m_text, streamType, settings);
        }

        internal void Save(out byte[] data, StreamType streamType, SaveSettings settings)
        {
            data = WriteItems(WriteBytes(m_text, streamType, settings, this), streamType);
        }

        internal static NotSupportedException UnsupportedFormat(StreamType streamType)
        {
            return new NotSupportedException("The format " + streamType + " is not supported.");
        }

        /// <summary>
        /// The text of a document given as a string.
        /// </summary>
        internal static string ReadString(string data, StreamType streamType, LoadSettings settings)
        {
            string text;
            switch (streamType)
            {
                case StreamType.PlainText:
                case StreamType.PlainAnsiText:
                    text = data ?? string.Empty;
                    break;
                case StreamType.HTMLFormat:
                    text = HtmlToText(data ?? string.Empty, settings);
                    break;
                default:
                    throw UnsupportedFormat(streamType);
            }
            text = text.Replace("\r\n", "\n").Replace('\r', '\n');
            if (settings != null)
            {
                settings.LoadedStreamType = streamType;
                settings.BytesRead = (data ?? string.Empty).Length * 2;
                // text and HTML give no page format: the document has the default page
                settings.PageSize = new PageSize(850, 1100);
                settings.PageMargins = new PageMargins(100, 100, 100, 100);
                if (settings.AddParagraph && !text.EndsWith("\n"))
                    text += "\n";
            }
            return text;
        }

        internal static string ReadBytes(byte[] data, StreamType streamType, LoadSettings settings)
        {
            switch (streamType)
            {
                case StreamType.InternalFormat:
                case StreamType.InternalUnicodeFormat:
                    string text = ReadString(Encoding.Unicode.GetString(data ?? new byte[0]).Split('\0')[0], StreamType.PlainText, settings);
                    if (settings != null)
                        settings.LoadedStreamType = streamType;
                    return text;
                case StreamType.PlainText:
                case StreamType.HTMLFormat:
                    return ReadString(Encoding.UTF8.GetString(data ?? new byte[0]), streamType, settings);
                case StreamType.PlainAnsiText:
                    return ReadString(Encoding.Default.GetString(data ?? new byte[0]), streamType, settings);
            }
            throw UnsupportedFormat(streamType);
        }

        internal static string WriteString(string text, StreamType streamType, SaveSettings settings)
        {
            string data;
            switch (streamType)
            {
                case StreamType.PlainText:
                case StreamType.PlainAnsiText:
                    data = text.Replace("\n", "\r\n");
                    break;
                case StreamType.HTMLFormat:
                    StringBuilder html = new StringBuilder("<!DOCTYPE html>\r\n<html>\r\n<head>\r\n<meta charset=\"utf-8\">\r\n");
                    if (settings != null && settings.DocumentTitle != null)
                        html.Append("<title>").Append(WebUtility.HtmlEncode(settings.DocumentTitle)).Append("</title>\r\n");
                    html.Append("</head>\r\n<body>\r\n");
                    foreach (string paragraph in text.Split('\n'))
                        html.Append("<p>").Append(WebUtility.HtmlEncode(paragraph)).Append("</p>\r\n");
                    data = html.Append("</body>\r\n</html>\r\n").ToString();
                    break;
                default:
                    throw UnsupportedFormat(streamType);
            }
            if (settings != null)
                settings.BytesWritten = data.Length * 2;
            return data;
        }

        internal static byte[] WriteBytes(string text, StreamType streamType, SaveSettings settings, ObteZoCore layout)
        {
            byte[] data;
            switch (streamType)
            {
                case StreamType.InternalFormat:
                case StreamType.InternalUnicodeFormat:
                    data = Encoding.Unicode.GetBytes(text);
                    break;
                case StreamType.PlainText:
                case StreamType.HTMLFormat:
                    data = Encoding.UTF8.GetBytes(WriteString(text, streamType, null));
                    break;
                case StreamType.PlainAnsiText:
                    data = Encoding.Default.GetBytes(WriteString(text, streamType, null));
                    break;
                case StreamType.AdobePDF:
                case StreamType.AdobePDFA:
                    ObteZoCore pages = new ObteZoCore();
                    if (layout != null)
                    {
                        pages.PageSize = layout.PageSize;
                        pages.PageMargins = layout.PageMargins;
                    }
                    pages.Text = text;
                    data = pages.WritePdf(settings);
                    break;
                default:
                    throw UnsupportedFormat(streamType);
            }
            if (settings != null)
                settings.BytesWritten = data.Length;
            return data;
        }

        /// <summary>
        /// The paragraphs of an HTML document: block elements and line breaks end a paragraph,
        /// other tags are dropped and character references decoded.
        /// </summary>
        private static string HtmlToText(string html, LoadSettings settings)
        {
            Match title = Regex.Match(html, @"<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (title.Success && settings != null)
                settings.DocumentTitle = WebUtility.HtmlDecode(title.Groups[1].Value.Trim());
            Match body = Regex.Match(html, @"<body[^>]*>(.*)</body>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (body.Success)
                html = body.Groups[1].Value;
            html = Regex.Replace(html, @"<(script|style|head)[^>]*>.*?</\1>", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            html = Regex.Replace(html, @"\s+", " ");
            html = Regex.Replace(html, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"</(p|div|h[1-6]|li|tr|table|blockquote|pre)\s*>", "\n", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"<[^>]*>", string.Empty);
            string[] lines = WebUtility.HtmlDecode(html).Split('\n');
            for (int i = 0; i < lines.Length; i++)
                lines[i] = lines[i].Trim();
            return string.Join("\n", lines).TrimEnd('\n');
        }

        /// <summary>
        /// A PDF of the layout: each page with its text lines in Helvetica 10 pt.
        /// </summary>
        internal byte[] WritePdf(SaveSettings settings)
        {
            List<LayoutLine> lines = LayoutLines();
            int pageCount = lines.Count == 0 ? 1 : lines[lines.Count - 1].Page + 1;
            float width = PageSize.Width * 0.72f, height = PageSize.Height * 0.72f;
            List<string> objects = new List<string>();
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            StringBuilder kids = new StringBuilder();
            for (int p = 0; p < pageCount; p++)
                kids.Append(4 + 2 * p).Append(" 0 R ");
            objects.Add("<< /Type /Pages /Kids [" + kids + "] /Count " + pageCount + " >>");
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            for (int p = 0; p < pageCount; p++)
            {
                StringBuilder content = new StringBuilder("BT /F1 10 Tf\n");
                foreach (LayoutLine line in lines)
                {
                    if (line.Page != p)
                        continue;
                    float x = (float)PageMargins.Left * 0.72f;
                    float y = height - (float)PageMargins.Top * 0.72f - (line.IndexInPage + 1) * LineHeightTwips / 20f;
                    string text = m_text.Substring(line.Start, line.Length).TrimEnd('\n');
                    content.Append("1 0 0 1 ").Append(Pdf(x)).Append(' ').Append(Pdf(y)).Append(" Tm (")
                        .Append(text.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj\n");
                }
                content.Append("ET");
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + Pdf(width) + " " + Pdf(height) +
                    "] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * p) + " 0 R >>");
                objects.Add("<< /Length " + Encoding.GetEncoding(1252).GetByteCount(content.ToString()) + " >>\nstream\n" + content + "\nendstream");
            }
            AddPdfScripts(objects, settings);
            if (settings != null && settings.DocumentTitle != null)
                objects.Add("<< /Title (" + settings.DocumentTitle.Replace("(", "\\(").Replace(")", "\\)") + ") >>");
            Encoding ansi = Encoding.GetEncoding(1252);
            MemoryStream pdf = new MemoryStream();
            List<long> offsets = new List<long>();
            Action<string> write = s => { byte[] b = ansi.GetBytes(s); pdf.Write(b, 0, b.Length); };
            write("%PDF-1.4\n");
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Length);
                write((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            long xref = pdf.Length;
            write("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
            foreach (long offset in offsets)
                write(offset.ToString("D10") + " 00000 n \n");
            write("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R" +
                (settings != null && settings.DocumentTitle != null ? " /Info " + objects.Count + " 0 R" : string.Empty) +
                " >>\nstartxref\n" + xref + "\n%%EOF\n");
            return pdf.ToArray();
        }

        private static string Pdf(float value)
        {
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }
    }
}
