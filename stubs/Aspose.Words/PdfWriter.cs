// Part of the Aspose.Words replacement: lays the paragraphs out on A4 pages with PDFsharp, in DejaVu Sans.
using System.Collections.Generic;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Aspose.Words
{
    internal static class PdfWriter
    {
        private const double Margin = 50;

        internal static void Write(Document document, string fileName)
        {
            DejaVuFontResolver.Install();
            XPdfFontOptions options = new XPdfFontOptions(PdfFontEncoding.Unicode);
            XFont regular = new XFont("DejaVu Sans", 11, XFontStyleEx.Regular, options);
            XFont bold = new XFont("DejaVu Sans", 11, XFontStyleEx.Bold, options);
            double lineHeight = regular.GetHeight();
            using (PdfSharp.Pdf.PdfDocument pdf = new PdfSharp.Pdf.PdfDocument())
            using (XGraphics measure = XGraphics.CreateMeasureContext(new XSize(595, 842), XGraphicsUnit.Point, XPageDirection.Downwards))
            {
                PdfPage page = null;
                XGraphics gfx = null;
                double y = 0;
                foreach (List<(string Text, bool Bold)> paragraph in document.Paragraphs)
                {
                    // A paragraph is drawn bold only when every run in it is bold, so mixed runs
                    // print regular, where Aspose.Words keeps each run's bold.
                    XFont font = paragraph.TrueForAll(r => r.Bold) ? bold : regular;
                    foreach (string line in Wrap(measure, Document.ParagraphText(paragraph), font, 595 - 2 * Margin))
                    {
                        if (gfx == null || y + lineHeight > page.Height.Point - Margin)
                        {
                            gfx?.Dispose();
                            page = pdf.AddPage();
                            page.Size = PdfSharp.PageSize.A4;
                            gfx = XGraphics.FromPdfPage(page);
                            y = Margin;
                        }
                        gfx.DrawString(line, font, XBrushes.Black, new XPoint(Margin, y), XStringFormats.TopLeft);
                        y += lineHeight;
                    }
                    y += lineHeight / 3;
                }
                if (gfx == null)
                {
                    pdf.AddPage().Size = PdfSharp.PageSize.A4;
                }
                gfx?.Dispose();
                pdf.Save(fileName);
            }
        }

        // Breaks the text into lines no wider than width, at spaces, or inside a word too long for a line.
        private static List<string> Wrap(XGraphics measure, string text, XFont font, double width)
        {
            List<string> lines = new List<string>();
            string line = "";
            foreach (string word in text.Split(' '))
            {
                string candidate = line.Length == 0 ? word : line + " " + word;
                if (measure.MeasureString(candidate, font).Width <= width)
                {
                    line = candidate;
                    continue;
                }
                if (line.Length > 0)
                {
                    lines.Add(line);
                }
                line = "";
                foreach (char c in word)
                {
                    if (line.Length > 0 && !char.IsLowSurrogate(c) && measure.MeasureString(line + c, font).Width > width)
                    {
                        lines.Add(line);
                        line = "";
                    }
                    line += c;
                }
            }
            lines.Add(line);
            return lines;
        }
    }
}
