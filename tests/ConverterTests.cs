/*
 * Runs MainWindow end to end by filling its controls and clicking Convert, then inspects the files
 * that land under a per-test temporary folder. WriteEpub builds small EPUB books, Convert drives
 * the form, and Output, ReadBack and PdfText locate and read the results back. The tests expect
 * one output folder per book, except PST, which writes one shared file under the output root.
 * Format numbers are the combo box indexes, so 0 is PDF, 6 is PST and 17 is DOCX.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using UglyToad.PdfPig;
using Xunit;

namespace DOCXMigrator.Tests
{
    public class ConverterTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own empty folder and
        /// earlier runs cannot push output into Converted_1.
        /// </summary>
        private readonly string strFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ePUBConverterTests", Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>
        /// Not readonly because EmptySenderAddressStillWritesTheEml clears it before converting.
        /// </summary>
        private string strEmailAddress = "reader@example.com";

        /// <summary>
        /// The copy overwrites any existing template, so the constructor can run before every test.
        /// </summary>
        public ConverterTests()
        {
            // The e-mail jobs load their template from the program's folder, which is the test host's here.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "eml_converter.msg"), Path.Combine(System.Windows.Forms.Application.StartupPath, "eml_converter.msg"), true);
        }

        /// <summary>
        /// Writes a minimal EPUB with a container file, a package file, and one XHTML chapter per
        /// argument, listed in order in both the manifest and the spine. For example, two documents
        /// give c0.xhtml and c1.xhtml read as c0 then c1. The name is used for the file name, the
        /// title and the identifier.
        /// </summary>
        private string WriteEpub(string strName, params string[] documents)
        {
            string strPath = Path.Combine(strFolder, strName + ".epub");
            string strManifest = string.Empty;
            string strSpine = string.Empty;

            // Disposing the archive writes the zip directory and closes the file before the path
            // is returned.
            using (ZipArchive zip = new ZipArchive(File.Create(strPath), ZipArchiveMode.Create))
            {
                // Each entry's writer is disposed before the next entry is created, because a zip
                // opened in Create mode allows only one open entry at a time.
                Action<string, string> add = (strEntry, strText) =>
                {
                    using (StreamWriter writer = new StreamWriter(zip.CreateEntry(strEntry).Open()))
                        writer.Write(strText);
                };
                add("mimetype", "application/epub+zip");
                add("META-INF/container.xml", "<?xml version=\"1.0\"?><container version=\"1.0\" xmlns=\"urn:oasis:names:tc:opendocument:xmlns:container\"><rootfiles><rootfile full-path=\"content.opf\" media-type=\"application/oebps-package+xml\"/></rootfiles></container>");
                for (int i = 0; i < documents.Length; i++)
                {
                    add("c" + i + ".xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\"><head><title>" + strName + "</title></head><body>" + documents[i] + "</body></html>");
                    strManifest += "<item id=\"c" + i + "\" href=\"c" + i + ".xhtml\" media-type=\"application/xhtml+xml\"/>";
                    strSpine += "<itemref idref=\"c" + i + "\"/>";
                }
                add("content.opf", "<?xml version=\"1.0\"?><package xmlns=\"http://www.idpf.org/2007/opf\" version=\"2.0\" unique-identifier=\"id\"><metadata xmlns:dc=\"http://purl.org/dc/elements/1.1/\"><dc:title>" + strName + "</dc:title><dc:identifier id=\"id\">" + strName + "</dc:identifier></metadata><manifest>" + strManifest + "</manifest><spine>" + strSpine + "</spine></package>");
            }
            return strPath;
        }

        /// <summary>
        /// Acts like a user: shows the window so its controls exist, fills every field, and clicks
        /// Convert. It returns the closed window so callers can read the status label. With no
        /// files, the list box stays empty.
        /// </summary>
        private MainWindow Convert(int iSavingType, bool blnRemoveEmptyPages, params string[] files)
        {
            MainWindow window = new MainWindow();
            window.Show();
            window.lstFiles.Items.AddRange(files);
            window.txtOutputFolder.Text = Path.Combine(strFolder, "out");
            window.cmbFormat.SelectedIndex = iSavingType;
            window.chkRemoveEmptyPages.Checked = blnRemoveEmptyPages;
            window.txtEmailAddress.Text = strEmailAddress;
            window.btnConvert.PerformClick();
            window.Close();
            return window;
        }

        private string Output(string strBook, string strFile)
        {
            // Expected per-book location, for example out/eBookConverter_moby/Converted.pdf.
            return Path.Combine(strFolder, "out", "eBookConverter_" + strBook, strFile);
        }

        private static string ReadBack(string strPath)
        {
            string strText = File.ReadAllText(strPath, Encoding.GetEncoding(28591));
            // For zip-based outputs such as XPS and DOCX, the decompressed text of every entry is
            // appended so that words stored inside parts can be found.
            if (strText.StartsWith("PK"))
            {
                using (ZipArchive zip = ZipFile.OpenRead(strPath))
                    foreach (ZipArchiveEntry entry in zip.Entries)
                        strText += new StreamReader(entry.Open()).ReadToEnd();
            }
            return strText;
        }

        private static string PdfText(string strPath)
        {
            using (PdfDocument document = PdfDocument.Open(strPath))
                return string.Join(" ", document.GetPages().Select(page => page.Text));
        }

        [Fact]
        public void ConvertsEachBookToPdf()
        {
            Convert(0, false, WriteEpub("moby", "<p>Call me Ishmael.</p>"), WriteEpub("alice", "<p>Alice was beginning</p>"));

            Assert.StartsWith("%PDF", File.ReadAllText(Output("moby", "Converted.pdf")));
            Assert.Contains("Ishmael", PdfText(Output("moby", "Converted.pdf")));
            Assert.Contains("Alice", PdfText(Output("alice", "Converted.pdf")));
        }

        /// <summary>
        /// Each row gives a format index, the output name, the expected start of the file and words
        /// that must appear. Index 6, PST, is tested separately because it does not go to a
        /// per-book folder. An empty signature, as for MHTML, matches any start, so only the words
        /// are checked.
        /// </summary>
        [Theory]
        [InlineData(1, "Converted.htm", "<!DOCTYPE html", "Ishmael")]
        [InlineData(2, "Converted.txt", "Call me Ishmael.")]
        [InlineData(3, "Converted.rtf", "{\\rtf1", "Ishmael")]
        [InlineData(4, "Converted.eml", "From: reader@example.com", "Subject: moby", "Ishmael")]
        [InlineData(5, "Converted.msg", "\u00D0\u00CF\u0011\u00E0")]
        [InlineData(7, "Converted.xps", "PK", "FixedDocumentSequence", "xps/2005/06", "Ishmael")]
        [InlineData(8, "Converted.mht", "", "MIME-Version: 1.0", "multipart/related", "Ishmael")]
        [InlineData(9, "Converted.emf", "\u0001\0\0\0", " EMF", "I\0s\0h\0m\0a\0e\0l")]
        [InlineData(10, "Converted.oxps", "PK", "FixedDocumentSequence", "oxps/v1.0", "Ishmael")]
        [InlineData(11, "Converted.png", "\u0089PNG")]
        [InlineData(12, "Converted.tiff", "II*")]
        [InlineData(13, "Converted.gif", "GIF8")]
        [InlineData(14, "Converted.bmp", "BM")]
        [InlineData(15, "Converted.webp", "RIFF", "WEBP")]
        [InlineData(16, "Converted.doc", "{\\rtf1", "Ishmael")]
        [InlineData(17, "Converted.docx", "PK", "Ishmael")]
        public void ConvertsToEachFormat(int iSavingType, string strFile, string strSignature, params string[] words)
        {
            Convert(iSavingType, false, WriteEpub("moby", "<p>Call me Ishmael.</p>"));
            string strText = ReadBack(Output("moby", strFile));

            Assert.StartsWith(strSignature, strText);
            foreach (string strWord in words)
                Assert.Contains(strWord, strText);
        }

        [Fact]
        public void PstOfTwoBooksHoldsTwoMessages()
        {
            // Both books go into the single Converted.pst at the output root, which the test
            // expects to hold two top-level entries.
            Convert(6, false, WriteEpub("moby", "<p>Call me Ishmael.</p>"), WriteEpub("alice", "<p>Alice</p>"));
            string strPath = Path.Combine(strFolder, "out", "Converted.pst");

            Assert.StartsWith("\u00D0\u00CF\u0011\u00E0", ReadBack(strPath));
            using (OpenMcdf.RootStorage storage = OpenMcdf.RootStorage.OpenRead(strPath))
                Assert.Equal(2, storage.EnumerateEntries().Count());
        }

        [Fact]
        public void EmptySenderAddressStillWritesTheEml()
        {
            // The sender is cleared before Convert copies it into the form.
            strEmailAddress = string.Empty;
            Convert(4, false, WriteEpub("moby", "<p>Call me Ishmael.</p>"));

            Assert.Contains("Subject: moby", ReadBack(Output("moby", "Converted.eml")));
        }

        [Fact]
        public void ModifyHyperLinksMakesOnlyRelativeLinksAbsolute()
        {
            string strPath = Path.Combine(strFolder, "links.rtf");
            // This RTF holds two HYPERLINK fields, one relative and one absolute, in that order,
            // and the assertion relies on that order.
            File.WriteAllText(strPath, "{\\rtf1\\ansi {\\field{\\*\\fldinst HYPERLINK \"notes.html\"}{\\fldrslt notes}} {\\field{\\*\\fldinst HYPERLINK \"https://example.com/\"}{\\fldrslt site}}\\par}");
            Aspose.Words.Document word = new Aspose.Words.Document(strPath);
            new MainWindow().modifyHyperLinks(word, strFolder);

            // The relative link is resolved against the given folder, and the https address is
            // left as it was.
            Assert.Equal(new[] { Path.Combine(strFolder, "notes.html"), "https://example.com/" }, word.Range.Fields.Select(link => link.Address));
        }

        [Fact]
        public void SecondRunOfTheSameBookLandsInItsOwnFolder()
        {
            string strBook = WriteEpub("moby", "<p>Call me Ishmael.</p>");
            Convert(1, false, strBook);
            // The second run converts the same book into the same output folder, so the first
            // Converted.htm must survive and the new one must go into Converted_1.
            Convert(1, false, strBook);

            Assert.True(File.Exists(Output("moby", "Converted.htm")));
            Assert.Contains("Ishmael", File.ReadAllText(Output("moby", Path.Combine("Converted_1", "Converted.htm"))));
        }

        [Fact]
        public void RemoveEmptyPagesDropsThePageOfAnEmptyDocument()
        {
            // The first chapter holds only whitespace, so it should render as a blank page.
            string strBook = WriteEpub("blank", "<p> </p>", "<p>Text after the cover.</p>");

            Convert(0, false, strBook);
            int intPages = PdfDocument.Open(Output("blank", "Converted.pdf")).NumberOfPages;
            // The output is deleted so the second run writes to the same path instead of
            // Converted_1.
            Directory.Delete(Path.Combine(strFolder, "out"), true);
            Convert(0, true, strBook);

            // Without the option there is one page per chapter; with it the blank page is dropped.
            Assert.Equal(2, intPages);
            Assert.Equal(1, PdfDocument.Open(Output("blank", "Converted.pdf")).NumberOfPages);
        }

        [Fact]
        public void FileThatIsNotAnEpubWritesNothingAndTheNextStillConverts()
        {
            // With an empty file list the status is expected to ask for a first file.
            Assert.Contains("first", Convert(0, false).lblStatus.Text);

            string strBad = Path.Combine(strFolder, "notes.epub");
            File.WriteAllText(strBad, "not a book");
            // The bad file comes first, so this checks that one failure does not stop the rest of
            // the list.
            string strStatus = Convert(0, false, strBad, WriteEpub("next", "<p>Still here</p>")).lblStatus.Text;

            Assert.Contains("Not converted: notes.epub", strStatus);
            Assert.DoesNotContain("next.epub", strStatus);
            // The same bad file is also reported when the EML path is chosen.
            Assert.Contains("Not converted: notes.epub", Convert(4, false, strBad).lblStatus.Text);
            Assert.False(File.Exists(Output("notes", "Converted.pdf")));
            Assert.Contains("Still", PdfText(Output("next", "Converted.pdf")));
        }
    }
}
