/*
 * Drives the export app through scripted commands (scan, pick an export type, fill the account
 * fields on Tab4, export, show, quit) against one shared IMAP server fixture. The tests then check
 * the folders and messages the server holds for each account. Every test builds its own AppSession
 * with the mail profile, and it must call server.Use before Run.
 */
using System.Text;

namespace MacMBoxExport.Tests;

/// <summary>Uploading mail to IMAP, Gmail and Yahoo accounts on the local IMAP server.</summary>
public class UploadTests : IClassFixture<ImapServer>
{
    readonly ImapServer server;

    public UploadTests(ImapServer server)
    {
        this.server = server;
    }

    /// <summary>
    /// Builds a UTF-8 Base64 MIME encoded-word, the form in which uploaded subjects are expected to
    /// appear in the stored messages.
    /// </summary>
    static string Encoded(string subject) => "=?UTF-8?B?" + Convert.ToBase64String(Encoding.UTF8.GetBytes(subject)) + "?=";

    string Upload(AppSession app, string type, params string[] account)
    {
        server.Use(app);
        // Runs in this order: scan and pick steps, then the account fields, then export and wait,
        // then a final dump of the window. The output text is returned.
        return app.Run([.. ExportTests.ScanAndPick(type), .. account, .. ExportTests.ExportAndWait, "show", "quit"]);
    }

    [Fact]
    public void ImapUploadsEachSourceIntoTheDatedFolderUpTo25()
    {
        using var app = new AppSession();
        Mail.Profile(app);
        app.File(Mail.LocalFolders + "/Sent", Mail.Plain("sent", 30));
        string output = Upload(app, "IMAP", "type Tab4Box4EditEmail carol@example.com", "type Tab4Box4EditPassword pw",
            "type Tab4Box4EditHost 127.0.0.1", "type Tab4Box4EditPort 143");
        Assert.Contains("ALERT: Conversion Complete", output);
        // The dated folder is the account's only top-level folder, because every source folder is
        // nested under it.
        string dated = server.Folders("carol@example.com").Single(f => !f.Contains('/'));
        Assert.StartsWith("TalsaTix_", dated);
        string[] profile = server.Messages("carol@example.com", dated + "/Profiles");
        Assert.Equal(28, profile.Length);
        Assert.Contains(profile, m => m.Contains(Encoded("With file")) && m.Contains("filename=\"notes.txt\"") && m.Contains("see attached"));
        // Sent holds 30 messages, but only 25 of them are expected in Profiles, so each source is
        // capped at 25 messages.
        Assert.Equal(25, profile.Count(m => m.Contains("Body of sent")));
        Assert.Equal(2, server.Messages("carol@example.com", dated + "/Work/Projects").Length);
    }

    [Fact]
    public void GmailLoginGetsTheDomainAndUploadsOverTls()
    {
        using var app = new AppSession();
        Mail.Profile(app);
        string output = Upload(app, "Gmail", "type Tab4Box4EditEmail alice", "type Tab4Box4EditPassword secret");
        Assert.Contains("ALERT: Conversion Complete", output);
        string dated = server.Folders("alice@gmail.com").Single(f => !f.Contains('/'));
        Assert.Contains(server.Messages("alice@gmail.com", dated + "/Profiles"), m => m.Contains(Encoded("Hello Ünïcødé")) && m.Contains("plain body"));
    }

    [Fact]
    public void YahooWithDefaultFolderUploadsWithoutTheDatedFolder()
    {
        using var app = new AppSession();
        Mail.Profile(app);
        string output = Upload(app, "Yahoo", "type Tab4Box4EditEmail dora@yahoo.com", "type Tab4Box4EditPassword pw", "click Tab3DefaultFolder");
        Assert.Contains("ALERT: Conversion Complete", output);
        // Clicking Tab3DefaultFolder puts the source folders at the account root, with no dated
        // parent.
        Assert.DoesNotContain(server.Folders("dora@yahoo.com"), f => f.StartsWith("TalsaTix_"));
        Assert.Equal(5, server.Messages("dora@yahoo.com", "Profiles").Length);
        Assert.Equal(2, server.Messages("dora@yahoo.com", "Work/Projects").Length);
    }

    [Fact]
    public void WrongPasswordShowsTheLoginAlertAndGoesBack()
    {
        using var app = new AppSession();
        Mail.Profile(app);
        server.Use(app);
        string output = app.Run([.. ExportTests.ScanAndPick("Yahoo"), "type Tab4Box4EditEmail bob", "type Tab4Box4EditPassword wrong",
            "click NextButton", "wait ProdNameLabelText1 never 20", "show", "quit"]);
        Assert.Contains("ALERT: Authentication failed", output);
        // Only the last window dump is checked, so this shows where the app ended up after the
        // alert.
        Assert.Contains("tab: Tab4", output.Split("window: ").Last());
        // Querying the root path confirms that nothing was stored for the account.
        Assert.Empty(server.Messages("bob@yahoo.com", ""));
    }

    [Fact]
    public void MissingAccountFieldsAreAskedFor()
    {
        using var app = new AppSession();
        Mail.Profile(app);
        // Each Next press is made while one field is still blank, and the following step fills
        // that field. The port is cleared first, yet its alert is expected fourth, after email,
        // password and host.
        string output = app.Run([.. ExportTests.ScanAndPick("IMAP"), "type Tab4Box4EditPort ", "click NextButton",
            "type Tab4Box4EditEmail x@example.com", "click NextButton", "type Tab4Box4EditPassword pw", "click NextButton",
            "type Tab4Box4EditHost localhost", "click NextButton", "pick Tab4PopupExportType Gmail", "type Tab4Box4EditEmail ",
            "click NextButton", "pick Tab4PopupExportType Yahoo", "type Tab4Box4EditEmail y", "type Tab4Box4EditPassword ", "click NextButton", "quit"]);
        string[] alerts = output.Split('\n').Where(l => l.StartsWith("ALERT: ")).ToArray();
        // Each alert is cut between the fixed prefix and its first period, leaving just the name
        // of the missing field.
        Assert.Equal(new[] { "IMAP email address", "IMAP password", "IMAP host", "IMAP port", "Gmail login id", "Yahoo password" },
            alerts.Select(a => a.Substring("ALERT: You have not entered ".Length, a.IndexOf('.') - "ALERT: You have not entered ".Length)));
    }
}
