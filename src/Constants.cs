using Microsoft.Identity.Client;
using Aspose.Email.Clients.Graph;
using MacMBoxExport;
namespace MacMBoxExport
{
    /// <summary>
    /// Shared sign-in state; the token provider writes resultTar and sets iAsyncThreadRet to 1 once
    /// a sign-in attempt completes.
    /// </summary>
    public static class Constants
    {
        public static string DC = "YOUR_CLIENT_ID";
        public static string DT = "YOUR_TENANT_ID";
        public static string TC = "YOUR_CLIENT_SECRET";
        public static Microsoft.Identity.Client.AuthenticationResult resultTar;
        public static GraphTokenProviderTar tokenProviderTar;
        public static IGraphClient clientTar;
        public static int iAsyncThreadRet = 0;
    }
}
