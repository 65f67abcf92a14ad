/*
 * Turns a raw reply into a success flag and message: success requires a non-null reply whose
 * "response" field is exactly "PASS".
 */
using Newtonsoft.Json.Linq;
using System;

namespace GalviLioConnect
{
    class GalviLioConnectResponse
    {
        public string Message { get; set; }
        public bool IsSuccess { get; set; }


        public bool IsFailure() {
            return !IsSuccess;
        }

        public GalviLioConnectResponse(JObject response)
        {
            if (response == null)
            {
                Message = "LiveConnect communication failure";
                IsSuccess = false;
                return;
            } 
            
            // On failure Message is taken from "responseMessage" and is null when that field is
            // absent.
            if (!((string)response["response"]).Equals("PASS"))
            {
                Message = (string)response["responseMessage"];
                IsSuccess = false;
                return;
            }

            Message = "";
            IsSuccess = true;
        }

    }
}
