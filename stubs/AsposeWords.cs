// Stand-in for Aspose.Words, which is not served here.
using System;
using System.Collections.Generic;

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
        public List<Fields.FieldHyperlink> Fields { get; } = new List<Fields.FieldHyperlink>();
    }

    public class Document
    {
        public Range Range { get; } = new Range();

        public Document(string strFileName)
        {
            throw new NotImplementedException();
        }

        public void Save(string strFileName, SaveFormat saveFormat)
        {
            throw new NotImplementedException();
        }
    }
}

namespace Aspose.Words.Fields
{
    public class FieldHyperlink
    {
        public string Address { get; set; }
    }
}
