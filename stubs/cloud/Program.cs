// Stand-in for Microsoft sign-in and for the Microsoft Graph endpoints that the app calls (Office365 and
// Outlook.com jobs): an ASP.NET Core minimal app on https://localhost:5443 (IPv4 and IPv6 loopback).
// A sign-in service is not rebuilt: it signs in any user and checks no password.
//   dotnet cloud.dll DIR [LIFETIME_SECONDS]      (start.sh makes DIR/cert.pem and DIR/key.pem first)
// Sign-in, as MSAL calls it for the authority https://localhost:5443/common:
//   GET  /{tenant}/oauth2/v2.0/authorize   a page that posts code, state and client_info to redirect_uri
//                                           (form_post); the user is login_hint, else user@<host>
//   POST /{tenant}/oauth2/v2.0/token       authorization_code (PKCE S256 checked) and refresh_token grants
// Access tokens live LIFETIME_SECONDS (default 3600). The Graph SDK sends no Authorization header to this
// host, so a Graph request without one is judged by the newest access token issued: once that one has
// expired, Graph answers 401 InvalidAuthenticationToken until a new one is issued.
// Graph, under /v1.0/me: mailFolders (GET, POST), mailFolders/{id}/childFolders (GET, POST),
// mailFolders/{id}/messages (POST), mailFolders/{id}/messages/{id}/attachments (POST), contactFolders
// (GET, POST), contactFolders/{id}/contacts (POST), contacts (POST). A folder id may also be a well-known
// name (msgfolderroot, inbox, drafts, sentitems, deleteditems, junkemail, outbox, archive; contacts).
// GET lists page with $top (default 10) and $skip, and give an absolute @odata.nextLink. A folder name
// already used under the same parent (any case) answers 409 ErrorFolderExists.
// Data layout in DIR (what a test reads):
//   folders.json         every mail folder: [{"id","displayName","parentFolderId","wellKnownName"}], the
//                        seeded well-known ones too; top-level folders have msgfolderroot's id as parent
//   contactFolders.json  every contact folder, same fields; the default one has wellKnownName "contacts"
//   messages/<folderId>/<messageId>.json                 each message, the body exactly as received
//   messages/<folderId>/<messageId>/<attachmentId>.json  each attachment posted to that message, as received
//   contacts/<contactFolderId>/<contactId>.json          each contact as received (/me/contacts: the default)
// Started again on the same DIR, it reads its folders back from folders.json and contactFolders.json.
using System;
using System.Buffers.Text;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Logging;

string dir = Path.GetFullPath(args[0]);
double lifetime = args.Length > 1 ? double.Parse(args[1], System.Globalization.CultureInfo.InvariantCulture) : 3600;
JsonSerializerOptions web = new JsonSerializerOptions(JsonSerializerDefaults.Web) { WriteIndented = true };
object gate = new object();
Dictionary<string, Grant> codes = new Dictionary<string, Grant>();
Dictionary<string, Grant> refreshTokens = new Dictionary<string, Grant>();
Dictionary<string, DateTime> accessTokens = new Dictionary<string, DateTime>();
string newestToken = null;
List<Folder> mail = LoadFolders("folders.json", "msgfolderroot", "Top of Information Store", "inbox", "Inbox",
    "drafts", "Drafts", "sentitems", "Sent Items", "deleteditems", "Deleted Items", "junkemail", "Junk Email",
    "outbox", "Outbox", "archive", "Archive");
List<Folder> contactFolders = LoadFolders("contactFolders.json", "contacts", "Contacts");

WebApplicationBuilder builder = WebApplication.CreateBuilder();
X509Certificate2 cert = X509Certificate2.CreateFromPemFile(Path.Combine(dir, "cert.pem"), Path.Combine(dir, "key.pem"));
// The log (start.sh: DIR/cloud.log) keeps one line per request started and finished, and warnings.
builder.Logging.SetMinimumLevel(LogLevel.Warning).AddFilter("Microsoft.AspNetCore.Hosting.Diagnostics", LogLevel.Information);
builder.WebHost.ConfigureKestrel(k => k.ListenLocalhost(5443, o => o.UseHttps(cert)));
WebApplication app = builder.Build();

