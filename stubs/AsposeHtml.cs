// Stand-in for Aspose.Html, which is not served here: EpubRenderer and its PDF and image devices.
// The book is read with VersOne.Epub, the PDF is written with PdfPig in DejaVu Sans, the images are drawn
// with System.Drawing, WebP is saved with SixLabors.ImageSharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Writer;
using VersOne.Epub;
using VersOne.Epub.Options;

namespace Aspose.Html.Rendering
{
    public abstract class Device : IDisposable
    {
        internal const string FontPath = @"/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";
        internal readonly List<string> Pages = new List<string>();
        internal readonly string OutputPath;

        internal Device(string strOutputPath)
        {
            OutputPath = strOutputPath;
        }

        internal abstract void Save();

        public void Dispose()
        {
            if (Pages.Count > 0)
                Save();
        }

        internal static List<string> Wrap(string strText, int intWidth)
        {
            List<string> lines = new List<string>();
            foreach (string strParagraph in strText.Split('\n'))
            {
                string strLine = strParagraph.TrimEnd();
                while (strLine.Length > intWidth)
                {
                    int intCut = strLine.LastIndexOf(' ', intWidth);
                    if (intCut <= 0)
                        intCut = intWidth;
                    lines.Add(strLine.Substring(0, intCut));
                    strLine = strLine.Substring(intCut).TrimStart();
                }
                lines.Add(strLine);
            }
            return lines;
        }
    }

    public class EpubRenderer : IDisposable
    {
        public void Render(Device device, Stream stream)
        {
            // Only the text of each reading-order file is kept, as one page string per file, with
            // no CSS, images or layout, whereas Aspose.Html lays out and renders the HTML.
            EpubBook book = EpubReader.ReadBook(stream, new EpubReaderOptions(EpubReaderOptionsPreset.RELAXED));
            foreach (EpubLocalTextContentFile file in book.ReadingOrder)
            {
                string strText = Regex.Replace(file.Content, @"<(head|script|style)\b.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                strText = Regex.Replace(strText, @"\s+", " ");
                strText = Regex.Replace(strText, @"<br\s*/?>|</(p|div|h[1-6]|li|tr|blockquote)>", "\n", RegexOptions.IgnoreCase);
                strText = WebUtility.HtmlDecode(Regex.Replace(strText, @"<[^>]*>", ""));
                device.Pages.Add(string.Join("\n", strText.Split('\n').Select(s => s.Trim()).Where(s => s.Length > 0)));
            }
        }

        public void Dispose()
        {
        }
    }
}

namespace Aspose.Html.Rendering.Pdf
{
    public class PdfDevice : Device
    {
        public PdfDevice(string strOutputPath) : base(strOutputPath)
        {
        }

        internal override void Save()
        {
            PdfDocumentBuilder builder = new PdfDocumentBuilder();
            PdfDocumentBuilder.AddedFont font = builder.AddTrueTypeFont(File.ReadAllBytes(FontPath));
            foreach (string strPage in Pages)
            {
                // Text is wrapped at 90 characters and set at 10 points in the one font at
                // FontPath, whatever fonts the book names, which Aspose.Html would use.
                PdfPageBuilder page = builder.AddPage(PageSize.A4);
                double dblTop = page.PageSize.Top - 50;
                foreach (string strLine in Wrap(strPage, 90))
                {
                    if (dblTop < 50)
                    {
                        page = builder.AddPage(PageSize.A4);
                        dblTop = page.PageSize.Top - 50;
                    }
                    if (strLine.Length > 0)
                        page.AddText(strLine, 10, new PdfPoint(50, dblTop), font);
                    dblTop -= 14;
                }
            }
            File.WriteAllBytes(OutputPath, builder.Build());
        }
    }
}

namespace Aspose.Html.Rendering.Image
{
    public enum ImageFormat
    {
        Png,
        Tiff,
        Gif,
        Bmp,
        Webp
    }

    public class ImageRenderingOptions
    {
        internal readonly ImageFormat Format;

        public ImageRenderingOptions(ImageFormat format)
        {
            Format = format;
        }
    }

    public class ImageDevice : Device
    {
        private readonly ImageRenderingOptions options;

        public ImageDevice(ImageRenderingOptions options, string strOutputPath) : base(strOutputPath)
        {
            this.options = options;
        }

        internal override void Save()
        {
            // All pages are drawn as plain text into one A4-sized bitmap, and text past its box is
            // cut off, while Aspose.Html draws each laid-out page.
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(794, 1123))
            {
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
                using (System.Drawing.Font font = new System.Drawing.Font("DejaVu Sans", 10))
                {
                    graphics.Clear(System.Drawing.Color.White);
                    graphics.DrawString(string.Join("\n", Pages), font, System.Drawing.Brushes.Black, new System.Drawing.RectangleF(48, 48, 698, 1027));
                }
                using (FileStream stream = File.Create(OutputPath))
                {
                    if (options.Format == ImageFormat.Webp)
                    {
                        MemoryStream png = new MemoryStream();
                        bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                        png.Position = 0;
                        using (SixLabors.ImageSharp.Image image = SixLabors.ImageSharp.Image.Load(png))
                            SixLabors.ImageSharp.ImageExtensions.SaveAsWebp(image, stream);
                    }
                    else
                        bitmap.Save(stream, new[] { System.Drawing.Imaging.ImageFormat.Png, System.Drawing.Imaging.ImageFormat.Tiff, System.Drawing.Imaging.ImageFormat.Gif, System.Drawing.Imaging.ImageFormat.Bmp }[(int)options.Format]);
                }
            }
        }
    }
}
