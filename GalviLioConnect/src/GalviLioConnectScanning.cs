/*
 * Drives a scanning upload session. UserAuthenticate stores the user id and signing secret,
 * GetSettings loads the batch size and lists, and SendDocumentData splits queued documents into
 * saveBatch requests under one batch number. SendDocumentData refuses to run until a user is
 * authenticated and the batch size is non-zero, and it calls GetNextBatch when no number is
 * pending. The number is cleared only after every chunk is accepted, so a failed upload is retried
 * under the same number.
 */
using System;
using System.Linq;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalviLioConnect
{
    public class GalviLioConnectScanning : GalviLioConnect
    {
        /// <summary>
        /// Set only when UserAuthenticate sees AUTH "Y"; while empty, SendDocumentData refuses to
        /// run.
        /// </summary>
        public string sUserId = "";
        public string[] saCompanyIdentifiers = new string[0];
        public string[] saMissingBarcodeSupport;
        public string sBatchImportDirectory = "";
        /// <summary>
        /// Zero until GetSettings succeeds, which SendDocumentData uses as its settings-loaded
        /// check.
        /// </summary>
        private int iBatchSize;
        /// <summary>
        /// Pending batch number; empty means a new one must be fetched.
        /// </summary>
        private string sNextBatchNumber = "";

        //constructors
        public GalviLioConnectScanning(string url, string versionNumber, Func<string, int> logFunction)
            : base(url, versionNumber, logFunction)
        {
        }

        /// <summary>
        /// The token id is the current user id, which during UserAuthenticate is still the previous
        /// user or empty.
        /// </summary>
        protected JObject SendHttpsRequest(JObject Request)
        {
            return SendHttpsRequest(Request, sUserId);
        }

        public bool UserAuthenticate(string sUserId)
        {
            ///// request to authenticate user /////
            JObject request = JObject.Parse("{" +
                "\'appId\':\'SCANNING\'," + 
                "\'command\':\'userAuthenticate\'," +
                "\'userId\':" + JsonConvert.ToString(sUserId) +
                sSetsys + "}");

            JObject response = SendHttpsRequest(request);

            if (!IsResponseSuccess(response))
            {
                return false;
            }

            JToken responseData = response["responseData"];
            // The secret is stored when present even if AUTH is not "Y", so later requests are
            // signed.
            if (responseData.Value<string>("mcsp") != null)
            {
                sMCSP = responseData.Value<string>("mcsp");
            }

            // The parameter shadows the field, hence this.; the field changes only on a "Y"
            // answer.
            if (responseData.Value<string>("AUTH").Equals("Y"))
            {
                this.sUserId = sUserId;
            }
            return (responseData.Value<string>("AUTH").Equals("Y"));
        }

        public bool GetSettings()
        {
            ///// request for global system settings //////
            JObject request = JObject.Parse("{" +
                "\'appId\':\'SCANNING\'," + 
                "\'command\':\'getSettings\'" +
                sSetsys + "}");

            JObject response = SendHttpsRequest(request);
            
            if (!IsResponseSuccess(response))
            {
                return false;
            }
            
            JToken responseData = response["responseData"];
            saMissingBarcodeSupport = new string[responseData["MBCS"].Count()];
            int i = 0;
            foreach (JToken control in responseData["MBCS"])
            {
                saMissingBarcodeSupport[i++] = (string) control;
            }
            sBatchImportDirectory = responseData.Value<string>("BDIR");
            iBatchSize = responseData.Value<int>("BSIZ");
            // A zero or negative BSIZ falls back to 10, so the batching below never divides by
            // zero.
            if (iBatchSize <= 0)
            {
                iBatchSize = 10;
            }

            // IDS is optional; when it is absent the previous identifiers, at first an empty
            // array, are kept.
            if (responseData["IDS"] != null)      //Validate company identifiers are included in the response
            {
                saCompanyIdentifiers = new string[responseData["IDS"].Count()];
                i=0;
                foreach (JToken identifier in responseData["IDS"])
                {
                    saCompanyIdentifiers[i++] = (string) identifier;
                }
            }

            return true;
        }
        
        public string GetNextBatch()
        {
            JObject request = JObject.Parse("{" +
                        "\'appId\':\'SCANNING\'," +
                        "\'command\':\'getNextBatch\'" +
                        sSetsys + "}");

            JObject response = SendHttpsRequest(request);

            if (!IsResponseSuccess(response))
            {
                throw new GalviLioConnectException("GetNextBatch failed or did not return a batch number");
            }
            JToken responseData = response["responseData"];
            // Stored in the field as well as returned, so SendDocumentData reuses it across calls.
            sNextBatchNumber = responseData.Value<string>("BTCH");
            if (String.IsNullOrWhiteSpace(sNextBatchNumber))
            {
                throw new GalviLioConnectException("GetNextBatch did not return a batch number");
            }
            return sNextBatchNumber;
        }

        public bool SendDocumentData(DocumentData ddDocumentData,Action<int> progressUpdateFunction=null)
        {
            if(sUserId.Equals(""))
            {
                LogFunc("GalviLioConnection.SendDocumentData() Error: GalviLio Connection is not authenticated!");
                return false;
            }
            if (iBatchSize == 0)
            {
                LogFunc("GalviLioConnection.SendDocumentData() Error: GalviLio Connection has not loaded settings!");
                return false;
            }

            if (sNextBatchNumber.Equals(""))
            {
                try
                {
                    sNextBatchNumber = GetNextBatch();
                }
                catch (GalviLioConnectException e)
                {
                    LogFunc("GalviLioConnection.SendDocumentData(): " + e.ToString());
                    return false;
                }
            }

            // Chunk count by ceiling division; e.g. 23 documents with batch size 10 give 3
            // requests of 10, 10 and 3. With no documents no request is sent, yet true is returned
            // and the batch number is cleared.
            int iNumberOfBatchRequests = (int)System.Math.Ceiling((double)ddDocumentData.DocumentCount / iBatchSize);
            int i;
            for (i = 0;i < iNumberOfBatchRequests;i++)
            {
                //Build batch request
                int LocalToBatch = ddDocumentData.DocumentCount - ((i) * iBatchSize);
                // Chunk i holds what remains after i full chunks, capped at the batch size.
                if (LocalToBatch > iBatchSize)
                {
                    LocalToBatch = iBatchSize;
                }
                JArray docData = new JArray();
                JArray docImageData = new JArray();
                for (int j = 0;j< LocalToBatch; j++)
                {
                    // Metadata and image data are read at the same index, so both arrays must hold
                    // DocumentCount entries in the same order.
                    docData.Add(ddDocumentData.DocumentMetaData[i * iBatchSize + j]);
                    docImageData.Add(ddDocumentData.DocumentImageData[i * iBatchSize + j]);
                }

                if (progressUpdateFunction != null) {
                    // Reported before the chunk is sent, as documents so far over the total; for
                    // 23 documents the calls get 43, 86 and 100.
                    int iProgressPercentage = (int) ((float) (i * iBatchSize + LocalToBatch) / ddDocumentData.DocumentCount * 100);
                    progressUpdateFunction (iProgressPercentage);
                }

                // Every chunk of one call carries the same scanBatch, while scanDate and scanTime
                // are local time read anew for each chunk.
                string sRequestString = "{"+
                    "\'appId\':\'SCANNING\'" +
                    ",\'command\':\'saveBatch\'" +
                    ",\'createOperator\':" + JsonConvert.ToString(sUserId) +
                    ",\'scanningAppVersionNumber\':\'" + sVersionNumber + "\'" +
                    ",\'documentData\':" + docData.ToString() +
                    ",\'scanBatch\':\'" + sNextBatchNumber + "\'" +
                    ",\'scanDate\':\'" + DateTime.Now.ToString("yyyyMMdd") + "\'" +
                    ",\'scanTime\':\'" + DateTime.Now.ToString("HHmmss") + "\'" +
                    ",\'lcFilesToDecode\':" + docImageData.ToString() +
                    sSetsys +
                    "}";
                JObject request = JObject.Parse(sRequestString);

                JObject response = SendHttpsRequest(request);
                if (!IsResponseSuccess(response))
                {
                    // Stops at the first rejected chunk; chunks already accepted stay accepted.
                    break;
                }
            }
            // i falls short of the total only after a break; the log shows it 1-based, e.g. "Batch
            // Request 2" when the second chunk failed.
            if (i != iNumberOfBatchRequests)
            {
                LogFunc("Save Batch Request Error! Batch Request " + (i+1).ToString() + " for scan batch " + sNextBatchNumber + " failed.");
                return false;
            }

            // Cleared only on full success, so the next call fetches a new batch number.
            sNextBatchNumber = "";
            return true;
        }

        /// <summary>
        /// Holds documents as two parallel arrays plus a count, which AddDocument keeps aligned.
        /// </summary>
        public class DocumentData
        {
            public JArray DocumentMetaData;
            public JArray DocumentImageData;
            public int DocumentCount;
            
            public DocumentData()
            {
                DocumentMetaData = new JArray();
                DocumentImageData = new JArray();
            }

            public void AddDocument(String BarcodeText, int DocumentSequenceNumber, String DuplexingBarcodeText, 
                                    String UserManualOverrideFlag, String sBase64EncodedImageData)
            {
                // The override flag becomes "Y" only for the exact string "True", and the sequence
                // number is sent as a string.
                JObject docMetaData = JObject.Parse("{" +
                                                        "\'barcodeText\':" + JsonConvert.ToString(BarcodeText) + "," +
                                                        "\'duplexingBarcodeText\':" + JsonConvert.ToString(DuplexingBarcodeText) + "," +
                                                        "\'documentSequenceNumber\':\'" + DocumentSequenceNumber.ToString() + "\'," +
                                                        "\'userManualOverwriteFlag\':\'" + ((UserManualOverrideFlag.Equals("True"))?"Y":"N") + "\'" +
                                                    "}");
                // The image text is placed between quotes unchanged, so it must be plain base64.
                JObject docImageData = JObject.Parse("{\'content\':\'" + sBase64EncodedImageData + "\'}");
                DocumentMetaData.Add(docMetaData);
                DocumentImageData.Add(docImageData);
                DocumentCount++;
            }
        }
    }
}
