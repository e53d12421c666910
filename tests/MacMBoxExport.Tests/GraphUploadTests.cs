/*
 * Uploads the scanned profile through CloudServer and reads back the folders and messages it
 * stored. Upload points the session at the server with cloud.Use, then runs the shared
 * scan-and-pick commands, types the login id and adds any extra commands before exporting.
 * Folders() gives the stored folder paths by id and Messages(path) the JSON of each stored
 * message, which Text turns into strings for matching. Office365 runs place the tree under a dated
 * top folder, while the Outlook.com runs click Tab3DefaultFolder and their tree starts at the top
 * level.
 */
using System.Text;
using System.Text.Json;

namespace MacMBoxExport.Tests;

/// <summary>Uploading mail to Office365 and Outlook.com through Microsoft Graph (one sign-in at a time: its ports are fixed).</summary>
public class GraphUploadTests
{
    static string Upload(AppSession app, CloudServer cloud, string type, params string[] more)
    {
        // cloud.Use must come before Run so that the settings it puts on the session are in place
        // when the app starts.
        cloud.Use(app);
        return app.Run([.. ExportTests.ScanAndPick(type), "type Tab4Box4EditEmail user@example.com", .. more, .. ExportTests.ExportAndWait, "show", "quit"]);
    }

    /// <summary>
    /// JsonElement.ToString gives a string's value, or the raw JSON of an object or array, so
    /// recipients and extended properties can be matched as text.
    /// </summary>
    static string Text(JsonElement message, string property) => message.GetProperty(property).ToString();

    [Fact]
    public void Office365UploadsTheDatedFolderTreeAndEveryMessage()
    {
        using var cloud = new CloudServer();
        using var app = new AppSession();
        Mail.Profile(app);
        app.File(Mail.LocalFolders + "/Sent", Mail.Plain("sent", 30));
        // An inline image with only a Content-ID and an attachment with no name at all.
        app.File(Mail.LocalFolders + "/Pictures", Mail.Mbox("From: alice@example.com\nSubject: Inline\nDate: Mon, 15 Jan 2024 09:05:00 +0000\nMIME-Version: 1.0\nContent-Type: multipart/mixed; boundary=\"m\"\n\n" +
            "--m\nContent-Type: multipart/related; boundary=\"r\"\n\n--r\nContent-Type: text/html\n\n<img src=\"cid:p1\">\n--r\nContent-Type: image/png\nContent-ID: <p1>\n\nPNG\n--r--\n" +
            "--m\nContent-Type: application/octet-stream\nContent-Disposition: attachment\n\nRAW\n--m--\n"));
        string output = Upload(app, cloud, "Office365");
        Assert.Contains("ALERT: Conversion Complete", output);
        // The Inbox path is found by its tail; its first segment is the dated folder the run
        // created.
        string inbox = cloud.Folders().Values.Single(p => p.EndsWith("/Profiles/abc.default/Mail/Local Folders/Inbox"));
        string dated = inbox.Substring(0, inbox.IndexOf('/'));
        // Work.sbd/Projects arrives as Work/Projects under the same dated folder.
        Assert.Contains(dated + "/Profiles/abc.default/Mail/Local Folders/Work/Projects", cloud.Folders().Values);
        var messages = cloud.Messages(inbox);
        Assert.Equal(3, messages.Length);
        var withFile = messages.Single(m => Text(m, "subject") == "With file");
        Assert.Contains("see attached", Text(withFile, "body"));
        Assert.Contains("bob@example.com", Text(withFile, "toRecipients"));
        Assert.Contains("carol@example.com", Text(withFile, "ccRecipients"));
        Assert.Contains("alice@example.com", Text(withFile, "from"));
        // The Date header's minute 2 shows up in an extended property as an ISO timestamp.
        Assert.Contains("2024-01-15T09:02", Text(withFile, "singleValueExtendedProperties"));
        var attachment = withFile.GetProperty("attachments").EnumerateArray().Single();
        Assert.Equal("notes.txt", Text(attachment, "name"));
        Assert.Equal("attached text of notes.txt", Encoding.UTF8.GetString(Convert.FromBase64String(Text(attachment, "contentBytes"))));
        Assert.Contains(messages, m => Text(m, "subject") == "Hello Ünïcødé");
        // Sent holds 30 messages and the demo uploads only the first 25.
        Assert.Equal(25, cloud.Messages(dated + "/Profiles/abc.default/Mail/Local Folders/Sent").Length);
        var inline = cloud.Messages(dated + "/Profiles/abc.default/Mail/Local Folders/Pictures").Single();
        // Neither attachment in the Pictures message has a file name; the first one arrives named
        // Default.
        Assert.Equal("Default", Text(inline.GetProperty("attachments")[0], "name"));
        // Stored files sit under messages/<folder id>/<message>, and the Pictures folder holds one
        // message directory with a single file.
        string pictures = Path.Combine(cloud.Dir, "messages", cloud.Folders().Single(f => f.Value.EndsWith("/Pictures")).Key);
        var image = JsonDocument.Parse(File.ReadAllText(Directory.GetFiles(Directory.GetDirectories(pictures).Single()).Single())).RootElement;
        // The Content-ID <p1> arrives without its angle brackets.
        Assert.Equal("p1", Text(image, "contentId"));
    }

