/*
 * Checks how the app builds its Tab3 tree from its sources: a detected profile, files and folders
 * added on Tab2, and CSV or ICS files in the second Tab1 mode. Each test scripts commands through
 * AppSession.Run and splits the output on "window: " so each show can be checked on its own, with
 * shows[0] holding what came before the first show. Mail.Rows and Mail.Line read the outline and
 * the labels. The tests also cover the warnings for an empty list and for a folder with no mail,
 * and stopping a scan.
 */
namespace MacMBoxExport.Tests;

/// <summary>Choosing the sources and scanning them into the Tab3 tree.</summary>
public class ScanTests
{
    [Fact]
    public void AutoDetectedProfileScansStraightIntoTheTree()
    {
        using var app = new AppSession();
        Mail.Profile(app);
        // With a profile found, Next on Tab1 goes straight to the scan on Tab3, and Back returns
        // to Tab1.
        string output = app.Run("click NextButton", "wait Tab3WaitMessage2 complete", "show", "click BackButton", "show", "quit");
        string[] shows = output.Split("window: ");
        Assert.Contains("tab: Tab3", shows[1]);
        string[] rows = Mail.Rows(shows[1]);
        // Indentation gives depth: profile folders sit ten spaces in, and Projects two more under
        // Work.
        Assert.Equal("[on] Root", rows[0]);
        Assert.Contains("          [on] Inbox", rows);
        Assert.Contains("          [on] Sent", rows);
        Assert.Contains("          [on] Work", rows);
        Assert.Contains("            [on] Projects", rows);
        // The empty Trash and the .sbd directory itself are not shown.
        Assert.DoesNotContain(rows, r => r.Contains("Trash") || r.Contains(".sbd"));
        Assert.Contains("Scanning is complete", Mail.Line(shows[1], "Tab3WaitMessage2"));
        Assert.Contains("tab: Tab1", shows[2]);
    }

    [Fact]
    public void Tab2ListAddsRemovesAndWarns()
    {
        using var app = new AppSession();
        string a = app.File("data/a.mbox", Mail.Plain("a", 1));
        string b = app.File("data/Plain", Mail.Plain("b", 1));
        string folder = Path.GetDirectoryName(a);
        // With no profile, Next opens Tab2 and the second Next on the empty list warns; later,
        // Remove with nothing selected warns, rows 0 and 2 are selected and removed, and Remove
        // All empties the list.
        string output = app.Run("click NextButton", "click NextButton", "choose " + a + " " + b, "click Tab2AddFiles",
            "choose " + folder, "click Tab2AddFolder", "show", "click Tab2Remove", "rows Tab2TableU 0 2", "click Tab2Remove", "show",
            "click Tab2RemoveAll", "show", "click NextButton", "quit");
        string[] shows = output.Split("window: ");
        Assert.Contains("ALERT: You have not selected any files or folders.", shows[0]);
        Assert.Contains("  row 0: " + a + "\n  row 1: " + b + "\n  row 2: " + folder + "\n", shows[1]);
        Assert.Contains("ALERT: You have not selected any files or folders.", shows[1]);
        // Only b is left once rows 0 and 2 are removed.
        Assert.Contains(": " + b + "\n", shows[2]);
        Assert.DoesNotContain("row 1", shows[2]);
        Assert.DoesNotContain("row 0", shows[3]);
        Assert.Contains("ALERT: You have not selected any files or folders.", shows[3]);
    }

    [Fact]
    public void SwitchingTheTab1ChoiceClearsTheList()
    {
        using var app = new AppSession();
        string a = app.File("data/a.mbox", Mail.Plain("a", 1));
        // A file added in the first mode must be gone after switching to the second mode.
        string output = app.Run("click NextButton", "choose " + a, "click Tab2AddFiles", "click BackButton",
            "click Tab1UserSelectionRadio2", "click NextButton", "show", "quit");
        Assert.Contains("tab: Tab2", output);
        Assert.DoesNotContain("row 0", output);
    }

