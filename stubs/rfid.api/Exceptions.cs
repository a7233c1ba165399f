// Stand-in for the outside library rfid.api (fixed-reader API over LLRP and RM): the two failures its calls throw.
using System;

namespace rfid.api
{
    /// <summary>A reader operation that the reader could not carry out (not connected, tag not in field, ...).</summary>
    public class OperationFailureException : Exception
    {
        public OperationFailureException(RFIDResults result, string statusDescription, string vendorMessage = "")
            : base(statusDescription)
        {
            Result = result;
            StatusDescription = statusDescription;
            VendorMessage = vendorMessage;
        }

        public RFIDResults Result { get; set; }
        public string StatusDescription { get; set; }
        public string VendorMessage { get; set; }
    }

    /// <summary>A call made with arguments the API does not accept.</summary>
    public class InvalidUsageException : Exception
    {
        public InvalidUsageException(string info, string vendorMessage = "")
            : base(info)
        {
            Info = info;
            VendorMessage = vendorMessage;
        }

        public string Info { get; set; }
        public string VendorMessage { get; set; }
    }
}
