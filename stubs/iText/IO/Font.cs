// Replacement for iText's FontProgram and FontProgramFactory, written from the app's calls (WaterMarkPdf):
// a font is its family name, which PDFsharp resolves through DejaVuFontResolver (DejaVu Sans from the system fonts).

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
