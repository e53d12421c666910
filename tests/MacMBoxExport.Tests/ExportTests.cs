/*
 * Drives the app through scripted commands to scan a test profile, pick an export type on Tab4 and
 * run the export, then checks the files written under the single dated folder on the Desktop.
 * ScanAndPick and ExportAndWait are shared command lists, which GraphUploadTests also reuses, and
 * Export places any extra commands between them before a final show and quit. Each test builds its
 * own AppSession, usually fills it with Mail.Profile, and reads results back through OutDir,
 * Folder and Names. A few tests also read the app's text output and the saving log.
 */
using System.Text;
using System.Text.Json;

namespace MacMBoxExport.Tests;

/// <summary>Exporting the scanned profile to files: each type, naming, the demo limit, report and Stop.</summary>
public class ExportTests
{
    /// <summary>Scans the profile (Next from Tab1) and picks the export type on Tab4.</summary>
    public static string[] ScanAndPick(string type) =>
        ["click NextButton", "wait Tab3WaitMessage2 complete", "click NextButton", "pick Tab4PopupExportType " + type];

    /// <summary>
    /// Next on Tab4 starts the export, and waiting for StopButton to read Report holds the script
    /// until the run has ended, so later commands and checks see the finished files.
    /// </summary>
    public static readonly string[] ExportAndWait = ["click NextButton", "wait StopButton Report"];

    /// <summary>Scans the profile, exports it as type after the given commands and returns the app's output.</summary>
    public static string Export(AppSession app, string type, params string[] more) =>
        app.Run([.. ScanAndPick(type), .. more, .. ExportAndWait, "show", "quit"]);

    /// <summary>The export's dated folder on the Desktop.</summary>
    public static string OutDir(AppSession app) =>
        Directory.GetDirectories(app.Desktop).Single(d => !d.EndsWith("TalsaTix"));

    /// <summary>
    /// Exported files mirror the source tree, so a source is found at the same profile-relative
    /// path under the output folder; the Work.sbd/Projects source is looked up as Work/Projects.
    /// </summary>
    static string Folder(AppSession app, string name) =>
        Path.Combine(OutDir(app), "Profiles/abc.default/Mail/Local Folders", name);

    /// <summary>
    /// Ordinal order keeps the expected arrays stable across cultures: "Hello Ünïcødé…" sorts
    /// before "Html one…" because 'e' comes before 't'.
    /// </summary>
    static string[] Names(string dir) => Directory.GetFiles(dir).Select(Path.GetFileName).Order(StringComparer.Ordinal).ToArray();

    [Fact]
    public void PstStoresTheFolderTreeAndEveryMessage()
    {
        using var app = new AppSession();
        Mail.Profile(app);
        Export(app, "PST");
        // Single fails unless exactly one matching .pst file sits at the top of the output folder.
        string pst = Directory.GetFiles(OutDir(app), "*_TalsaTix.pst").Single();
        // The file is read as one JSON object per line, each tagged by its op field as a folder or
        // a message.
        var items = File.ReadAllLines(pst).Select(l => JsonDocument.Parse(l).RootElement).ToList();
        // Folders are keyed by id so that each message's folder field can be turned into a name; a
        // repeated id would make ToDictionary throw.
        var folders = items.Where(i => i.GetProperty("op").GetString() == "folder").ToDictionary(i => i.GetProperty("id").GetInt32(), i => i.GetProperty("name").GetString());
        var messages = items.Where(i => i.GetProperty("op").GetString() == "message").ToList();
        Assert.Contains("Work", folders.Values);
        Assert.Contains("Projects", folders.Values);
        var inbox = messages.Where(m => folders[m.GetProperty("folder").GetInt32()] == "Inbox").ToList();
        // Messages keep their mbox order, so the attachment message is the third one, read as
        // inbox[2] below.
        Assert.Equal(new[] { "Hello Ünïcødé", "Html one", "With file" }, inbox.Select(m => m.GetProperty("subject").GetString()));
        // The eml field holds the raw message as base64 of UTF-8 text, and the attachment's file
        // name must appear in it.
        string eml = Encoding.UTF8.GetString(Convert.FromBase64String(inbox[2].GetProperty("eml").GetString()));
        Assert.Contains("notes.txt", eml);
        // The Projects source is Plain("project", 2), hence two messages.
        Assert.Equal(2, messages.Count(m => folders[m.GetProperty("folder").GetInt32()] == "Projects"));
    }

