/*
 * Captures a reader's configuration as plain serializable objects and turns parts of it back into
 * rfid.api objects. ReaderSettings groups keyed antenna settings, trigger lists and four wrapper
 * classes. Each wrapper copies an API object field by field in its constructor and builds a new
 * API object in an explicit cast operator. A round trip is therefore: construct the wrapper from a
 * live API object, store it, and later cast it back. A field added to a wrapper must be copied in
 * both the constructor and the operator, or it is silently lost on one side.
 */
using rfid.api;
using System;
using System.Collections.Generic;
using static RFIDReaderTool.Common.Model.FxReader;

namespace RFIDReaderTool.Common
{
    /// <summary>
    /// Serializable snapshot of a reader's configuration. The rfid.api types are wrapped in
    /// Serializable* classes that copy their fields and convert back through explicit casts.
    /// </summary>
    [Serializable]
    public class ReaderSettings
    {
        /// <summary>
        /// ReaderSettings declares no constructor, so every reference property here starts null and
        /// each bool starts false, and readers of an unset section must check for null first.
        /// </summary>
        public string AntennasString { get; set; }

        /// <summary>
        /// This top-level value is separate from AntennaAdvancedSetting.MaxTagIDLength, and nothing
        /// in this code keeps the two equal.
        /// </summary>
        public UInt32 MaxTagIdLength { get; set; }

        /// <summary>
        /// Dictionary keys are unique: adding a second entry for the same int key with Add throws
        /// ArgumentException, while assigning through the indexer replaces the earlier entry.
        /// </summary>
        public Dictionary<int, Common.AntennaAdvancedSetting> AdvancedSettings { get; set; }

        public Dictionary<int, Common.AntennaGeneralSetting> AntennaGeneralSettings { get; set; }

        public List<GPOTrigger> GPOTriggerSettings { get; set; }

        public FxTriggerInfo fxTriggerInfo { get; set; }

        public SerializableFxConnect fxConnect { get; set; }

        public SerializableSerialPortConfig serialPortConfig { get; set; }

        public SerializableBluetoothInfo bluetoothInfo { get; set; }

        public SerializableWirelessConfiguredParams wirelessConfiguredParams { get; set; }

        public Model.LicenseInformation licenseInformation { get; set; }

        public bool autoConnectToCloud { get; set; }
    }

    /// <summary>
    /// Holds only value-type properties, so a new instance is usable at once, with each enum at the
    /// value 0, each bool false and each number zero.
    /// </summary>
    [Serializable]
    public class AntennaAdvancedSetting
    {
        /// <summary>
        /// The property shares the name of its enum type, which C# allows; inside this class
        /// SESSION means the property where a value is expected and the type where a type is
        /// expected.
        /// </summary>
        public SESSION SESSION { get; set; }

        public bool PerformStateAwareSingulationAction { get; set; }

        public INVENTORY_STATE INVENTORY_STATE { get; set; }

        public SL_FLAG SL_FLAG { get; set; }

        /// <summary>
        /// Stored without bounds, so any uint from 0 to 4294967295 is accepted.
        /// </summary>
        public uint TagPopulation { get; set; }

        public uint MaxTagIDLength { get; set; }
    }

    /// <summary>
    /// Like AntennaAdvancedSetting, every member is a value type and defaults to zero or false.
    /// </summary>
    [Serializable]
    public class AntennaGeneralSetting
    {
        public uint ColorID { get; set; }

        public bool EnableForReads { get; set; }

        public ushort PowerIndex { get; set; }

        public uint RFModeTableIndex { get; set; }

        public bool StopTriggerActive { get; set; }

        public ANTENNA_STOP_TRIGGER_TYPE StopTriggerType { get; set; }

        /// <summary>
        /// Stored as a ushort, so the range is 0 to 65535, and the value is kept even when
        /// StopTriggerActive is false, since nothing here ties the two together.
        /// </summary>
        public ushort StopConditionValue { get; set; }

    }

