// Stand-in for SautinSoft.PdfFocus, which is not served here: writes the text of each PDF page, read with
// PdfPig, as Text, HTML, RTF or DOCX (DocumentFormat.OpenXml). It keeps the lines, not the layout.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using UglyToad.PdfPig;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;

namespace SautinSoft
{
    public class PdfFocus
    {
        public class CWordOptions
        {
            public enum eWordDocument
            {
                Rtf,
                Docx
            }

            public eWordDocument Format { get; set; }
        }

        private readonly List<string> pages = new List<string>();

        public CWordOptions WordOptions { get; } = new CWordOptions();

        public int PageCount
        {
            get { return pages.Count; }
        }

        public void OpenPdf(string strPath)
        {
            pages.Clear();
            using (PdfDocument document = PdfDocument.Open(strPath))
                pages.AddRange(document.GetPages().Select(page => ContentOrderTextExtractor.GetText(page).Replace("\r", "")));
        }

        public void ClosePdf()
        {
            pages.Clear();
        }

        private IEnumerable<string> Lines()
        {
            return pages.SelectMany(strPage => strPage.Split('\n'));
        }

        /// <summary>
        /// Returns 0 on every path; a failure throws instead of giving the nonzero error code that
        /// PdfFocus returns.
        /// </summary>
        public int ToText(string strPath)
        {
            File.WriteAllText(strPath, string.Join("\r\n", Lines()));
            return 0;
        }

        public int ToHtml(string strPath)
        {
            File.WriteAllText(strPath, "<!DOCTYPE html>\r\n<html><head><meta charset=\"utf-8\"></head><body>\r\n" + string.Concat(Lines().Select(strLine => "<p>" + strLine.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;") + "</p>\r\n")) + "</body></html>");
            return 0;
        }

        public int ToWord(string strPath)
        {
            if (WordOptions.Format == CWordOptions.eWordDocument.Docx)
            {
                using (WordprocessingDocument document = WordprocessingDocument.Create(strPath, WordprocessingDocumentType.Document))
                    document.AddMainDocumentPart().Document = new Document(new Body(Lines().Select(strLine => new Paragraph(new Run(new Text(strLine) { Space = SpaceProcessingModeValues.Preserve })))));
            }
            else
                WriteRtf(strPath, Lines().Select(RtfEscape));
            return 0;
        }

        internal static string RtfEscape(string strText)
        {
            StringBuilder builder = new StringBuilder();
            foreach (char c in strText)
                builder.Append(c == '\\' || c == '{' || c == '}' ? "\\" + c : c > 127 ? "\\u" + (short)c + "?" : c.ToString());
            return builder.ToString();
        }

        internal static void WriteRtf(string strPath, IEnumerable<string> paragraphs)
        {
            File.WriteAllText(strPath, "{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0 Arial;}}\r\n" + string.Concat(paragraphs.Select(strParagraph => strParagraph + "\\par\r\n")) + "}");
        }
    }
}
