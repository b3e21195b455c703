// Stand-in for SautinSoft.PdfFocus, which is not served here: a PDF-to-document converter on PdfPig.
using System;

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

        public CWordOptions WordOptions { get; } = new CWordOptions();

        public int PageCount { get; private set; }

        public void OpenPdf(string strPath)
        {
            throw new NotImplementedException();
        }

        public void ClosePdf()
        {
        }

        public int ToText(string strPath)
        {
            throw new NotImplementedException();
        }

        public int ToHtml(string strPath)
        {
            throw new NotImplementedException();
        }

        public int ToWord(string strPath)
        {
            throw new NotImplementedException();
        }
    }
}
