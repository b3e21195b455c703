// Stand-in for Aspose.Words, which is not served here: loads the RTF (through RtfPipe) or DOCX
// (through DocumentFormat.OpenXml) that PdfFocus writes, as paragraphs of text and hyperlinks, and saves
// them as RTF, MHTML (MimeKit), XPS and OpenXPS (zip packages with DejaVu Sans embedded) or EMF (one
// text record a line). It keeps no layout: the pages of XPS and the lines of EMF are plain text lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using Aspose.Words.Fields;
using DocumentFormat.OpenXml.Packaging;
using MimeKit;
using SautinSoft;

namespace Aspose.Words
{
    public enum SaveFormat
    {
        Rtf,
        Mhtml,
        Xps,
        OpenXps,
        Emf
    }

    public class Range
    {
        /// <summary>
        /// Holds only hyperlinks, while Aspose.Words' Range.Fields gives every field in the range.
        /// </summary>
        public List<FieldHyperlink> Fields { get; } = new List<FieldHyperlink>();
    }

    public class Document
    {
        private readonly List<List<object>> paragraphs = new List<List<object>>();

        public Range Range { get; } = new Range();

        /// <summary>
        /// The format is chosen only by whether the file begins with an RTF header, anything else
        /// being opened as DOCX, and only paragraph text and hyperlinks are kept; Aspose.Words
        /// detects many formats and loads formatting, images and the full node tree.
        /// </summary>
        public Document(string strFileName)
        {
            string strText = File.ReadAllText(strFileName);
            if (strText.StartsWith("{\\rtf"))
            {
                string strHtml = RtfPipe.Rtf.ToHtml(strText);
                foreach (Match paragraph in Regex.Matches(strHtml, @"<p\b[^>]*>(.*?)</p>", RegexOptions.Singleline))
                {
                    List<object> inlines = new List<object>();
                    foreach (Match inline in Regex.Matches(paragraph.Groups[1].Value, @"<a\b[^>]*href=""([^""]*)""[^>]*>(.*?)</a>|(?:(?!<a\b).)+", RegexOptions.Singleline))
                        inlines.Add(inline.Groups[1].Success ? new FieldHyperlink(WebUtility.HtmlDecode(inline.Groups[1].Value), PlainText(inline.Groups[2].Value)) : (object)PlainText(inline.Value));
                    Add(inlines);
                }
            }
            else
            {
                using (WordprocessingDocument word = WordprocessingDocument.Open(strFileName, false))
                {
                    foreach (DocumentFormat.OpenXml.Wordprocessing.Paragraph paragraph in word.MainDocumentPart.Document.Body.Descendants<DocumentFormat.OpenXml.Wordprocessing.Paragraph>())
                        Add(paragraph.ChildElements.Select(element => element is DocumentFormat.OpenXml.Wordprocessing.Hyperlink ? new FieldHyperlink(word.MainDocumentPart.HyperlinkRelationships.First(link => link.Id == ((DocumentFormat.OpenXml.Wordprocessing.Hyperlink)element).Id).Uri.OriginalString, element.InnerText) : (object)element.InnerText).ToList());
                }
            }
        }

        private static string PlainText(string strHtml)
        {
            return WebUtility.HtmlDecode(Regex.Replace(strHtml, @"<[^>]*>", ""));
        }

        private void Add(List<object> inlines)
        {
            paragraphs.Add(inlines);
            Range.Fields.AddRange(inlines.OfType<FieldHyperlink>());
        }

        private string Join(Func<string, string> text, Func<FieldHyperlink, string> link)
        {
            return string.Join("\n", paragraphs.Select(inlines => string.Concat(inlines.Select(inline => inline is FieldHyperlink ? link((FieldHyperlink)inline) : text((string)inline)))));
        }

        public void Save(string strFileName, SaveFormat saveFormat)
        {
            List<string> lines = Aspose.Html.Rendering.Device.Wrap(Join(s => s, link => link.Result), 90);

            // The RTF has Arial as its only font and no formatting, while Aspose.Words writes the
            // document's own fonts and formatting.
            if (saveFormat == SaveFormat.Rtf)
                PdfFocus.WriteRtf(strFileName, Join(PdfFocus.RtfEscape, link => "{\\field{\\*\\fldinst HYPERLINK \"" + PdfFocus.RtfEscape(link.Address) + "\"}{\\fldrslt " + PdfFocus.RtfEscape(link.Result) + "}}").Split('\n'));
            else if (saveFormat == SaveFormat.Mhtml)
            {
                // The MHTML holds one HTML part with no styles or embedded resources, unlike
                // Aspose.Words.
                MimeMessage message = new MimeMessage();
                message.Body = new Multipart("related") { new TextPart("html") { Text = "<html><body><p>" + Join(WebUtility.HtmlEncode, link => "<a href=\"" + WebUtility.HtmlEncode(link.Address) + "\">" + WebUtility.HtmlEncode(link.Result) + "</a>").Replace("\n", "</p>\r\n<p>") + "</p></body></html>" } };
                message.WriteTo(strFileName);
            }
            else if (saveFormat == SaveFormat.Emf)
                File.WriteAllBytes(strFileName, Emf(lines));
            else
                SaveXps(strFileName, lines, saveFormat == SaveFormat.Xps ? "http://schemas.microsoft.com/xps/2005/06" : "http://schemas.openxps.org/oxps/v1.0");
        }

