/*
 * Interface exposing a reader's regulatory configuration and its numeric ID.
 */
using Symbol.RFID.SDK.Domain.Reader;
using System;

namespace RFIDReaderTool.ConfigSettings
{
    public interface ITestReader
    {
        RegulatoryConfig RegConfig { get; set; }
        Int32 RegConfigID { get; set; }
    }
}
