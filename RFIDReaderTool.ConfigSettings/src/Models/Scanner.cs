/*
 * Holds one scanner's identity, its plug-in and four numbered host cable slots. The serial number
 * and host address are fixed at construction, and both constructors seed the cable slots.
 * ScannerManageMode also updates ScannerType. RebootDefaultCable writes parameter 383 in the
 * plug-in's loaded parameters, so PlugIn and its ParamCat must be set before that setter or IsRSM2
 * is used.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Timers;
using RFIDReaderTool.Common;

namespace RFIDReaderTool.ConfigSettings.Models
{
    /// <summary>
    /// This class represents a scanner with its identity, 
    /// plug-in, and cable settings
    /// </summary>
    public class Scanner
    { 
        public string ConfigFileVersion { get; set; } = "";
        public string ConfigName { get; set; } = "";
        public string DateOfManufacture { get; set; } = "";
        public string Firmware { get; set; } = "";
        public string Model { get; set; } = "";
        public GlobalEnums.ScannerCommunicationMode ScannerType { get; set; } = GlobalEnums.ScannerCommunicationMode.DATA_USB_OPOS;
        /// <summary>
        /// Backing field for ScannerManageMode; setting ScannerType directly leaves it as it was.
        /// </summary>
        GlobalEnums.ScannerCommunicationMode scannerManageMode;

        public string SerialNumber { get; } = "";
        public SortedDictionary<int, string> ConfiguredCables { get; set; } = new SortedDictionary<int, string>();
        public SortedDictionary<int, string> DefaultCables { get; set; } = new SortedDictionary<int, string>();

        private string rebootDefaultCable = "";

        /// <summary>
        /// This constructor leaves HostIPAddress null, so Clone cannot be called on a scanner built
        /// this way.
        /// </summary>
        public Scanner(string serialNumber, string model)
        {
            this.SerialNumber = serialNumber;
            this.Model = model;
            this.InitCableSettings();
        }
        public Scanner(string serialNumber, string model, IPAddress hostIPAddress)
        {
            this.SerialNumber = serialNumber;
            this.Model = model;
            this.HostIPAddress = hostIPAddress;

            this.InitCableSettings();
        }

        public Scanner Clone()
        {
            // The address is copied into a new IPAddress, while PlugIn is shared by reference. The
            // cable slots come fresh from InitCableSettings, and Notes, RSMBatchSize,
            // RebootDefaultCable and the manage mode keep their defaults in the clone.
            return new Scanner(this.SerialNumber, this.Model, new IPAddress(this.HostIPAddress.GetAddressBytes()))
            {
                MfgDate = this.MfgDate,
                PlugIn = this.PlugIn,

            ConfigFileVersion= this.ConfigFileVersion,
            ConfigName = this.ConfigName,
            DateOfManufacture = this.DateOfManufacture,
            Firmware = this.Firmware,
                Id = this.Id,
            ScannerType = this.ScannerType
        };
        }

        /// <summary>
        /// Both dictionaries get slots 0 to 3, with slot 0 set to XUA and the rest empty; Add would
        /// throw if this ran twice on one scanner.
        /// </summary>
        private void InitCableSettings()
        {
            this.ConfiguredCables.Add(0, "XUA");
            this.ConfiguredCables.Add(1, "");
            this.ConfiguredCables.Add(2, "");
            this.ConfiguredCables.Add(3, "");

            this.DefaultCables.Add(0, "XUA");
            this.DefaultCables.Add(1, "");
            this.DefaultCables.Add(2, "");
            this.DefaultCables.Add(3, "");
        }

        public bool IsRSM2 { get
            { return this.PlugIn.RSMVersion >= 2; } }

        public IPAddress HostIPAddress { get; }
        public int Id { get; set; }
        public DateTime MfgDate { get; set; }
        public PlugIn PlugIn { get; set; }
        public GlobalEnums.ScannerCommunicationMode ScannerManageMode
        {
            get
            { return scannerManageMode; }
            set
            {
                scannerManageMode = value;
                ScannerType = value;
            }
        }

        public string Notes { get; set; }

        public string RSMBatchSize { get; set; }

        public string RebootDefaultCable
        {
            get { return rebootDefaultCable; }
            set
            {
                string value_to_set = value;
                // Nothing is written when the plug-in has no parameter 383; the cable name is
                // still stored below.
                if (this.PlugIn.ParamCat.AllParams.ContainsKey(383))
                {
                    var newDefaultCable = GlobalEnums.HostTypeMapping();
                    // The name must be both one of the configured cable values and a value in the
                    // host-type mapping. For example, XUA is in slot 0, so if the mapping holds
                    // XUA, the first key that maps to it is written as text. Any other name resets
                    // parameter 383 to its default value.
                    if (this.ConfiguredCables.ContainsValue(value_to_set) && newDefaultCable.ContainsValue(value_to_set))
                    {
                        foreach (var key in newDefaultCable.Keys)
                        {
                            if (newDefaultCable[key] == value_to_set)
                            {
                                this.PlugIn.ParamCat.AllParams[383].AttribValue = key.ToString();
                                break;
                            }
                        }
                    }
                    else
                    {
                        this.PlugIn.ParamCat.AllParams[383].AttribValue = this.PlugIn.ParamCat.AllParams[383].DefaultAttribValue;
                    }
                }
                rebootDefaultCable = value;
            }
        }
    }
}
