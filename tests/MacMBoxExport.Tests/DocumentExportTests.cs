/*
 * Tests the document exports of a mail profile built by Mail.Profile. Each test runs
 * ExportTests.Export with one export type and opens the written files. PDFs are read with PdfPig,
 * DOCX as a zip, and DOC and TXT as plain text. They check the header lines, the body text, the
 * demo watermark and whether attachments are copied.
 */
using System.IO.Compression;
using UglyToad.PdfPig;

namespace MacMBoxExport.Tests;

/// <summary>Exporting mail to PDF, DOC, DOCX and TXT through the HTML page with its header block.</summary>
public class DocumentExportTests
{
    /// <summary>
    /// Output mirrors the source profile's folder path under the export folder.
    /// </summary>
    static string Inbox(AppSession app) =>
        Path.Combine(ExportTests.OutDir(app), "Profiles/abc.default/Mail/Local Folders/Inbox");

    static string PdfText(string path)
    {
        using var pdf = PdfDocument.Open(path);
        // Words on a page are joined with spaces and pages with newlines, so phrases match even
        // where the PDF breaks lines.
        return string.Join("\n", pdf.GetPages().Select(p => string.Join(" ", p.GetWords().Select(w => w.Text))));
    }

    [Fact]
    public void PdfHoldsTheHeaderAndBodyAndKeepsAttachmentsWhenAsked()
    {
        using var app = new AppSession();
        Mail.Profile(app);
        // The extra click is the request to keep attachments, which are then written to an
        // Attachments subfolder beside the PDFs.
        ExportTests.Export(app, "PDF", "click Tab4PdfAtt");
        // File names join the subject and a day-month-year date with an underscore.
        string text = PdfText(Path.Combine(Inbox(app), "With file_15-1-2024.pdf"));
        Assert.Contains("Subject : With file", text);
        Assert.Contains("Attachment : notes.txt;", text);
        Assert.Contains("see attached", text);
        Assert.Contains("Hello Ünïcødé", PdfText(Path.Combine(Inbox(app), "Hello Ünïcødé_15-1-2024.pdf")));
        Assert.Equal("attached text of notes.txt", File.ReadAllText(Path.Combine(Inbox(app), "Attachments/notes.txt")));
    }

    [Fact]
    public void DemoPdfsCarryTheWatermarkAndNoAttachmentsUnlessAsked()
    {
        using var app = new AppSession();
        Mail.Profile(app);
        ExportTests.Export(app, "PDF");
        using var pdf = PdfDocument.Open(Path.Combine(Inbox(app), "Html one_15-1-2024.pdf"));
        // The demo watermark must appear on every page, not just the first.
        Assert.All(pdf.GetPages(), p => Assert.Contains("www.vendor.example", p.Text));
        Assert.Contains("Some bold text", pdf.GetPage(1).Text);
        // Without the attachment option, the Attachments folder is still made but stays empty.
        Assert.Empty(Directory.GetFiles(Path.Combine(Inbox(app), "Attachments")));
    }

    [Fact]
    public void DocWritesTheTextAsRtf()
    {
        using var app = new AppSession();
        Mail.Profile(app);
        ExportTests.Export(app, "DOC");
        string rtf = File.ReadAllText(Path.Combine(Inbox(app), "Html one_15-1-2024.doc"));
        Assert.StartsWith("{\\rtf1", rtf);
        Assert.Contains("Subject : Html one", rtf);
        Assert.Contains("Some ", rtf);
        Assert.Equal(3, Directory.GetFiles(Inbox(app), "*.doc").Length);
    }

    [Fact]
    public void DocStraightOnTheDesktopLeavesItsOtherFiles()
    {
        using var app = new AppSession();
        app.File(Mail.LocalFolders + "/Inbox", Mail.Plain("x", 2));
        // Files where the dated folder and the source's folder would be made send the export
        // straight onto the Desktop; one named Attachments keeps that subfolder from being made.
        for (int i = 0; i < 3; i++)
        {
            // Each file is named with the format at that index for now and each of the next two
            // minutes, so the name of the dated folder is taken even if the minute turns during
            // the run.
            app.File("Desktop/" + DateTime.Now.AddMinutes(i).GetDateTimeFormats()[15], "");
        }
        app.File("Desktop/Profiles", "");
        app.File("Desktop/Attachments", "kept");
        ExportTests.Export(app, "DOC");
        // Both messages land directly on the Desktop as .doc files.
        Assert.Equal(2, Directory.GetFiles(app.Desktop, "*.doc").Length);
        Assert.Equal("kept", File.ReadAllText(Path.Combine(app.Desktop, "Attachments")));
    }

    [Fact]
    public void DocxHoldsTheHeaderAndBodyParagraphs()
    {
        using var app = new AppSession();
        Mail.Profile(app);
        ExportTests.Export(app, "DOCX");
        using var zip = ZipFile.OpenRead(Path.Combine(Inbox(app), "Hello Ünïcødé_15-1-2024.docx"));
        // The body of a DOCX is the word/document.xml entry of its zip archive.
        string xml = new StreamReader(zip.GetEntry("word/document.xml").Open()).ReadToEnd();
        Assert.Contains("Subject : Hello Ünïcødé", xml);
        Assert.Contains("plain body", xml);
    }

    [Fact]
    public void TxtHoldsTheHeaderAndBody()
    {
        using var app = new AppSession();
        Mail.Profile(app);
        ExportTests.Export(app, "TXT");
        string[] lines = File.ReadAllLines(Path.Combine(Inbox(app), "Html one_15-1-2024.txt"));
        // The From line holds the display name and the address separated by a space, without
        // brackets.
        Assert.Contains("From : Alice Example alice@example.com", lines);
        Assert.Contains("Subject : Html one", lines);
        Assert.Contains("Some bold text", lines);
    }
}