    [Fact]
    public void EmlWritesEachMessageNamedBySubjectAndDate()
    {
        using var app = new AppSession();
        Mail.Profile(app);
        // This body has a line starting with a lowercase "from", which is not the mbox separator;
        // the check below needs that line and the one after it together in the single file written
        // for this source.
        app.File(Mail.LocalFolders + "/Single", Mail.Mbox(Mail.Message("Alone", "Hello\nfrom tomorrow on\nBye")));
        Export(app, "EML");
        // ReplaceLineEndings turns any CRLF the export writes into LF before matching.
        Assert.Contains("from tomorrow on\nBye", File.ReadAllText(Directory.GetFiles(Folder(app, "Single")).Single()).ReplaceLineEndings("\n"));
        string inbox = Folder(app, "Inbox");
        // Each name is the subject, an underscore and the message date as day-month-year without
        // zero padding, then the extension.
        Assert.Equal(new[] { "Hello Ünïcødé_15-1-2024.eml", "Html one_15-1-2024.eml", "With file_15-1-2024.eml" }, Names(inbox));
        string eml = File.ReadAllText(Path.Combine(inbox, "With file_15-1-2024.eml"));
        Assert.Contains("filename=\"notes.txt\"", eml);
        Assert.Contains("see attached", eml);
        // Two .eml files under Work/Projects show that the subfolder level is exported too.
        Assert.Equal(2, Directory.GetFiles(Folder(app, "Work/Projects"), "*.eml").Length);
    }

    [Fact]
    public void EmlxWritesTheByteCountTheMessageAndThePlist()
    {
        using var app = new AppSession();
        Mail.Profile(app);
        Export(app, "EMLX");
        byte[] data = File.ReadAllBytes(Path.Combine(Folder(app, "Inbox"), "Html one_15-1-2024.emlx"));
        string text = Encoding.UTF8.GetString(data);
        // The index found in the decoded string is used as a byte offset, which holds because the
        // first line is plain digits and spaces.
        int newline = text.IndexOf('\n');
        // The first line gives the message length in bytes; Trim allows padding around the number.
        int count = int.Parse(text.Substring(0, newline).Trim());
        // Exactly count bytes after the newline must be the message itself, here holding the HTML
        // part.
        string message = Encoding.UTF8.GetString(data, newline + 1, count);
        Assert.Contains("<b>bold</b>", message);
        // Whatever follows those bytes must be the property list, starting with an XML declaration
        // once leading whitespace is dropped.
        Assert.StartsWith("<?xml", Encoding.UTF8.GetString(data, newline + 1 + count, data.Length - newline - 1 - count).TrimStart());
        Assert.EndsWith("</plist>\n", text);
    }

