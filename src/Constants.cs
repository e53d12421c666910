/*
 * Holds mutable static state shared across the app: credentials, the latest MSAL sign-in result,
 * Graph and Aspose clients, a completion flag, product and UI text, and IMAP host settings.
 * GraphTokenProviderTar writes resultTar and iAsyncThreadRet, so readers see whatever the last
 * token call left there.
 */
using Microsoft.Identity.Client;
using Aspose.Email.Clients.Graph;
using MacMBoxExport;
namespace MacMBoxExport
{
    public static class Constants
    {
        public static string DC = "YOUR_CLIENT_ID";
        public static string DT = "YOUR_TENANT_ID";
        public static string TC = "YOUR_CLIENT_SECRET";
        /// <summary>
        /// Set by interactive sign-in and by refresh, and null after an AADSTS70011 failure;
        /// GetRefreshAccessToken reads its Account.
        /// </summary>
        public static Microsoft.Identity.Client.AuthenticationResult resultTar;
        public static GraphTokenProviderTar tokenProviderTar;
        public static IGraphClient clientTar;
        /// <summary>
        /// Token calls set this to 1 whether or not a token came back, so it marks that a call
        /// finished, not that it succeeded.
        /// </summary>
        public static int iAsyncThreadRet = 0;
        public static Microsoft.Graph.GraphServiceClient graphClientTar;
        public static string parentContactFolder = "";
        public static int iBKModeG = 1;
        public static string strProdTypeG = "";
        public static string PRODUCTNAMEDIR = "MacMBoxExport";
        public static string CONFIGFILE = "config.dat";
        public static string SECURITY_KEY = "YOUR_SECURITY_KEY";
        public static string PRODUCTNAMEFORIMAGE1 = "MacMBoxExport";
        public static string PRODUCTNAMEFORIMAGE2 = "Thunderbird / MBOX Converter";
        public static string STANDARD_PRODUCTNAME = "MacMBoxExport Standard";
        public static string PRO_PRODUCTNAME = "MacMBoxExport Pro";
        public static string PRODUCTNAMEDEMO = "MacMBoxExport Demo";
        public static string BUYURL = "YOUR_BUY_URL";
        public static string HELPURL = "YOUR_HELP_URL";
        public static string SUPPORTURL = "YOUR_SUPPORT_URL";
        public static string TAB1_USERSELECTION_RADIO2 = "Convert Thunderbird contacts and calendars";
        public static string TAB2_TITLE_TEXT = "Select contacts (.csv) or calendars (.ics) files or folders using Add File(s)/ Add Folder(s) buttons";
        // The IMAP hosts can be pointed elsewhere (e.g. a local server) through the environment.
        public static string GMAIL_HOST = System.Environment.GetEnvironmentVariable("MACMBOX_GMAIL_HOST") ?? "imap.gmail.com";
        public static string GMAIL_DOMAIN = "@gmail.com";
        /// <summary>
        /// Both hosts are read from the environment once, when the class is first initialized;
        /// changing the variable later does not change these fields.
        /// </summary>
        public static string YAHOO_HOST = System.Environment.GetEnvironmentVariable("MACMBOX_YAHOO_HOST") ?? "imap.mail.yahoo.com";
        public static string YAHOO_DOMAIN = "@yahoo.com";
    }
}