    /// <summary>
    /// Like the other Serializable* classes, this one has no parameterless constructor. Any
    /// serializer that needs one cannot recreate it.
    /// </summary>
    [Serializable]
    public class SerializableFxConnect
    {
        public string PreFilterMode { get; set; }
        public bool IsAutostart { get; set; }
        public uint HeartBeatPeriod { get; set; }
        public string InventoryControl { get; set; }
        public string TagMetaData { get; set; }
        /// <summary>
        /// Kept as a uint with no check, so a value above 65535 passes through both directions
        /// unchanged.
        /// </summary>
        public uint Port { get; set; }
        public string DataSuffix { get; set; }
        public string DataPrefix { get; set; }
        public string TimestampFormat { get; set; }
        public string LineEnding { get; set; }
        public string Delimiter { get; set; }
        public string Format { get; set; }
        public string Password { get; set; }
        public string PreFilters { get; set; }
        public string UserName { get; set; }
        public bool IsProxyTunnel { get; set; }
        public string ProxyPort { get; set; }
        public string ProxyServer { get; set; }
        public string HttpPassword { get; set; }
        public string HttpUserName { get; set; }
        public string HttpAuthenticationType { get; set; }
        public bool IsVerifyHost { get; set; }
        public bool IsVerifyPeer { get; set; }
        public UInt32 HttpPostInterval { get; set; }
        public string HttpServerURL { get; set; }
        public string ReaderName { get; set; }
        public UInt32 Mode { get; set; }
        public bool IsOperationSet { get; set; }
        public string AuthenticationType { get; set; }
        /// <summary>
        /// This is a field, not a property, and the same array is shared with the source object in
        /// both directions. Changing its elements after conversion therefore affects both sides.
        /// </summary>
        public UInt16[] TransmitPowerIndexValues;
        /// <summary>
        /// The cast operator does not copy this list either, so it stays null unless a caller or a
        /// deserializer sets it, and its contents never reach FxConnect.
        /// </summary>
        public List<int> AntennasConfig { get; set; }

        /// <summary>
        /// Copies every field from the API object. IsOperationSet is always set to true here and is
        /// never copied back into FxConnect. AntennasConfig is not filled by this constructor.
        /// </summary>
        public SerializableFxConnect(FxConnect fxConnect)
        {
            // This first read dereferences the argument, so a null FxConnect throws
            // NullReferenceException and no wrapper is created.
            this.PreFilterMode = fxConnect.PreFilterMode;
            this.IsAutostart = fxConnect.IsAutostart;
            this.HeartBeatPeriod = fxConnect.HeartBeatPeriod;
            this.InventoryControl = fxConnect.InventoryControl;
            this.TagMetaData = fxConnect.TagMetaData;
            this.Port = fxConnect.Port;
            this.DataSuffix = fxConnect.DataSuffix;
            this.DataPrefix = fxConnect.DataPrefix;
            this.TimestampFormat = fxConnect.TimestampFormat;
            this.LineEnding = fxConnect.LineEnding;
            this.Delimiter = fxConnect.Delimiter;
            this.Format = fxConnect.Format;
            this.Password = fxConnect.Password;
            this.PreFilters = fxConnect.PreFilters;
            this.UserName = fxConnect.UserName;
            this.IsProxyTunnel = fxConnect.IsProxyTunnel;
            this.ProxyPort = fxConnect.ProxyPort;
            this.ProxyServer = fxConnect.ProxyServer;
            this.HttpPassword = fxConnect.HttpPassword;
            this.HttpUserName = fxConnect.HttpUserName;
            this.HttpAuthenticationType = fxConnect.HttpAuthenticationType;
            this.IsVerifyHost = fxConnect.IsVerifyHost;
            this.IsVerifyPeer = fxConnect.IsVerifyPeer;
            this.HttpPostInterval = fxConnect.HttpPostInterval;
            this.HttpServerURL = fxConnect.HttpServerURL;
            this.ReaderName = fxConnect.ReaderName;
            this.Mode = fxConnect.Mode;
            this.IsOperationSet = true;
            this.AuthenticationType = fxConnect.AuthenticationType;
            this.TransmitPowerIndexValues = fxConnect.TransmitPowerIndexValues;
        }

