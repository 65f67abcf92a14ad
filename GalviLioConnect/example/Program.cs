/*
 * Runs both clients of the library against one LiveConnect host. The arguments are, in order,
 * host:port, print server id, API key, storage folder and scanning user. The printing client
 * pings, fetches waiting jobs into the storage folder and reports each one as PRINTED. The
 * scanning client then authenticates the user, loads settings, reserves a batch number and sends
 * two base64 documents. Exit code 1 means getJobs returned an error, the user or settings failed,
 * or the send failed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GalviLioConnect;

namespace Example
{
    /// <summary>
    /// What the print service and the scanning program do with the library.
    /// Usage: Example.exe host:port printServerId apiKey storageFolder scanningUser
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            Func<string, int> log = message => { Console.WriteLine(message); return 0; };

            var printing = new GalviLioConnectPrinting(args[0], "1.0", args[2], log);
            printing.SetAcceptAnyCertificate(true);
            Console.WriteLine("Ping: " + (printing.TestPing() ? "PASS" : "FAIL"));
            var printFiles = new List<GalviLioConnectPrinting.PrintFile>();
            // A null result means success; any other value is the error text to show.
            string error = printing.GalviLioGetJobs("", args[1], args[2], args[3], ref printFiles);
            if (error != null)
            {
                Console.WriteLine("getJobs failed: " + error);
                return 1;
            }
            foreach (var printFile in printFiles)
            {
                Console.WriteLine("Job " + printFile.PrinterJobID + " for " + printFile.PrinterName + " (" + printFile.FileType + "): " + printFile.FileName);
                Console.WriteLine("  updateJob: " + (printing.GalviLioUpdatePrintJob(printFile, args[1], "PRINTED", "") ?? "PASS"));
            }

            var scanning = new GalviLioConnectScanning(args[0], "1.0", log);
            // GetSettings runs only once the user is authenticated.
            if (!scanning.UserAuthenticate(args[4]) || !scanning.GetSettings())
            {
                Console.WriteLine("Scanning user " + args[4] + " was not authenticated");
                return 1;
            }
            var documents = new GalviLioConnectScanning.DocumentData();
            documents.AddDocument("INV-1001", 1, "", "False", Convert.ToBase64String(Encoding.UTF8.GetBytes("scanned page 1")));
            documents.AddDocument("INV-1002", 2, "", "True", Convert.ToBase64String(Encoding.UTF8.GetBytes("scanned page 2")));
            string batch = scanning.GetNextBatch();
            // The callback receives a percentage as the send progresses.
            bool sent = scanning.SendDocumentData(documents, percent => Console.WriteLine("  sent " + percent + "%"));
            Console.WriteLine("Batch " + batch + " of " + documents.DocumentCount + " documents into " + scanning.sBatchImportDirectory + ": " + (sent ? "sent" : "failed"));
            return sent ? 0 : 1;
        }
    }
}
