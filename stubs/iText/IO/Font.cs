// Replacement for iText's FontProgram and FontProgramFactory, written from the app's calls (WaterMarkPdf):
// a font is its family name, which PDFsharp resolves through FontResolver (DejaVu Sans from the system fonts).
using System.IO;
using PdfSharp.Fonts;

namespace iText.IO.Font
{
    public class FontProgram
    {
        internal readonly string Name;

        internal FontProgram(string name)
        {
            Name = name;
        }
    }

    public static class FontProgramFactory
    {
        public static FontProgram CreateFont(string fontProgram)
        {
            return new FontProgram(fontProgram);
        }
    }

    // Serves DejaVu Sans (regular, bold) for every family name PDFsharp asks for ("Helvetica" here).
    internal class FontResolver : IFontResolver
    {
        private const string Folder = "/usr/share/fonts/truetype/dejavu/";

        internal static void Install()
        {
            // PDFsharp takes one resolver per process; another library may have set one already.
            lock (typeof(GlobalFontSettings))
            {
                if (GlobalFontSettings.FontResolver == null)
                {
                    GlobalFontSettings.FontResolver = new FontResolver();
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

namespace iText.IO.Image
{
    // Placeholder: the app names this namespace in a using but calls nothing in it.
    internal class Placeholder
    {
    }
}

namespace iText.IO.Util
{
    // Placeholder: the app names this namespace in a using but calls nothing in it.
    internal class Placeholder
    {
    }
}
