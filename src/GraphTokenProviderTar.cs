/*
 * Obtains Microsoft Graph tokens through MSAL interactive sign-in and serves them to Aspose.Email
 * as OAuthToken values. GetAccessToken returns the cached string unless told to ignore it;
 * otherwise it blocks on an interactive prompt. Each attempt stores its MSAL result in
 * Constants.resultTar and sets Constants.iAsyncThreadRet to 1. GetRefreshAccessToken reuses that
 * stored result's account, so an interactive sign-in has to succeed before a refresh.
 */
using Aspose.Email.Clients;
using Microsoft.Identity.Client;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace MacMBoxExport
{
    public class GraphTokenProviderTar : ITokenProvider, IDisposable
    {
        private readonly IPublicClientApplication _app;
        private readonly string[] _scopes;
        private string _token;
        public string[] permissionScopes = { "user.readwrite", "mail.readwrite", "mailboxfolder.readwrite", "contacts.readwrite", "calendars.readwrite", "mailboxsettings.readwrite" };

        public GraphTokenProviderTar(AccessParameters accessParams)
        {
            // MACMBOX_AUTHORITY_HOST can point sign-in at another authority host; unset, the
            // public cloud stays.
            string authorityHost = Environment.GetEnvironmentVariable("MACMBOX_AUTHORITY_HOST");
            // Interactive sign-in returns to this loopback redirect URI, which has to match one
            // registered for the client id.
            PublicClientApplicationBuilder builder = PublicClientApplicationBuilder.Create(accessParams.ClientId)
                .WithRedirectUri("http://localhost:64547");
            // Both branches use the common tenant with authority validation on; a custom host also
            // disables instance discovery.
            _app = (authorityHost == null ? builder.WithAuthority(Microsoft.Identity.Client.AzureCloudInstance.AzurePublic, "common", true)
                : builder.WithAuthority(authorityHost, "common", true).WithInstanceDiscovery(false))
                .Build();

            _scopes = new string[] { accessParams.ApiUrl };
        }
        public void Dispose()
        {
        }

        public OAuthToken GetAccessToken()
        {
            return GetAccessToken(false);
        }

        /// <summary>
        /// Forcing, or an empty cache, starts interactive sign-in; if that yields null, _token is
        /// reset to null and the next call prompts again.
        /// </summary>
        public OAuthToken GetAccessToken(bool ignoreExistingToken)
        {
            if (!ignoreExistingToken && _token != null)
            {
                return new OAuthToken(_token);
            }

            _token = GetAccessTokenAsync().GetAwaiter().GetResult();

            return new OAuthToken(_token);
        }

        private async Task<string> GetAccessTokenAsync()
        {
            
            // Only AADSTS70011 is caught here; any other MSAL error propagates through GetResult
            // to the caller of GetAccessToken.
            try 
            { 
                // Requests permissionScopes, not _scopes, so the Graph permissions come from that list.
                Constants.resultTar = await _app.AcquireTokenInteractive(permissionScopes).WithTenantId("common").ExecuteAsync();
            } 
            catch (MsalServiceException ex) when (ex.Message.Contains("AADSTS70011")) 
            { 
                Constants.resultTar = null;
            }
            // A null return here is what tells GetAccessToken that sign-in failed.
            if (Constants.resultTar == null)
            {
                Constants.iAsyncThreadRet = 1;
                return null;
            }
            else
            {
                _token = Constants.resultTar.AccessToken;
                Constants.iAsyncThreadRet = 1;
                return Constants.resultTar.AccessToken;
            }
        }

        public string GetRefreshAccessToken()
        {
            // Reuses the account from the last interactive result, so Constants.resultTar must
            // already hold one.
            IAccount account = Constants.resultTar.Account;
            try
            {
                // Forces a server refresh instead of serving a cached token, and blocks until it
                // ends; GetResult throws the MSAL exception itself, so the typed catch below sees it.
                Constants.resultTar=_app.AcquireTokenSilent(permissionScopes, account).WithForceRefresh(true).ExecuteAsync().GetAwaiter().GetResult();
                Console.WriteLine("Token acquired");
            }
            catch (MsalServiceException ex) when (ex.Message.Contains("AADSTS70011"))
            { 
                Console.WriteLine("Scope provided is not supported"); 
                Constants.resultTar = null;
            }
            if (Constants.resultTar == null)
            {
                Constants.iAsyncThreadRet = 1;
                return null;
            }
            else
            {
                _token = Constants.resultTar.AccessToken;
                Constants.iAsyncThreadRet = 1;
                return Constants.resultTar.AccessToken;
            }
        }
    }
}
