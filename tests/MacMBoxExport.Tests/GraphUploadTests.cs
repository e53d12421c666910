using System.Text;
using System.Text.Json;

namespace MacMBoxExport.Tests;

/// <summary>Uploading mail to Office365 and Outlook.com through Microsoft Graph (one sign-in at a time: its ports are fixed).</summary>
public class GraphUploadTests
{
    static string Upload(AppSession app, CloudServer cloud, string type, params string[] more)
    {
        cloud.Use(app);
        return app.Run([.. ExportTests.ScanAndPick(type), "type Tab4Box4EditEmail user@example.com", .. more, .. ExportTests.ExportAndWait, "show", "quit"]);
    }

    static string Text(JsonElement message, string property) => message.GetProperty(property).ToString();

    [Fact]
    public void Office365UploadsTheDatedFolderTreeAndEveryMessage()
    {
        using var cloud = new CloudServer();
        using var app = new AppSession();
        Mail.Profile(app);
        app.File(Mail.LocalFolders + "/Sent", Mail.Plain("sent", 30));
        string output = Upload(app, cloud, "Office365");
        Assert.Contains("ALERT: Conversion Complete", output);
        string inbox = cloud.Folders().Values.Single(p => p.EndsWith("/Profiles/abc.default/Mail/Local Folders/Inbox"));
        string dated = inbox.Substring(0, inbox.IndexOf('/'));
        Assert.Contains(dated + "/Profiles/abc.default/Mail/Local Folders/Work/Projects", cloud.Folders().Values);
        var messages = cloud.Messages(inbox);
        Assert.Equal(3, messages.Length);
        var withFile = messages.Single(m => Text(m, "subject") == "With file");
        Assert.Contains("see attached", Text(withFile, "body"));
        Assert.Contains("bob@example.com", Text(withFile, "toRecipients"));
        Assert.Contains("carol@example.com", Text(withFile, "ccRecipients"));
        Assert.Contains("alice@example.com", Text(withFile, "from"));
        Assert.Contains("2024-01-15T09:02", Text(withFile, "singleValueExtendedProperties"));
        var attachment = withFile.GetProperty("attachments").EnumerateArray().Single();
        Assert.Equal("notes.txt", Text(attachment, "name"));
        Assert.Equal("attached text of notes.txt", Encoding.UTF8.GetString(Convert.FromBase64String(Text(attachment, "contentBytes"))));
        Assert.Contains(messages, m => Text(m, "subject") == "Hello Ünïcødé");
        Assert.Equal(25, cloud.Messages(dated + "/Profiles/abc.default/Mail/Local Folders/Sent").Length);
    }

    [Fact]
    public void OutlookComSecondRunReusesTheExistingFolders()
    {
        using var cloud = new CloudServer();
        using var app = new AppSession();
        Mail.Profile(app);
        Upload(app, cloud, "Outlook.com", "click Tab3DefaultFolder");
        string output = Upload(app, cloud, "Outlook.com", "click Tab3DefaultFolder");
        Assert.Contains("ALERT: Conversion Complete", output);
        Assert.Single(cloud.Folders().Values, p => p == "Profiles");
        Assert.Equal(6, cloud.Messages("Profiles/abc.default/Mail/Local Folders/Inbox").Length);
        Assert.Equal(4, cloud.Messages("Profiles/abc.default/Mail/Local Folders/Work/Projects").Length);
    }

    [Fact]
    public void ExpiredTokenIsRefreshedAndTheUploadGoesOnIntact()
    {
        using var cloud = new CloudServer("0.4");
        using var app = new AppSession();
        for (int i = 0; i < 60; i++)
        {
            app.File(Mail.LocalFolders + "/Deep.sbd/Deeper.sbd/Box" + i, Mail.Plain("box" + i, 2));
        }
        string output = Upload(app, cloud, "Office365");
        Assert.Contains("Token acquired", output);
        Assert.Contains("ALERT: Conversion Complete", output);
        var messages = cloud.Folders().Keys.SelectMany(id => Directory.Exists(Path.Combine(cloud.Dir, "messages", id))
            ? Directory.GetFiles(Path.Combine(cloud.Dir, "messages", id), "*.json") : []).Select(f => JsonDocument.Parse(File.ReadAllText(f)).RootElement).ToArray();
        Assert.Equal(120, messages.Length);
        Assert.All(messages, m => Assert.Contains("Body of " + Text(m, "subject"), Text(m, "body")));
    }

    [Fact]
    public void MissingLoginIdIsAskedFor()
    {
        using var app = new AppSession();
        Mail.Profile(app);
        string output = app.Run([.. ExportTests.ScanAndPick("Office365"), "click NextButton", "pick Tab4PopupExportType Outlook.com", "click NextButton", "quit"]);
        Assert.Contains("ALERT: You have not entered Office365 login id.", output);
        Assert.Contains("ALERT: You have not entered Outlook.com login id.", output);
    }
}