    [Fact]
    public void FolderWithoutMailWarnsAndStopAbortsTheScan()
    {
        using var app = new AppSession();
        // app.File returns the full file path, so its directory is the folder to add.
        string empty = Path.GetDirectoryName(app.File("empty/readme.txt", "no mail here"));
        string output = app.Run("click NextButton", "choose " + empty, "click Tab2AddFolder", "click NextButton", "wait Tab3WaitMessage2 complete", "quit");
        Assert.Contains("ALERT: No valid thunderbird file found.", output);

        // Three hundred sources give the scan enough work for Stop to arrive first.
        for (int i = 0; i < 300; i++)
        {
            app.File("many/box" + i, Mail.Plain("m", 1));
        }
        output = app.Run("click NextButton", "choose " + Path.Combine(app.Home, "many"), "click Tab2AddFolder", "click NextButton",
            "reply 1000", "click Tab3StopButton", "wait Tab3WaitMessage2 aborted", "show", "quit");
        // Stop asks for confirmation before it aborts.
        Assert.Contains("ALERT: Aborted | Are you sure, you want to stop ? [Ok,Cancel]", output);
        Assert.Contains("Scanning is aborted", Mail.Line(output, "Tab3WaitMessage2"));
        // Fewer than 300 rows shows the scan ended early.
        Assert.True(Mail.Rows(output).Length < 300);
    }

    [Fact]
    public void TickChecksSubtreesAndNextNeedsACheckedFile()
    {
        using var app = new AppSession();
        Mail.Profile(app);
        // Row 7 is Work: ticking it turns Work and Projects off and makes Root mixed, ticking it
        // again turns everything back on, and ticking Root turns everything off, so Next warns
        // until Root is ticked again.
        string output = app.Run("click NextButton", "wait Tab3WaitMessage2 complete", "tick Tab3TableU 7", "show",
            "tick Tab3TableU 7", "show", "tick Tab3TableU 0", "show", "click NextButton", "tick Tab3TableU 0", "click NextButton", "show", "quit");
        string[] shows = output.Split("window: ");
        string[] rows = Mail.Rows(shows[1]);
        Assert.Equal("[mixed] Root", rows[0]);
        Assert.Equal("          [off] Work", rows[7]);
        Assert.Equal("            [off] Projects", rows[8]);
        Assert.Contains("          [on] Inbox", rows);
        Assert.All(Mail.Rows(shows[2]), r => Assert.Contains("[on]", r));
        Assert.All(Mail.Rows(shows[3]), r => Assert.Contains("[off]", r));
        Assert.Contains("ALERT: You have not selected any files or folders.", shows[3]);
        Assert.Contains("tab: Tab4", shows[4]);
        Assert.Contains("NextButton button: Export", shows[4]);
    }

    [Fact]
    public void Mode2ScansCsvAndIcsFilesAndFolders()
    {
        using var app = new AppSession();
        string csv = app.File("m2/contacts.csv", "First Name,Last Name\nAnna,Smith\n");
        string ics = app.File("m2/cal.ics", "BEGIN:VCALENDAR\nBEGIN:VEVENT\nSUMMARY:x\nEND:VEVENT\nEND:VCALENDAR\n");
        app.File("m2/dir/more.csv", "First Name\nBen\n");
        app.File("m2/dir/other.txt", "From: not for mode 2\n");
        string output = app.Run("click Tab1UserSelectionRadio2", "click NextButton", "choose " + csv + " " + ics, "click Tab2AddFiles",
            "choose " + Path.Combine(app.Home, "m2/dir"), "click Tab2AddFolder", "click NextButton", "wait Tab3WaitMessage2 complete", "show", "quit");
        string[] rows = Mail.Rows(output);
        // Added files appear with full paths, and the folder lists only more.csv, since other.txt
        // is skipped in this mode.
        Assert.Equal(new[] { "[on] Root", "  [on] " + csv, "  [on] " + ics, "  [on] " + Path.Combine(app.Home, "m2/dir"), "    [on] more.csv" }, rows);
    }
}
