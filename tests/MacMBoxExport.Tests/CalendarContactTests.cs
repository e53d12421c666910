/*
 * These tests cover mode 2, which converts a CSV contact list and an ICS calendar file. Each test
 * writes its sources into a fresh AppSession home and drives the wizard through Export. It then
 * reads the output from ExportTests.OutDir. The PST case parses the JSON-lines records written in
 * place of a PST. The ICS case reads the VCF and ICS files, and the demo case also checks the
 * printed report for the 25-item trial limit.
 */
using System.Text.Json;

namespace MacMBoxExport.Tests;

/// <summary>Mode 2: CSV contacts and ICS calendars to PST and to VCF / ICS files.</summary>
public class CalendarContactTests
{
    /// <summary>
    /// Each row quotes the company because it holds a comma. Row i=1 gives the work phone "+1 555
    /// 0201" (Phone 1) and the mobile "+1 555 0101", which are the values checked in the VCF test.
    /// </summary>
    static string Contacts(int count) =>
        "First Name,Last Name,Job Title,Title,E-mail Address,Company,Phone 1 - Type,Phone 1 - Value,Mobile Phone\n" +
        string.Concat(Enumerable.Range(0, count).Select(i => $"Anna{i},Smith{i},Chief,Dr,anna{i}@example.com,\"Acme, Inc\",Work,+1 555 02{i:00},+1 555 01{i:00}\n"));

    /// <summary>One VCALENDAR block per event, as the app's calendar reader takes them.</summary>
    static string Events(int count) => string.Concat(Enumerable.Range(0, count).Select(i =>
        "BEGIN:VCALENDAR\r\nVERSION:2.0\r\nPRODID:-//test//EN\r\nBEGIN:VEVENT\r\nUID:e" + i + "@example.com\r\nDTSTAMP:20240101T000000Z\r\n" +
        $"DTSTART:202402{i + 1:00}T100000Z\r\nDTEND:202402{i + 1:00}T110000Z\r\nSUMMARY:Meeting {i}\r\n" +
        "ATTENDEE;CN=Ben:mailto:ben@example.com\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n"));

    /// <summary>
    /// Both sources go under m2/ in the session home. The command strings are fed in this order to
    /// the app's standard input by AppSession.Run, and the app's combined output is returned for
    /// the report checks.
    /// </summary>
    static string Export(AppSession app, string type, string contacts, int events)
    {
        string csv = app.File("m2/contacts.csv", contacts);
        string ics = app.File("m2/cal.ics", Events(events));
        return app.Run("click Tab1UserSelectionRadio2", "click NextButton", "choose " + csv + " " + ics, "click Tab2AddFiles",
            "click NextButton", "wait Tab3WaitMessage2 complete", "click NextButton", "pick Tab4PopupExportType1 " + type,
            "click NextButton", "wait StopButton Report", "show", "quit");
    }

    [Fact]
    public void PstHoldsContactAndCalendarFolders()
    {
        using var app = new AppSession();
        Export(app, "PST", Contacts(2), 2);
        // Single makes the test fail unless exactly one .pst file is written. That file is read as
        // one JSON record per line, each with an "op" field.
        string pst = Directory.GetFiles(ExportTests.OutDir(app), "*.pst").Single();
        var items = File.ReadAllLines(pst).Select(l => JsonDocument.Parse(l).RootElement).ToList();
        // Folder records become "name:class" strings. The names follow the source files without
        // their extensions: contacts.csv gives "contacts" and cal.ics gives "cal".
        var classes = items.Where(i => i.GetProperty("op").GetString() == "folder").Select(i => i.GetProperty("name").GetString() + ":" + i.GetProperty("class").GetString());
        Assert.Contains("contacts:IPF.Contact", classes);
        Assert.Contains("cal:IPF.Appointment", classes);
        var contact = items.First(i => i.GetProperty("op").GetString() == "contact").GetProperty("fields");
        Assert.Equal("Anna0 Smith0", contact.GetProperty("NameInfo").GetProperty("DisplayName").GetString());
        Assert.Equal("anna0@example.com", contact.GetProperty("ElectronicAddresses").GetProperty("Email1").GetProperty("EmailAddress").GetString());
        // For row 0, the Mobile Phone column ("+1 555 0100") maps to the mobile number. Phone 1
        // with type Work ("+1 555 0200") maps to the business number.
        Assert.Equal("+1 555 0100", contact.GetProperty("Telephones").GetProperty("MobileTelephoneNumber").GetString());
        Assert.Equal("+1 555 0200", contact.GetProperty("Telephones").GetProperty("BusinessTelephoneNumber").GetString());
        Assert.Equal("Dr", contact.GetProperty("NameInfo").GetProperty("DisplayNamePrefix").GetString());
        Assert.Equal("Chief", contact.GetProperty("ProfessionalInfo").GetProperty("Title").GetString());
        // Last picks event i=1 of the two events. Its DTSTART of 202402{i+1:00} becomes 20240202,
        // and the trial build prefixes the summary with "DEMO ".
        string ics = items.Last(i => i.GetProperty("op").GetString() == "appointment").GetProperty("ics").GetString();
        Assert.Contains("SUMMARY:DEMO Meeting 1", ics);
        Assert.Contains("DTSTART:20240202T100000Z", ics);
        Assert.Contains("mailto:ben@example.com", ics);
    }

