/*
 * Sends print-job commands through the base client. GalviLioGetJobs fetches pending jobs, writes
 * each decoded file into a storage folder and fills a PrintFile list, and GalviLioUpdatePrintJob
 * reports a job's status back. Both return null on success and the server or communication failure
 * message otherwise. Every request carries an AUTHORIZATION header holding the API key and uses
 * the machine host name as the token id.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalviLioConnect
{
    public class GalviLioConnectPrinting : GalviLioConnect
    {

        /// <summary>
        /// The key goes into the shared header dictionary, so it is sent on every request.
        /// </summary>
        public GalviLioConnectPrinting(string url, string versionNumber, string apiKey, Func<string, int> logFunction)
            : base(url, versionNumber, logFunction)
        {
            Dictionary<string, string> lAdditionalHeaders = new Dictionary<string, string>();
            lAdditionalHeaders.Add("AUTHORIZATION", apiKey);
            addAdditionalHeaders(lAdditionalHeaders);
        }

        /// <summary>
        /// The token id is the host name, so a user token is added only once sMCSP is set.
        /// </summary>
        protected JObject SendHttpsRequest(JObject Request)
        {
            return SendHttpsRequest(Request, System.Net.Dns.GetHostName());
        }
        
        /// <summary>
        /// Describes one downloaded job; FileName is the full path and ShortFileName is the name
        /// without the folder.
        /// </summary>
        public class PrintFile
        {
            public string FileName { get; set; }
            public string ShortFileName { get; set; }
            public string PrinterName { get; set; }
            public string FileType { get; set; }
            public string PrinterJobID { get; set; }
            public string Orientation { get; set; }
            public string System { get; set; }
            public string ServerID { get; set; }
            public string ServerAPIKey { get; set; }
        }

        /// <summary>
        /// Returns null when the server answers PASS, else the failure message. The setsys fragment
        /// comes from printFile.System, not from the instance's sSetsys.
        /// </summary>
        public string GalviLioUpdatePrintJob(PrintFile printFile, string sPrintServerId, 
            string printJobStatus, string printJobError)
        {
            string sString;
            sString = "{'appId':'APIPRINT'";
            sString += ",'command':'updateJob'";
            sString += ",'printServerId': " + JsonConvert.ToString(sPrintServerId);
            sString += ",'printJobID': " + JsonConvert.ToString(printFile.PrinterJobID);
            sString += ",'status': '" + printJobStatus + "'";
            sString += ",'errorMessage': " + JsonConvert.ToString(printJobError);
            sString += GetSetSysJSON(printFile.System) + "}";

            JObject response = SendHttpsRequest(JObject.Parse(sString));

            GalviLioConnectResponse connectResponse = new GalviLioConnectResponse(response);
            if (connectResponse.IsFailure())
            {
                return connectResponse.Message;
            }

            return null;
        }

        /// <summary>
        /// On success, appends one PrintFile per returned file to printFiles and returns null. On
        /// failure it returns the message and leaves the list and the folder untouched.
        /// </summary>
        public string GalviLioGetJobs(string system, string sPrintServerId,
                                string serverAPI, string sStorageFolder, ref List<PrintFile> printFiles)
        {
            string sString;
            sString = "{'appId':'APIPRINT'";
            sString += ",'command':'getJobs'";
            sString += ",'printServerId': " + JsonConvert.ToString(sPrintServerId);
            sString += GetSetSysJSON(system) + "}";


            JObject response = SendHttpsRequest(JObject.Parse(sString));

            GalviLioConnectResponse connectResponse = new GalviLioConnectResponse(response);
            if (connectResponse.IsFailure())
            {
                return connectResponse.Message;
            }

            // Creates the folder and any parents, does nothing if it exists, and runs only after a
            // successful reply.
            Directory.CreateDirectory(sStorageFolder);

            // add a backslash to the folder if it doesn't have one in the end
            if (!sStorageFolder.EndsWith("\\"))
            {
                sStorageFolder += "\\";
            }
            // Deserializes the responseData section into the private classes below.
            LcResponseData responseData = JsonConvert.DeserializeObject<LcResponseData>(response["responseData"].ToString());
            List<LcEncodedFile> files = responseData.lcEncodedFiles;

            // The count only gates the loop, which itself runs over files.Count.
            if (responseData.recordCount > 0)
            {

                //decode files and store them in the storage folder
                for (int j = 0; j < files.Count; j++)
                {
                    PrintFile printFile = new PrintFile();
                    // Newlines are removed before decoding; the bytes are decoded even when no
                    // filename is given, but then nothing is written.
                    byte[] decoded = Convert.FromBase64String(files[j].content.Replace("\n", ""));

                    if (files[j].filename != null)
                    {
                        // Path.GetFileName drops any directory part of the server's name; for job
                        // 42 named "in/report.pdf" at 13:05:09 local time, the short name is
                        // "130509-Job_42_report.pdf".
                        string sJobFileName = Path.GetFileName(files[j].filename);
                        printFile.ShortFileName = printFile.FileName = DateTime.Now.ToString("HHmmss") + "-Job_" + files[j].printJobId + "_" + sJobFileName;
                        printFile.FileName = sStorageFolder + printFile.FileName;
                        File.WriteAllBytes(printFile.FileName, decoded);
                    }

                    if (files[j].pdfOrientation != null)
                    {
                        printFile.Orientation = files[j].pdfOrientation;
                    }

                    // Checked after the file is written; throwing here leaves earlier jobs in
                    // printFiles and all written files on disk, and no message is returned.
                    if ((files[j].printerQueue == null) || (files[j].printFileType == null) || (files[j].printJobId <= 0))
                    {
                        throw new Exception("LiveConnect did not send printerQueue, printFileType or printJobId for the job.  Please make sure that the latest LiveConnect version is installed and OS is newer than CentOS 6.");
                    }

                       printFile.ServerID = sPrintServerId;
                       printFile.ServerAPIKey = serverAPI;
                       printFile.PrinterName = files[j].printerQueue;
                       printFile.FileType = files[j].printFileType;
                       printFile.PrinterJobID = files[j].printJobId.ToString();
                       printFiles.Add(printFile);
                }
            }
            return null;
        }

        /// <summary>
        /// Private types that map the JSON names in the getJobs responseData.
        /// </summary>
        private class LcResponseMetadata
        {
            [JsonProperty("contentAttribute")]
            public string contentAttribute { get; set; }
        }

        private class LcResponseData
        {
            [JsonProperty("printServerId")]
            public string printServerId { get; set; }

            [JsonProperty("recordCount")]
            public int recordCount { get; set; }

            [JsonProperty("lcEncodedFiles")]
            public List<LcEncodedFile> lcEncodedFiles { get; set; }

            [JsonProperty("lcResponseMetadata")]
            public LcResponseMetadata lcResponseMetadata { get; set; }

            [JsonProperty("version")]
            public string version { get; set; }
        }

        private class LcEncodedFile
        {
            [JsonProperty("filename")]
            public string filename { get; set; }

            [JsonProperty("printJobId")]
            public int printJobId { get; set; }

            [JsonProperty("filesize")]
            public string filesize { get; set; }

            [JsonProperty("printFileType")]
            public string printFileType { get; set; }

            [JsonProperty("printerQueue")]
            public string printerQueue { get; set; }

            [JsonProperty("content")]
            public string content { get; set; }

            [JsonProperty("pdfOrientation")]
            public string pdfOrientation { get; set; }
        }
    }
}
