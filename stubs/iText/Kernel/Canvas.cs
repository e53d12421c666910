// Replacement for iText's PdfCanvas, PdfExtGState, colours and fonts, written from the app's calls
// (WaterMarkPdf); text is drawn on the page with PDFsharp's XGraphics.
using System;
using System.Collections.Generic;
using iText.IO.Font;
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Kernel.Pdf.Extgstate;
using iText.Layout.Properties;
using PdfSharp.Drawing;

namespace iText.Kernel.Pdf.Canvas
{
    public class PdfCanvas
    {
        private readonly PdfSharp.Pdf.PdfPage page;
        private readonly bool before;
        private readonly Stack<(Color, float)> states = new Stack<(Color, float)>();
        private Color fillColor = new Color(0, 0, 0);
        private float fillOpacity = 1f;

        public PdfCanvas(PdfPage page)
        {
            this.page = page.Page;
        }

        /// <summary>
        /// Resources and document are ignored; only the stream's page is kept.
        /// </summary>
        public PdfCanvas(PdfStream contentStream, PdfResources resources, PdfDocument document)
        {
            page = contentStream.Page;
            before = true;
        }

        public PdfCanvas SetFillColor(Color color)
        {
            fillColor = color;
            return this;
        }

        /// <summary>
        /// Only fill opacity is kept; iText's ExtGState also writes its other entries.
        /// </summary>
        public PdfCanvas SetExtGState(PdfExtGState extGState)
        {
            if (extGState.FillOpacity.HasValue)
            {
                fillOpacity = extGState.FillOpacity.Value;
            }
            return this;
        }

        public PdfCanvas SaveState()
        {
            states.Push((fillColor, fillOpacity));
            return this;
        }

        public PdfCanvas RestoreState()
        {
            (fillColor, fillOpacity) = states.Pop();
            return this;
        }

        // Draws text at (x, y) in PDF user space (origin bottom left), aligned on that point and turned
        // by angle radians anticlockwise, in the current fill colour and opacity.
        internal void DrawText(string text, PdfFont font, float fontSize, float x, float y, TextAlignment? textAlign,
            VerticalAlignment? vertAlign, float angle)
        {
            Aspose.Words.DejaVuFontResolver.Install();
            XFont xfont = new XFont(font?.Program.Name ?? "Helvetica", fontSize, XFontStyleEx.Regular, new XPdfFontOptions(PdfSharp.Pdf.PdfFontEncoding.Unicode));
            XColor color = XColor.FromArgb((int)Math.Round(fillOpacity * 255), fillColor.R, fillColor.G, fillColor.B);
            XStringFormat format = new XStringFormat();
            format.Alignment = textAlign == TextAlignment.CENTER ? XStringAlignment.Center : XStringAlignment.Near;
            format.LineAlignment = vertAlign == VerticalAlignment.TOP ? XLineAlignment.Near : XLineAlignment.BaseLine;
            using (XGraphics gfx = XGraphics.FromPdfPage(page, before ? XGraphicsPdfPageOptions.Prepend : XGraphicsPdfPageOptions.Append))
            {
                XPoint point = new XPoint(x, page.Height.Point - y);
                gfx.RotateAtTransform(-angle * 180 / Math.PI, point);
                gfx.DrawString(text, xfont, new XSolidBrush(color), point, format);
            }
        }
    }
}

namespace iText.Kernel.Pdf.Extgstate
{
    public class PdfExtGState
    {
        internal float? FillOpacity;

        public PdfExtGState SetFillOpacity(float fillingAlpha)
        {
            FillOpacity = fillingAlpha;
            return this;
        }
    }
}

namespace iText.Kernel.Colors
{
    public class Color
    {
        internal readonly int R;
        internal readonly int G;
        internal readonly int B;

        internal Color(int r, int g, int b)
        {
            R = r;
            G = g;
            B = b;
        }
    }

    public static class ColorConstants
    {
        public static readonly Color RED = new Color(255, 0, 0);
    }
}

namespace iText.Kernel.Font
{
    public class PdfFont
    {
        internal readonly FontProgram Program;

        internal PdfFont(FontProgram program)
        {
            Program = program;
        }
    }

    public static class PdfFontFactory
    {
        public static PdfFont CreateFont(FontProgram fontProgram)
        {
            return new PdfFont(fontProgram);
        }
    }
}