        /// <summary>
        /// Rebuilds a new API object from the stored values. Passwords and proxy credentials travel
        /// in plain form through both directions.
        /// </summary>
        public static explicit operator rfid.api.FxConnect(SerializableFxConnect serializableFxConnect)
        {
            // Applying the cast to a null wrapper reference still calls this operator, which then
            // throws NullReferenceException at the first read of the argument.
            rfid.api.FxConnect fxConnect = new rfid.api.FxConnect();

            fxConnect.PreFilterMode = serializableFxConnect.PreFilterMode;
            fxConnect.IsAutostart = serializableFxConnect.IsAutostart;
            fxConnect.HeartBeatPeriod = serializableFxConnect.HeartBeatPeriod;
            fxConnect.InventoryControl = serializableFxConnect.InventoryControl;
            fxConnect.TagMetaData = serializableFxConnect.TagMetaData;
            fxConnect.Port = serializableFxConnect.Port;
            fxConnect.DataSuffix = serializableFxConnect.DataSuffix;
            fxConnect.DataPrefix = serializableFxConnect.DataPrefix;
            fxConnect.TimestampFormat = serializableFxConnect.TimestampFormat;
            fxConnect.LineEnding = serializableFxConnect.LineEnding;
            fxConnect.Delimiter = serializableFxConnect.Delimiter;
            fxConnect.Format = serializableFxConnect.Format;
            fxConnect.Password = serializableFxConnect.Password;
            fxConnect.PreFilters = serializableFxConnect.PreFilters;
            fxConnect.UserName = serializableFxConnect.UserName;
            fxConnect.IsProxyTunnel = serializableFxConnect.IsProxyTunnel;
            fxConnect.ProxyPort = serializableFxConnect.ProxyPort;
            fxConnect.ProxyServer = serializableFxConnect.ProxyServer;
            fxConnect.HttpPassword = serializableFxConnect.HttpPassword;
            fxConnect.HttpUserName = serializableFxConnect.HttpUserName;
            fxConnect.HttpAuthenticationType = serializableFxConnect.HttpAuthenticationType;
            fxConnect.IsVerifyHost = serializableFxConnect.IsVerifyHost;
            fxConnect.IsVerifyPeer = serializableFxConnect.IsVerifyPeer;
            fxConnect.HttpPostInterval = serializableFxConnect.HttpPostInterval;
            fxConnect.HttpServerURL = serializableFxConnect.HttpServerURL;
            fxConnect.ReaderName = serializableFxConnect.ReaderName;
            fxConnect.Mode = serializableFxConnect.Mode;
            fxConnect.AuthenticationType = serializableFxConnect.AuthenticationType;
            fxConnect.TransmitPowerIndexValues = serializableFxConnect.TransmitPowerIndexValues;

            // Each cast returns a new object, so casting the same wrapper twice yields two
            // separate FxConnect objects that still share one TransmitPowerIndexValues array.
            return fxConnect;
        }
    }

    [Serializable]
    public class SerializableSerialPortConfig
    {
        public uint Mode { get; set; }
        public uint Baudrate { get; set; }
        public uint Databits { get; set; }
        public string Parity { get; set; }
        public uint Stopbits { get; set; }
        public string Flowcontrol { get; set; }
        /// <summary>
        /// TagMetaData is a uint here but a string in SerializableFxConnect, so the two values
        /// cannot be copied into each other without a conversion.
        /// </summary>
        public uint TagMetaData { get; set; }
        public string InventoryControl { get; set; }
        public bool IsAutostart { get; set; }

        /// <summary>
        /// Copies every field one to one. None of the values are checked or range-limited.
        /// </summary>
        public SerializableSerialPortConfig(SerialPortConfig serialPortConfig)
        {
            // A null argument throws NullReferenceException on this first read, before any field
            // is set.
            this.Mode = serialPortConfig.Mode;
            this.Baudrate = serialPortConfig.Baudrate;
            this.Databits = serialPortConfig.Databits;
            this.Parity = serialPortConfig.Parity;
            this.Stopbits = serialPortConfig.Stopbits;
            this.Flowcontrol = serialPortConfig.Flowcontrol;
            this.TagMetaData = serialPortConfig.TagMetaData;
            this.InventoryControl = serialPortConfig.InventoryControl;
            this.IsAutostart = serialPortConfig.IsAutostart;
        }
        /// <summary>
        /// Creates a fresh API object, so later changes to this snapshot do not reach it.
        /// </summary>
        public static explicit operator rfid.api.SerialPortConfig(SerializableSerialPortConfig serializableSerialPortConfig)
        {
            rfid.api.SerialPortConfig serialPortConfig = new rfid.api.SerialPortConfig();

            // The assignments mirror the constructor one for one with no conversion, so a Baudrate
            // of 115200 read from the API object comes back as 115200 after the round trip.
            serialPortConfig.Mode = serializableSerialPortConfig.Mode;
            serialPortConfig.Baudrate = serializableSerialPortConfig.Baudrate;
            serialPortConfig.Databits = serializableSerialPortConfig.Databits;
            serialPortConfig.Parity = serializableSerialPortConfig.Parity;
            serialPortConfig.Stopbits = serializableSerialPortConfig.Stopbits;
            serialPortConfig.Flowcontrol = serializableSerialPortConfig.Flowcontrol;
            serialPortConfig.TagMetaData = serializableSerialPortConfig.TagMetaData;
            serialPortConfig.InventoryControl = serializableSerialPortConfig.InventoryControl;
            serialPortConfig.IsAutostart = serializableSerialPortConfig.IsAutostart;

            return serialPortConfig;
        }
    }


