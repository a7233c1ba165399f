/*
 * Finds, validates, imports and unpacks scanner plug-ins stored on disk as folders three levels
 * below a plug-ins root. ImportPlugIn builds that layout from a zip whose file name holds all
 * three folder names. DiscoverPlugIns walks the layout back, accepting a leaf folder only when it
 * holds a .scndef named after the two lower folders that passes Validator.CheckValidity. Results
 * go into the static PluginFileList, which each discovery clears and refills. The other helpers
 * read a plug-in's XML, pick its firmware .dat file or cut a prefix from that file's name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using System.IO.Compression;
using System.Threading;
using RFIDReaderTool.ConfigSettings;
using RFIDReaderTool.ConfigSettings.NGValidator;

namespace RFIDReaderTool.ConfigSettings.Models
{
    public class PlugInFile
    {
        /// <summary>
        /// This class specifies a plugin file.
        /// </summary>
        /// 
        public bool HasPicture { get; set; }
        public int FileIndex { get; set; }
        public bool IsRFIDScanner { get; set; }

        public string AbsolutePath { get; set; } = "";
        public string PictureFile { get; set; } = "";
        public string Model { get; set; } = "";
        public string DetailModel { get; set; } = "";
        public string ModelDesc { get; set; } = "";
        public string FileName { get; set; } = "";
        public string FilePath { get; set; } = "";
        public string Mode { get; set; } = "";


        /// <summary>
        /// Shared by every caller: DiscoverPlugIns returns this same instance, so a later discovery
        /// clears a list that an earlier caller may still hold.
        /// </summary>
        public static List<PlugInFile> PluginFileList = new List<PlugInFile>();

        /// <summary>
        /// This method discovers plug-in files with the given model.
        /// Once found, it first checks for plug-in validity, and if valid,
        /// it populates list, PluginFileList.
        /// </summary>
        public static List<PlugInFile> DiscoverPlugIns(string pluginsFolderPath, string model)
        {
            // Counts only accepted entries, so each FileIndex is that entry's position in
            // PluginFileList.
            int index = 0;
            PluginFileList.Clear();   // Clear

            try
            {
                // Any exception, such as a missing root folder, ends the whole walk, and the catch
                // returns whatever was gathered so far.
                DirectoryInfo pluginDI = new DirectoryInfo(pluginsFolderPath);

                //Technology level
                foreach(DirectoryInfo di1 in pluginDI.GetDirectories())
                {
                    // The model filter below is a trimmed, case-insensitive substring test: the
                    // model argument must contain the top folder's name, so "x1-abc" selects
                    // folder X1, and a null or empty model selects every folder.
                    foreach(DirectoryInfo di2 in di1.GetDirectories())
                    {
                        // For a leaf folder X1\X1-AB-CD\3, Model is "X1", DetailModel is
                        // "X1-AB-CD-3" and ModelDesc is "AB" (first dash at 2, last at 5, so
                        // Substring(3, 2)); the definition file must then be X1-AB-CD-3.scndef.
                        foreach (DirectoryInfo di3 in di2.GetDirectories())
                        {
                            // The ModelDesc Substring needs at least two '-' characters in di2's
                            // name; with fewer, as ImportPlugIn makes, the whole name is used.
                            PlugInFile newPlugInFile = new PlugInFile()
                            {
                                Model = di1.Name,
                                FilePath = di1.Name + "\\" + di2.Name + "\\" + di3.Name,
                                DetailModel = di2.Name + "-" + di3.Name,
                                ModelDesc = (di2.Name.IndexOf('-') == di2.Name.LastIndexOf('-')) ? di2.Name : di2.Name.Substring(
                                    di2.Name.IndexOf('-')+1, 
                                    di2.Name.LastIndexOf('-') - 1 - di2.Name.IndexOf('-')
                                )
                            };


                            //Root model or no model specified OR matching
                            if (String.IsNullOrEmpty(model) || 
                                (model.Trim().ToUpper().IndexOf(newPlugInFile.Model.Trim().ToUpper()) >= 0) )
                            {
                                bool hasMatchingScnDefFile = false;

                                //Checking <model>.SCNDEF & <model>.dat 
                                string fileAbsPath = "";
                                string picAbsPath = "";

                                // Only files directly in the leaf folder are tried, and each goes
                                // through Validator.CheckValidity first, so a file that fails that
                                // check is skipped before the name test.
                                foreach (string fileName in Directory.GetFiles(pluginsFolderPath + @"\" + newPlugInFile.FilePath))
                                {
                                    //Check SCNDEF Matching
                                    if (Validator.CheckValidity(fileName))
                                    {
                                        FileInfo fileInfo = new FileInfo(fileName);

                                        // The name must match exactly, lowercase extension
                                        // included; the first match wins and ends the scan.
                                        if (fileInfo.Exists && (fileInfo.Extension == ".scndef")
                                            && (fileInfo.Name == (newPlugInFile.DetailModel + ".scndef")))
                                        {
                                            //Is Plug-In
                                            newPlugInFile.IsRFIDScanner = IsRfidPlugIn(fileInfo.FullName);

                                            hasMatchingScnDefFile = true;
                                            fileAbsPath = fileName;
                                            // The picture is looked for beside the definition and
                                            // is named after the top folder, e.g. X1.png.
                                            picAbsPath = pluginsFolderPath + @"\" + newPlugInFile.FilePath + @"\" + newPlugInFile.Model + ".png";
                                            break;
                                        }
                                    }
                                }

                                //Found matching SCNDEF
                                if (hasMatchingScnDefFile)
                                {
                                    //PlugIn File
                                    newPlugInFile.AbsolutePath = fileAbsPath;

                                    //Picture File
                                    if (File.Exists(picAbsPath))
                                    {
                                        newPlugInFile.HasPicture = true;
                                        newPlugInFile.PictureFile = picAbsPath;
                                    }
                                    else
                                    {
                                        newPlugInFile.HasPicture = false;
                                    }

                                    //Index
                                    newPlugInFile.FileIndex = index;
                                    // RFD90 plug-ins get this fixed ModelDesc instead of the one
                                    // cut from the folder name.
                                    if (newPlugInFile.Model == "RFD90")
                                    {
                                        newPlugInFile.ModelDesc = "RFD90";
                                    }

                                    //Add
                                    PluginFileList.Add(newPlugInFile);

                                    index++;
                                }
                            }
                        }
                    }
                }

                return PluginFileList;
            }
            catch(Exception)
            {
                return PluginFileList;
            }
        }


        /// <summary>
        /// This method loads and checks the XML contains RFID group.
        /// </summary>
        public static bool IsRfidPlugIn(string pluginFile)
        {
            // Returns true only when scanner-def/parameter-categories has a direct group child
            // whose name attribute is RFID; an unreadable file or a missing element or attribute
            // throws inside the try and yields false.
            try
            {
                XDocument xmlDoc = new XDocument();
                xmlDoc = XDocument.Load(pluginFile);

                XElement groupsElement = xmlDoc
                                        .Element("scanner-def")
                                        .Element("parameter-categories");


                foreach (XElement group in groupsElement.Elements("group"))
                {
                    if (group.Attribute("name").Value == "RFID")
                    {
                        return true;
                    }
                }

                return false;
            }
            catch(Exception)
            {
                return false;
            }
        }



        /// <summary>
        /// This method extracts a plugin file to designated plugin directory.
        /// </summary>
        public static bool ExtractPlugInFile(string plugInFileName, string plugInDir)
        {
            try
            {
                // An existing target folder is deleted with all its contents first, because
                // ExtractToDirectory will not overwrite existing files.
                if(Directory.Exists(plugInDir))
                {
                    Directory.Delete(plugInDir, true);
                    // The pauses hold the calling thread about four seconds in all when the folder
                    // existed, and one second otherwise.
                    Thread.Sleep(3000);
                }
                ZipFile.ExtractToDirectory(plugInFileName, plugInDir);
                Thread.Sleep(1000);
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including one partway through extraction, is only written to the
                // console and reported as false.
                Console.WriteLine(ex);
                return false;
            }
        }

        /// <summary>
        /// This method retrieves firmware version file in given plugin directory.
        /// </summary>
        public static bool GetPlugInFirmwareFile(string plugInDir, out string firmwareFile)
        {
            firmwareFile = "";
            try
            {
                // Only the top level of plugInDir is searched, case-insensitively for .dat; when
                // several files match, the first one in the order GetFiles returns is chosen.
                foreach(string fileName in Directory.GetFiles(plugInDir))
                {
                    if(Path.GetExtension(fileName).ToUpper() == ".DAT")
                    {
                        firmwareFile = fileName;
                        return true;
                    }
                }
                return false;
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex);
                return false;
            }
        }


        /// <summary>
        /// Installs a plug-in zip under PlugIns in the current directory, laid out the way
        /// DiscoverPlugIns expects. For X1-AB-CD-3.zip the model is X1, the part before the last
        /// dash is X1-AB-CD and the number after it is 3, so the files go to PlugIns\X1\X1-AB-CD\3.
        /// Any rejection or exception returns false with a message in statusMsg.
        /// </summary>
        public static bool ImportPlugIn(string pluginFile, out string statusMsg)
        {
            statusMsg = "";
            try
            {
                string pluginFileName = Path.GetFileNameWithoutExtension(pluginFile);

                // A name without any dash gives Substring a length of -1, which throws; the catch
                // turns that into the exception message.
                string pluginModel = pluginFileName.Substring(0, pluginFileName.IndexOf("-")).Trim().ToUpper();
                string pluginName = pluginFileName.Substring(pluginFileName.LastIndexOf("-") + 1);
                string pluginRev = pluginFileName.Substring(0, pluginFileName.LastIndexOf("-"));


                if (String.IsNullOrEmpty(pluginModel))
                {
                    statusMsg = " Invalid model.";
                    return false;
                }

                if (String.IsNullOrEmpty(pluginRev))
                {
                    statusMsg = " Invalid plug-in name.";
                    return false;
                }

                if (String.IsNullOrEmpty(pluginName))
                {
                    statusMsg = " Invalid revision.";
                    return false;
                }
                int resultRevNumber = -1;
                // The part after the last dash must parse as an int: "3" passes, while "3a" is
                // rejected.
                if (!int.TryParse(pluginName, out resultRevNumber))
                {
                    statusMsg = " Invalid revision.";
                    return false;
                }

                // Resolved against the process's current directory at call time.
                string outputModelDir = Directory.GetCurrentDirectory() + "\\PlugIns";

                // Base plugin directory check & create if not exist
                if (!Directory.Exists(outputModelDir + "\\" + pluginModel))
                {
                    // The model and middle folders are created on demand and remain even if the
                    // import fails later.
                    Directory.CreateDirectory(outputModelDir + "\\" + pluginModel);
                }
                // Plugin model directory check & create if not exist
                if (!Directory.Exists(outputModelDir + "\\" + pluginModel + "\\" + pluginRev))
                {
                    Directory.CreateDirectory(outputModelDir + "\\" + pluginModel + "\\" + pluginRev);
                }

                // Check exist model directory with plugin name 
                if (Directory.Exists(outputModelDir + "\\" + pluginModel + "\\" + pluginRev + "\\" + pluginName))
                {
                    // An existing leaf folder stops the import, so a re-import never overwrites
                    // files.
                    statusMsg = " Plug-in already exists.";
                    return false;
                }
                else
                {
                    Directory.CreateDirectory(outputModelDir + "\\" + pluginModel + "\\" + pluginRev + "\\" + pluginName);
                }

                //Output dir
                string pluginParameterDir = outputModelDir + "\\" + pluginModel + "\\" + pluginRev + "\\" + pluginName;

                //Check output file directory exist
                if (!Directory.Exists(pluginParameterDir))
                {
                    statusMsg = " Failed importing plug-in to output folder.";
                    return false;
                }

                //Copy plugin zip file to target directory
                File.Copy(pluginFile, pluginParameterDir + "\\" + Path.GetFileName(pluginFile));
                // Extraction throws if an entry would overwrite an existing file, such as one with
                // the same name as the zip just copied in; the catch reports it.
                ZipFile.ExtractToDirectory(pluginFile, pluginParameterDir);

                //Find output scndef file
                string[] scandFiles = Directory.GetFiles(pluginParameterDir, "*.scndef");
                // Only the top level is searched; without a .scndef there the import fails, but
                // the extracted files stay.
                if (scandFiles.Length == 0)
                {
                    statusMsg = " Failed extracting to output folder.";
                    return false;
                }
                else
                {
                    // The first .scndef found is renamed so that each %20 in its name becomes a
                    // space.
                    string toMoveFileName = Path.GetFileName(scandFiles[0]).Replace("%20", " ");
                    File.Move(scandFiles[0], pluginParameterDir + "\\" + toMoveFileName);
                }

                return true;
            }
            catch (Exception ex)
            {
                statusMsg = " Plug-in import exception : " + ex.Message;
                Console.WriteLine(ex);
                return false;
            }
        }



        /// <summary>
        /// This method retrieves firmware TLRN.
        /// </summary>
        public static bool GetFirmwareTLRN(string firmwareFile, out string TLRN)
        {
            TLRN = "";
            try
            {
                // Keeps the first 16 characters of the file name without its extension; a shorter
                // name throws, leaving TLRN empty and returning false.
                TLRN = Path.GetFileNameWithoutExtension(firmwareFile).Substring(0, 16);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return false;
            }
        }

        /// <summary>
        /// This method opens specified plug-in file, and retrieves all model description.
        /// </summary>
        public static List<string> GetModels(string fileOpenPath)
        {
            // Collects the text of every model element at any depth, in document order; load
            // errors are not caught here and reach the caller.
            List<string> modelList = new List<string>();
            XDocument xmlDoc = new XDocument();
            xmlDoc = XDocument.Load(fileOpenPath);

            //Descendants
            IEnumerable<XElement> models = xmlDoc.Descendants("model");

            foreach (XElement elem in models)
            {
                modelList.Add(elem.Value);
            }

            return modelList;
        }
    }
}
