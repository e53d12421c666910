/*
 * Checks the main window right after start and the first steps from it: whether a profile is
 * found, the two Tab1 modes, Next and Back, and the Activate, About and Help buttons. Each test
 * runs commands and reads the labelled lines that show prints.
 */
namespace MacMBoxExport.Tests;

/// <summary>Build-and-start jobs: the window, the Tab1 choices, Next/Back, the dialogs, Help.</summary>
public class StartTests
{
    /// <summary>
    /// Unlike Mail.Line, this returns the first matching line, so with several shows in the output
    /// it reads the earliest unless the output is split first.
    /// </summary>
    static string Line(string output, string name) =>
        output.Split('\n').FirstOrDefault(l => l.StartsWith(name + " ")) ?? "";

    [Fact]
    public void StartWithoutProfileShowsDemoTitleAndChoosesFiles()
    {
        using var app = new AppSession();
        string output = app.Run("show", "quit");
        Assert.Contains("window: MacMBoxExport Demo", output);
        Assert.Contains("tab: Tab1", output);
        // Without a profile the first choice is disabled and off, and the file choice is on.
        Assert.Contains("Thunderbird Profile : Not Found", Line(output, "Tab1Email1Label"));
        Assert.Contains("(off) [disabled]", Line(output, "Tab1Email1RadioButton"));
        Assert.EndsWith("(on)", Line(output, "Tab1Email2RadioButton"));
        Assert.Contains("Activate", Line(output, "ActLic"));
    }

    [Fact]
    public void StartWithProfileChoosesTheProfile()
    {
        using var app = new AppSession();
        // An empty profile directory is enough for the profile to be found; the label shows the
        // Profiles folder.
        Directory.CreateDirectory(Path.Combine(app.Home, "Library/Thunderbird/Profiles/abc.default"));
        string output = app.Run("show", "quit");
        Assert.Contains("Thunderbird Profile : " + app.Home + "/Library/Thunderbird/Profiles", Line(output, "Tab1Email1Label"));
        Assert.EndsWith("(on)", Line(output, "Tab1Email1RadioButton"));
        Assert.EndsWith("(off)", Line(output, "Tab1Email2RadioButton"));
    }

    [Fact]
    public void Tab1ChoicesSetTheModeThatNextOpens()
    {
        using var app = new AppSession();
        // Choosing the second mode disables Tab1Email2RadioButton, and Next opens Tab2 titled for
        // contacts and calendars.
        string output = app.Run("click Tab1UserSelectionRadio2", "show", "click NextButton", "show", "quit");
        string[] shows = output.Split("window: ");
        Assert.Contains("[disabled]", Line(shows[1], "Tab1Email2RadioButton"));
        Assert.Contains("tab: Tab2", shows[2]);
        Assert.Contains("contacts (.csv) or calendars (.ics)", Line(shows[2], "Tab2TitleTextLabel"));

        // Picking the first mode after the second enables that button again, and Next asks for the
        // profiles folder.
        output = app.Run("click Tab1UserSelectionRadio2", "click Tab1UserSelectionRadio1", "show", "click NextButton", "show", "quit");
        shows = output.Split("window: ");
        Assert.DoesNotContain("[disabled]", Line(shows[1], "Tab1Email2RadioButton"));
        Assert.Contains("Select Thunderbird profiles folder", Line(shows[2], "Tab2TitleTextLabel"));
    }

    [Fact]
    public void NextAndBackMoveBetweenTab1AndTab2()
    {
        using var app = new AppSession();
        string output = app.Run("click NextButton", "show", "click BackButton", "show", "quit");
        string[] shows = output.Split("window: ");
        Assert.Contains("tab: Tab2", shows[1]);
        Assert.Contains("BackButton button: Back", shows[1]);
        Assert.Contains("tab: Tab1", shows[2]);
        // Tab1 has no Back button.
        Assert.DoesNotContain("BackButton", shows[2]);
    }

    [Fact]
    public void ActivateAndAboutOpenTheirDialogsAndHelpOpensItsPage()
    {
        using var app = new AppSession();
        // Close returns from each dialog to the main window, and each show's window line begins
        // with the title of the window in front.
        string output = app.Run("click ActLic", "show", "click CloseButton", "click AboutButton", "show", "click CloseButton", "show", "click HelpButton", "wait ProdNameLabelText1 nothing 2", "quit");
        string[] shows = output.Split("window: ");
        Assert.StartsWith("Activate", shows[1]);
        Assert.Contains("CloseButton button: Close", shows[1]);
        Assert.StartsWith("About", shows[2]);
        Assert.StartsWith("MacMBoxExport Demo", shows[3]);
        // Help reports its page through an OPEN line.
        Assert.Contains("OPEN YOUR_HELP_URL", output);
    }
}
