/*
 * Exception type thrown by the scanning client when no batch number can be obtained.
 */
using System;

namespace GalviLioConnect
{
    public class GalviLioConnectException : Exception
    {
        public GalviLioConnectException(string message) : base(message)
        {
        }
    }
}
