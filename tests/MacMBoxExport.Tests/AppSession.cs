using System.Diagnostics;
using System.Reflection;

namespace MacMBoxExport.Tests;

/// <summary>
/// Starts the built app as the README's start command does (stubs/bin first on PATH) with its own
/// home folder, types the given commands into it and returns what it printed.
/// </summary>
public sealed class AppSession : IDisposable
{
    public static readonly string AppDir = Meta("AppDir");
    public static readonly string RepoDir = Path.GetFullPath(Meta("RepoDir"));
    public readonly string Home = Directory.CreateTempSubdirectory("macmbox").FullName;
    public readonly Dictionary<string, string> Env = new();

    public string Desktop => Path.Combine(Home, "Desktop");
    public string LogDir => Path.Combine(Desktop, "TalsaTix", "TBConverter");

    static string Meta(string key) => typeof(AppSession).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == key).Value;

    /// <summary>Writes a file under the session's home and returns its full path.</summary>
    public string File(string relPath, string text)
    {
        string path = Path.Combine(Home, relPath);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        System.IO.File.WriteAllText(path, text);
        return path;
    }

    /// <summary>Runs a start script of stubs/ with bash; its error output is the failure message.</summary>
    public static void Start(string script, params string[] args)
    {
        using var start = Process.Start(new ProcessStartInfo("bash", [Path.Combine(RepoDir, script), .. args]) { RedirectStandardError = true });
        string error = start.StandardError.ReadToEnd();
        start.WaitForExit();
        Assert.True(start.ExitCode == 0, error);
    }

    public string Run(params string[] commands)
    {
        var psi = new ProcessStartInfo("dotnet", Path.Combine(AppDir, "MacMBoxExport.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            WorkingDirectory = Home,
        };
        psi.Environment["HOME"] = Home;
        psi.Environment["PATH"] = Path.Combine(RepoDir, "stubs", "bin") + ":" + Environment.GetEnvironmentVariable("PATH");
        foreach (var kv in Env)
        {
            psi.Environment[kv.Key] = kv.Value;
        }
        using var process = Process.Start(psi);
        var stdout = process.StandardOutput.ReadToEndAsync();
        var stderr = process.StandardError.ReadToEndAsync();
        foreach (string command in commands)
        {
            process.StandardInput.WriteLine(command);
        }
        process.StandardInput.Close();
        if (!process.WaitForExit(180000))
        {
            process.Kill(true);
            throw new TimeoutException("app did not end:\n" + stdout.Result + stderr.Result);
        }
        return stdout.Result + stderr.Result;
    }

    public void Dispose()
    {
        try
        {
            Directory.Delete(Home, true);
        }
        catch
        {
        }
    }
}