    [Fact]
    public void OutlookComSecondRunReusesTheExistingFolders()
    {
        using var cloud = new CloudServer();
        using var app = new AppSession();
        Mail.Profile(app);
        Upload(app, cloud, "Outlook.com", "click Tab3DefaultFolder");
        // The second run sends the same profile again with Tab3DefaultFolder clicked.
        string output = Upload(app, cloud, "Outlook.com", "click Tab3DefaultFolder");
        Assert.Contains("ALERT: Conversion Complete", output);
        // Only one Profiles folder exists after both runs, so the second run reused it rather than
        // creating another.
        Assert.Single(cloud.Folders().Values, p => p == "Profiles");
        // Each run adds the three Inbox and two Projects messages, giving 6 and 4.
        Assert.Equal(6, cloud.Messages("Profiles/abc.default/Mail/Local Folders/Inbox").Length);
        Assert.Equal(4, cloud.Messages("Profiles/abc.default/Mail/Local Folders/Work/Projects").Length);
    }

    [Fact]
    public void ExpiredTokenIsRefreshedAndTheUploadGoesOnIntact()
    {
        using var cloud = new CloudServer("0.3");
        using var app = new AppSession();
        for (int i = 0; i < 150; i++)
        {
            // Sources 0 to 44 go under top and 45 to 149 under in/sub, 150 mbox files in all.
            app.File((i < 45 ? "top/Top" : "in/sub/In") + i + ".mbox", Mail.Plain("box" + i, 2));
        }
        // One Use serves both runs, because the settings stay on the session.
        cloud.Use(app);
        // The second upload finds every folder there and looks each one up page by page, at the root and in "in/sub".
        string[] upload = ["click NextButton", "choose " + string.Join(" ", Directory.GetFiles(Path.Combine(app.Home, "top"))), "click Tab2AddFiles",
            "choose " + Path.Combine(app.Home, "in"), "click Tab2AddFolder", "click NextButton", "wait Tab3WaitMessage2 complete", "click NextButton",
            "pick Tab4PopupExportType Outlook.com", "type Tab4Box4EditEmail user@example.com", "click Tab3DefaultFolder", .. ExportTests.ExportAndWait, "quit"];
        // The same script runs twice in a row, so the second run meets every folder the first one
        // created.
        string output = app.Run(upload) + app.Run(upload);
        Assert.Contains("Token acquired", output);
        Assert.Equal(2, output.Split("ALERT: Conversion Complete").Length - 1);
        var sources = cloud.Folders().Values.Where(p => p.EndsWith(".mbox")).ToArray();
        // Each source folder exists exactly once after both runs.
        Assert.Equal(150, sources.Length);
        Assert.Contains("in/sub/In149.mbox", sources);
        // Every source ends with four messages, two per run, each carrying the body made for its
        // own subject.
        Assert.All(sources, p => Assert.Equal(4, cloud.Messages(p).Count(m => Text(m, "body").Contains("Body of " + Text(m, "subject")))));
    }

    [Fact]
    public void MissingLoginIdIsAskedFor()
    {
        using var app = new AppSession();
        Mail.Profile(app);
        // The first Next, with Office365 and no login id, warns and leaves Tab4 in place, so
        // Outlook.com can be picked and the next Next warns again.
        string output = app.Run([.. ExportTests.ScanAndPick("Office365"), "click NextButton", "pick Tab4PopupExportType Outlook.com", "click NextButton", "quit"]);
        Assert.Contains("ALERT: You have not entered Office365 login id.", output);
        Assert.Contains("ALERT: You have not entered Outlook.com login id.", output);
    }
}
