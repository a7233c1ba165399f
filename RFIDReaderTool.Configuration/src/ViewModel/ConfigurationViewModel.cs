/*
 * Exposes the selected reader's maximum tag ID length as a bindable property through one shared
 * instance. Each read asks the connected reader for its current tag storage settings. Each write
 * fetches those settings, changes only the length and writes them back, so the other settings
 * fields keep the reader's values. Failures never propagate: reads fall back to 0, and failed
 * writes are silently dropped.
 */
using System;
using System.Windows.Forms;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Configuration.View;

namespace RFIDReaderTool.Configuration.ViewModel
{
    public class ConfigurationViewModel : ObservableObject
    {
        #region Construction

        /// <summary>
        /// Built once when the type initializes; the private constructor means Instance is the only
        /// way to reach it.
        /// </summary>
        private static readonly ConfigurationViewModel _instance = new ConfigurationViewModel();
        private ConfigurationViewModel()
        {
        }
        #endregion Construction

        #region Properties
        /// <summary>
        /// Holds the settings last fetched by the setter; the getter ignores it and queries the
        /// reader directly.
        /// </summary>
        static rfid.api.TagStorageSettings tagStorageSetting = new rfid.api.TagStorageSettings ();
        public static ConfigurationViewModel Instance
        {
            get { return _instance; }
        }
        public int MaxTagIdLength
        {
            get
            {
                if (Common.Globals.SelectedReader != null && tagStorageSetting !=null && Common.Globals.SelectedReader.IsConnected)
                {
                    try
                    {
                        // Reads fresh from the reader on every get, so a binding refresh shows the
                        // device's value rather than a cached one.
                        return Convert.ToInt32(Common.Globals.SelectedReader.Config.GetTagStorageSettings().MaxTagIDLength);
                    }
                    catch (Exception)
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                try
                {
                    if (tagStorageSetting != null && Common.Globals.SelectedReader.IsConnected)
                    {
                          tagStorageSetting = Common.Globals.SelectedReader.Config.GetTagStorageSettings();
                          // A negative value makes Convert.ToUInt32 throw OverflowException; for
                          // example, -1 is swallowed by the catch and nothing is sent to the
                          // reader.
                          tagStorageSetting.MaxTagIDLength = Convert.ToUInt32(value);
                          Common.Globals.SelectedReader.Config.SetTagStorageSettings(tagStorageSetting);
                          // Raised only after SetTagStorageSettings returns, so listeners are
                          // notified only of values that reached the reader.
                          RaisePropertyChanged("MaxTagIdLength");
                    }
                }
                catch (Exception)
                { }
                   }
        }
         
        #endregion Properties
    }
}