    [Fact]
    public void MsgWritesOutlookCompoundFiles()
    {
        using var app = new AppSession();
        Mail.Profile(app);
        Export(app, "MSG");
        byte[] msg = File.ReadAllBytes(Path.Combine(Folder(app, "Inbox"), "With file_15-1-2024.msg"));
        // The first eight bytes must equal the fixed header listed here.
        Assert.Equal(new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 }, msg.Take(8));
        // Decoding the whole file as UTF-16 lets the subject and attachment name be found where
        // they are stored as UTF-16 text.
        string utf16 = Encoding.Unicode.GetString(msg);
        Assert.Contains("With file", utf16);
        Assert.Contains("notes.txt", utf16);
    }

    [Fact]
    public void MboxWritesOneFilePerSource()
    {
        using var app = new AppSession();
        Mail.Profile(app);
        Export(app, "MBOX");
        Assert.Equal(new[] { "Inbox.mbox" }, Names(Folder(app, "Inbox")));
        string mbox = File.ReadAllText(Path.Combine(Folder(app, "Inbox"), "Inbox.mbox"));
        // Each of the three Inbox messages must begin with a "From " line; header lines read
        // "From:" and so are not counted.
        Assert.Equal(3, mbox.Split('\n').Count(l => l.StartsWith("From ")));
        Assert.Contains("notes.txt", mbox);
    }

    [Fact]
    public void HtmlWritesTheHeaderBlockAndTheBody()
    {
        using var app = new AppSession();
        Mail.Profile(app);
        Export(app, "HTML");
        string html = File.ReadAllText(Path.Combine(Folder(app, "Inbox"), "Html one_15-1-2024.html"));
        Assert.Contains("alice@example.com", html);
        // The header block labels each field in bold, so the subject follows the closing </b>.
        Assert.Contains("Subject:</b> Html one", html);
        Assert.Contains("<p>Some <b>bold</b> text</p>", html);
        string plain = File.ReadAllText(Path.Combine(Folder(app, "Inbox"), "Hello Ünïcødé_15-1-2024.html"));
        // A plain-text message still gets an HTML page holding its body.
        Assert.Contains("plain body", plain);
    }

    [Fact]
    public void MhtWritesMultipartRelatedPages()
    {
        using var app = new AppSession();
        Mail.Profile(app);
        Export(app, "MHT");
        string mht = File.ReadAllText(Path.Combine(Folder(app, "Inbox"), "Html one_15-1-2024.mht"));
        Assert.Contains("multipart/related", mht);
        Assert.Contains("Some <b>bold</b> text", mht);
    }

    [Fact]
    public void CsvWritesARowPerMessageAndSavesAttachments()
    {
        using var app = new AppSession();
        Mail.Profile(app);
        // A subject with double quotes exercises CSV escaping.
        app.File(Mail.LocalFolders + "/Quoted", Mail.Mbox(Mail.Message("Say \"hi\"", "quoted")));
        Export(app, "CSV");
        // Quotes inside a field are doubled: Say "hi" becomes "Say ""hi""", followed by the quoted
        // body field.
        Assert.Contains(",\"Say \"\"hi\"\"\",\"quoted", File.ReadAllText(Path.Combine(Folder(app, "Quoted"), "Quoted.csv")));
        string inbox = Folder(app, "Inbox");
        // Only data rows hold the sender address, so the header row is skipped; three rows match
        // the three Inbox messages.
        string[] rows = File.ReadAllLines(Path.Combine(inbox, "Inbox.csv")).Where(l => l.Contains("alice@example.com")).ToArray();
        Assert.Equal(3, rows.Length);
        // Subject, body and sender sit in adjacent columns, and the HTML body is reduced to its
        // text.
        Assert.Contains(rows, r => r.Contains("\"Html one\",\"Some bold text\",\"alice@example.com\""));
        // The attachment column lists each name followed by "; ".
        Assert.Contains(rows, r => r.Contains("\"notes.txt; \""));
        // Attachments are saved beside the CSV under their own names, with their decoded content.
        Assert.Equal("attached text of notes.txt", File.ReadAllText(Path.Combine(inbox, "notes.txt")));
    }

    /// <summary>
    /// In the first case the angle brackets around the sender address become underscores and the
    /// date runs year-month-day unpadded; in the second, 09:01 gives hour and minute unpadded as
    /// "91"; in the third, the second Inbox message is named 2.
    /// </summary>
    [Theory]
    [InlineData("From + Subject + Date (yyyy-mm-dd)", "Alice Example _alice@example.com__Html one_2024-1-15.html")]
    [InlineData("Date (yyyy-mm-dd-hhmm)", "2024-1-15-91.html")]
    [InlineData("Auto Increment", "2.html")]
    public void NamingConventionsNameTheFiles(string convention, string expected)
    {
        using var app = new AppSession();
        Mail.Profile(app);
        // The naming choice is picked after the export type and before the export starts.
        Export(app, "HTML", "pick Tab4PopupNameCon " + convention);
        Assert.Contains(expected, Names(Folder(app, "Inbox")));
    }

    [Fact]
    public void SameNameGetsTheMessageNumber()
    {
        using var app = new AppSession();
        // Both messages share a subject and minute 0, so their names would collide.
        app.File(Mail.LocalFolders + "/Inbox", Mail.Mbox(Mail.Message("Twice", "one"), Mail.Message("Twice", "two")));
        Export(app, "EML");
        // The second message gets its number appended; the plain name sorts first because '.'
        // comes before '_' in ordinal order.
        Assert.Equal(new[] { "Twice_15-1-2024.eml", "Twice_15-1-2024_2.eml" }, Names(Folder(app, "Inbox")));
    }

    [Fact]
    public void DemoExportsTheFirst25AndReports()
    {
        using var app = new AppSession();
        // Thirty messages in one source exceed the 25 the demo converts.
        app.File(Mail.LocalFolders + "/Sent", Mail.Plain("sent", 30));
        // After completion StopButton reads Show Report, and clicking it adds to the output
        // checked below.
        string output = app.Run([.. ScanAndPick("EML"), .. ExportAndWait, "show", "click StopButton", "wait ProdNameLabelText1 never 2", "quit"]);
        Assert.Equal(25, Directory.GetFiles(Folder(app, "Sent")).Length);
        Assert.Contains("ALERT: Conversion Complete", output);
        Assert.Contains("ALERT: Trial version | This will convert first 25 items in trial edition.", output);
        // The row for the source reports 25 converted and a Complete status.
        Assert.Contains("  row 0: " + Path.Combine(app.Home, Mail.LocalFolders, "Sent") + " | 25 | 0 | 0 | 0 | Complete", output);
        Assert.Contains("StopButton button: Show Report", output);
        string log = File.ReadAllText(Path.Combine(app.LogDir, "SavingLog.txt"));
        // The log gives converted over total, 25/30.
        Assert.Contains("Total Messages Converted : 25/30", log);
        Assert.Contains("Conversion completed successfully", log);
        // Exactly two OPEN lines for the saving log are expected across the run and the Show
        // Report click.
        Assert.Equal(2, output.Split('\n').Count(l => l == "OPEN " + Path.Combine(app.LogDir, "SavingLog.txt")));
        Assert.Contains("OPEN " + OutDir(app), output);
    }

    [Fact]
    public void StopAbortsTheRunAndBackReturnsToTab4()
    {
        using var app = new AppSession();
        // Two hundred sources of two messages each give 400 messages, enough for Stop to land
        // before the export ends.
        for (int i = 0; i < 200; i++)
        {
            app.File(Mail.LocalFolders + "/box" + i, Mail.Plain("m" + i, 2));
        }
        // No wait sits between Next and Stop, so Stop arrives while the export is running.
        string output = app.Run([.. ScanAndPick("EML"), "click NextButton", "reply 1000", "click StopButton", "wait StopButton Report", "click BackButton", "show", "quit"]);
        Assert.Contains("ALERT: Conversion Aborted", output);
        // Only the last show block, taken after Back, is checked: it must be Tab4 with Next
        // labelled Export again.
        Assert.Contains("tab: Tab4", output.Split("window: ").Last());
        Assert.Contains("NextButton button: Export", output.Split("window: ").Last());
        Assert.Contains("Conversion aborted.", File.ReadAllText(Path.Combine(app.LogDir, "SavingLog.txt")));
        // Fewer than 400 files shows the run stopped before every message was written.
        Assert.True(Directory.GetFiles(OutDir(app), "*.eml", SearchOption.AllDirectories).Length < 400);
    }
}
