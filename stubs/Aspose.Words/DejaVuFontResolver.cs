// Part of the Aspose.Words replacement, compiled into the iText replacement too: PDFsharp's font resolver.
using System.IO;
using PdfSharp.Fonts;

namespace Aspose.Words
{
    // Serves DejaVu Sans (regular, bold) from the system fonts for every family name asked for.
    internal class DejaVuFontResolver : IFontResolver
    {
        private const string Folder = "/usr/share/fonts/truetype/dejavu/";

        internal static void Install()
        {
            // PDFsharp takes one resolver per process; another library may have set one already.
            lock (typeof(GlobalFontSettings))
            {
                if (GlobalFontSettings.FontResolver == null)
                {
                    GlobalFontSettings.FontResolver = new DejaVuFontResolver();
                }
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            return new FontResolverInfo(bold ? "DejaVuSans-Bold" : "DejaVuSans");
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(Folder + faceName + ".ttf");
        }
    }
}
