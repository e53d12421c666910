/*
 * Carries client, tenant, secret and user identifiers for sign-in; Authority builds a fresh Uri on
 * every read, and ApiUrl feeds the token provider's scope array.
 */
using Aspose.Email.Clients;
using System;

namespace MacMBoxExport
{
    public class AccessParameters
    {
        public string TenantId { get; set; }

        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        public string UserId { get; set; }

        public Uri Authority { get => new Uri("https://login.microsoftonline.com/common/"); }

        public string ApiUrl { get => "https://graph.microsoft.com/.default"; }
    }
}