    [Serializable]
    public class SerializableBluetoothInfo
    {
        /// <summary>
        /// The names keep the API's lower-case spelling, so the constructor and the operator pair
        /// each value by an identical name.
        /// </summary>
        public bool isDiscoverable { get; set; }
        public bool isPairable { get; set; }
        public bool isPasskeyenabled { get; set; }
        public string passKey { get; set; }
        /// <summary>
        /// The IP range stays as two strings; nothing parses them or checks that startIP comes
        /// before endIP.
        /// </summary>
        public string startIP { get; set; }
        public string endIP { get; set; }

        /// <summary>
        /// The passkey and the IP range are copied as given. A null argument throws before any
        /// field is set.
        /// </summary>
        public SerializableBluetoothInfo(BluetoothInfo bluetoothInfo)
        {
            this.isDiscoverable = bluetoothInfo.isDiscoverable;
            this.isPairable = bluetoothInfo.isPairable;
            this.isPasskeyenabled = bluetoothInfo.isPasskeyenabled;
            this.passKey = bluetoothInfo.passKey;
            this.startIP = bluetoothInfo.startIP;
            this.endIP = bluetoothInfo.endIP;
        }
        /// <summary>
        /// Casting a null reference throws NullReferenceException at the first read; otherwise a
        /// new BluetoothInfo is filled from all six stored values.
        /// </summary>
        public static explicit operator rfid.api.BluetoothInfo(SerializableBluetoothInfo serializableBluetoothInfo)
        {
            rfid.api.BluetoothInfo bluetoothInfo = new rfid.api.BluetoothInfo();

            bluetoothInfo.isDiscoverable = serializableBluetoothInfo.isDiscoverable;
            bluetoothInfo.isPairable = serializableBluetoothInfo.isPairable;
            bluetoothInfo.isPasskeyenabled = serializableBluetoothInfo.isPasskeyenabled;
            bluetoothInfo.passKey = serializableBluetoothInfo.passKey;
            bluetoothInfo.startIP = serializableBluetoothInfo.startIP;
            bluetoothInfo.endIP = serializableBluetoothInfo.endIP;

            return bluetoothInfo;
        }
    }

    [Serializable]
    public class SerializableWirelessConfiguredParams
    {
        /// <summary>
        /// Essid and PassKey are copied as given, so null or empty strings pass through both
        /// directions unchanged.
        /// </summary>
        public string Essid { get; set; }

        public string PassKey { get; set; }

        public bool Autoconnect { get; set; }

        /// <summary>
        /// Holds the wireless passkey in plain text inside the serializable snapshot.
        /// </summary>
        public SerializableWirelessConfiguredParams(WirelessConfiguredParams wirelessConfiguredParams)
        {
            // A null argument throws NullReferenceException here, before any field is set.
            this.Essid = wirelessConfiguredParams.Essid;
            this.PassKey = wirelessConfiguredParams.PassKey;
            this.Autoconnect = wirelessConfiguredParams.Autoconnect;
        }
        /// <summary>
        /// Builds a separate API object on each call and copies the three values without checks, in
        /// the same order as the constructor.
        /// </summary>
        public static explicit operator rfid.api.WirelessConfiguredParams(SerializableWirelessConfiguredParams serializableWirelessConfiguredParams)
        {
            rfid.api.WirelessConfiguredParams wirelessConfiguredParams = new rfid.api.WirelessConfiguredParams();

            wirelessConfiguredParams.Essid = serializableWirelessConfiguredParams.Essid;
            wirelessConfiguredParams.PassKey = serializableWirelessConfiguredParams.PassKey;
            wirelessConfiguredParams.Autoconnect = serializableWirelessConfiguredParams.Autoconnect;

            return wirelessConfiguredParams;
        }
    }
}
