using System.Diagnostics;

namespace MacMBoxExport.Tests;

/// <summary>The local IMAP server (dovecot, started by stubs/imap/start.sh) for the upload tests; stopped by its pid.</summary>
public sealed class ImapServer : IDisposable
{
    public readonly string Dir = Directory.CreateTempSubdirectory("imap").FullName;

    public ImapServer()
    {
        AppSession.Start("stubs/imap/start.sh", Dir, "carol@example.com:pw", "alice@gmail.com:secret", "bob@yahoo.com:pw", "dora@yahoo.com:pw");
    }

    /// <summary>The settings that point the app at this server and make it trust its certificate.</summary>
    public void Use(AppSession app)
    {
        app.Env["SSL_CERT_FILE"] = Path.Combine(Dir, "bundle.pem");
        app.Env["MACMBOX_GMAIL_HOST"] = "localhost";
        app.Env["MACMBOX_YAHOO_HOST"] = "localhost";
    }

    /// <summary>The messages of a user's folder ("" is INBOX), as stored on the server.</summary>
    public string[] Messages(string user, string folder) =>
        new[] { "new", "cur" }.Select(d => Path.Combine(Dir, "mail", user, "Maildir", folder, d)).Where(Directory.Exists)
            .SelectMany(Directory.GetFiles).Select(File.ReadAllText).ToArray();

    public string[] Folders(string user) =>
        Directory.GetDirectories(Path.Combine(Dir, "mail", user, "Maildir"), "*", SearchOption.AllDirectories)
            .Select(d => Path.GetRelativePath(Path.Combine(Dir, "mail", user, "Maildir"), d))
            .Where(d => !new[] { "new", "cur", "tmp" }.Contains(Path.GetFileName(d))).ToArray();

    public void Dispose()
    {
        Process.Start("kill", File.ReadAllText(Path.Combine(Dir, "dovecot.pid")).Trim()).WaitForExit();
        Thread.Sleep(1000);
        Directory.Delete(Dir, true);
    }
}
