// Stand-in for the LiveConnect server, which can't be had here. It answers the JSON that the
// GalviLioConnect library POSTs, over HTTPS with a self-signed certificate made at start, from a
// data folder with one folder per system ("galvilio" unless lc_options.setsys names another):
//   <system>/print/<printServerId>/apikey           the API key that AUTHORIZATION must carry
//   <system>/print/<printServerId>/<queue>/<file>   files waiting to be printed on that queue
//   <system>/scanning.json                          {"users": {userId: mcsp}, "settings": {MBCS, BDIR, BSIZ, IDS}}
// A job handed out is moved to jobs/<printJobId>/, where updateJob records its status; scanned
// batches are stored under BDIR (relative to the system's folder), one folder per batch.
// Usage: LiveConnect <port> <data folder>
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;

int port = int.Parse(args[0]);
string data = Path.GetFullPath(args[1]);
string jobs = Path.Combine(data, "jobs");
object gate = new();

var builder = WebApplication.CreateBuilder();
builder.Logging.ClearProviders();
builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, port, listen => listen.UseHttps(SelfSignedCertificate())));
var app = builder.Build();
app.MapPost("/", async (HttpRequest request) =>
{
    var body = JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync())!.AsObject();
    string folder = Path.Combine(data, (string?)body["lc_options"]?["setsys"] ?? "galvilio");
    lock (gate)
    {
        return Results.Json(((string?)body["appId"], (string?)body["command"]) switch
        {
            ("TESTAPP", "ping") => Pass(new JsonObject()),
            ("APIPRINT", "getJobs") => GetJobs(folder, (string)body["printServerId"]!, request.Headers["AUTHORIZATION"].ToString()),
            ("APIPRINT", "updateJob") => UpdateJob((string)body["printJobID"]!, (string?)body["status"], (string?)body["errorMessage"]),
            ("SCANNING", "userAuthenticate") => UserAuthenticate(folder, (string)body["userId"]!),
            ("SCANNING", "getSettings") => Pass(Scanning(folder)["settings"]!.DeepClone()),
            ("SCANNING", "getNextBatch") => GetNextBatch(folder),
            ("SCANNING", "saveBatch") => SaveBatch(folder, body),
            var (appId, command) => Fail("Unknown command " + command + " for " + appId)
        });
    }
});
app.Run();

JsonObject Pass(JsonNode responseData) => new() { ["response"] = "PASS", ["responseData"] = responseData };

JsonObject Fail(string message) => new() { ["response"] = "FAIL", ["responseMessage"] = message };

JsonObject Scanning(string folder) => JsonNode.Parse(File.ReadAllText(Path.Combine(folder, "scanning.json")))!.AsObject();

JsonObject GetJobs(string folder, string printServerId, string apiKey)
{
    string server = Path.Combine(folder, "print", printServerId);
    string keyFile = Path.Combine(server, "apikey");
    if (!File.Exists(keyFile) || File.ReadAllText(keyFile).Trim() != apiKey)
        return Fail("Invalid API key for print server " + printServerId);
    var files = new JsonArray();
    foreach (string queue in Directory.GetDirectories(server).Order())
    {
        foreach (string file in Directory.GetFiles(queue).Order())
        {
            int printJobId = Directory.Exists(jobs) ? Directory.GetDirectories(jobs).Select(d => int.Parse(Path.GetFileName(d))).DefaultIfEmpty().Max() + 1 : 1;
            string job = Directory.CreateDirectory(Path.Combine(jobs, printJobId.ToString())).FullName;
            byte[] content = File.ReadAllBytes(file);
            File.Move(file, Path.Combine(job, Path.GetFileName(file)));
            files.Add(new JsonObject
            {
                ["filename"] = Path.GetFileName(file),
                ["printJobId"] = printJobId,
                ["filesize"] = content.Length.ToString(),
                ["printFileType"] = Path.GetExtension(file).TrimStart('.').ToLowerInvariant(),
                ["printerQueue"] = Path.GetFileName(queue),
                ["content"] = Convert.ToBase64String(content)
            });
        }
    }
    return Pass(new JsonObject { ["printServerId"] = printServerId, ["recordCount"] = files.Count, ["lcEncodedFiles"] = files });
}

JsonObject UpdateJob(string printJobId, string? status, string? errorMessage)
{
    string job = Path.Combine(jobs, printJobId);
    if (!int.TryParse(printJobId, out _) || !Directory.Exists(job))
        return Fail("Unknown print job " + printJobId);
    File.WriteAllText(Path.Combine(job, "status"), status + "\n" + errorMessage + "\n");
    return Pass(new JsonObject());
}

JsonObject UserAuthenticate(string folder, string userId)
{
    string? mcsp = (string?)Scanning(folder)["users"]?[userId];
    return Pass(mcsp == null ? new JsonObject { ["AUTH"] = "N" } : new JsonObject { ["AUTH"] = "Y", ["mcsp"] = mcsp });
}

JsonObject GetNextBatch(string folder)
{
    string counter = Path.Combine(folder, "lastbatch");
    int batch = (File.Exists(counter) ? int.Parse(File.ReadAllText(counter)) : 0) + 1;
    File.WriteAllText(counter, batch.ToString());
    return Pass(new JsonObject { ["BTCH"] = batch.ToString("D6") });
}

JsonObject SaveBatch(string folder, JsonObject body)
{
    JsonObject scanning = Scanning(folder);
    string? tokenId = (string?)body["userToken"]?["tokenId"];
    string? mcsp = tokenId == null ? null : (string?)scanning["users"]?[tokenId];
    string expected = Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(body["userToken"]?["nonce"] + mcsp)));
    if (mcsp == null || (string?)body["userToken"]?["tokenSig"] != expected)
        return Fail("Invalid user token");
    string batch = Path.Combine(folder, (string)scanning["settings"]!["BDIR"]!, (string)body["scanBatch"]!);
    Directory.CreateDirectory(batch);
    var documents = body["documentData"]!.AsArray();
    for (int i = 0; i < documents.Count; i++)
    {
        string name = Path.Combine(batch, (string)documents[i]!["documentSequenceNumber"]!);
        File.WriteAllText(name + ".json", documents[i]!.ToJsonString());
        File.WriteAllBytes(name + ".img", Convert.FromBase64String((string)body["lcFilesToDecode"]![i]!["content"]!));
    }
    return Pass(new JsonObject { ["scanBatch"] = (string)body["scanBatch"]!, ["documentCount"] = documents.Count });
}

static X509Certificate2 SelfSignedCertificate()
{
    using RSA key = RSA.Create(2048);
    var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
    using X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
    return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
}
