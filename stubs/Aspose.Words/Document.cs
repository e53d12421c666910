// Replacement for Aspose.Words' Document, written from the app's calls: reads HTML with HtmlAgilityPack into
// paragraphs of (text, bold) runs and saves them as DOCX (OpenXml), text, PDF (PDFsharp) or RTF for Doc.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Aspose.Words.Loading;
using HtmlAgilityPack;

namespace Aspose.Words
{
    public class Document
    {
        private static readonly HashSet<string> Skipped = new HashSet<string> { "head", "title", "style", "script" };
        private static readonly HashSet<string> Blocks = new HashSet<string> { "html", "body", "p", "div", "h1", "h2",
            "h3", "h4", "h5", "h6", "li", "ul", "ol", "tr", "table", "blockquote", "pre", "hr", "dt", "dd" };

        /// <summary>
        /// Only the text and bold survive loading; italics, fonts, images, links and table
        /// structure, which Aspose.Words keeps in its node tree, are dropped.
        /// </summary>
        internal readonly List<List<(string Text, bool Bold)>> Paragraphs = new List<List<(string Text, bool Bold)>>();
        private List<(string Text, bool Bold)> current = new List<(string Text, bool Bold)>();

        public Document(Stream stream, HtmlLoadOptions loadOptions)
        {
            // The whole stream is the page, wherever its position was left.
            if (stream.CanSeek)
            {
                stream.Position = 0;
            }
            string html = new StreamReader(stream, loadOptions?.Encoding ?? Encoding.UTF8).ReadToEnd();
            HtmlDocument htmlDoc = new HtmlDocument();
            htmlDoc.LoadHtml(html);
            Walk(htmlDoc.DocumentNode, false, false);
            EndParagraph();
        }

        public void Save(string fileName, SaveFormat saveFormat)
        {
            switch (saveFormat)
            {
                case SaveFormat.Docx:
                    DocxWriter.Write(this, fileName);
                    break;
                case SaveFormat.Pdf:
                    PdfWriter.Write(this, fileName);
                    break;
                // Doc is handed to RtfWriter here, unlike Aspose.Words, which writes the binary
                // Word 97-2003 format.
                case SaveFormat.Doc:
                    RtfWriter.Write(this, fileName);
                    break;
                // Every other format, HTML and ODT included, comes out as UTF-8 plain text with
                // CRLF after each paragraph, unlike Aspose.Words, which writes each SaveFormat in
                // its own format.
                default:
                    File.WriteAllText(fileName, GetText(), new UTF8Encoding(false));
                    break;
            }
        }

        internal static string ParagraphText(List<(string Text, bool Bold)> paragraph)
        {
            StringBuilder sb = new StringBuilder();
            foreach ((string Text, bool Bold) run in paragraph)
            {
                sb.Append(run.Text);
            }
            return sb.ToString();
        }

        private string GetText()
        {
            StringBuilder sb = new StringBuilder();
            foreach (List<(string Text, bool Bold)> paragraph in Paragraphs)
            {
                sb.Append(ParagraphText(paragraph)).Append("\r\n");
            }
            return sb.ToString();
        }

        private void Walk(HtmlNode node, bool bold, bool pre)
        {
            foreach (HtmlNode child in node.ChildNodes)
            {
                if (child.NodeType == HtmlNodeType.Text)
                {
                    AddText(HtmlEntity.DeEntitize(((HtmlTextNode)child).Text), bold, pre);
                    continue;
                }
                if (child.NodeType != HtmlNodeType.Element || Skipped.Contains(child.Name))
                {
                    continue;
                }
                if (child.Name == "br")
                {
                    EndParagraph();
                    continue;
                }
                if (child.Name == "td" || child.Name == "th")
                {
                    AddText(" ", bold, false);
                }
                bool block = Blocks.Contains(child.Name);
                if (block)
                {
                    EndParagraph();
                }
                bool childBold = bold || child.Name == "b" || child.Name == "strong" || Regex.IsMatch(child.Name, "^h[1-6]$");
                Walk(child, childBold, pre || child.Name == "pre");
                if (block)
                {
                    EndParagraph();
                }
            }
        }

        private void AddText(string text, bool bold, bool pre)
        {
            if (pre)
            {
                string[] lines = text.Replace("\r", "").Split('\n');
                for (int i = 0; i < lines.Length; i++)
                {
                    if (i > 0)
                    {
                        EndParagraph(true);
                    }
                    AddRun(lines[i], bold);
                }
                return;
            }
            text = Regex.Replace(text, "[ \t\r\n\f]+", " ");
            if (current.Count == 0 || current[current.Count - 1].Text.EndsWith(" "))
            {
                text = text.TrimStart();
            }
            AddRun(text, bold);
        }

        private void AddRun(string text, bool bold)
        {
            if (text.Length == 0)
            {
                return;
            }
            if (current.Count > 0 && current[current.Count - 1].Bold == bold)
            {
                current[current.Count - 1] = (current[current.Count - 1].Text + text, bold);
            }
            else
            {
                current.Add((text, bold));
            }
        }

        private void EndParagraph(bool keepEmpty = false)
        {
            if (current.Count > 0)
            {
                (string Text, bool Bold) last = current[current.Count - 1];
                current[current.Count - 1] = (last.Text.TrimEnd(), last.Bold);
            }
            if (keepEmpty || ParagraphText(current).Length > 0)
            {
                Paragraphs.Add(current);
            }
            current = new List<(string Text, bool Bold)>();
        }
    }
}
