/*
 * Builds the test mail as text, writes it into the session, and reads the app's show output back.
 * Message makes one RFC 822 message with a fixed sender, recipients and day; Mbox joins messages
 * behind separator lines; Plain generates numbered messages; and Profile writes a small folder
 * tree under LocalFolders. Line and Rows pick labels and outline rows out of the last show.
 */
using System.Text;

namespace MacMBoxExport.Tests;

/// <summary>Makes the mail the tests feed the app: Thunderbird-style mbox files and profiles.</summary>
public static class Mail
{
    /// <summary>One RFC 822 message; html and attachment are optional.</summary>
    public static string Message(string subject, string body, string html = null, string attachmentName = null, int minute = 0)
    {
        var sb = new StringBuilder();
        sb.Append("From: Alice Example <alice@example.com>\nTo: Bob Example <bob@example.com>\nCc: carol@example.com\n");
        // The subject goes in as a base64 UTF-8 encoded word, so non-ASCII subjects survive in the
        // header.
        sb.Append("Subject: =?UTF-8?B?" + Convert.ToBase64String(Encoding.UTF8.GetBytes(subject)) + "?=\n");
        // minute % 60 keeps the time valid, so Plain's messages get minutes 1, 2 and so on; the
        // random Message-ID keeps every message distinct.
        sb.Append($"Date: Mon, 15 Jan 2024 09:{minute % 60:00}:00 +0000\nMessage-ID: <{Guid.NewGuid():N}@example.com>\nMIME-Version: 1.0\n");
        if (html == null && attachmentName == null)
        {
            return sb.Append("Content-Type: text/plain; charset=utf-8\nContent-Transfer-Encoding: 8bit\n\n" + body + "\n").ToString();
        }
        // When HTML is given, the plain body is dropped and the HTML becomes the first part.
        sb.Append("Content-Type: multipart/mixed; boundary=\"b1\"\n\n--b1\n");
        if (html != null)
        {
            sb.Append("Content-Type: text/html; charset=utf-8\nContent-Transfer-Encoding: 8bit\n\n" + html + "\n");
        }
        else
        {
            sb.Append("Content-Type: text/plain; charset=utf-8\nContent-Transfer-Encoding: 8bit\n\n" + body + "\n");
        }
        if (attachmentName != null)
        {
            sb.Append("--b1\nContent-Type: text/plain; name=\"" + attachmentName + "\"\nContent-Disposition: attachment; filename=\"" + attachmentName + "\"\nContent-Transfer-Encoding: base64\n\n");
            // The attachment's content is "attached text of " plus its name, which the export
            // tests compare against after decoding.
            sb.Append(Convert.ToBase64String(Encoding.UTF8.GetBytes("attached text of " + attachmentName)) + "\n");
        }
        return sb.Append("--b1--\n").ToString();
    }

    /// <summary>An mbox file text holding the messages, each after its "From " line.</summary>
    public static string Mbox(params string[] messages) =>
        string.Concat(messages.Select(m => "From - Mon Jan 15 09:00:00 2024\n" + m + "\n"));

    /// <summary>count plain messages "tag i".</summary>
    public static string Plain(string tag, int count) =>
        Mbox(Enumerable.Range(1, count).Select(i => Message(tag + " " + i, "Body of " + tag + " " + i, minute: i)).ToArray());

    public const string LocalFolders = "Library/Thunderbird/Profiles/abc.default/Mail/Local Folders";

    /// <summary>A profile with Inbox, Sent, Work.sbd/Projects and an empty Trash.</summary>
    public static void Profile(AppSession app)
    {
        // The three Inbox messages use minutes 0, 1 and 2, so their dates differ; the HTML message
        // passes a null body because only its HTML is used.
        app.File(LocalFolders + "/Inbox", Mbox(Message("Hello Ünïcødé", "plain body"), Message("Html one", null, "<p>Some <b>bold</b> text</p>", minute: 1), Message("With file", "see attached", attachmentName: "notes.txt", minute: 2)));
        app.File(LocalFolders + "/Sent", Plain("sent", 2));
        app.File(LocalFolders + "/Work.sbd/Projects", Plain("project", 2));
        // An empty Trash is a source with no messages; the scan leaves it out of the tree.
        app.File(LocalFolders + "/Trash", "");
    }

    /// <summary>
    /// Returns the last line for the name, or an empty string when there is none.
    /// </summary>
    public static string Line(string output, string name) =>
        output.Split('\n').LastOrDefault(l => l.StartsWith(name + " ")) ?? "";

    /// <summary>The outline rows of the last show, without their numbers.</summary>
    public static string[] Rows(string output) =>
        output.Split("window: ").Last().Split('\n').Where(l => l.StartsWith("  ") && !l.StartsWith("  row")).Select(l => l.Substring(l.IndexOf(':') + 2)).ToArray();
}
