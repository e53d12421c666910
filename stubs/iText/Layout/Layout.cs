// Replacement for iText's layout Canvas, Paragraph and alignments, written from the app's calls
// (WaterMarkPdf): ShowTextAligned draws the paragraph's text through the PdfCanvas it wraps.
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf.Canvas;
using iText.Layout.Element;
using iText.Layout.Properties;

namespace iText.Layout
{
    public class Canvas
    {
        private readonly PdfCanvas pdfCanvas;

        public Canvas(PdfCanvas pdfCanvas, PageSize rootArea)
        {
            this.pdfCanvas = pdfCanvas;
        }

        /// <summary>
        /// pageNumber is ignored; text goes on the wrapped canvas's page.
        /// </summary>
        public Canvas ShowTextAligned(Paragraph p, float x, float y, int pageNumber, TextAlignment? textAlign,
            VerticalAlignment? vertAlign, float radAngle)
        {
            pdfCanvas.DrawText(p.Text, p.Font, p.FontSize, x, y, textAlign, vertAlign, radAngle);
            return this;
        }
    }
}

namespace iText.Layout.Element
{
    public class Paragraph
    {
        internal readonly string Text;
        internal PdfFont Font;
        internal float FontSize = 12;

        public Paragraph(string text)
        {
            Text = text;
        }

        public Paragraph SetFont(PdfFont font)
        {
            Font = font;
            return this;
        }

        public Paragraph SetFontSize(float fontSize)
        {
            FontSize = fontSize;
            return this;
        }
    }
}

namespace iText.Layout.Properties
{
    public enum TextAlignment
    {
        CENTER
    }

    public enum VerticalAlignment
    {
        TOP
    }
}
