/*
 * Wraps a JSON-over-HTTPS POST client for a single service URL, which subclasses use to send
 * command objects and read JSON replies. Construction fixes the URL, client version and local IPv4
 * address, and headers, a setsys fragment, debug output and a certificate callback can be set
 * afterwards. Every request goes through SendHttpsRequest, which stamps version and client IP onto
 * the caller's object and adds a signed user token when a shared secret and token id are both
 * present. It makes up to three attempts. Replies are judged by the response helper class, which
 * requires the "response" field to be "PASS".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalviLioConnect
{
    public class GalviLioConnect
    {
        /// <summary>
        /// Total number of attempts, not extra retries: 3 means one try plus two repeats.
        /// </summary>
        private const int LC_RETRY_COUNT = 3;
        /// <summary>
        /// Recreated on every attempt and shared by the instance, which is why SendHttpsRequest is
        /// synchronized.
        /// </summary>
        private HttpWebRequest lcRequest;
        /// <summary>
        /// Applied to every request with Headers.Set, so each name is sent once with its stored
        /// value.
        /// </summary>
        private Dictionary<string, string> lAdditionalHeaders;
        protected Func<string, int> LogFunc;
        protected bool bDebugMode = false;
        /// <summary>
        /// Either empty or a fragment starting with a comma, appended just before the closing brace
        /// of a request's JSON.
        /// </summary>
        protected string sSetsys = "";
        /// <summary>
        /// Secret used to sign user tokens; while it is null no token is added.
        /// </summary>
        protected string sMCSP;
        protected string sVersionNumber = "";
        /// <summary>
        /// Resolved once in the constructor and sent as "client-ip" on each request.
        /// </summary>
        protected string sLocalIPAddress = "";
        public string sLiveconnectURL { get; set; }

        public GalviLioConnect(string url, string versionNumber, Func<string, int> logFunction)
        {
            sLiveconnectURL = "https://" + url; // added https:// here so we can define the Liveconnect URL using the DNS
            Console.WriteLine("GalviLioConnect using Liveconnect URL: " + sLiveconnectURL);
            sVersionNumber = versionNumber;
            sLocalIPAddress = GetLocalIpAddress();
            lAdditionalHeaders = new Dictionary<string, string>();
            LogFunc = logFunction;
        }

        /// <summary>
        /// Copies entries with Dictionary.Add, so a name already present throws ArgumentException
        /// and stops the copy part way.
        /// </summary>
        public void addAdditionalHeaders (Dictionary<string, string> headers)
        {
            foreach (var header in headers) {
                lAdditionalHeaders.Add(header.Key, header.Value);
            }
        }

        public void SetAcceptAnyCertificate (bool bValue)
        {
            if (bValue)
            {
                // Adds a handler that accepts every server certificate for all ServicePointManager
                // connections in the process, not only this instance's.
                ServicePointManager.ServerCertificateValidationCallback += (sender, cert, chain, sslPolicyErrors) => true;
            }
            else
            {
                // Clears the whole process-wide callback, including handlers added elsewhere.
                ServicePointManager.ServerCertificateValidationCallback = null;
            }
        }

        public void SetDebugMode ()
        {
            bDebugMode = true;
        }

        public void SetSetsys (string system)
        {
            sSetsys = GetSetSysJSON(system);
            if (sSetsys.Length>0)
                Console.WriteLine("GalviLioConnect using setsys: " + sSetsys);
        }

        /// <summary>
        /// Builds the optional setsys fragment; e.g. "abc" gives ,'lc_options': {'setsys':"abc"},
        /// while null, empty or "galvilio" give an empty string. JsonConvert.ToString quotes and
        /// escapes the value.
        /// </summary>
        protected string GetSetSysJSON(string system) {
            if (system != null && system.Length > 0 && !system.Equals("galvilio")) {
                system = ",\'lc_options\': {\'setsys\':" + JsonConvert.ToString(system) + "}";
            }
            else {
                system = "";
            }
           return system;
       }

        /// <summary>
        /// Synchronized locks on the instance, so concurrent calls run one at a time and cannot
        /// overwrite each other's lcRequest.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        protected JObject SendHttpsRequest(JObject Request, string sTokenId)
        {
            // Any return ends the loop, including a null for a non-JSON reply, so only exceptions
            // lead to another attempt.
            for (int lcRetries = 0; lcRetries < LC_RETRY_COUNT; lcRetries++)
            {
                if (lcRetries > 0)
                {
                    //Let's give it a second before retry
                    Console.WriteLine("Trying the request again...");
                    // Waits 500 ms before the second and third attempts only.
                    Thread.Sleep(500);
                }

                try
                {
                    lcRequest = (HttpWebRequest)WebRequest.Create(sLiveconnectURL);
                    lcRequest.ContentType = "application/json";
                    foreach (var header in lAdditionalHeaders) {
                         lcRequest.Headers.Set(header.Key, header.Value);
                    }
                    lcRequest.Method = "POST";
                    // These writes and the Merge below change the caller's JObject itself.
                    Request["version"] = sVersionNumber;
                    Request["client-ip"] = sLocalIPAddress;

                    // An empty but non-null token id still produces a token.
                    if (sMCSP !=null && sTokenId != null) 
                    {
                        DateTime now = DateTime.UtcNow;
                        // The nonce is the current UTC time as 14 digits to the second, so a retry
                        // in a later second gets a new nonce and signature.
                        string nonce = now.ToString("yyyyMMddHHmmss");
                        // The signature is the lowercase hex SHA-256 of the nonce followed by the
                        // secret; the secret itself is not sent.
                        string tokenSig = ComputeSha256Hash(nonce + sMCSP);
                        JObject userToken = JObject.Parse ("{\'userToken\': {\'nonce\':\'" + nonce + "\'," +
                            "\'tokenId\':" + JsonConvert.ToString (sTokenId) + "," +
                            "\'tokenSig\':\'" + tokenSig + "\'}}");
                        Request.Merge (userToken);
                    }

                    if (bDebugMode) {
                               Console.WriteLine ("Request:" + Request.ToString ());
                    }

                    using (var streamWriter = new StreamWriter(lcRequest.GetRequestStream()))
                    {
                        streamWriter.Write(Request.ToString());
                    }

                    HttpWebResponse httpResponse = null;
                    Stream receiveStream;
                    // HTTP error statuses raise WebException, but their body is still read below,
                    // so a 400 or 500 reply with a JSON body is returned and not retried.
                    try {
                        httpResponse = (HttpWebResponse)lcRequest.GetResponse ();
                        receiveStream = httpResponse.GetResponseStream ();
                    } catch (WebException e) {
                        // response errors are handled by this fault stream (400 or 500 series)
                        httpResponse = e.Response as HttpWebResponse;
                        // When the exception carries no response, this line throws and the outer
                        // catch counts the attempt as failed.
                        receiveStream = e.Response.GetResponseStream ();
                    }

                    String strResult;

                    using (StreamReader sr = new StreamReader (receiveStream)) {
                        strResult = sr.ReadToEnd ();
                        sr.Close ();
                    }

                    receiveStream.Close ();

                    if (httpResponse != null)
                        httpResponse.Close ();

                    JObject readResult = null;
                    // Only a reply whose Content-Type contains application/json is parsed;
                    // anything else gives null.
                    if (httpResponse.ContentType.Contains (lcRequest.ContentType)) {
                        try {
                            readResult = JObject.Parse (strResult);
                        } catch (Exception) {
                            // In case of communication errors an empty readResult will be returned
                        }
                        if (bDebugMode) {
                            Console.WriteLine ("Response: " + readResult);
                        }
                    } else {
                        if (bDebugMode) {
                            Console.WriteLine ("Response: " + strResult);
                        }
                    }
                    return readResult;
                }
                catch (Exception e)
                {
                    Console.WriteLine("ERROR: Failure to reach liveconnect service! " + e.Message);
                    if (bDebugMode)
                    {
                        Console.WriteLine(e.StackTrace);
                    }
                }
            }

            // Reached only after all three attempts threw.
            return null;
        }

        protected bool IsResponseSuccess(JObject response)
        {
            GalviLioConnectResponse connectResponse = new GalviLioConnectResponse(response);
            return connectResponse.IsSuccess;
        }

        /// <summary>
        /// Returns 64 lowercase hex characters, two per hash byte, e.g. byte 10 becomes "0a".
        /// </summary>
        private static string ComputeSha256Hash(string rawData)
        {
            using (SHA256 sha256Hash = SHA256.Create()) {
                // ComputeHash - returns byte array  
                byte[] bytes = sha256Hash.ComputeHash (Encoding.UTF8.GetBytes (rawData));

                // Convert byte array to a string   
                StringBuilder builder = new StringBuilder ();
                for (int i = 0; i < bytes.Length; i++) {
                    builder.Append (bytes[i].ToString ("x2"));
                }
                return builder.ToString ();
            }
        }

        private string GetLocalIpAddress()
        {
            try {
                foreach (var netInterface in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()) {
                    if (netInterface.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up) {
                        foreach (var addrInfo in netInterface.GetIPProperties().UnicastAddresses) {
                            if (addrInfo.Address.AddressFamily == AddressFamily.InterNetwork) {
                                return addrInfo.Address.ToString();
                            }
                        }
                    }
                }
            } catch (Exception) {
                 // Not the end of the world if it fails, it will be used to contact LC server
            }
            return "127.0.0.1";
        }

        ///////////////////////////////////////////////////////////////////////////////
        ////////////// TestPing is used for Testing only for developers ///////////////
        ///////////////////////////////////////////////////////////////////////////////

        public Boolean TestPing()
        {
            // No token id is passed, so no user token is added even when a secret is set.
            JObject request = JObject.Parse("{" +
                        "\'command\':\'ping\'," +
                        "\'appId\':\'TESTAPP\'}");
            JObject response = SendHttpsRequest(request,null);
            if (response == null) {
                // Communication error
                return false;
            }
            // True only for an exact, case-sensitive "PASS".
            return ((string)response["response"]).Equals("PASS");
        }
    }
}
