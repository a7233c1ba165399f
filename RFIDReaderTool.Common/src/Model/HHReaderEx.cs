/*
 * Wraps a handheld SDK reader in the tool's common reader model. Connect, Disconnect and Reconnect
 * call straight into the SDK reader. Each connect also re-creates a dropped management object in
 * the base and refreshes the base's connected antenna list. Serialization carries the base
 * identity plus three identity strings under fixed keys. Most remaining public members give fixed
 * answers (null, false or an empty list) or do nothing, for features a handheld lacks.
 */
using rfid.api;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using IRfidReader = Symbol.RFID.SDK.Domain.Reader.IRfidReader;

namespace RFIDReaderTool.Common.Model
{
    /// <summary>
    /// Base of HHReader: the handheld SDK reader (reader), besides what ReaderEx keeps.
    /// Serialization keeps the identity only; a deserialized reader has no SDK reader until
    /// discovery creates one.
    /// </summary>
    [Serializable]
    public class HHReaderEx : ReaderEx
    {
        /// <summary>
        /// Null after the parameterless or serialization constructor. Connect, Disconnect,
        /// Reconnect, updateReaderModel and updateConnectedAntennaInfo all dereference it, so it
        /// must be assigned before any of them runs.
        /// </summary>
        public IRfidReader reader;
        /// <summary>
        /// Carried through serialization under keys equal to the field names.
        /// </summary>
        protected string readerName;
        protected string serialNumber;
        protected string bluethoothAddress;

        /// <summary>
        /// Fixed at false: a handheld is never treated as the AAR model, whatever readerModelName
        /// holds.
        /// </summary>
        public bool isAARDevice => false;

        public HHReaderEx()
        {
        }

        public HHReaderEx(IRfidReader reader)
        {
            this.reader = reader;
        }

        /// <summary>
        /// The base restores its identity first, then the three keys written by GetObjectData are
        /// read; a missing key makes GetString throw a SerializationException.
        /// </summary>
        public HHReaderEx(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            readerName = info.GetString("readerName");
            serialNumber = info.GetString("serialNumber");
            bluethoothAddress = info.GetString("bluethoothAddress");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Base values go in first, and the key strings here must match those read in the
            // serialization constructor.
            base.GetObjectData(info, context);
            info.AddValue("readerName", readerName);
            info.AddValue("serialNumber", serialNumber);
            info.AddValue("bluethoothAddress", bluethoothAddress);
        }

        /// <summary>
        /// Connects the SDK reader. A management object dropped by an earlier disconnect is
        /// created again.
        /// </summary>
        public bool Connect()
        {
            // Runs before the SDK connect, so the management object exists even if the connect
            // throws.
            EnsureReaderManagement();
            reader.Connect();
            // If reader.Connect throws, this refresh and the return are skipped and the exception
            // reaches the caller.
            updateConnectedAntennaInfo();
            return reader.IsConnected;
        }

        public void Disconnect()
        {
            reader.Disconnect();
        }

        public void Reconnect()
        {
            // Disconnects only a connected reader, then runs the full Connect, so the management
            // object and antenna list are refreshed too.
            if (reader.IsConnected)
                reader.Disconnect();
            Connect();
        }

        /// <summary>
        /// Sets readerModelName from the model name the reader reports.
        /// </summary>
        public void updateReaderModel()
        {
            // Uses the shared name matcher, so a null model name from the SDK maps to
            // OTHER_RFID_DEVICE.
            readerModelName = GetReaderModelName(reader.Capabilities.ModelName);
        }

        /// <summary>
        /// A handheld's antennas are built in, so all of them count as connected (IDs from 1).
        /// </summary>
        public void updateConnectedAntennaInfo()
        {
            // Builds IDs 1..N from the number of configured antennas: 4 antennas give {1,2,3,4},
            // and none gives an empty array.
            connectedAntennas = Enumerable.Range(1, reader.Configurations.Antennas.Length).Select(id => (ushort)id).ToArray();
        }

        // Fixed-reader features a handheld does not have: RSSI post-filter, licences, user apps,
        // cloud, wireless, network, Bluetooth and serial settings, system information.
        public string ScannerID { get; set; }
        public bool FilterRssi { get; set; }
        public int RssiUperValue { get; set; }
        public int RssiLowerValue { get; set; }

        /// <summary>
        /// Returns null, not an empty array, so callers that enumerate the result must check for
        /// null first.
        /// </summary>
        public LicenseInfo[] AvailableLicenses()
        {
            return null;
        }

        public void ActivateOnline(string serverType, string serverURL, string activationID, bool installApp)
        {
        }

        public void ActivateOffline(string licenseBinFileLocation, bool installApp)
        {
        }

        public void Return(string licenseServerURL, string activationID)
        {
        }

        public UserAppInfo[] GetInstalledApps()
        {
            return null;
        }

        public void StartOrStopUserApplication(string AppName, bool IsStarted)
        {
        }

        /// <summary>
        /// Always false whatever the arguments, so a handheld never reports a running user
        /// application.
        /// </summary>
        public bool GetStatusofRunningApp(string AppName, bool IsRunning)
        {
            return false;
        }

        public void AutoStartUserApp(string AppName, bool IsAutoStart)
        {
        }

        public void UninstallSelectedApp(string AppName)
        {
        }

        public void InstallSelectedPackage(string PackagePath)
        {
        }

        /// <summary>
        /// Every cloud query and command returns false, the same answer a failed operation would
        /// give.
        /// </summary>
        public bool IsEnrolledToCloud()
        {
            return false;
        }

        public bool IsConnectedToCloud()
        {
            return false;
        }

        public bool EnrollorDisenrollCloud(bool isAutoConnect, string ClaimCode, bool IsEnrolled)
        {
            return false;
        }

        public bool EnrollToCloud(bool isAutoConnect, string ClaimCode)
        {
            return false;
        }

        public bool DisenrollCloudCommunication(string ClaimCode)
        {
            return false;
        }

        public bool ConnectOrDisconnectCloudCommunication(bool isAutoConnect, bool IsConnected)
        {
            return false;
        }

        /// <summary>
        /// Wireless, network, Bluetooth, serial and system getters return null, and their setters
        /// ignore the argument.
        /// </summary>
        public WireLessDevice GetWirelessDevices()
        {
            return null;
        }

        public WireLessProperties GetWireLessProperties()
        {
            return null;
        }

        public WirelessConfiguredParams GetWirelessConfiguredParams()
        {
            return null;
        }

        public void DisconnectWireless()
        {
        }

        public void ConnectWireless(WirelessConfiguredParams wireLessConfiguredParams)
        {
        }

        public NetworkInfo GetNetworkInterfaceSettings(NETWORK_INTERFACE nETWORK_INTERFACE)
        {
            return null;
        }

        public void SetNetworkInterfaceSettings(NetworkInfo networkInfo)
        {
        }

        public void SetDHCPConfig(NetworkInfo networkInfo)
        {
        }

        public BluetoothInfo GetBluetoothInfo()
        {
            return null;
        }

        public void SetBluetoothInfo(BluetoothInfo bluetoothInfo)
        {
        }

        public SerialPortConfig GetSerialPortConfig()
        {
            return null;
        }

        public void SetSerialPortConfig(SerialPortConfig serialPortConfig)
        {
        }

        public SystemInfo GetSystemInfo()
        {
            return null;
        }

        /// <summary>
        /// A new empty list on each call, unlike the null the other getters return, so it can be
        /// enumerated directly.
        /// </summary>
        public List<string> GetUncommitedMessage()
        {
            return new List<string>();
        }
    }
}
