/*
 * Azure.Core credential that hands back one fixed access token for every request, ignoring the
 * requested scopes and the cancellation token, and never refreshing it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Azure.Core;

namespace MacMBoxExport
{
    public class CustomTokenCredential : TokenCredential
    {
        private AccessToken _token;

        /// <summary>
        /// A bare string gets DateTimeOffset.MinValue as its expiry, the earliest value the type
        /// can hold.
        /// </summary>
        public CustomTokenCredential(string token): this(new AccessToken(token, DateTimeOffset.MinValue))
        {
        }

        public CustomTokenCredential(AccessToken accessToken)
        {
            _token = accessToken;
        }

        public override AccessToken GetToken(TokenRequestContext requestContext, CancellationToken cancellationToken)
        {
            return _token;
        }

        public override ValueTask<AccessToken> GetTokenAsync(TokenRequestContext requestContext, CancellationToken cancellationToken)
        {
            return new ValueTask<AccessToken>(_token);
        }
    }
}