    [Fact]
    public void IcsChoiceWritesVcfForContactsAndIcsForCalendars()
    {
        using var app = new AppSession();
        Export(app, "ICS", Contacts(2), 3);
        string all = File.ReadAllText(Path.Combine(ExportTests.OutDir(app), "contacts/AllContacts.vcf"));
        // Splitting on the marker gives one more piece than there are cards: two contacts give 3
        // pieces, so the count is 2.
        Assert.Equal(2, all.Split("BEGIN:VCARD").Length - 1);
        Assert.Contains("EMAIL;TYPE=HOME,INTERNET,pref:anna1@example.com", all);
        // The N value lists family, given, additional, prefix and suffix names in that order, so
        // row 1 gives "Smith1;Anna1;;Dr;".
        Assert.Contains("N:Smith1;Anna1;;Dr;", all);
        Assert.Contains("TEL;TYPE=VOICE,WORK;VALUE=text:+1 555 0201", all);
        Assert.Contains("TEL;TYPE=VOICE,CELL;VALUE=text:+1 555 0101", all);
        // Each contact also gets its own numbered file, starting from Contact_0.
        Assert.Contains("FN:Anna0 Smith0", File.ReadAllText(Path.Combine(ExportTests.OutDir(app), "contacts/Contact_0.vcf")));
        string calendars = File.ReadAllText(Path.Combine(ExportTests.OutDir(app), "cal/AllCalendars.ics"));
        Assert.Equal(3, calendars.Split("BEGIN:VEVENT").Length - 1);
        Assert.Contains("SUMMARY:DEMO Meeting 2", calendars);
    }

    [Fact]
    public void EmptyNameAndAddressPartsKeepTheirPlacesAndAllEmptyOnesAreLeftOut()
    {
        using var app = new AppSession();
        // The single row has an empty last name, and only the home city, state and country are
        // filled in for the address.
        Export(app, "ICS", "First Name,Last Name,E-mail Address,Home City,Home State,Home Country\nPrince,,prince@example.org,Leeds,Yorks,UK\n", 1);
        string[] lines = File.ReadAllLines(Path.Combine(ExportTests.OutDir(app), "contacts/AllContacts.vcf"));
        // The empty family name still takes the first slot, so the line starts "N:;".
        Assert.Contains("N:;Prince;;;", lines);
        // The home city, state and country land in the 4th, 5th and 7th ADR slots, with an empty
        // postal-code slot before the country.
        Assert.Contains("ADR;TYPE=HOME:;;;Leeds;Yorks;;UK", lines);
        // With no company and no work address parts, ORG and work ADR lines are omitted entirely
        // instead of being written empty.
        Assert.DoesNotContain(lines, l => l.StartsWith("ORG:") || l.StartsWith("ADR;TYPE=WORK:"));
    }

    [Fact]
    public void DemoConvertsTheFirst25ContactsAndEvents()
    {
        using var app = new AppSession();
        string output = Export(app, "ICS", Contacts(30), 27);
        // There are 30 contacts and 27 events, but each file reports 25. The contact count sits in
        // the third column and the event count in the fourth.
        Assert.Contains("contacts.csv | 0 | 25 | 0 | 0 | Complete", output);
        Assert.Contains("cal.ics | 0 | 0 | 25 | 0 | Complete", output);
        Assert.Contains("ALERT: Trial version", output);
        // Counting the "SUMMARY:DEMO " pieces confirms that only 25 of the 27 events reach the
        // output.
        Assert.Equal(25, File.ReadAllText(Path.Combine(ExportTests.OutDir(app), "cal/AllCalendars.ics")).Split("SUMMARY:DEMO ").Length - 1);
    }
}
