using System.Diagnostics;
using System.Text.Json;

namespace MacMBoxExport.Tests;

/// <summary>The stand-in for Microsoft sign-in and Graph (stubs/cloud/start.sh), stopped by its pid; reads what it stored.</summary>
public sealed class CloudServer : IDisposable
{
    public readonly string Dir = Directory.CreateTempSubdirectory("cloud").FullName;

    public CloudServer(string lifetimeSeconds = "3600")
    {
        // start.sh receives the storage folder and the lifetime in seconds; a non-zero exit fails
        // the test.
        AppSession.Start("stubs/cloud/start.sh", Dir, lifetimeSeconds);
    }

    public void Use(AppSession app)
    {
        // The app trusts the server's certificate bundle and sends sign-in and Graph calls to the
        // local HTTPS port.
        app.Env["SSL_CERT_FILE"] = Path.Combine(Dir, "bundle.pem");
        app.Env["MACMBOX_AUTHORITY_HOST"] = "https://localhost:5443";
        app.Env["MACMBOX_GRAPH_URL"] = "https://localhost:5443/v1.0";
    }

    /// <summary>Each mail folder's path ("a/b/c" below the mailbox root) by id.</summary>
    public Dictionary<string, string> Folders()
    {
        var folders = JsonDocument.Parse(File.ReadAllText(Path.Combine(Dir, "folders.json"))).RootElement.EnumerateArray()
            .ToDictionary(f => f.GetProperty("id").GetString(), f => (Name: f.GetProperty("displayName").GetString(), Parent: f.GetProperty("parentFolderId").GetString()));
        // Recursion stops at a folder whose parent is the root (the root has an empty
        // parentFolderId) or whose parent is unknown. With root R, Inbox under R and Sub under
        // Inbox, Sub gives "Inbox/Sub".
        string PathOf(string id) => folders.TryGetValue(folders[id].Parent, out var parent) && parent.Parent != "" ? PathOf(folders[id].Parent) + "/" + folders[id].Name : folders[id].Name;
        // The root itself is left out, so paths start below it.
        return folders.Where(f => f.Value.Parent != "").ToDictionary(f => f.Key, f => PathOf(f.Key));
    }

    /// <summary>The messages received into the folder with that path.</summary>
    public JsonElement[] Messages(string path)
    {
        // Single fails on an unknown or duplicated path. A folder that never received a message
        // has no directory and gives an empty array.
        string dir = Path.Combine(Dir, "messages", Folders().Single(f => f.Value == path).Key);
        return Directory.Exists(dir) ? Directory.GetFiles(dir, "*.json").Select(f => JsonDocument.Parse(File.ReadAllText(f)).RootElement).ToArray() : [];
    }

    public void Dispose()
    {
        Process.Start("kill", File.ReadAllText(Path.Combine(Dir, "cloud.pid")).Trim()).WaitForExit();
        // The pause gives the killed process time to exit before its folder is deleted.
        Thread.Sleep(500);
        Directory.Delete(Dir, true);
    }
}
