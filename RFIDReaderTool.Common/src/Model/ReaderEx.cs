/*
 * Holds what the tool tracks for any reader, plus the rule that turns a reported model name into a
 * READER_MODEL_NAME. Both derived readers call EnsureReaderManagement before connecting and
 * GetReaderModelName when refreshing the model. Their GetObjectData overrides call this one first,
 * so the same keys come back in the serialization constructor. Only the ten values written there
 * survive serialization; everything else restarts from its initializer.
 */
using rfid.api;
using System;
using System.Runtime.Serialization;

namespace RFIDReaderTool.Common.Model
{
    /// <summary>
    /// What the tool keeps for any reader, fixed (RFIDReaderEx) or handheld (HHReaderEx): its
    /// identity, the RM management object and the settings read from it. Serialization keeps the
    /// identity only; each base adds its own SDK reader.
    /// </summary>
    [Serializable]
    public abstract class ReaderEx : ISerializable
    {
        // Model name prefixes the readers report.
        public const string FX7500_MODEL_NAME_PREFIX = "FX75";
        /// <summary>
        /// Matched as substrings of the upper-cased model name in GetReaderModelName, so they must
        /// stay upper case.
        /// </summary>
        public const string FX9500_MODEL_NAME_PREFIX = "FX95";
        public const string FX9600_MODEL_NAME_PREFIX = "FX96";

        /// <summary>
        /// Protected identity fields; inventoryInProgress is not serialized and is false after
        /// deserialization.
        /// </summary>
        protected READERTYPE readerType;
        protected string friendlyName;
        protected string readerDescription;
        protected string ipAddress;
        protected bool inventoryInProgress;

        public string HostName { get; set; }
        public uint Port { get; set; }
        public string discoverHostName { get; set; }
        /// <summary>
        /// Starts non-null; if it is set to null, EnsureReaderManagement replaces it with a new
        /// instance on the next connect.
        /// </summary>
        public ReaderManagement ReaderManagement { get; set; } = new ReaderManagement();
        public AARAntennaBeamSequence aarAntennaBeamSequence { get; set; } = new AARAntennaBeamSequence();
        public ReaderConfig readerConfig { get; set; } = new ReaderConfig();
        /// <summary>
        /// Starts empty and is replaced only by the derived antenna refresh methods.
        /// </summary>
        public ushort[] connectedAntennas { get; protected set; } = new ushort[0];
        public string modelName { get; set; }
        public string modelNumber { get; set; } = string.Empty;
        public string firmwareVersion { get; set; }
        public string manufacturer { get; set; }
        public string manufacturerUrl { get; set; }
        public string modelUrl { get; set; }
        public string presentationUrl { get; set; }
        public TriggerInfo triggerInfo { get; set; }
        public PreFilterSetting preFilterSetting { get; set; }
        /// <summary>
        /// Stays OTHER_RFID_DEVICE until a derived updateReaderModel runs, and is back at that
        /// value after deserialization.
        /// </summary>
        public READER_MODEL_NAME readerModelName { get; protected set; } = READER_MODEL_NAME.OTHER_RFID_DEVICE;
        public AntennaInfo enabledAntennaInfo { get; set; }

        protected ReaderEx()
        {
        }

        protected ReaderEx(SerializationInfo info, StreamingContext context)
        {
            HostName = info.GetString("HostName");
            Port = info.GetUInt32("Port");
            discoverHostName = info.GetString("discoverHostName");
            friendlyName = info.GetString("friendlyName");
            readerDescription = info.GetString("readerDescription");
            ipAddress = info.GetString("ipAddress");
            // Read with GetValue and a cast because AddValue stored the enum as a boxed object,
            // not as a primitive.
            readerType = (READERTYPE)info.GetValue("readerType", typeof(READERTYPE));
            modelName = info.GetString("modelName");
            modelNumber = info.GetString("modelNumber");
            firmwareVersion = info.GetString("firmwareVersion");
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("HostName", HostName);
            info.AddValue("Port", Port);
            info.AddValue("discoverHostName", discoverHostName);
            info.AddValue("friendlyName", friendlyName);
            info.AddValue("readerDescription", readerDescription);
            info.AddValue("ipAddress", ipAddress);
            info.AddValue("readerType", readerType);
            info.AddValue("modelName", modelName);
            info.AddValue("modelNumber", modelNumber);
            info.AddValue("firmwareVersion", firmwareVersion);
        }

        /// <summary>
        /// A management session dropped by an earlier disconnect is created again on connect.
        /// </summary>
        protected void EnsureReaderManagement()
        {
            // Replaces only a missing instance; an existing one is kept with whatever state it
            // holds.
            if (ReaderManagement == null)
                ReaderManagement = new ReaderManagement();
        }

        internal static READER_MODEL_NAME GetReaderModelName(string model)
        {
            // Null becomes empty and the name is upper-cased, so matching ignores case. For
            // example, "fx9600-xyz" becomes "FX9600-XYZ", fails the FX7400, FX75 and FX95 tests,
            // and matches FX96.
            model = (model ?? "").ToUpper();
            // Checked before the FX75 prefix and the rest; the first match wins, so a name
            // containing both "7000" and "RFD8500" resolves to AAR.
            if (model.Contains("FX7400"))
                return READER_MODEL_NAME.FX7400;
            if (model.Contains(FX7500_MODEL_NAME_PREFIX))
                return READER_MODEL_NAME.FX7500;
            if (model.Contains(FX9500_MODEL_NAME_PREFIX))
                return READER_MODEL_NAME.FX9500;
            if (model.Contains(FX9600_MODEL_NAME_PREFIX))
                return READER_MODEL_NAME.FX9600;
            if (model.Contains("7000"))
                return READER_MODEL_NAME.AAR;
            if (model.Contains("RFD8500"))
                return READER_MODEL_NAME.RFD8500;
            if (model.Contains("RFD40"))
                return READER_MODEL_NAME.RFD40;
            // Anything unmatched, including an empty name, falls through to OTHER_RFID_DEVICE.
            return READER_MODEL_NAME.OTHER_RFID_DEVICE;
        }
    }
}
