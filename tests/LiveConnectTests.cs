using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using GalviLioConnect;
using Xunit;

namespace Tests
{
    /// <summary>Starts the LiveConnect stand-in on its own data folder for the library's tests.</summary>
    public sealed class LiveConnectServer : IDisposable
    {
        public readonly string Data = Path.Combine(Path.GetTempPath(), "liveconnect-" + Guid.NewGuid().ToString("N"));
        public readonly string Host;
        readonly Process server;

        public LiveConnectServer()
        {
            Write("galvilio/print/S1/apikey", "k1");
            Write("galvilio/print/S1/Q1/a.pdf", "first file");
            Write("galvilio/print/S1/Q2/b.txt", "second file");
            Write("galvilio/scanning.json", "{\"users\":{\"jdoe\":\"m1\"},\"settings\":{\"MBCS\":[\"Y\",\"N\"],\"BDIR\":\"batches\",\"BSIZ\":2,\"IDS\":[\"C1\",\"C2\"]}}");
            Write("other/scanning.json", "{\"users\":{\"ann\":\"m2\"},\"settings\":{\"MBCS\":[],\"BDIR\":\"elsewhere\",\"BSIZ\":5}}");
            int port = FreePort();
            Host = "127.0.0.1:" + port;
            string root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(LiveConnectServer).Assembly.Location), "../../../.."));
            server = Process.Start(new ProcessStartInfo("dotnet", root + "/stubs/LiveConnect/bin/Debug/net10.0/LiveConnect.dll " + port + " " + Data) { UseShellExecute = false });
            for (int i = 0; i < 100 && !Client().TestPing(); i++)
                System.Threading.Thread.Sleep(200);
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick a free port; stopping the listener at once frees the
            // number for its caller.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Write(string file, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Data, file)));
            File.WriteAllText(Path.Combine(Data, file), text);
        }

        public GalviLioConnectPrinting Client(string apiKey = "k1", string host = null)
        {
            var client = new GalviLioConnectPrinting(host ?? Host, "1.0", apiKey, message => 0);
            client.SetAcceptAnyCertificate(true);
            return client;
        }

        public GalviLioConnectScanning Scanner(List<string> log = null)
        {
            var client = new GalviLioConnectScanning(Host, "1.0", message => { log?.Add(message); return 0; });
            client.SetAcceptAnyCertificate(true);
            return client;
        }

        public void Dispose()
        {
            server.Kill();
            Directory.Delete(Data, true);
        }
    }

    public class LiveConnectTests : IClassFixture<LiveConnectServer>
    {
        readonly LiveConnectServer server;

        public LiveConnectTests(LiveConnectServer server) => this.server = server;

        [Fact]
        public void PingPasses() => Assert.True(server.Client().TestPing());

        [Fact]
        public void GetJobsStoresEachDecodedFileAndUpdateJobRecordsItsStatus()
        {
            string storage = Path.Combine(server.Data, "storage");
            var files = new List<GalviLioConnectPrinting.PrintFile>();
            GalviLioConnectPrinting client = server.Client();
            Assert.Null(client.GalviLioGetJobs("", "S1", "k1", storage, ref files));

            Assert.Equal(new[] { "Q1", "Q2" }, files.Select(f => f.PrinterName));
            Assert.Equal(new[] { "pdf", "txt" }, files.Select(f => f.FileType));
            Assert.Equal(new[] { "first file", "second file" }, files.Select(f => File.ReadAllText(f.FileName)));
            Assert.All(files, f => Assert.True(f.ServerID == "S1" && f.ServerAPIKey == "k1" && int.Parse(f.PrinterJobID) > 0));
            Assert.Equal(2, Directory.GetFiles(storage).Length);

            Assert.Null(client.GalviLioUpdatePrintJob(files[0], "S1", "PRINTED", "none"));
            Assert.Equal("PRINTED\nnone\n", File.ReadAllText(Path.Combine(server.Data, "jobs", files[0].PrinterJobID, "status")));
            var again = new List<GalviLioConnectPrinting.PrintFile>();
            Assert.Null(client.GalviLioGetJobs("", "S1", "k1", storage, ref again));
            Assert.Empty(again);
        }

        [Fact]
        public void GetJobsKeepsJobsOfTheSameFileNameApart()
        {
            // Its own print server S2 keeps this test clear of S1; the two queues hold files with
            // one name but different text.
            server.Write("galvilio/print/S2/apikey", "k2");
            server.Write("galvilio/print/S2/Q1/same.txt", "on Q1");
            server.Write("galvilio/print/S2/Q2/same.txt", "on Q2");
            var files = new List<GalviLioConnectPrinting.PrintFile>();
            Assert.Null(server.Client("k2").GalviLioGetJobs("", "S2", "k2", Path.Combine(server.Data, "storage2"), ref files));
            Assert.Equal(new[] { "on Q1", "on Q2" }, files.Select(f => File.ReadAllText(f.FileName)));
        }

        [Fact]
        public void GetJobsWithAWrongApiKeyReturnsTheServersMessage()
        {
            var files = new List<GalviLioConnectPrinting.PrintFile>();
            Assert.Equal("Invalid API key for print server S1", server.Client("wrong").GalviLioGetJobs("", "S1", "wrong", server.Data + "/none", ref files));
            Assert.Empty(files);
        }

        [Fact]
        public void UpdateJobOfAnUnknownJobReturnsTheServersMessage()
        {
            var printFile = new GalviLioConnectPrinting.PrintFile { PrinterJobID = "99999" };
            Assert.Equal("Unknown print job 99999", server.Client().GalviLioUpdatePrintJob(printFile, "S1", "PRINTED", ""));
        }

        [Fact]
        public void NoServerIsACommunicationFailure()
        {
            var files = new List<GalviLioConnectPrinting.PrintFile>();
            // Nothing listens on a port freed a moment ago; the expected message is the library's
            // own rather than one sent by a server.
            GalviLioConnectPrinting client = server.Client(host: "127.0.0.1:" + LiveConnectServer.FreePort());
            Assert.Equal("LiveConnect communication failure", client.GalviLioGetJobs("", "S1", "k1", server.Data + "/none", ref files));
            Assert.False(client.TestPing());
        }

        [Fact]
        public void UserAuthenticateAnswersYesForAKnownUserOnly()
        {
            Assert.True(server.Scanner().UserAuthenticate("jdoe"));
            Assert.False(server.Scanner().UserAuthenticate("nobody"));
        }

        [Fact]
        public void GetSettingsReadsTheSystemsSettings()
        {
            GalviLioConnectScanning scanner = server.Scanner();
            Assert.True(scanner.GetSettings());
            Assert.Equal(new[] { "Y", "N" }, scanner.saMissingBarcodeSupport);
            Assert.Equal("batches", scanner.sBatchImportDirectory);
            Assert.Equal(new[] { "C1", "C2" }, scanner.saCompanyIdentifiers);
        }

        [Fact]
        public void GetNextBatchGivesANewNumberEachTime()
        {
            GalviLioConnectScanning scanner = server.Scanner();
            Assert.NotEqual(scanner.GetNextBatch(), scanner.GetNextBatch());
        }

        [Fact]
        public void SendDocumentDataSendsBatchesOfTheConfiguredSize()
        {
            GalviLioConnectScanning scanner = server.Scanner();
            // The send needs an authenticated user, and the batch size of 2 comes from the
            // settings.
            Assert.True(scanner.UserAuthenticate("jdoe") && scanner.GetSettings());
            var documents = new GalviLioConnectScanning.DocumentData();
            for (int i = 1; i <= 3; i++)
                documents.AddDocument("BC" + i, i, "", i == 3 ? "True" : "False", Convert.ToBase64String(Encoding.UTF8.GetBytes("page " + i)));
            string batch = scanner.GetNextBatch();
            var progress = new List<int>();
            Assert.True(scanner.SendDocumentData(documents, progress.Add));

            // Three documents in batches of two make two posts: after the first 2 of 3, 200 / 3
            // truncates to 66, then 100.
            Assert.Equal(new[] { 66, 100 }, progress);
            string folder = Path.Combine(server.Data, "galvilio/batches", batch);
            Assert.Equal("page 3", File.ReadAllText(folder + "/3.img"));
            // Document 3 was added with "True", which the saved JSON is expected to carry as Y.
            Assert.Contains("\"userManualOverwriteFlag\":\"Y\"", File.ReadAllText(folder + "/3.json"));
            Assert.Equal(6, Directory.GetFiles(folder).Length);
        }

        [Fact]
        public void SendDocumentDataNeedsAnAuthenticatedUser()
        {
            var log = new List<string>();
            var documents = new GalviLioConnectScanning.DocumentData();
            documents.AddDocument("BC", 1, "", "False", "");
            // No UserAuthenticate call was made on this client, so the send is expected to fail
            // and log exactly one message.
            Assert.False(server.Scanner(log).SendDocumentData(documents));
            Assert.Contains("not authenticated", log.Single());
        }

        [Fact]
        public void SetsysReachesTheOtherSystemsData()
        {
            GalviLioConnectScanning scanner = server.Scanner();
            scanner.SetSetsys("other");
            Assert.True(scanner.UserAuthenticate("ann"));
            Assert.True(scanner.GetSettings());
            Assert.Equal("elsewhere", scanner.sBatchImportDirectory);
            scanner.SetSetsys("galvilio");
            Assert.False(scanner.UserAuthenticate("ann"));
        }
    }
}
