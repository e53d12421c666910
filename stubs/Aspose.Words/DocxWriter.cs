// Part of the Aspose.Words replacement: writes the document's paragraphs as DOCX with DocumentFormat.OpenXml.
using System.Collections.Generic;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    internal static class DocxWriter
    {
        internal static void Write(Document document, string fileName)
        {
            // Only the main document part is written, with bare paragraphs and bold runs;
            // Aspose.Words also writes styles, settings and the document's other formatting.
            using (WordprocessingDocument package = WordprocessingDocument.Create(fileName, WordprocessingDocumentType.Document))
            {
                W.Body body = new W.Body();
                foreach (List<(string Text, bool Bold)> paragraph in document.Paragraphs)
                {
                    W.Paragraph p = new W.Paragraph();
                    foreach ((string Text, bool Bold) run in paragraph)
                    {
                        W.Run r = new W.Run();
                        if (run.Bold)
                        {
                            r.Append(new W.RunProperties(new W.Bold()));
                        }
                        r.Append(new W.Text(run.Text) { Space = SpaceProcessingModeValues.Preserve });
                        p.Append(r);
                    }
                    body.Append(p);
                }
                package.AddMainDocumentPart().Document = new W.Document(body);
            }
        }
    }
}
