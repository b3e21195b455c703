/*
 * Converts ePUB books picked in a Windows Forms window into one of eighteen formats chosen by
 * combo-box index. btnConvert_Click checks the inputs, normalises the output folder, creates a
 * numbered intermediate folder and a per-book result folder for each file, opens one PST for the
 * PST format, and calls ReadFolderStructure per file while collecting failures for the status
 * label. ReadFolderStructure renders the ePUB with Aspose.Html to PDF or images, then turns the
 * PDF into HTML, text or Word with the shared PdfFocus instance, saves Word documents through
 * Aspose.Words, or builds mail messages with Aspose.Email. The check box flag drives
 * manipulatePdf, which drops empty pages with PdfPig, and modifyHyperLinks; deleteTempFiles resets
 * the temp folder that manipulatePdf writes into. Folders must exist before ReadFolderStructure
 * runs, so the caller creates them first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Timers;
using System.Reflection.Emit;

using Aspose.Words;
using SautinSoft;
using Microsoft.Win32;
using Aspose.Html;

namespace DOCXMigrator
{
    public partial class MainWindow : Form
    {
/// <summary>
/// Converts one ePUB at strTreePath into the format picked by iSavingType. It writes into two
/// folders that btnConvert_Click creates beforehand: folderPath + "eBookConverter_" + num holds
/// intermediates, and folderPath + "eBookConverter_" + the book's base name holds results.
/// folderPath must end with a separator because names are appended by plain concatenation.
/// folderInfo_Write is used only by index 6. An index outside 0 to 17 matches no branch, so only
/// the temp cleanup runs. Exceptions leave through the outer rethrow to the caller.
/// </summary>
public void ReadFolderStructure(int num, int iSavingType, Aspose.Email.Storage.Pst.FolderInfo folderInfo_Write, string folderPath, string strTreePath, string strCurrentFolder)
{
    try
    {
        Aspose.Email.Mapi.MapiMessage mapiMessage = null;
        StreamReader objstrRTFRead = null;

        string strFileName = string.Empty;
        // The base name is the text after the last directory separator, cut at its last dot:
        // "C:\Books\Tale.v2.epub" gives "Tale.v2". With no separator in the path the name stays
        // empty, and results land in a folder named just "eBookConverter_".
        int intFileName = strTreePath.LastIndexOf(System.IO.Path.DirectorySeparatorChar);

        if (intFileName != -1)
        {
            intFileName = intFileName + 1;
            strFileName = strTreePath.Substring(intFileName);
            intFileName = strFileName.LastIndexOf('.');

            if (intFileName != -1)
                strFileName = strFileName.Substring(0, intFileName);
        }

        // Intermediate Word file in the numbered folder; the block at the end of the method
        // removes it again whichever branch ran.
        string strConversionPath = folderPath + @"eBookConverter_" + num.ToString() + @"\\Converted.doc";
        
        // Indexes 4 to 10 are later handled by Aspose.Words. Here the book is first rendered to
        // PDF and turned into a Word file by PdfFocus, so those branches load a Word document. On
        // success strTreePath is repointed at that file. On any failure the error is swallowed and
        // strTreePath still names the ePUB.
        if (iSavingType > 3 && iSavingType < 11)
        {
            try
            {
                string strPDFPath = folderPath + @"eBookConverter_" + num.ToString() + @"\\Converted.pdf";

                //Create PDF document 
                using (var fileStream = System.IO.File.OpenRead(strTreePath))
                using (var pdfDevice = new Aspose.Html.Rendering.Pdf.PdfDevice(strPDFPath))
                using (var epubRenderer = new Aspose.Html.Rendering.EpubRenderer())
                {
                    epubRenderer.Render(pdfDevice, fileStream);
                }

                // A single PdfFocus field serves every file, so each OpenPdf here and below is
                // paired with a ClosePdf. ToWord uses whatever WordOptions.Format the instance
                // last held, and branches 3 and 17 change that format.
                pdfFocus.OpenPdf(strPDFPath);

                if (pdfFocus.PageCount > 0)
                {
                    pdfFocus.ToWord(strConversionPath);
                    strTreePath = strConversionPath;
                }

                pdfFocus.ClosePdf();

                try
                {
                    File.Delete(strPDFPath);
                }
                catch
                {
                }
            }
            catch
            {
            }
        }

        // Empties and recreates the temp folder for this run number before any branch runs, so
        // manipulatePdf has a folder to write its output into.
        deleteTempFiles(num);

        // The result is the PDF itself at eBookConverter_{name}\Converted.pdf. Unlike the other
        // PDF-based branches, it is kept and has no fallback to the Converted_{num} subfolder.
        if (iSavingType == 0) //Word to PDF
        {
            string strPDFPath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted.pdf";

            //Create PDF document 
            using (var fileStream = System.IO.File.OpenRead(strTreePath))
            using (var pdfDevice = new Aspose.Html.Rendering.Pdf.PdfDevice(strPDFPath))
            using (var epubRenderer = new Aspose.Html.Rendering.EpubRenderer())
            {
                epubRenderer.Render(pdfDevice, fileStream);
            }

            // With remove-empty-pages on, a copy without blank pages is written to the temp folder
            // and then replaces the rendered PDF. If no copy file appears, the original PDF stays.
            // If manipulatePdf throws, the exception reaches the caller.
            if (File.Exists(strPDFPath) && is_remove_empty_pages)
            {
                string outFile = System.IO.Path.GetTempPath();
                outFile = outFile + @"eBookConverter_" + num.ToString() + @"\\Converted.pdf";

                manipulatePdf(strPDFPath, outFile);

                if (File.Exists(outFile))
                {
                    File.Delete(strPDFPath);
                    File.Copy(outFile, strPDFPath, true);
                }
            }
        }
        else if (iSavingType == 1) //Word to HTML
        {
            // Branches 1, 2, 3, 16 and 17 share one pipeline: render the ePUB to a PDF in the book
            // folder, optionally strip empty pages, convert that PDF with PdfFocus, then delete
            // the PDF.
            string strPDFPath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted.pdf";

            //Create PDF document 
            using (var fileStream = System.IO.File.OpenRead(strTreePath))
            using (var pdfDevice = new Aspose.Html.Rendering.Pdf.PdfDevice(strPDFPath))
            using (var epubRenderer = new Aspose.Html.Rendering.EpubRenderer())
            {
                epubRenderer.Render(pdfDevice, fileStream);
            }

            if (File.Exists(strPDFPath) && is_remove_empty_pages)
            {
                string outFile = System.IO.Path.GetTempPath();
                outFile = outFile + @"eBookConverter_" + num.ToString() + @"\\Converted.pdf";
                
                manipulatePdf(strPDFPath, outFile);
                
                if (File.Exists(outFile))
                {
                    File.Delete(strPDFPath);
                    File.Copy(outFile, strPDFPath, true);
                }
            }

            string strOutputPath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted.htm";

            // To avoid writing over an earlier result with the same base name, an existing file
            // sends the output into the Converted_{num} subfolder that btnConvert_Click creates
            // for this case. Example: two "Tale.epub" files from different folders run as 1 and 2,
            // and the second HTML goes to eBookConverter_Tale\Converted_2\Converted.htm.
            if (File.Exists(strOutputPath))
                strOutputPath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted_" + num.ToString() + @"\\Converted.htm";

            pdfFocus.OpenPdf(strPDFPath);

            // A PDF with zero pages produces no output file, yet btnConvert_Click still counts the
            // book as processed.
            if (pdfFocus.PageCount > 0)
            {
                pdfFocus.ToHtml(strOutputPath);
            }

            pdfFocus.ClosePdf();

            try
            {
                // A failed delete of the intermediate PDF is ignored, since the converted output
                // is already written.
                File.Delete(strPDFPath);
            }
            catch
            {
            }
            
        }
        else if (iSavingType == 2) //Word to Text
        {
            string strPDFPath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted.pdf";

            //Create PDF document 
            using (var fileStream = System.IO.File.OpenRead(strTreePath))
            using (var pdfDevice = new Aspose.Html.Rendering.Pdf.PdfDevice(strPDFPath))
            using (var epubRenderer = new Aspose.Html.Rendering.EpubRenderer())
            {
                epubRenderer.Render(pdfDevice, fileStream);
            }

            if (File.Exists(strPDFPath) && is_remove_empty_pages)
            {
                string outFile = System.IO.Path.GetTempPath();
                outFile = outFile + @"eBookConverter_" + num.ToString() + @"\\Converted.pdf";

                manipulatePdf(strPDFPath, outFile);

                if (File.Exists(outFile))
                {
                    File.Delete(strPDFPath);
                    File.Copy(outFile, strPDFPath, true);
                }
            }

            string strOutputPath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted.txt";

            if (File.Exists(strOutputPath))
                strOutputPath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted_" + num.ToString() + @"\\Converted.txt";

            pdfFocus.OpenPdf(strPDFPath);

            if (pdfFocus.PageCount > 0)
            {
                pdfFocus.ToText(strOutputPath);
            }

            pdfFocus.ClosePdf();

            try
            {
                File.Delete(strPDFPath);
            }
            catch
            {
            }         
        }
        else if (iSavingType == 3) //Word to RTF
        {
            string strPDFPath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted.pdf";

            //Create PDF document 
            using (var fileStream = System.IO.File.OpenRead(strTreePath))
            using (var pdfDevice = new Aspose.Html.Rendering.Pdf.PdfDevice(strPDFPath))
            using (var epubRenderer = new Aspose.Html.Rendering.EpubRenderer())
            {
                epubRenderer.Render(pdfDevice, fileStream);
            }

            if (File.Exists(strPDFPath) && is_remove_empty_pages)
            {
                string outFile = System.IO.Path.GetTempPath();
                outFile = outFile + @"eBookConverter_" + num.ToString() + @"\\Converted.pdf";

                manipulatePdf(strPDFPath, outFile);

                if (File.Exists(outFile))
                {
                    File.Delete(strPDFPath);
                    File.Copy(outFile, strPDFPath, true);
                }
            }

            string strOutputPath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted.rtf";

            if (File.Exists(strOutputPath))
                strOutputPath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted_" + num.ToString() + @"\\Converted.rtf";

            pdfFocus.OpenPdf(strPDFPath);

            if (pdfFocus.PageCount > 0)
            {
                // Sets the shared instance's Word format to RTF, and the setting stays in effect
                // for later ToWord calls on pdfFocus.
                pdfFocus.WordOptions.Format = SautinSoft.PdfFocus.CWordOptions.eWordDocument.Rtf;

                //Convert a PDF file to Microsoft Word... 
                pdfFocus.ToWord(strOutputPath);
            }

            pdfFocus.ClosePdf();

            try
            {
                File.Delete(strPDFPath);
            }
            catch
            {
            }         
        }
        else if (iSavingType == 4) //Word to EML
        {
            // Indexes 4, 5 and 6 build a mail message. The Word document is saved as RTF, the RTF
            // text becomes the body of a template message, and the result is saved as EML or MSG
            // or added to the PST.
            string strRTFPath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted.rtf";
            try
            {
                Document doc = new Document(strTreePath);
                doc.Save(strRTFPath, Aspose.Words.SaveFormat.Rtf);
            }
            catch
            {
                // The rethrow passes a document that cannot be loaded or saved to
                // btnConvert_Click, which records the book as not converted.
                throw;
            }

            if (File.Exists(strRTFPath))
            {
                // The RTF file is read back as text because BodyRtf is assigned the RTF markup as
                // a string.
                objstrRTFRead = new StreamReader(strRTFPath, Encoding.UTF8);
                // The template message is loaded from eml_converter.msg in the application's
                // startup folder, so that file has to be deployed beside the executable.
                mapiMessage = Aspose.Email.Mapi.MapiMessage.FromFile(Application.StartupPath + @"//eml_converter.msg");
                mapiMessage.BodyRtf = objstrRTFRead.ReadToEnd();
                // strFileName was computed before strTreePath may have been repointed, so the
                // subject is the ePUB's base name, not "Converted".
                mapiMessage.Subject = strFileName;
                mapiMessage.SetMessageFlags(Aspose.Email.Mapi.MapiMessageFlags.MSGFLAG_SUBMIT);

                // Closing the reader here means the delete of the RTF file below is not blocked by
                // an open handle.
                objstrRTFRead.Close();
                
                // The intermediate MSG goes in the numbered folder while results go in the book
                // folder. That is why deleting it never removes index 5's output, which is also
                // named Converted.msg.
                string strEMLPath1 = folderPath + @"eBookConverter_" + num.ToString() + @"\\Converted.msg";
                mapiMessage.Save(strEMLPath1);

                if (File.Exists(strEMLPath1))
                {
                    Aspose.Email.MailMessage eml = Aspose.Email.MailMessage.Load(strEMLPath1);
                    eml.Date = System.DateTime.Now;
                    // From takes the text box content exactly as typed, and Date is the local time
                    // of conversion.
                    eml.From = txtEmailAddress.Text;

                    string strOutputPath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted.eml";

                    eml.Save(strOutputPath, Aspose.Email.SaveOptions.DefaultEml);
                }

                try
                {
                    // Both intermediates are removed, and a failed delete is ignored so a finished
                    // conversion is not reported as failed.
                    File.Delete(strRTFPath);
                    File.Delete(strEMLPath1);
                }
                catch
                {
                }
            }


        }
        else if (iSavingType == 5) //Word to MSG
        {
            string strRTFPath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted.rtf";
            try
            {
                Document doc = new Document(strTreePath);
                doc.Save(strRTFPath, Aspose.Words.SaveFormat.Rtf);
            }
            catch
            {
                throw;
            }

            if (File.Exists(strRTFPath))
            {
                objstrRTFRead = new StreamReader(strRTFPath, Encoding.UTF8);
                mapiMessage = Aspose.Email.Mapi.MapiMessage.FromFile(Application.StartupPath + @"//eml_converter.msg");
                mapiMessage.BodyRtf = objstrRTFRead.ReadToEnd();
                mapiMessage.Subject = strFileName;
                mapiMessage.SetMessageFlags(Aspose.Email.Mapi.MapiMessageFlags.MSGFLAG_SUBMIT);

                objstrRTFRead.Close();

                string strEMLPath1 = folderPath + @"eBookConverter_" + num.ToString() + @"\\Converted.msg";
                mapiMessage.Save(strEMLPath1);

                if (File.Exists(strEMLPath1))
                {
                    Aspose.Email.MailMessage eml = Aspose.Email.MailMessage.Load(strEMLPath1);
                    eml.Date = System.DateTime.Now;
                    eml.From = txtEmailAddress.Text;

                    string strOutputPath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted.msg";

                    eml.Save(strOutputPath, Aspose.Email.SaveOptions.DefaultMsgUnicode);
                }

                try
                {
                    File.Delete(strRTFPath);
                    File.Delete(strEMLPath1);
                }
                catch
                {
                }
            }


        }
        else if (iSavingType == 6) //Word to PST
        {
            string strRTFPath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted.rtf";
            try
            {
                Document doc = new Document(strTreePath);
                doc.Save(strRTFPath, Aspose.Words.SaveFormat.Rtf);
            }
            catch
            {
                throw;
            }

            if (File.Exists(strRTFPath))
            {
                objstrRTFRead = new StreamReader(strRTFPath, Encoding.UTF8);
                mapiMessage = Aspose.Email.Mapi.MapiMessage.FromFile(Application.StartupPath + @"//eml_converter.msg");
                mapiMessage.BodyRtf = objstrRTFRead.ReadToEnd();
                mapiMessage.Subject = strFileName;
                mapiMessage.SetMessageFlags(Aspose.Email.Mapi.MapiMessageFlags.MSGFLAG_SUBMIT);

                objstrRTFRead.Close();

                string strEMLPath1 = folderPath + @"eBookConverter_" + num.ToString() + @"\\Converted.msg";
                mapiMessage.Save(strEMLPath1);

                if (File.Exists(strEMLPath1))
                {
                    Aspose.Email.MailMessage eml = Aspose.Email.MailMessage.Load(strEMLPath1);
                    eml.Date = System.DateTime.Now;
                    eml.From = txtEmailAddress.Text;

                    // The loaded MailMessage is turned back into a MapiMessage because AddMessage
                    // on the PST folder takes a MAPI message.
                    Aspose.Email.Mapi.MapiMessage mapiMsg = Aspose.Email.Mapi.MapiMessage.FromMailMessage(eml);
                    // folderInfo_Write is the root folder of the single PST that btnConvert_Click
                    // creates for the whole batch. Each book becomes one message in that file, and
                    // nothing is written to the book folder.
                    folderInfo_Write.AddMessage(mapiMsg);
                }

                try
                {
                    File.Delete(strRTFPath);
                    File.Delete(strEMLPath1);
                }
                catch
                {
                }
            }


        }
        else if (iSavingType == 7) //Word to XPS
        {
            // Indexes 7 to 10 save the loaded document directly with Aspose.Words. strTreePath is
            // the Word file from the pre-step or, if that step failed, the ePUB itself. These
            // branches do not check for an existing result.
            string strWordPath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted.xps";
            Document word = new Document(strTreePath);

            // The remove-empty-pages flag also gates hyperlink rewriting, which resolves relative
            // link targets against the application's startup folder.
            if (is_remove_empty_pages)
                modifyHyperLinks(word, Application.StartupPath);

            word.Save(strWordPath, Aspose.Words.SaveFormat.Xps);
        }
        else if (iSavingType == 8) //Word to MHTML
        {
            string strWordPath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted.mht";
            Document word = new Document(strTreePath);

            if (is_remove_empty_pages)
                modifyHyperLinks(word, Application.StartupPath);

            word.Save(strWordPath, Aspose.Words.SaveFormat.Mhtml);
        }
        else if (iSavingType == 9) //Word to EMF
        {
            string strWordPath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted.emf";

            Document word = new Document(strTreePath);

            if (is_remove_empty_pages)
                modifyHyperLinks(word, Application.StartupPath);

            word.Save(strWordPath, Aspose.Words.SaveFormat.Emf);
        }
        else if (iSavingType == 10) //Word to OpenXPS
        {
            string strWordPath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted.oxps";

            Document word = new Document(strTreePath);

            if (is_remove_empty_pages)
                modifyHyperLinks(word, Application.StartupPath);

            word.Save(strWordPath, Aspose.Words.SaveFormat.OpenXps);
        }
        else if (iSavingType == 11) //Word to PNG
        {
            // Indexes 11 to 15 render the ePUB straight to an image device. The pre-step does not
            // run for them, so strTreePath is always the original ePUB.
            string strImagePath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted.png";

            if (File.Exists(strImagePath))
                strImagePath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted_" + num.ToString() + @"\\Converted.png";

            // The image format passed here is the only difference between branches 11 to 15.
            Aspose.Html.Rendering.Image.ImageRenderingOptions imgOptions = new Aspose.Html.Rendering.Image.ImageRenderingOptions(Aspose.Html.Rendering.Image.ImageFormat.Png);
            using (var fileStream = System.IO.File.OpenRead(strTreePath))
            using (var epubRenderer = new Aspose.Html.Rendering.EpubRenderer())
            using (var imageDevice = new Aspose.Html.Rendering.Image.ImageDevice(imgOptions, strImagePath))
            {
                epubRenderer.Render(imageDevice, fileStream);
            }
        }
        else if (iSavingType == 12) //Word to TIFF
        {
            string strImagePath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted.tiff";

            if (File.Exists(strImagePath))
                strImagePath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted_" + num.ToString() + @"\\Converted.tiff";

            Aspose.Html.Rendering.Image.ImageRenderingOptions imgOptions = new Aspose.Html.Rendering.Image.ImageRenderingOptions(Aspose.Html.Rendering.Image.ImageFormat.Tiff);
            using (var fileStream = System.IO.File.OpenRead(strTreePath))
            using (var epubRenderer = new Aspose.Html.Rendering.EpubRenderer())
            using (var imageDevice = new Aspose.Html.Rendering.Image.ImageDevice(imgOptions, strImagePath))
            {
                epubRenderer.Render(imageDevice, fileStream);
            }
        }
        else if (iSavingType == 13) //Word to GIF
        {
            string strImagePath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted.gif";

            if (File.Exists(strImagePath))
                strImagePath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted_" + num.ToString() + @"\\Converted.gif";

            Aspose.Html.Rendering.Image.ImageRenderingOptions imgOptions = new Aspose.Html.Rendering.Image.ImageRenderingOptions(Aspose.Html.Rendering.Image.ImageFormat.Gif);
            using (var fileStream = System.IO.File.OpenRead(strTreePath))
            using (var epubRenderer = new Aspose.Html.Rendering.EpubRenderer())
            using (var imageDevice = new Aspose.Html.Rendering.Image.ImageDevice(imgOptions, strImagePath))
            {
                epubRenderer.Render(imageDevice, fileStream);
            }
        }
        else if (iSavingType == 14) //Word to BMP
        {
            string strImagePath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted.bmp";

            if (File.Exists(strImagePath))
                strImagePath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted_" + num.ToString() + @"\\Converted.bmp";

            Aspose.Html.Rendering.Image.ImageRenderingOptions imgOptions = new Aspose.Html.Rendering.Image.ImageRenderingOptions(Aspose.Html.Rendering.Image.ImageFormat.Bmp);
            using (var fileStream = System.IO.File.OpenRead(strTreePath))
            using (var epubRenderer = new Aspose.Html.Rendering.EpubRenderer())
            using (var imageDevice = new Aspose.Html.Rendering.Image.ImageDevice(imgOptions, strImagePath))
            {
                epubRenderer.Render(imageDevice, fileStream);
            }
        }
        else if (iSavingType == 15) //Word to WEBP
        {
            string strImagePath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted.webp";

            if (File.Exists(strImagePath))
                strImagePath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted_" + num.ToString() + @"\\Converted.webp";

            Aspose.Html.Rendering.Image.ImageRenderingOptions imgOptions = new Aspose.Html.Rendering.Image.ImageRenderingOptions(Aspose.Html.Rendering.Image.ImageFormat.Webp);
            using (var fileStream = System.IO.File.OpenRead(strTreePath))
            using (var epubRenderer = new Aspose.Html.Rendering.EpubRenderer())
            using (var imageDevice = new Aspose.Html.Rendering.Image.ImageDevice(imgOptions, strImagePath))
            {
                epubRenderer.Render(imageDevice, fileStream);
            }
        }
        else if (iSavingType == 16) //Word to PDF to Word DOC
        {
            string strPDFPath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted.pdf";

            //Create PDF document 
            using (var fileStream = System.IO.File.OpenRead(strTreePath))
            using (var pdfDevice = new Aspose.Html.Rendering.Pdf.PdfDevice(strPDFPath))
            using (var epubRenderer = new Aspose.Html.Rendering.EpubRenderer())
            {
                epubRenderer.Render(pdfDevice, fileStream);
            }

            if (File.Exists(strPDFPath) && is_remove_empty_pages)
            {
                string outFile = System.IO.Path.GetTempPath();
                outFile = outFile + @"eBookConverter_" + num.ToString() + @"\\Converted.pdf";

                manipulatePdf(strPDFPath, outFile);

                if (File.Exists(outFile))
                {
                    File.Delete(strPDFPath);
                    File.Copy(outFile, strPDFPath, true);
                }
            }

            // Index 16 writes a .doc, but no Word format is set in this branch. PdfFocus uses the
            // format left on the shared instance by an earlier index 3 or 17 call, or its own
            // default.
            string strOutputPath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted.doc";

            if (File.Exists(strOutputPath))
                strOutputPath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted_" + num.ToString() + @"\\Converted.doc";

            pdfFocus.OpenPdf(strPDFPath);

            if (pdfFocus.PageCount > 0)
            {
                pdfFocus.ToWord(strOutputPath);
            }

            pdfFocus.ClosePdf();

            try
            {
                File.Delete(strPDFPath);
            }
            catch
            {
            }
        }
        else if (iSavingType == 17) //Word to PDF to DOCX
        {
            string strPDFPath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted.pdf";

            //Create PDF document 
            using (var fileStream = System.IO.File.OpenRead(strTreePath))
            using (var pdfDevice = new Aspose.Html.Rendering.Pdf.PdfDevice(strPDFPath))
            using (var epubRenderer = new Aspose.Html.Rendering.EpubRenderer())
            {
                epubRenderer.Render(pdfDevice, fileStream);
            }

            if (File.Exists(strPDFPath) && is_remove_empty_pages)
            {
                string outFile = System.IO.Path.GetTempPath();
                outFile = outFile + @"eBookConverter_" + num.ToString() + @"\\Converted.pdf";

                manipulatePdf(strPDFPath, outFile);

                if (File.Exists(outFile))
                {
                    File.Delete(strPDFPath);
                    File.Copy(outFile, strPDFPath, true);
                }
            }

            string strOutputPath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted.docx";

            if (File.Exists(strOutputPath))
                strOutputPath = folderPath + @"eBookConverter_" + strFileName + @"\\Converted_" + num.ToString() + @"\\Converted.docx";

            pdfFocus.OpenPdf(strPDFPath);

            if (pdfFocus.PageCount > 0)
            {
                // Setting DOCX here also changes the format that later index 16 and pre-step
                // ToWord calls will use on the shared instance.
                pdfFocus.WordOptions.Format = SautinSoft.PdfFocus.CWordOptions.eWordDocument.Docx;

                //Convert a PDF file to Microsoft Word... 
                pdfFocus.ToWord(strOutputPath);
            }

            pdfFocus.ClosePdf();
            try
            {
                File.Delete(strPDFPath);
            }
            catch
            {
            }
        }

        // Removes the pre-step's Word file. For indexes outside 4 to 10 it is normally absent and
        // nothing happens.
        if (File.Exists(strConversionPath))
        {
            try
            {
                File.Delete(strConversionPath);
            }
            catch
            {
            }
        }
    }
    catch { throw; }
}


        /// <summary>
        /// One PdfFocus instance serves every file and branch, so its WordOptions carry over from
        /// one call to the next.
        /// </summary>
        private PdfFocus pdfFocus = new PdfFocus();
        /// <summary>
        /// Mirrors the check box. It controls empty-page stripping in the PDF branches and
        /// hyperlink rewriting in the Aspose.Words branches.
        /// </summary>
        private bool is_remove_empty_pages = false;

        public MainWindow()
        {
            InitializeComponent();
        }

        private void btnAddFiles_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlgOpen = new OpenFileDialog();
            // Only .epub files can be picked. Full paths are added without any duplicate check, so
            // the same book can be queued twice.
            dlgOpen.Filter = "ePUB files (*.epub)|*.epub";
            dlgOpen.Multiselect = true;

            if (dlgOpen.ShowDialog() == DialogResult.OK)
                lstFiles.Items.AddRange(dlgOpen.FileNames);
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dlgFolder = new FolderBrowserDialog();

            if (dlgFolder.ShowDialog() == DialogResult.OK)
                txtOutputFolder.Text = dlgFolder.SelectedPath;
        }

        private void chkRemoveEmptyPages_CheckedChanged(object sender, EventArgs e)
        {
            is_remove_empty_pages = chkRemoveEmptyPages.Checked;
        }

        private void btnConvert_Click(object sender, EventArgs e)
        {
            // An empty list or blank output folder stops here, before any folder or PST is
            // created.
            if (lstFiles.Items.Count == 0 || txtOutputFolder.Text.Trim() == string.Empty)
            {
                lblStatus.Text = "Add ePUB files and choose an output folder first.";
                return;
            }

            // Leaves exactly one trailing separator, because ReadFolderStructure appends names by
            // concatenation: "C:\Out\" and "C:\Out" both become "C:\Out\".
            string folderPath = txtOutputFolder.Text.Trim().TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // The combo index selects the branch in ReadFolderStructure, so the combo's item order
            // must match the numbering 0 to 17. When nothing is selected the index is -1 and no
            // branch matches.
            int iSavingType = cmbFormat.SelectedIndex;
            int num = 0;
            string strFailed = string.Empty;
            // Index 6 collects every book into one Unicode PST at folderPath + "Converted.pst",
            // created before the loop and closed after it.
            Aspose.Email.Storage.Pst.PersonalStorage personalStorage = null;

            if (iSavingType == 6)
                personalStorage = Aspose.Email.Storage.Pst.PersonalStorage.Create(folderPath + @"Converted.pst", Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);

            foreach (string strTreePath in lstFiles.Items)
            {
                // num starts at 1 and gives each file its own intermediate folder, temp folder and
                // collision subfolder.
                num++;
                string strBookFolder = folderPath + @"eBookConverter_" + Path.GetFileNameWithoutExtension(strTreePath);

                Directory.CreateDirectory(folderPath + @"eBookConverter_" + num.ToString());
                // The existence check runs before the book folder is created. As a result, a
                // Converted_{num} subfolder appears only when that folder already exists, from an
                // earlier file in this batch or an earlier run, and ReadFolderStructure falls back
                // to it when the main result is taken.
                if (Directory.Exists(strBookFolder))
                    Directory.CreateDirectory(Path.Combine(strBookFolder, @"Converted_" + num.ToString()));
                Directory.CreateDirectory(strBookFolder);

                try
                {
                    // The exception is caught per file, so one book that fails does not stop the
                    // rest of the batch.
                    ReadFolderStructure(num, iSavingType, personalStorage == null ? null : personalStorage.RootFolder, folderPath, strTreePath, Path.GetDirectoryName(strTreePath));
                }
                catch (Exception ex)
                {
                    // Each failure adds a line to the status text with the file name and the
                    // exception message.
                    strFailed += Environment.NewLine + "Not converted: " + Path.GetFileName(strTreePath) + " (" + ex.Message + ")";
                }
            }

            // Disposing the PST closes the file once all messages are added.
            if (personalStorage != null)
                personalStorage.Dispose();

            // num counts every file attempted, including those listed as not converted.
            lblStatus.Text = num.ToString() + " file(s) processed to " + cmbFormat.Text + " in " + folderPath + strFailed;
        }

        private void deleteTempFiles(int num)
        {
            // Temp folder per run number, the same folder that ReadFolderStructure targets for
            // manipulatePdf's output.
            string strTempPath = Path.GetTempPath() + @"eBookConverter_" + num.ToString();

            // The recursive delete clears leftovers from an earlier batch that used the same
            // number.
            if (Directory.Exists(strTempPath))
                Directory.Delete(strTempPath, true);

            // The folder is recreated empty because File.WriteAllBytes in manipulatePdf needs it
            // to exist.
            Directory.CreateDirectory(strTempPath);
        }

        private void manipulatePdf(string strInputPath, string strOutputPath)
        {
            // Copies into a new PDF only the pages that hold text or at least one image. Pages
            // with only vector drawings, or nothing at all, are left out.
            using (UglyToad.PdfPig.PdfDocument document = UglyToad.PdfPig.PdfDocument.Open(strInputPath))
            {
                UglyToad.PdfPig.Writer.PdfDocumentBuilder builder = new UglyToad.PdfPig.Writer.PdfDocumentBuilder();

                foreach (UglyToad.PdfPig.Content.Page page in document.GetPages())
                {
                    // Letters holds the page's text glyphs. MoveNext on the image enumerator tests
                    // for a first image without reading the rest. page.Number is 1-based and
                    // refers back to the opened source document.
                    if (page.Letters.Count > 0 || page.GetImages().GetEnumerator().MoveNext())
                        builder.AddPage(document, page.Number);
                }

                // The source document stays open until Build has produced the bytes, since the
                // builder's pages come from it.
                File.WriteAllBytes(strOutputPath, builder.Build());
            }
        }

        internal void modifyHyperLinks(Document word, string strPath)
        {
            // Changes hyperlink targets in the Word document in place, and the caller saves the
            // document afterwards.
            foreach (Aspose.Words.Fields.FieldHyperlink hyperlink in word.Range.Fields.OfType<Aspose.Words.Fields.FieldHyperlink>())
            {
                Uri uri;
                string strAddress = hyperlink.Address;

                // Only relative targets change; empty addresses, absolute URIs such as web links,
                // and rooted paths are kept. Example with strPath "C:\App": "notes\ch2.html"
                // becomes "C:\App\notes\ch2.html".
                if (!string.IsNullOrEmpty(strAddress) && !Uri.TryCreate(strAddress, UriKind.Absolute, out uri) && !Path.IsPathRooted(strAddress))
                    hyperlink.Address = Path.Combine(strPath, strAddress);
            }
        }

    }
}