        private static void SaveXps(string strFileName, List<string> lines, string strNamespace)
        {
            using (ZipArchive zip = new ZipArchive(File.Create(strFileName), ZipArchiveMode.Create))
            {
                Action<string, string> add = (strPart, strXml) =>
                {
                    using (StreamWriter writer = new StreamWriter(zip.CreateEntry(strPart).Open()))
                        writer.Write(strXml);
                };
                add("[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"fdseq\" ContentType=\"application/vnd.ms-package.xps-fixeddocumentsequence+xml\"/><Default Extension=\"fdoc\" ContentType=\"application/vnd.ms-package.xps-fixeddocument+xml\"/><Default Extension=\"fpage\" ContentType=\"application/vnd.ms-package.xps-fixedpage+xml\"/><Default Extension=\"ttf\" ContentType=\"application/vnd.ms-opentype\"/></Types>");
                add("_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"R0\" Type=\"" + strNamespace + "/fixedrepresentation\" Target=\"/FixedDocumentSequence.fdseq\"/></Relationships>");
                add("FixedDocumentSequence.fdseq", "<FixedDocumentSequence xmlns=\"" + strNamespace + "\"><DocumentReference Source=\"/Documents/1/FixedDocument.fdoc\"/></FixedDocumentSequence>");
                StringBuilder document = new StringBuilder("<FixedDocument xmlns=\"" + strNamespace + "\">");
                for (int intPage = 0; intPage * 60 < lines.Count; intPage++)
                {
                    document.Append("<PageContent Source=\"Pages/" + intPage + ".fpage\"/>");
                    add("Documents/1/Pages/" + intPage + ".fpage", "<FixedPage xmlns=\"" + strNamespace + "\" Width=\"816\" Height=\"1056\" xml:lang=\"und\">" + string.Concat(lines.Skip(intPage * 60).Take(60).Select((strLine, intLine) => strLine.Length == 0 ? "" : "<Glyphs FontUri=\"/Resources/DejaVuSans.ttf\" FontRenderingEmSize=\"12\" OriginX=\"48\" OriginY=\"" + (60 + intLine * 16) + "\" Fill=\"#FF000000\" UnicodeString=\"" + (strLine.StartsWith("{") ? "{}" : "") + SecurityElement.Escape(strLine) + "\"/>")) + "</FixedPage>");
                }
                add("Documents/1/FixedDocument.fdoc", document + "</FixedDocument>");
                byte[] font = File.ReadAllBytes(Aspose.Html.Rendering.Device.FontPath);
                using (Stream stream = zip.CreateEntry("Resources/DejaVuSans.ttf").Open())
                    stream.Write(font, 0, font.Length);
            }
        }

        private static byte[] Emf(List<string> lines)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            Action<int[]> write = values => Array.ForEach(values, writer.Write);
            int intHeight = lines.Count * 16 + 40;

            write(new[] { 1, 88, 0, 0, 816, intHeight, 0, 0, 816 * 2646 / 100, intHeight * 2646 / 100, 0x464D4520, 0x10000, 0, 0, 1, 0, 0, 0, 1024, 768, 271, 203 });
            for (int intLine = 0; intLine < lines.Count; intLine++)
            {
                int intChars = lines[intLine].Length;
                int intString = (intChars * 2 + 3) / 4 * 4;
                write(new[] { 84, 76 + intString + intChars * 4, 0, 0, -1, -1, 1, 0, 0, 48, 20 + intLine * 16, intChars, 76, 0, 0, 0, -1, -1, 76 + intString });
                writer.Write(Encoding.Unicode.GetBytes(lines[intLine].PadRight(intString / 2, '\0')));
                write(Enumerable.Repeat(8, intChars).ToArray());
            }
            write(new[] { 14, 20, 0, 16, 20 });
            stream.Position = 48;
            write(new[] { (int)stream.Length, lines.Count + 2 });
            return stream.ToArray();
        }
    }
}

namespace Aspose.Words.Fields
{
    public class FieldHyperlink
    {
        internal readonly string Result;

        internal FieldHyperlink(string strAddress, string strResult)
        {
            Address = strAddress;
            Result = strResult;
        }

        public string Address { get; set; }
    }
}
