/*
 * Keeps a configuration name and description for each reader in a binary file under the
 * application data directory, and mirrors them onto the reader currently selected in Globals. The
 * constructor makes sure the folder and file exist, loads the saved entries, and copies any entry
 * that matches the selected reader onto that reader. Setting ConfigName or ConfigDescription
 * changes the selected reader, then finds or adds its entry and serializes the whole list back to
 * the file. An entry matches a reader by a non-empty equal reader ID or by an equal serial number
 * longer than four characters, and in either case only when the communication mode is also the
 * same.
 */
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Documents;
using System.Windows;
using static System.Net.Mime.MediaTypeNames;
using Symbol.RFID.SDK.Domain.Reader;

namespace RFIDReaderTool.Configuration.ViewModel
{
    public class NameConfigViewModel
    {
        private string directoryName;
        private string filePath;
        private ReaderCommunicationMode communicationMode;

        public NameConfigViewModel()
        {
            // The folder is created when missing so that the data file can be created inside it.
            directoryName = Utilities.getApplicationDataDirectory() + @"\Northwind Labs\123RFID";
            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }
            filePath = directoryName + @"\ConfigNameDescriptions.dat";
            CreateConfigNameDescriptionFile();

            // The list is set before loading, so a zero-length or unreadable file still leaves an
            // empty list for the lookups that follow.
            ReaderConfigNameDescriptions = new List<ReaderConfigNameDescription>();

            CreateConfigNameDescriptionFile();
            // Loading must come before SetConfigNameDescription, which searches the loaded
            // entries.
            LoadConfigNameDescriptions();
            SetConfigNameDescription();
        }

        public string ConfigName
        {
            get
            {
                // Returns an empty string when no reader is selected or the reader has no name.
                if (Globals.SelectedReader != null && !String.IsNullOrEmpty(Globals.SelectedReader.ConfigName))
                {
                    return Globals.SelectedReader.ConfigName;
                }

                return "";
            }
            set
            {
                // A null or empty name is ignored entirely, and neither the reader nor the file
                // changes.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                if (Globals.SelectedReader != null)
                {
                    Globals.SelectedReader.ConfigName = value;
                }

                // Updates or adds this reader's entry and saves the whole list.
                UpdateReaderConfigName(value);

            }
        }


        public ReaderCommunicationMode CommunicationMode
        {
            get
            {
                if (Globals.SelectedReader != null)
                {
                    return Globals.SelectedReader.CommunicationMode;
                }
                // With no reader selected, the enum's default value is returned.
                return default(ReaderCommunicationMode);
            }
            set
            {
                communicationMode = value;
            }
        }

        public string ConfigDescription
        {
            get
            {
                if (Globals.SelectedReader != null)
                {
                    return Globals.SelectedReader.ConfigDescription;
                }
                return string.Empty;
            }
            set
            {
                // Unlike ConfigName, an empty description is still stored and saved.
                Globals.SelectedReader.ConfigDescription = value;
                UpdateReaderConfigDescription(value);
            }
        }

        public List<ReaderConfigNameDescription> ReaderConfigNameDescriptions { get; set; }

        private void CreateConfigNameDescriptionFile()
        {
            if (!File.Exists(filePath))
            {
                // File.Create returns an open stream, which is closed at once so that the later
                // FileStream opens with FileMode.Open can get the file.
                File.Create(filePath).Close();
            }
        }


        private void LoadConfigNameDescriptions()
        {

            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new CustomBinder();
            try
            {
                using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
                {
                    {
                        // A file that fails to deserialize is ignored, and the list keeps its
                        // current contents.
                        try
                        {
                            // A zero-length file, as left by CreateConfigNameDescriptionFile, is
                            // not deserialized.
                            if (File.Exists(filePath) && new FileInfo(filePath).Length > 0)
                            {
                                ReaderConfigNameDescriptions = (List<ReaderConfigNameDescription>)formatter.Deserialize(stream);
                            }
                        }
                        catch (System.Runtime.Serialization.SerializationException)
                        {
                        }
                    }
                    stream.Close();
                }
            }
            catch (Exception)
            {
            }
           
        }

        private void SetConfigNameDescription()
        {
            // Nothing is copied when no reader is selected or the selected reader has no ReaderID.
            if (Globals.SelectedReader != null && !String.IsNullOrEmpty(Globals.SelectedReader.ReaderID))
            {
                // && binds tighter than ||, so an entry matches when its ReaderID is non-empty and
                // equal, or when its serial number is longer than four characters and equal after
                // trimming, and in both cases its CommunicationMode must be the same. For example,
                // an entry with an empty ReaderID and serial "AB12345 " matches a reader with
                // serial "AB12345" in the same mode, while a four-character serial never matches
                // by serial.
                var readerConfigNameDescription = ReaderConfigNameDescriptions.FirstOrDefault(x =>
                (!String.IsNullOrEmpty(x.ReaderID) && x.ReaderID == Globals.SelectedReader.ReaderID || (x.SerialNumber.Length > 4 && x.SerialNumber.Trim() == Globals.SelectedReader.SerialNumber.Trim())) && x.CommunicationMode == Globals.SelectedReader.CommunicationMode);
                if (ReaderConfigNameDescriptions != null && ReaderConfigNameDescriptions.Any() && readerConfigNameDescription != null)
                {
                    // These assignments go through the property setters, so each one also sets the
                    // value on the selected reader and rewrites the file. An empty stored name is
                    // skipped by the ConfigName setter.
                    ConfigName = readerConfigNameDescription.ConfigName;
                    ConfigDescription = readerConfigNameDescription.ConfigDescription;
                    CommunicationMode = Globals.SelectedReader.CommunicationMode;

                }
            }
        }

