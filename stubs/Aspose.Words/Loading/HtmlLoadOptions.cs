// Replacement for Aspose.Words' load options, written from the app's calls: the encoding the HTML is read with.
using System.Text;

namespace Aspose.Words.Loading
{
    public class HtmlLoadOptions
    {
        public Encoding Encoding { get; set; }
    }
}