app.MapGet("/{tenant}/oauth2/v2.0/authorize", (HttpRequest req) =>
{
    string redirect = req.Query["redirect_uri"];
    string user = req.Query["login_hint"];
    if (string.IsNullOrEmpty(user))
    {
        user = "user@" + req.Host.Host;
    }
    string code = Token();
    lock (gate)
    {
        codes[code] = new Grant(req.Query["client_id"], redirect, req.Query["code_challenge"], req.Query["scope"], user);
    }
    string page = "<html><body onload=\"document.forms[0].submit()\">\n<form method=\"post\" action=\"" + WebUtility.HtmlEncode(redirect) + "\">\n"
        + Input("code", code) + Input("state", req.Query["state"]) + Input("client_info", ClientInfo(user))
        + "<noscript><input type=\"submit\" value=\"Continue\"/></noscript>\n</form>\n</body></html>\n";
    return Results.Content(page, "text/html");
});

app.MapPost("/{tenant}/oauth2/v2.0/token", async (HttpRequest req) =>
{
    IFormCollection form = await req.ReadFormAsync();
    string grantType = form["grant_type"];
    Grant grant;
    lock (gate)
    {
        if (grantType == "authorization_code")
        {
            if (!codes.Remove(form["code"].ToString(), out grant) || grant.ClientId != form["client_id"]
                || grant.RedirectUri != form["redirect_uri"] || grant.Challenge != Base64Url.EncodeToString(SHA256.HashData(Encoding.ASCII.GetBytes(form["code_verifier"].ToString()))))
            {
                return Results.Json(new { error = "invalid_grant", error_description = "The code or its code_verifier is not valid." }, statusCode: 400);
            }
        }
        else if (grantType == "refresh_token")
        {
            if (!refreshTokens.TryGetValue(form["refresh_token"].ToString(), out grant) || grant.ClientId != form["client_id"])
            {
                return Results.Json(new { error = "invalid_grant", error_description = "The refresh token is not valid." }, statusCode: 400);
            }
        }
        else
        {
            return Results.Json(new { error = "unsupported_grant_type", error_description = "Grant type not supported." }, statusCode: 400);
        }

        string access = Token();
        string refresh = Token();
        accessTokens[access] = DateTime.UtcNow.AddSeconds(lifetime);
        newestToken = access;
        refreshTokens[refresh] = grant;
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        string oid = GuidOf(grant.User);
        string tid = GuidOf(grant.User.Substring(grant.User.IndexOf('@') + 1));
        var claims = new
        {
            ver = "2.0", iss = "https://" + req.Host + "/" + tid + "/v2.0", aud = grant.ClientId, tid, oid, sub = oid,
            preferred_username = grant.User, name = grant.User.Split('@')[0], iat = now, nbf = now, exp = now + (long)Math.Ceiling(lifetime),
        };
        string idToken = Base64Url.EncodeToString(JsonSerializer.SerializeToUtf8Bytes(new { alg = "none", typ = "JWT" })) + "."
            + Base64Url.EncodeToString(JsonSerializer.SerializeToUtf8Bytes(claims)) + ".";
        string scope = string.IsNullOrEmpty(form["scope"]) ? grant.Scope : form["scope"].ToString();
        return Results.Json(new
        {
            token_type = "Bearer", scope, expires_in = Math.Ceiling(lifetime), ext_expires_in = Math.Ceiling(lifetime), access_token = access,
            refresh_token = refresh, id_token = idToken, client_info = ClientInfo(grant.User),
        });
    }
});

