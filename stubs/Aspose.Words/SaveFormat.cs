// Replacement for Aspose.Words' SaveFormat, written from the app's calls (Doc is written as RTF, see RtfWriter.cs).
namespace Aspose.Words
{
    public enum SaveFormat
    {
        Doc,
        Docx,
        Text,
        Pdf
    }
}
