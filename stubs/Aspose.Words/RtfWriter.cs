// PLAIN STAND-IN for Aspose.Words' legacy .doc output: the paragraphs are written as RTF, which Word opens.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Aspose.Words
{
    internal static class RtfWriter
    {
        internal static void Write(Document document, string fileName)
        {
            StringBuilder sb = new StringBuilder("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0\\fswiss Helvetica;}}\\f0\\fs22\r\n");
            foreach (List<(string Text, bool Bold)> paragraph in document.Paragraphs)
            {
                sb.Append("\\pard ");
                foreach ((string Text, bool Bold) run in paragraph)
                {
                    sb.Append(run.Bold ? "{\\b " : "{");
                    foreach (char c in run.Text)
                    {
                        if (c == '\\' || c == '{' || c == '}')
                        {
                            sb.Append('\\').Append(c);
                        }
                        else if (c == '\t')
                        {
                            sb.Append("\\tab ");
                        }
                        else if (c > 127)
                        {
                            sb.Append("\\u").Append((short)c).Append("\\'3f");
                        }
                        else if (c >= 32)
                        {
                            sb.Append(c);
                        }
                    }
                    sb.Append('}');
                }
                sb.Append("\\par\r\n");
            }
            sb.Append('}');
            File.WriteAllText(fileName, sb.ToString(), Encoding.ASCII);
        }
    }
}