RouteGroupBuilder me = app.MapGroup("/v1.0/me");
me.AddEndpointFilter(async (context, next) =>
{
    string auth = context.HttpContext.Request.Headers.Authorization;
    lock (gate)
    {
        string token = auth != null && auth.StartsWith("Bearer ") ? auth.Substring(7) : newestToken;
        if (token == null || !accessTokens.TryGetValue(token, out DateTime expiry))
        {
            return GraphError(401, "InvalidAuthenticationToken", "Access token is empty or not valid.");
        }
        if (expiry <= DateTime.UtcNow)
        {
            return GraphError(401, "InvalidAuthenticationToken", "Lifetime validation failed, the token is expired.");
        }
    }
    return await next(context);
});

me.MapGet("/mailFolders", (HttpRequest req) => ListFolders(req, mail, "msgfolderroot"));
me.MapGet("/mailFolders/{id}/childFolders", (HttpRequest req, string id) => ListFolders(req, mail, id));
me.MapPost("/mailFolders", (HttpRequest req) => Post(req, (json, raw) => CreateFolder(mail, "folders.json", "msgfolderroot", json)));
me.MapPost("/mailFolders/{id}/childFolders", (HttpRequest req, string id) => Post(req, (json, raw) => CreateFolder(mail, "folders.json", id, json)));
me.MapPost("/mailFolders/{id}/messages", (HttpRequest req, string id) => Post(req, (json, raw) =>
{
    Folder folder = Find(mail, id);
    return folder == null ? NotFound() : Keep(Path.Combine("messages", folder.Id), raw, json);
}));
me.MapPost("/mailFolders/{id}/messages/{messageId}/attachments", (HttpRequest req, string id, string messageId) => Post(req, (json, raw) =>
{
    Folder folder = Find(mail, id);
    if (folder == null || !File.Exists(Path.Combine(dir, "messages", folder.Id, messageId + ".json")))
    {
        return NotFound();
    }
    return Keep(Path.Combine("messages", folder.Id, messageId), raw, json);
}));
me.MapGet("/contactFolders", (HttpRequest req) => ListFolders(req, contactFolders, "contacts"));
me.MapPost("/contactFolders", (HttpRequest req) => Post(req, (json, raw) => CreateFolder(contactFolders, "contactFolders.json", "contacts", json)));
me.MapPost("/contactFolders/{id}/contacts", (HttpRequest req, string id) => Post(req, (json, raw) =>
{
    Folder folder = Find(contactFolders, id);
    return folder == null ? NotFound() : Keep(Path.Combine("contacts", folder.Id), raw, json);
}));
me.MapPost("/contacts", (HttpRequest req) => Post(req, (json, raw) => Keep(Path.Combine("contacts", Find(contactFolders, "contacts").Id), raw, json)));
app.MapFallback((HttpRequest req) => GraphError(404, "NotFound", "The stand-in serves no " + req.Method + " " + req.Path));

app.Run();

List<Folder> LoadFolders(string file, params string[] seeds)
{
    string path = Path.Combine(dir, file);
    if (File.Exists(path))
    {
        return JsonSerializer.Deserialize<List<Folder>>(File.ReadAllText(path), web);
    }
    List<Folder> list = new List<Folder>();
    for (int i = 0; i < seeds.Length; i += 2)
    {
        list.Add(new Folder { Id = NewId(), WellKnownName = seeds[i], DisplayName = seeds[i + 1], ParentFolderId = i == 0 ? "" : list[0].Id });
    }
    File.WriteAllText(path, JsonSerializer.Serialize(list, web));
    return list;
}

Folder Find(List<Folder> list, string id)
{
    return list.FirstOrDefault(f => f.Id == id || string.Equals(f.WellKnownName, id, StringComparison.OrdinalIgnoreCase));
}

object Show(List<Folder> list, Folder f)
{
    return new { id = f.Id, displayName = f.DisplayName, parentFolderId = f.ParentFolderId, childFolderCount = list.Count(c => c.ParentFolderId == f.Id), isHidden = false };
}

