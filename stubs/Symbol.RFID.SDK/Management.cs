// Stand-in for the outside library Symbol.RFID.SDK (handheld RFID reader SDK): reader discovery.
// The host's readers are an in-memory list, empty until a caller adds to it.
using System;
using System.Collections.Generic;
using System.Linq;
using Symbol.RFID.SDK.Domain.Reader;

namespace Symbol.RFID.SDK
{
    [Flags]
    public enum ReaderSearchOptions { Bluetooth = 1, Usb = 2 }

    public static class RfidSdk
    {
        public static class RemoteReaderManagementServicesFactory
        {
            private static readonly RemoteReaderManagementServices services = new RemoteReaderManagementServices();

            /// <summary>All callers share the host's one reader management.</summary>
            public static RemoteReaderManagementServices Create() { return services; }
        }
    }

    public class RemoteReaderManagementServices
    {
        private readonly List<IRfidReaderInfo> readers = new List<IRfidReaderInfo>();

        public event EventHandler<ReaderStatusChangedEventArgs> ReaderAppeared;
        public event EventHandler<ReaderStatusChangedEventArgs> ReaderDisappeared;

        public void AddReader(IRfidReaderInfo reader)
        {
            lock (readers)
                readers.Add(reader);
            ReaderAppeared?.Invoke(this, new ReaderStatusChangedEventArgs { RFIDReaderInfo = reader });
        }

        public void RemoveReader(IRfidReaderInfo reader)
        {
            lock (readers)
                readers.Remove(reader);
            ReaderDisappeared?.Invoke(this, new ReaderStatusChangedEventArgs { RFIDReaderInfo = reader });
        }

        /// <summary>The readers attached over the links asked for.</summary>
        public List<IRfidReaderInfo> GetReaders(ReaderSearchOptions options)
        {
            lock (readers)
                return readers.Where(r => (options.HasFlag(ReaderSearchOptions.Bluetooth) && r.CommunicationMode == ReaderCommunicationMode.BLUETOOTH)
                    || (options.HasFlag(ReaderSearchOptions.Usb) && r.CommunicationMode == ReaderCommunicationMode.USB)).ToList();
        }

        public IRfidReader CreateReader(IRfidReaderInfo info) { return new RfidReader(info); }
    }
}

namespace Symbol.RFID.SDK.Domain.Reader
{
    public interface IRfidReaderInfo
    {
        string ID { get; }
        string FriendlyName { get; }
        string BluetoothAddress { get; }
        string ComPortNumber { get; }
        ReaderCommunicationMode CommunicationMode { get; }
        ReaderStatus Status { get; }
    }

    public class ReaderInfo : IRfidReaderInfo
    {
        public ReaderInfo(string id, string address, string port, ReaderStatus status, ReaderCommunicationMode communicationMode)
        {
            ID = id;
            FriendlyName = id;
            BluetoothAddress = address;
            ComPortNumber = port;
            Status = status;
            CommunicationMode = communicationMode;
        }

        public string ID { get; }
        public string FriendlyName { get; set; }
        public string BluetoothAddress { get; }
        public string ComPortNumber { get; }
        public ReaderCommunicationMode CommunicationMode { get; }
        public ReaderStatus Status { get; set; }
    }

    public class ReaderStatusChangedEventArgs : EventArgs
    {
        public IRfidReaderInfo RFIDReaderInfo { get; set; }
    }
}
