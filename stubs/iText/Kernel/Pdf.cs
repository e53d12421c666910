// Replacement for iText's PdfReader, PdfWriter, PdfDocument and PdfPage, written from the app's calls
// (WaterMarkPdf); the document is opened and saved with PDFsharp.
using System.IO;
using iText.Kernel.Geom;
using PdfSharp.Pdf.IO;

namespace iText.Kernel.Pdf
{
    public class PdfReader
    {
        internal readonly byte[] Data;

        public PdfReader(string filename)
        {
            Data = File.ReadAllBytes(filename);
        }
    }

    public class PdfWriter
    {
        internal readonly string FileName;

        public PdfWriter(string filename)
        {
            FileName = filename;
        }
    }

    public class PdfDocument
    {
        private readonly PdfSharp.Pdf.PdfDocument document;
        private readonly PdfWriter writer;

        public PdfDocument(PdfReader reader, PdfWriter writer)
        {
            document = PdfSharp.Pdf.IO.PdfReader.Open(new MemoryStream(reader.Data), PdfDocumentOpenMode.Modify);
            this.writer = writer;
        }

        public int GetNumberOfPages()
        {
            return document.PageCount;
        }

        public PdfPage GetPage(int pageNum)
        {
            return new PdfPage(document.Pages[pageNum - 1]);
        }

        public PdfPage GetFirstPage()
        {
            return GetPage(1);
        }

        public PageSize GetDefaultPageSize()
        {
            return new PageSize();
        }

        public void Close()
        {
            document.Save(writer.FileName);
            document.Dispose();
        }
    }

    public class PdfPage
    {
        internal readonly PdfSharp.Pdf.PdfPage Page;

        internal PdfPage(PdfSharp.Pdf.PdfPage page)
        {
            Page = page;
        }

        public PdfStream NewContentStreamBefore()
        {
            return new PdfStream(Page);
        }
    }

    // A content stream placed before the page's own content.
    public class PdfStream
    {
        internal readonly PdfSharp.Pdf.PdfPage Page;

        internal PdfStream(PdfSharp.Pdf.PdfPage page)
        {
            Page = page;
        }
    }

    public class PdfResources
    {
    }
}

namespace iText.Kernel.Geom
{
    // The app only hands the page size on to Canvas, which draws at the coordinates it is given.
    public class PageSize
    {
    }
}

namespace iText.Kernel.Pdf.Xobject
{
    // Placeholder: the app names this namespace in a using but calls nothing in it.
    internal class Placeholder
    {
    }
}