IResult ListFolders(HttpRequest req, List<Folder> list, string id)
{
    lock (gate)
    {
        Folder parent = Find(list, id);
        if (parent == null)
        {
            return NotFound();
        }
        List<Folder> children = list.Where(f => f.ParentFolderId == parent.Id).ToList();
        int top = int.TryParse(req.Query["$top"], out int t) ? t : 10;
        int skip = int.TryParse(req.Query["$skip"], out int s) ? s : 0;
        Dictionary<string, object> page = new Dictionary<string, object>();
        page["value"] = children.Skip(skip).Take(top).Select(f => Show(list, f)).ToList();
        if (skip + top < children.Count)
        {
            page["@odata.nextLink"] = req.Scheme + "://" + req.Host + req.Path + "?$top=" + top + "&$skip=" + (skip + top);
        }
        return Results.Json(page);
    }
}

IResult CreateFolder(List<Folder> list, string file, string parentId, JsonObject json)
{
    Folder parent = Find(list, parentId);
    string name = json["displayName"]?.GetValue<string>();
    if (parent == null)
    {
        return NotFound();
    }
    if (string.IsNullOrEmpty(name))
    {
        return GraphError(400, "ErrorInvalidRequest", "The folder needs a displayName.");
    }
    if (list.Any(f => f.ParentFolderId == parent.Id && string.Equals(f.DisplayName, name, StringComparison.OrdinalIgnoreCase)))
    {
        return GraphError(409, "ErrorFolderExists", "A folder with the specified name already exists.");
    }
    Folder folder = new Folder { Id = NewId(), DisplayName = name, ParentFolderId = parent.Id };
    list.Add(folder);
    File.WriteAllText(Path.Combine(dir, file), JsonSerializer.Serialize(list, web));
    return Results.Json(Show(list, folder), statusCode: 201);
}

// Reads a JSON object body, then runs act under the lock with it and the exact bytes received.
async Task<IResult> Post(HttpRequest req, Func<JsonObject, byte[], IResult> act)
{
    MemoryStream body = new MemoryStream();
    await req.Body.CopyToAsync(body);
    JsonObject json = null;
    try
    {
        json = JsonNode.Parse(body.ToArray()) as JsonObject;
    }
    catch (JsonException)
    {
    }
    if (json == null)
    {
        return GraphError(400, "BadRequest", "Unable to read JSON request payload.");
    }
    lock (gate)
    {
        return act(json, body.ToArray());
    }
}

IResult Keep(string folder, byte[] raw, JsonObject json)
{
    string id = NewId();
    Directory.CreateDirectory(Path.Combine(dir, folder));
    File.WriteAllBytes(Path.Combine(dir, folder, id + ".json"), raw);
    json["id"] = id;
    return Results.Json(json, statusCode: 201);
}

IResult NotFound()
{
    return GraphError(404, "ErrorItemNotFound", "The specified object was not found in the store.");
}

static IResult GraphError(int status, string code, string message)
{
    return Results.Json(new { error = new { code, message } }, statusCode: status);
}

static string Input(string name, string value)
{
    return "<input type=\"hidden\" name=\"" + name + "\" value=\"" + WebUtility.HtmlEncode(value) + "\"/>\n";
}

static string ClientInfo(string user)
{
    return Base64Url.EncodeToString(JsonSerializer.SerializeToUtf8Bytes(new { uid = GuidOf(user), utid = GuidOf(user.Substring(user.IndexOf('@') + 1)) }));
}

static string GuidOf(string text)
{
    return new Guid(MD5.HashData(Encoding.UTF8.GetBytes(text.ToLowerInvariant()))).ToString();
}

static string Token()
{
    return Base64Url.EncodeToString(RandomNumberGenerator.GetBytes(24));
}

static string NewId()
{
    return Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(8));
}

record Grant(string ClientId, string RedirectUri, string Challenge, string Scope, string User);

class Folder
{
    public string Id { get; set; }
    public string DisplayName { get; set; }
    public string ParentFolderId { get; set; }
    public string WellKnownName { get; set; }
}