        /// <summary>
        /// Puts the new name into the selected reader's entry, adding the entry if none matches,
        /// then writes the full list to the file.
        /// </summary>
        private void UpdateReaderConfigName(string configName)
        {
            // FileMode.Open needs the file to exist, which the constructor ensures. The stream is
            // closed in finally whatever happens.
            FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
            BinaryFormatter formatter1 = new BinaryFormatter();

            // Errors while matching or saving are caught and discarded, so the value already set
            // on the reader stays even when the file is not written.
            try
            {


                if (ReaderConfigNameDescriptions != null)
                {
                    var readerConfigNameDescription = ReaderConfigNameDescriptions.FirstOrDefault(x =>
                    (!String.IsNullOrEmpty(x.ReaderID) && x.ReaderID == Globals.SelectedReader.ReaderID || (x.SerialNumber.Length > 4 && x.SerialNumber.Trim() == Globals.SelectedReader.SerialNumber.Trim())) && x.CommunicationMode == Globals.SelectedReader.CommunicationMode);

                    if (readerConfigNameDescription != null)
                    {
                        // An entry matched by serial number takes on the reader's current ReaderID
                        // here, so later lookups can match it by ID.
                        readerConfigNameDescription.ReaderID = Globals.SelectedReader.ReaderID;
                        readerConfigNameDescription.ConfigName = configName;
                        readerConfigNameDescription.CommunicationMode = Globals.SelectedReader.CommunicationMode;
                    }
                    else
                    {
                        // A new entry takes its serial number, ID, description and mode from the
                        // selected reader, together with the new name.
                        ReaderConfigNameDescription readerConfigNameDescription1 = new ReaderConfigNameDescription()
                        {
                            SerialNumber = Globals.SelectedReader.SerialNumber,
                            ReaderID = Globals.SelectedReader.ReaderID,
                            ConfigName = configName,
                            ConfigDescription = Globals.SelectedReader.ConfigDescription,
                            CommunicationMode = Globals.SelectedReader.CommunicationMode
                        };
                        ReaderConfigNameDescriptions.Add(readerConfigNameDescription1);

                    }
                }

                {
                    try
                    {
                        if (ReaderConfigNameDescriptions != null && ReaderConfigNameDescriptions.Any())
                        {
                            // The whole list is serialized from the start of the opened stream
                            // each time, not just the changed entry.
                            formatter1.Serialize(fs, ReaderConfigNameDescriptions);
                        }
                        
                    }
                    catch (System.Runtime.Serialization.SerializationException)
                    {
                    }
                }
             
                


            }
            catch (Exception)
            {
            }
            finally
            {
                fs.Close();

            }

        }

        /// <summary>
        /// Follows the same steps as UpdateReaderConfigName, but sets ConfigDescription, and a new
        /// entry takes its name from the selected reader.
        /// </summary>
        private void UpdateReaderConfigDescription(string configDescription)
        {
            FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
            BinaryFormatter formatter1 = new BinaryFormatter();

            try
            {


                if (ReaderConfigNameDescriptions != null)
                {
                    var readerConfigNameDescription = ReaderConfigNameDescriptions.FirstOrDefault(x =>
                    (!String.IsNullOrEmpty(x.ReaderID) && x.ReaderID == Globals.SelectedReader.ReaderID || (x.SerialNumber.Length > 4 && x.SerialNumber.Trim() == Globals.SelectedReader.SerialNumber.Trim())) && x.CommunicationMode == Globals.SelectedReader.CommunicationMode);

                    if (readerConfigNameDescription != null)
                    {
                        // As with the name, a serial-number match adopts the reader's current
                        // ReaderID.
                        readerConfigNameDescription.ReaderID = Globals.SelectedReader.ReaderID;
                        readerConfigNameDescription.ConfigDescription = configDescription;
                        readerConfigNameDescription.CommunicationMode = Globals.SelectedReader.CommunicationMode;
                    }
                    else
                    {
                        ReaderConfigNameDescription readerConfigNameDescription1 = new ReaderConfigNameDescription()
                        {
                            SerialNumber = Globals.SelectedReader.SerialNumber,
                            ReaderID = Globals.SelectedReader.ReaderID,
                            ConfigName = Globals.SelectedReader.ConfigName,
                            CommunicationMode = Globals.SelectedReader.CommunicationMode,
                            ConfigDescription = configDescription
                        };
                        ReaderConfigNameDescriptions.Add(readerConfigNameDescription1);

                    }
                }

                {
                    try
                    {
                        if (ReaderConfigNameDescriptions != null && ReaderConfigNameDescriptions.Any())
                        {
                            // Runs only for a non-empty list, so an empty list never causes
                            // anything to be written to the file.
                            formatter1.Serialize(fs, ReaderConfigNameDescriptions);
                        }
                       
                    }
                    catch (System.Runtime.Serialization.SerializationException)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                fs.Close();

            }

        }
    }
}
