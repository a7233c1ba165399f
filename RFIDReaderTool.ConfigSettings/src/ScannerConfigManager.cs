/*
 * Converts a scanner's in-memory parameters to and from an XML config format, renders HTML
 * parameter and barcode reports from them, and turns a saved config into a combined DAT file.
 * InitConfigParams and the save methods copy four attribute-ID lists into shared static fields.
 * SaveConfig, SaveConfigParamList and GetParamXML consult those fields to decide which IDs are
 * skipped, held back as extended attributes or dropped as exceptions. LoadConfig and
 * LoadConfigParamList push changed values back into the plug-in catalog. GenerateFCDat saves a
 * temporary config, which GenerateFCDATFromConfigFile reads back to build and combine the DAT,
 * reporting failures as numeric codes.
 */
using RFIDReaderTool.ConfigSettings.Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;

namespace RFIDReaderTool.ConfigSettings
{
    /// <summary>
    /// All members are static. The attribute-ID lists and the link-profile flag at the end of the
    /// class are shared by every call, so SaveConfig, SaveConfigParamList, GetParamXML and
    /// GenerateBarcodeReport each act on whatever list the most recent assignment left in those
    /// fields.
    /// </summary>
    public class ScannerConfigManager
    {
        #region config and report file constants
        private const bool GENERATE_CONFIG_ONLY_FC_DAT = false;
        private const bool GENERATE_RFD40_FC_DAT_FILES_ONLY = true;

        public const string ConfigFilesSubFolder = "ConfigFiles";
        public const string FCDatFilesOutputSubFolder = "DatFiles";
        /// <summary>
        /// The report methods append this name to the system temp path when the configured report
        /// folder is empty or missing. The image and template subfolder names below are created
        /// inside each timestamped report folder.
        /// </summary>
        private const string OutputReportsSubFolder = "OutputReports";
        private const string ReportTemplatesFolder = "ReportTemplate";
        private const string ImagesSubFolder = "Images";
        private const string BarcodeImagesSubFolder = "BarcodeImages";
        private const string ReportTemplate = "configFormat.xsl";
        private const string ParameterReportFileName = "ParamterReport.html";
        private const string BarcodeReportFileName = "BarcodeReport.html";

        //Max files needed when generating Super Combined DAT files
        private const int MAX_TEMP_DAT_COMPONENT_FILES = 10;

        //Super combined DAT files are named with a "G" in front for identification easeness
        private const string SUPER_COMBINED_FC_DAT_PRFIX = "G";
        #endregion

        //generates intial config parameters with their default values
        public static bool InitConfigParams(ref ScannerParams scnParams)
        {
            // The settings come from the executable's own configuration file. Every key read below
            // must exist, because a missing key makes the .Value access throw; the catch then
            // returns false and keeps any fields already assigned.
            try
            {
                //Get the utility config file
                System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                // These four values are fixed here and are never read from the configuration file.
                scnParams.Version = "1.0";
                scnParams.AppVersion = "5.3.7.0";
                scnParams.RsmAttributeBatchSize = "5";
                scnParams.EnableSDFFormatting = false;

                // Split(',') does not trim, so a setting of "10, 20" yields " 20", which never
                // equals an AttribID.ToString() value in the later Contains checks. An empty
                // setting yields one empty entry.
                scnParams.ExceptionList = config.AppSettings.Settings["ExceptionList"].Value.Split(',').ToList();
                scnParams.RsmAttribIncludesList = config.AppSettings.Settings["RsmAttribIncludesList"].Value.Split(',').ToList();
                scnParams.ExtendedAttribList = config.AppSettings.Settings["ExtendedAttribList"].Value.Split(',').ToList();
                scnParams.RsmSkipAttribsList = config.AppSettings.Settings["RsmSkipAttribsList"].Value.Split(',').ToList();

                // DefaultSynapseBuffer is what SaveConfig and SaveConfigParamList write for
                // attribute 135 when the encoded buffer counts as empty.
                scnParams.DefaultSynapseBuffer = config.AppSettings.Settings["DefaultSynapseBuffer"].Value;
                scnParams.DefaultADFBuffer = config.AppSettings.Settings["DefaultADFBuffer"].Value;

                //Report settings
                scnParams.OutputReportFolder = config.AppSettings.Settings["OutputReportFolder"].Value;
                // Parsing is strict: bool.Parse accepts only "true" or "false" in any letter case,
                // and int.Parse accepts only integer text. Either failure makes the whole call
                // return false.
                scnParams.OnlyChangedParams = bool.Parse(config.AppSettings.Settings["ReportOnlyChangedParams"].Value);
                scnParams.IncludeBarcodeReportCaptions = bool.Parse(config.AppSettings.Settings["IncludeBarcodeReportCaptions"].Value);
                scnParams.StartsWithSetDefaults = bool.Parse(config.AppSettings.Settings["ParamBarcodeReportStartsWithSetDefaults"].Value);
                scnParams.FirstBarcodeEnableReading = bool.Parse(config.AppSettings.Settings["ParamBarcodeReportFirstBarcodeEnableReading"].Value);
                scnParams.LastBarcodeDisableReading = bool.Parse(config.AppSettings.Settings["ParamBarcodeReportLastBarcodeDisableReading"].Value);
                scnParams.DataMatrixScaleFactor = int.Parse(config.AppSettings.Settings["ParamBarcodeReportDataMatrixScaleFactor"].Value);
                scnParams.BorderSize = int.Parse(config.AppSettings.Settings["ParamBarcodeReportBarcodeBorderSize"].Value);

                //config options
                scnParams.ConfigOptionsDictionary = GlobalEnums.DefaultConfigOptionsDictionary;
                // Publishes the default cable buffer to the parser's static setting. It then
                // points the shared static lists at the same list objects that scnParams holds, so
                // GetParamXML can classify IDs before any save has run.
                SynapseDataParser.DefaultCableSettingsBuffer = scnParams.DefaultSynapseBuffer;
                extAtriibList = scnParams.ExtendedAttribList;
                exceptionAttribs = scnParams.ExceptionList;
                includeAttribs = scnParams.RsmAttribIncludesList;
                skipAttribs = scnParams.RsmSkipAttribsList;
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return false;
            }
        }

        //saves the given configuration to the XML file
        public static bool SaveConfig(string filePath, ref Models.Scanner scannerObj, ScannerParams scnParams)
        {
            // Reassigning the shared lists first makes this save follow scnParams, not whatever an
            // earlier call left behind, such as the widened exception copy from
            // GenerateBarcodeReport.
            try
            {
                //get rsm attributes list
                extAtriibList = scnParams.ExtendedAttribList;
                exceptionAttribs = scnParams.ExceptionList;
                includeAttribs = scnParams.RsmAttribIncludesList;
                skipAttribs = scnParams.RsmSkipAttribsList;

                // The whole tree is built in memory first: a scannerconfig root with version
                // attributes, a metadata block, then attrib_list. The file is not touched until
                // the tree is complete.
                XmlDocument doc = new XmlDocument();

                XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", null, null);
                doc.AppendChild(xmldecl);

                XmlElement scannerElement = doc.CreateElement("scannerconfig");

                XmlAttribute versionAttribute = doc.CreateAttribute("version");
                versionAttribute.InnerText = scnParams.Version;
                scannerElement.Attributes.Append(versionAttribute);

                XmlAttribute appVersionAttribute = doc.CreateAttribute("app-version");
                appVersionAttribute.InnerText = scnParams.AppVersion;
                scannerElement.Attributes.Append(appVersionAttribute);

                doc.AppendChild(scannerElement);

                XmlElement metadataElement = doc.CreateElement("metadata");
                scannerElement.AppendChild(metadataElement);

                XmlElement pluginElement = doc.CreateElement("plug-in");
                // The plug-in name is stored as element text and the build as a "build" attribute;
                // GetPlugInName reads both back from this element.
                pluginElement.InnerText = scannerObj.PlugIn.PlugInName;

                XmlAttribute buildAttribute = doc.CreateAttribute("build");
                buildAttribute.InnerText = scannerObj.PlugIn.Build;
                pluginElement.Attributes.Append(buildAttribute);

                XmlElement modelsElement = doc.CreateElement("models");
                foreach (string model in scannerObj.PlugIn.Models)
                {
                    XmlElement modelElement = doc.CreateElement("model");
                    // A plug-in model that contains the first literal is replaced by the selected
                    // reader's own model name when that name, upper-cased, contains the second
                    // literal. The saved file then lists the reader's exact model, which
                    // ValidateReaderConfigFileModel can match directly.
                    if (model.Contains("RFD4031-G1") && Common.Globals.SelectedReader != null && Common.Globals.SelectedReader.modelName.ToUpper().Contains("RFD90"))
                    {
                        modelElement.InnerText = Common.Globals.SelectedReader.modelName;
                    }
                    else
                    {
                        modelElement.InnerText = model;
                    }
                    modelsElement.AppendChild(modelElement);
                }

                XmlElement firmwareElement = doc.CreateElement("firmware");
                firmwareElement.InnerText = scannerObj.PlugIn.CombinedFirmwareName;

                // LoadConfig reads config-name, config-version and config-notes back into
                // ConfigName, ConfigFileVersion and Notes. A file without any of these elements
                // fails to load.
                XmlElement configNameElement = doc.CreateElement("config-name");
                configNameElement.InnerText = scannerObj.ConfigName;

                //Config file version tag
                XmlElement configVersionElement = doc.CreateElement("config-version");
                configVersionElement.InnerText = scannerObj.ConfigFileVersion;

                XmlElement configNotesElement = doc.CreateElement("config-notes");
                configNotesElement.InnerText = scannerObj.Notes;

                XmlElement rsmAttribBatchSizeElement = doc.CreateElement("rsm-attribute-batch-size");
                rsmAttribBatchSizeElement.InnerText = scnParams.RsmAttributeBatchSize;

                XmlElement pluginIdentifierELement = doc.CreateElement("plugin-identifier");
                // The plugin-identifier element holds the same literal text in every saved file,
                // whatever the scanner object contains.
                pluginIdentifierELement.InnerText = "CONNECTION-MODE";


                // The comma-joined exception list is appended only after config-options further
                // down, so it ends up as the last child of metadata.
                XmlElement exceptionListElement = doc.CreateElement("rsm-attribute-exception-list");
                exceptionListElement.InnerText = string.Join(",", scnParams.ExceptionList);

                // Sets the order of the metadata children; config-options and the exception list
                // follow at the end.
                metadataElement.AppendChild(pluginElement);
                metadataElement.AppendChild(modelsElement);
                metadataElement.AppendChild(firmwareElement);
                metadataElement.AppendChild(configNameElement);
                metadataElement.AppendChild(configVersionElement);
                metadataElement.AppendChild(configNotesElement);
                metadataElement.AppendChild(rsmAttribBatchSizeElement);
                metadataElement.AppendChild(pluginIdentifierELement);

                XmlElement configOptionsElement = doc.CreateElement("config-options");
                // Each config option becomes a parameter element, in dictionary enumeration order.
                // Its id attribute is the dictionary key and its text is the value's ToString().
                foreach (var item in scnParams.ConfigOptionsDictionary)
                {
                    XmlElement configOptionElement = doc.CreateElement("parameter");
                    XmlAttribute idAttribute = doc.CreateAttribute("id");

                    configOptionElement.InnerText = item.Value.ToString();
                    idAttribute.Value = item.Key;
                    configOptionElement.Attributes.Append(idAttribute);


                    configOptionsElement.AppendChild(configOptionElement);
                }

                metadataElement.AppendChild(configOptionsElement);
                metadataElement.AppendChild(exceptionListElement);
                //By default created this extended attrib list section ...
                //However, it is only added to the final config XML file, if there are attribs for it
                XmlElement extListAttribsElement = doc.CreateElement("extended_attrib_list");
                // A single parser instance is created here and used only when the loop reaches
                // attribute 135.
                SynapseDataParser synapseDataParser = new SynapseDataParser();

                XmlElement attribListelement = doc.CreateElement("attrib_list");
                // plugInId is the config name. Inside the loop it overwrites attribute 616's
                // AttribValue; after the loop it is compared with that parameter's original
                // default to decide whether a 616 entry is appended.
                string plugInId = scannerObj.ConfigName;
                string tempPlugInDefaultStr = "";

                // Each parameter takes exactly one branch, in this order. 616 is captured and
                // never written in the loop; skip-list IDs are dropped; extended-list IDs go to
                // the side element; IDs on the exception list but not the include list are
                // dropped; the rest go into attrib_list. Because the extended test comes first, an
                // ID on both the extended and exception lists is still saved.
                foreach (var paramItem in scannerObj.PlugIn.ParamCat.GetParameters())
                {
                    XmlElement attribElement = doc.CreateElement("attribute");

                    XmlElement idElement = doc.CreateElement("id");
                    XmlElement dataTypeElement = doc.CreateElement("datatype");
                    XmlElement valueElement = doc.CreateElement("value");

                    // The default is recorded before AttribValue is overwritten with the config
                    // name, so the check after the loop compares against the catalog default
                    // rather than the new name.
                    if (paramItem.AttribID == 616)
                    {
                        tempPlugInDefaultStr = paramItem.DefaultAttribValue;
                        paramItem.AttribValue = plugInId;
                    }
                    else if (!skipAttribs.Contains(paramItem.AttribID.ToString()))
                    {
                        if (extAtriibList.Contains(paramItem.AttribID.ToString()))
                        {
                            #region serialize extended attribute parameter into its own special section 
                            XmlElement extAttribElement = doc.CreateElement("attribute");
                            XmlElement extIdElement = doc.CreateElement("id");
                            XmlElement extDataTypeElement = doc.CreateElement("datatype");
                            XmlElement extValueElement = doc.CreateElement("value");
                            extIdElement.InnerText = paramItem.AttribID.ToString();
                            extDataTypeElement.InnerText = paramItem.AttribValueType.ToString(); //ENUM; 
                            string paramValue = "";
                            string paramValueDesc = "";
                            // GetParamValue gives the same text as the main branch below, for
                            // example True/False or 1/0 for flags. The description it also returns
                            // is not used here.
                            GetParamValue(paramItem, out paramValue, out paramValueDesc);
                            extValueElement.InnerText = paramValue;

                            extAttribElement.AppendChild(extIdElement);
                            extAttribElement.AppendChild(extDataTypeElement);
                            extAttribElement.AppendChild(extValueElement);
                            //only add attrib if not explicit default value in RFID desktop
                            if (paramItem.AttribValue != paramItem.DefaultAttribValue)
                            {
                                // An extended attribute is kept only when its AttribValue string
                                // differs from DefaultAttribValue. paramValue, which is derived
                                // from the current item, range value or checkbox, plays no part in
                                // this test.
                                extListAttribsElement.AppendChild(extAttribElement);
                            }
                            #endregion
                        }
                        else if (!includeAttribs.Contains(paramItem.AttribID.ToString()) && exceptionAttribs.Contains(paramItem.AttribID.ToString()))
                        {
                            continue;
                        }
                        else
                        {
                            idElement.InnerText = paramItem.AttribID.ToString();
                            dataTypeElement.InnerText = paramItem.AttribValueType.ToString();

                            // Attribute 135 takes its value from the parser's encoding of the
                            // whole scanner object. When EmptyBuffer treats that encoding as
                            // blank, for example "0x00 0x00", the configured default buffer is
                            // written instead.
                            if (paramItem.AttribID == 135)
                            {
                                valueElement.InnerText = synapseDataParser.EncodeSynapseBuffer(scannerObj);
                                if (EmptyBuffer(valueElement.InnerText))
                                {
                                    valueElement.InnerText = scnParams.DefaultSynapseBuffer;
                                }
                            }
                            else
                            {
                                //get parameter value (based on whether its ENUM, RANGE or FLAG)
                                if (paramItem.AttribDataType == "ENUM")
                                {
                                    // The written text depends on both the data type and the value
                                    // type. With value type F, ENUM and RANGE write "True" when
                                    // the id or number equals 1 and "False" otherwise, and FLAG
                                    // writes the bool as True/False. Other value types write the
                                    // id, the number, or 1/0. Example: a type-F RANGE with
                                    // RangeCurrentValue 2 writes "False".
                                    if (paramItem.AttribValueType == "F")
                                    {
                                        // The current option's Id must be integer text here;
                                        // anything else makes int.Parse throw, and the whole save
                                        // returns false.
                                        valueElement.InnerText = (int.Parse(paramItem.CurrentItem.Id) == 1).ToString();
                                    }
                                    else
                                    {
                                        valueElement.InnerText = paramItem.CurrentItem.Id;
                                    }
                                }
                                else if (paramItem.AttribDataType == "RANGE")
                                {
                                    if (paramItem.AttribValueType == "F")
                                    {
                                        valueElement.InnerText = (paramItem.RangeCurrentValue == 1).ToString();
                                    }
                                    else
                                    {
                                        valueElement.InnerText = paramItem.RangeCurrentValue.ToString();
                                    }
                                }
                                else if (paramItem.AttribDataType == "FLAG")
                                {
                                    if (paramItem.AttribValueType == "F")
                                    {
                                        valueElement.InnerText = paramItem.CheckBoxValue.ToString();
                                    }
                                    else
                                    {
                                        valueElement.InnerText = (paramItem.CheckBoxValue ? 1 : 0).ToString();
                                    }
                                }
                                else
                                {
                                    valueElement.InnerText = paramItem.AttribValue;
                                }

                                // For 1509 the value is replaced by the number embedded in the
                                // option description: the text from index 4 up to the first colon,
                                // trimmed. Example: "Mode 7: x" gives Substring(4, 2) = " 7", so
                                // "7". Any failure, such as a description without a colon, is
                                // logged and leaves the value computed above.
                                if (paramItem.AttribID == 1509)
                                {
                                    try
                                    {
                                        // When the flag is set, the options are re-keyed once by
                                        // that extracted number and each option's Id is set to it.
                                        // The flag is then cleared, so later saves reuse the
                                        // re-keyed list. A repeated number makes Add throw before
                                        // the flag is cleared.
                                        if (isSaveConfigFromConnectedReader)
                                        {
                                            Dictionary<string, Models.ParamOption> linkProfileParamOptions = new Dictionary<string, Models.ParamOption>();
                                            foreach (var item in paramItem.AttribValuesList)
                                            {
                                                string key = item.Value.Description.Substring(4, item.Value.Description.IndexOf(':') - 4).Trim();
                                                item.Value.Id = key;
                                                linkProfileParamOptions.Add(key, item.Value);
                                            }
                                            paramItem.AttribValuesList = linkProfileParamOptions;
                                            isSaveConfigFromConnectedReader = false;
                                        }
                                        // AttribValue must be a key of the current, possibly
                                        // re-keyed, option list; a missing key throws and is only
                                        // logged.
                                        var linkProfileValue = paramItem.AttribValuesList[paramItem.AttribValue.ToString()];
                                        valueElement.InnerText = linkProfileValue.Description.Substring(4, linkProfileValue.Description.IndexOf(':') - 4).Trim();
                                    }
                                    catch (Exception)
                                    {
                                        Common.Globals.Log("Unable to map plugin Link Profile to LP range (0-35 modes)");
                                    }
                                }
                            }

                            //special parameters are only added when their value differs from the default
                            if (paramItem.AttribID.ToString() == "99" || 
                                paramItem.AttribID.ToString() == "105" || 
                                paramItem.AttribID.ToString() == "98" || 
                                paramItem.AttribID.ToString() == "104" ||
                                paramItem.AttribID.ToString() == "100" || 
                                paramItem.AttribID.ToString() == "106")
                            {
                                // Both sides are trimmed and upper-cased before comparing, so a
                                // value that differs from its default only in letter case or
                                // surrounding spaces is left out. The continue keeps these six IDs
                                // away from the general rule below.
                                if (paramItem.AttribValue.ToUpper().Trim() != paramItem.DefaultAttribValue.ToUpper().Trim())
                                {
                                    //add "clean attrib" according to the parameter datatype
                                    attribElement.AppendChild(idElement);
                                    attribElement.AppendChild(dataTypeElement);
                                    attribElement.AppendChild(valueElement);
                                    attribListelement.AppendChild(attribElement);
                                }
                                continue;
                            }

                            // The synapse buffer is always written, with the value worked out
                            // above (the default buffer in place of an empty one).
                            if (paramItem.AttribID == 135)
                            {
                                attribElement.AppendChild(idElement);
                                attribElement.AppendChild(dataTypeElement);
                                attribElement.AppendChild(valueElement);
                                attribListelement.AppendChild(attribElement);
                            }
                            else if(paramItem.AttribValue != paramItem.DefaultAttribValue)
                            {
                                //add "clean attrib" according to the parameter datatype
                                attribElement.AppendChild(idElement);
                                // Reached only when AttribValue and DefaultAttribValue differ
                                // under exact, case-sensitive comparison, unlike the six IDs
                                // handled above.
                                attribElement.AppendChild(dataTypeElement);
                                attribElement.AppendChild(valueElement);
                                attribListelement.AppendChild(attribElement);
                            }
                        }
                    }
                }

                // AppendChild moves the node out of the extended list, so the first one left is
                // moved until the list is empty.
                while (extListAttribsElement.GetElementsByTagName("attribute").Count > 0)
                {
                    // Extended attributes therefore land after every regular attribute, in the
                    // order they were collected.
                    attribListelement.AppendChild(extListAttribsElement.GetElementsByTagName("attribute")[0]);
                }

                // attrib_list is attached to the root here. The 616 entry appended afterwards
                // still reaches the file, because it goes into this same node.
                scannerElement.AppendChild(attribListelement);

                // A 616 entry is added only when the config name differs from the parameter's
                // default. The name is padded on the right with spaces to at least 16 characters
                // and is never cut; for example, "Dock" gets 12 trailing spaces.
                if (plugInId != tempPlugInDefaultStr)
                {
                    // 616 is the special parameter ID for the plug-in identifier
                    XmlElement attribElement = doc.CreateElement("attribute");

                    XmlElement idElement = doc.CreateElement("id");
                    XmlElement dataTypeElement = doc.CreateElement("datatype");
                    XmlElement valueElement = doc.CreateElement("value");

                    idElement.InnerText = "616";
                    dataTypeElement.InnerText = "S";
                    valueElement.InnerText = plugInId.PadRight(16, ' ');

                    attribElement.AppendChild(idElement);
                    attribElement.AppendChild(dataTypeElement);
                    attribElement.AppendChild(valueElement);
                    attribListelement.AppendChild(attribElement);
                }

                //save config file
                try
                {
                    // Any existing file is deleted first, then the document is written as indented
                    // UTF-8.
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }

                    var xmlWriterSettings = new XmlWriterSettings
                    {
                        Encoding = Encoding.UTF8,
                        Indent = true
                    };


                    XmlWriter writer = XmlWriter.Create(filePath, xmlWriterSettings);
                    doc.Save(writer);
                    writer.Flush();
                    writer.Close();
                    writer = null;
                }
                catch (Exception ex)
                {
                    return false;
                }

                // The written file is then passed to AddSelfHash. A false result makes the save
                // report failure even though the file is already on disk.
                if (!NGValidator.Validator.AddSelfHash(filePath))
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }

        }



        /// <summary>
        /// Builds a report XML document, lets ParamSummaryGen add the header and parameter content,
        /// then transforms it with ConfigFormat.xsl into an HTML file in a new timestamped folder.
        /// Any exception returns false. outputReportFile is set as soon as its path is known, so it
        /// can be non-empty after a failure.
        /// </summary>
        public static bool GenerateParameterReport(ref Models.Scanner scannerObj, ScannerParams scnParams, out string outputReportFile)
        {
            outputReportFile = "";
            try
            {
                //get master param categories xml

                XmlDocument doc = new XmlDocument();

                XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", null, null);
                XmlProcessingInstruction pi = doc.CreateProcessingInstruction("xml-stylesheet", "type='text/xsl' href='ReportTemplate/configFormat.xsl'");
                doc.AppendChild(xmldecl);
                doc.AppendChild(pi);
                XmlElement reportElement = doc.CreateElement("scannerconfig");


                //Report header
                ParamSummaryGen.CreateReportHeader(ref doc, ref reportElement, scannerObj, scnParams);

                //Params Report content
                ParamSummaryGen.CreateParameterReportContent(ref doc, ref reportElement, scannerObj, scnParams);


                //Alter name to house in time stamped sub-folder
                bool IsOutputReportFolderValid = false;
                // When the configured folder is empty or missing, the temp-path fallback is stored
                // back into scnParams.OutputReportFolder and created if needed.
                if (Directory.Exists(scnParams.OutputReportFolder))
                {
                    IsOutputReportFolderValid = true;
                }
                else
                {
                    //Output report folder is not valid
                    IsOutputReportFolderValid = false;
                }

                if (string.IsNullOrEmpty(scnParams.OutputReportFolder) || !IsOutputReportFolderValid)
                {
                    scnParams.OutputReportFolder = Path.GetTempPath() + OutputReportsSubFolder;
                }
                if (!Directory.Exists(scnParams.OutputReportFolder))
                {
                    Directory.CreateDirectory(scnParams.OutputReportFolder);
                }

                // Each report gets its own folder named from local time to the millisecond, using
                // the pattern MM_dd_yyyy_hh_mm_ss_fff. hh is the 12-hour clock and there is no
                // AM/PM marker.
                DateTime dt = DateTime.Now;
                string baseOutputReportFolder = scnParams.OutputReportFolder + "\\ParameterReport_" + dt.ToString("MM_dd_yyyy_hh_mm_ss_fff");
                outputReportFile = baseOutputReportFolder + "\\" + ParameterReportFileName;

                //write html file

                if (File.Exists(outputReportFile))
                {
                    // Declining the prompt returns true with outputReportFile already set, even
                    // though no new report is written.
                    if (MessageBox.Show("Report file already exists, overwrite (Y/N)?", "123RFIDDesktop", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        File.Delete(outputReportFile);
                    }
                    else
                    {
                        return true;
                    }
                }

                // The Images and ReportTemplate subfolders must exist before the file copies below
                // write into them.
                if (!Directory.Exists(baseOutputReportFolder + "\\" + ImagesSubFolder))
                {
                    Directory.CreateDirectory(baseOutputReportFolder + "\\" + ImagesSubFolder);
                }

                if (!Directory.Exists(baseOutputReportFolder + "\\" + ReportTemplatesFolder))
                {
                    Directory.CreateDirectory(baseOutputReportFolder + "\\" + ReportTemplatesFolder);
                }

                //copy over logo image
                File.Copy(scannerObj.PlugIn.PictureFile, baseOutputReportFolder + "\\" + ImagesSubFolder + "\\model.png", true);
                // Copies overwrite existing files. A missing source, such as the plug-in picture
                // or the logo in the application folder, throws and the method returns false.
                File.Copy(Application.StartupPath + "\\ReportTemplate\\PrintLogo.png", baseOutputReportFolder + "\\ReportTemplate\\PrintLogo.png", true);
                File.Copy(Application.StartupPath + "\\ReportTemplate\\ConfigFormat.css", baseOutputReportFolder + "\\ReportTemplate\\ConfigFormat.css", true);

                //write the final HTML report
                string htmlOutput;
                // The stylesheet is read from the application folder, not from the copied
                // ReportTemplate folder. The transformed text replaces the report file in one
                // write.
                htmlOutput = ConvertXmlToHtml(doc.InnerXml, File.ReadAllText(System.Windows.Forms.Application.StartupPath + "\\ReportTemplate\\ConfigFormat.xsl"));
                File.WriteAllText(outputReportFile, htmlOutput); //write finalized html to outputFile and save
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Follows the same flow as GenerateParameterReport, with four differences. It adds a
        /// numbered barcode_list, writes one image per barcode into BarcodeImages, uses
        /// BarcodeFormat.xsl and .css, and includes the parameter captions only when
        /// IncludeBarcodeReportCaptions is set.
        /// </summary>
        public static bool GenerateBarcodeReport(ref Models.Scanner scannerObj, ScannerParams scnParams, out string outputReportFile)
        {
            // 5016 and 5018 are added to a copy of the shared exception list, so the report
            // excludes them but the list in the params, which later saves write, stays unchanged.
            exceptionAttribs = new List<string>(exceptionAttribs);
            if (!exceptionAttribs.Contains("5016"))
            {
                exceptionAttribs.Add("5016");
            }
            if (!exceptionAttribs.Contains("5018"))
            {
                exceptionAttribs.Add("5018");
            }
            outputReportFile = "";
            try
            {
                //get master param categories xml

                XmlDocument doc = new XmlDocument();

                XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", null, null);
                XmlProcessingInstruction pi = doc.CreateProcessingInstruction("xml-stylesheet", "type='text/xsl' href='ReportTemplate/configFormat.xsl'");
                doc.AppendChild(xmldecl);
                doc.AppendChild(pi);
                XmlElement reportElement = doc.CreateElement("scannerconfig");


                //Report header
                ParamSummaryGen.CreateReportHeader(ref doc, ref reportElement, scannerObj, scnParams);

                //Barcode details for barcode report page
                //==========================================================================
                //call the barcode generation comp with full list of rsmattribs for param..
                ParamBarcodeGen barcodeGen = new ParamBarcodeGen();

                List<BarcodeData> barcodeDataList = new List<BarcodeData>();
                // ParamBarcodeGen gets scnParams by ref and fills barcodeDataList. A false result
                // ends the report before any folder or file is created.
                if (!barcodeGen.CreateDataMatrixBarcodes(scannerObj, ref scnParams, out barcodeDataList))
                {
                    return false;
                }



                //create barcode images and deposit them in output report folder (subfolder barcode)
                //Generic param section
                XmlElement paramelement = doc.CreateElement("barcode_list");
                // Numbering starts at 1 and follows list order. The image loop further down resets
                // i to 1 and walks the same list, so entry n always refers to
                // BarcodeImages/Barcode_n.jpg.
                int i = 1;

                foreach (var item in barcodeDataList)
                {
                    //create barcode element
                    XmlElement paramBarcodeElement = doc.CreateElement("param_barcode_info");

                    //barcode_number
                    XmlElement paramBarcodeNumber = doc.CreateElement("barcode_number");
                    paramBarcodeNumber.InnerText = i.ToString();

                    //barcode_image
                    XmlElement paramBarcodeImage = doc.CreateElement("barcode_image");
                    paramBarcodeImage.InnerText = "BarcodeImages/Barcode_" + i + ".jpg";

                    paramBarcodeElement.AppendChild(paramBarcodeNumber);
                    paramBarcodeElement.AppendChild(paramBarcodeImage);


                    paramelement.AppendChild(paramBarcodeElement);
                    i++;
                }

                reportElement.AppendChild(paramelement);

                //summary saved to doc...
                //==========================================================================

                //Params Report content
                if (scnParams.IncludeBarcodeReportCaptions == true)
                {
                    // Captions are appended after barcode_list, so in the document they come after
                    // the barcode entries.
                    ParamSummaryGen.CreateParameterReportContent(ref doc, ref reportElement, scannerObj, scnParams);
                }


                //Alter name to house in time stamped sub-folder
                bool IsOutputReportFolderValid = false;
                // Same fallback as the parameter report: an empty or missing folder is replaced
                // with the temp-path folder, which is stored back into scnParams and created if
                // needed.
                if (Directory.Exists(scnParams.OutputReportFolder))
                {
                    IsOutputReportFolderValid = true;
                }
                else
                {
                    //Output report folder is not valid
                    IsOutputReportFolderValid = false;
                }

                if (string.IsNullOrEmpty(scnParams.OutputReportFolder) || !IsOutputReportFolderValid)
                {
                    scnParams.OutputReportFolder = Path.GetTempPath() + OutputReportsSubFolder;
                }
                if (!Directory.Exists(scnParams.OutputReportFolder))
                {
                    Directory.CreateDirectory(scnParams.OutputReportFolder);
                }

                DateTime dt = DateTime.Now;
                string baseOutputReportFolder = scnParams.OutputReportFolder + "\\BarcodeReport_" + dt.ToString("MM_dd_yyyy_hh_mm_ss_fff");
                outputReportFile = baseOutputReportFolder + "\\" + BarcodeReportFileName;

                //write html file

                if (File.Exists(outputReportFile))
                {
                    if (MessageBox.Show("Report file already exists, overwrite (Y/N)?", "123RFIDDesktop", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        File.Delete(outputReportFile);
                    }
                    else
                    {
                        return true;
                    }
                }

                if (!Directory.Exists(baseOutputReportFolder + "\\" + ImagesSubFolder))
                {
                    Directory.CreateDirectory(baseOutputReportFolder + "\\" + ImagesSubFolder);
                }

                if (!Directory.Exists(baseOutputReportFolder + "\\" + ReportTemplatesFolder))
                {
                    Directory.CreateDirectory(baseOutputReportFolder + "\\" + ReportTemplatesFolder);
                }


                // BarcodeImages must exist before the image loop below saves into it.
                if (!Directory.Exists(baseOutputReportFolder + "\\" + BarcodeImagesSubFolder))
                {
                    Directory.CreateDirectory(baseOutputReportFolder + "\\" + BarcodeImagesSubFolder);
                }

                //copy over logo image
                File.Copy(scannerObj.PlugIn.PictureFile, baseOutputReportFolder + "\\" + ImagesSubFolder + "\\model.png", true);
                File.Copy(Application.StartupPath + "\\ReportTemplate\\PrintLogo.png", baseOutputReportFolder + "\\ReportTemplate\\PrintLogo.png", true);
                File.Copy(Application.StartupPath + "\\ReportTemplate\\BarcodeFormat.css", baseOutputReportFolder + "\\ReportTemplate\\BarcodeFormat.css", true);


                // Each barcode bitmap is copied into a new Bitmap and saved as Barcode_n.jpg,
                // matching the relative path written into its barcode_image element.
                i = 1;
                foreach (var item in barcodeDataList)
                {
                    System.Drawing.Bitmap image1 = new System.Drawing.Bitmap(item.BarcodeBitmap);

                    image1.Save(baseOutputReportFolder + "\\BarcodeImages\\Barcode_" + i + ".jpg");
                    i++;
                }

                //write the final HTML report
                string htmlOutput;
                htmlOutput = ConvertXmlToHtml(doc.InnerXml, File.ReadAllText(System.Windows.Forms.Application.StartupPath + "\\ReportTemplate\\BarcodeFormat.xsl"));
                File.WriteAllText(outputReportFile, htmlOutput); //write finalized html to outputFile and save
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        //internal method to generate HTML from XML given an XSLT sheet
        private static string ConvertXmlToHtml(string inputXml, string xsltString)
        {
            // Compiles the stylesheet from its text on every call, then runs it over the input XML
            // with no arguments. Both inputs are read from strings, so no file paths are involved
            // in the transform itself.
            XslCompiledTransform transform = new XslCompiledTransform();
            using (XmlReader reader = XmlReader.Create(new StringReader(xsltString)))
            {
                transform.Load(reader);
            }
            StringWriter results = new StringWriter();
            using (XmlReader reader = XmlReader.Create(new StringReader(inputXml)))
            {
                transform.Transform(reader, null, results);
            }
            return results.ToString();
        }


        //return XML storage of parameter with ID, DataType and Value
        public static XmlElement GetParamXML(XmlDocument doc, Parameter paramItem, out bool extendedAttribute)
        {
            // Returns null for 616 and for skip-list IDs; in every other case it returns an
            // attribute element. That element has no children when the ID is an exception not on
            // the include list, or when it is 135 or 392. extendedAttribute is set for
            // extended-list IDs whether or not content is written.
            extendedAttribute = false;
            //Parameter Element start
            XmlElement attribElement = doc.CreateElement("attribute");

            XmlElement idElement = doc.CreateElement("id");
            XmlElement dataTypeElement = doc.CreateElement("datatype");
            XmlElement valueElement = doc.CreateElement("value");
            XmlElement nameElement = doc.CreateElement("name");
            XmlElement valueDescriptionElement = doc.CreateElement("value_desc");

            //Do not serialize 616 (Custom plug-in identifier) - work around for inconsistency NFRSUP-2598
            if (paramItem.AttribID == 616)
            {
                return null;
            }
            //Do not serialize skippable attributes (like model number 520)
            if (skipAttribs.Contains(paramItem.AttribID.ToString()))
            {
                return null;
            }
            if (extAtriibList.Contains(paramItem.AttribID.ToString()))
            {
                extendedAttribute = true;
            }

            // Membership in the extended or include list overrides the exception list, the same
            // rule SaveConfig applies.
            if (extAtriibList.Contains(paramItem.AttribID.ToString()) ||
                    includeAttribs.Contains(paramItem.AttribID.ToString()) ||
                    !exceptionAttribs.Contains(paramItem.AttribID.ToString()))
            {
                //write all param content
                idElement.InnerText = paramItem.AttribID.ToString();
                dataTypeElement.InnerText = paramItem.AttribValueType.ToString(); //ENUM
                // IDs 135 and 392 pass the filter but receive no children, so callers get an empty
                // attribute element for them.
                if (paramItem.AttribID != 135 && paramItem.AttribID != 392)
                {
                    string paramValue = "";
                    string paramValueDesc = "";

                    GetParamValue(paramItem, out paramValue, out paramValueDesc);

                    nameElement.InnerText = paramItem.AttribTitle;
                    valueElement.InnerText = paramValue;
                    valueDescriptionElement.InnerText = paramValueDesc;

                    // The child order is id, name, datatype, value, value_desc.
                    attribElement.AppendChild(idElement);
                    attribElement.AppendChild(nameElement);
                    attribElement.AppendChild(dataTypeElement);
                    attribElement.AppendChild(valueElement);
                    attribElement.AppendChild(valueDescriptionElement);
                }
            }
            //Parameter Element end
            return attribElement;
        }



        #region Utility functions

        /// <summary>
        /// Removes spaces and each spelling of a zero byte, longest forms first; the buffer counts
        /// as empty when nothing remains. Example: " 0x00 0X00 " becomes "0x000X00", then "", so
        /// true. "0x01" leaves "1", so false. A null buffer throws.
        /// </summary>
        private static bool EmptyBuffer(string buffer)
        {
            return buffer.Trim().Replace(" ", "").Replace("0x00", "").Replace("0X00", "").Replace("0x0", "").Replace("0X0", "").Length == 0;
        }
        //load config file 
        public static bool LoadConfig(string filePath, ref Models.Scanner scannerObj)
        {
            try
            {
                // Reads name, version and notes from metadata first. A missing element throws, and
                // the load returns false before any parameter changes.
                SynapseDataParser synapseDataParser = new SynapseDataParser();

                XDocument doc = new XDocument();
                doc = XDocument.Load(filePath);

                //get config file name and version
                scannerObj.ConfigName = doc.Element("scannerconfig").Element("metadata").Element("config-name").Value;
                scannerObj.ConfigFileVersion = doc.Element("scannerconfig").Element("metadata").Element("config-version").Value;
                scannerObj.Notes = doc.Element("scannerconfig").Element("metadata").Element("config-notes").Value;

                //go through all attributes with its type
                foreach (var attribElem in doc.Element("scannerconfig").Element("attrib_list").Elements("attribute"))
                {
                    // A non-numeric id or a missing value element throws and ends the loop with
                    // false. Parameters already applied from earlier attributes keep their new
                    // values.
                    int attribID = int.Parse(attribElem.Element("id").Value);
                    // A file value equal to the catalog default is skipped rather than applied. A
                    // parameter changed in memory therefore keeps its current value and does not
                    // return to the default.
                    string attribValue = attribElem.Element("value").Value;

                    //only update parameters which match the plug in attributes
                    //only update parameters "with changed" values from config file
                    if (scannerObj.PlugIn.ParamCat.AllParams.ContainsKey(attribID)
                        && scannerObj.PlugIn.ParamCat.AllParams[attribID].DefaultAttribValue != attribValue)
                    {
                        //set parameter value (based on whether its synapse buffer, ENUM, RANGE or FLAG)
                        //special case for synapse since serialization is done via base64 encoding
                        if (attribID == 135) //synapse cable num
                        {
                            // A blank buffer is ignored, so attribute 135 keeps its current value.
                            // Otherwise the raw text is stored and the parser also decodes it into
                            // the scanner object.
                            if (!EmptyBuffer(attribValue))
                            {
                                scannerObj.PlugIn.ParamCat.AllParams[135].AttribValue = attribValue;
                                synapseDataParser.DecodeSynapseBuffer(ref scannerObj, attribValue);
                            }
                        }
                        else
                        {
                            //NFRSUP-2516 - Changed this to set SPECIFIC attribute ID
                            Parameter genericAttribParam = scannerObj.PlugIn.ParamCat.AllParams[attribID];
                            // SetParamValue changes the parameter and the result is stored back
                            // under the same ID. It throws on an unknown option for a type-F ENUM
                            // or on non-numeric RANGE text, which ends the load with false.
                            SetParamValue(ref genericAttribParam, attribValue);
                            scannerObj.PlugIn.ParamCat.AllParams[attribID] = genericAttribParam;
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        //load config RSM param list to the plug in content
        public static bool LoadConfigParamList(ref List<KeyValuePair<int, Common.Model.RSMAttribute>> paramList, ref Models.Scanner scannerObj)
        {
            try
            {
                // A null list is treated as nothing to load and reports success.
                if (paramList == null)
                {
                    return true;
                }

                SynapseDataParser synapseDataParser = new SynapseDataParser();

                //go through all attributes with its type
                foreach (KeyValuePair<int, Common.Model.RSMAttribute> attribElem in paramList)
                {
                    // Non-135 values go through SetScannerParamValue. That method ignores unknown
                    // IDs, unknown options, null values and empty range text instead of throwing.
                    int attribID = attribElem.Key;
                    string attribValue = attribElem.Value.Value;

                    //only update parameters which match the plug in attributes
                    //only update parameters "with changed" values from config file
                    if (scannerObj.PlugIn.ParamCat.AllParams.ContainsKey(attribID)
                        && scannerObj.PlugIn.ParamCat.AllParams[attribID].DefaultAttribValue != attribValue)
                    {
                        //set parameter value (based on whether its synapse buffer, ENUM, RANGE or FLAG)
                        //special case for synapse since serialization is done via base64 encoding
                        if (attribID == 135) //synapse cable num
                        {
                            // Buffer handling matches LoadConfig: blank buffers are ignored, and
                            // others are stored and decoded.
                            if (!EmptyBuffer(attribValue))
                            {
                                if(scannerObj.PlugIn.ParamCat.AllParams.ContainsKey(135))
                                {
                                    scannerObj.PlugIn.ParamCat.AllParams[135].AttribValue = attribValue;
                                    synapseDataParser.DecodeSynapseBuffer(ref scannerObj, attribValue);
                                }
                            }
                        }
                        else
                        {
                            //Set SPECIFIC attribute ID
                            SetScannerParamValue(attribID, attribValue, ref scannerObj);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        //save param list into config
        public static bool SaveConfigParamList(ref List<KeyValuePair<int, Common.Model.RSMAttribute>> paramList, ref Models.Scanner scannerObj, ScannerParams scnParams)
        {
            // Applies SaveConfig's ID classification but appends RSMAttribute entries to the
            // caller's list instead of writing XML. It does not filter by default value, remap
            // 1509 or treat the six special IDs differently. Every regular attribute that passes
            // the lists is added, and the list is never cleared first.
            try
            {
                //get rsm attributes list
                extAtriibList = scnParams.ExtendedAttribList;
                exceptionAttribs = scnParams.ExceptionList;
                includeAttribs = scnParams.RsmAttribIncludesList;
                skipAttribs = scnParams.RsmSkipAttribsList;

                SynapseDataParser synapseDataParser = new SynapseDataParser();

                // Both variables start as the config name, so with no 616 parameter they stay
                // equal and no 616 entry is added. With one, they take that parameter's own
                // current and default values, unlike SaveConfig, which writes the config name.
                string plugInId = scannerObj.ConfigName;
                string plugInDefaultStr = scannerObj.ConfigName;

                List<KeyValuePair<int, Common.Model.RSMAttribute>> extendedParamList = new List<KeyValuePair<int, Common.Model.RSMAttribute>>();

                foreach (var paramItem in scannerObj.PlugIn.ParamCat.GetParameters())
                {
                    if (paramItem.AttribID == 616)
                    {
                        plugInId = paramItem.AttribValue;
                        plugInDefaultStr = paramItem.DefaultAttribValue;
                    }
                    else if (!skipAttribs.Contains(paramItem.AttribID.ToString()))
                    {
                        // Extended attributes are collected separately, with no default-value
                        // check, and added after all regular entries.
                        if (extAtriibList.Contains(paramItem.AttribID.ToString()))
                        {
                            Common.Model.RSMAttribute extAttrib = new Common.Model.RSMAttribute();
                            extAttrib.ID = paramItem.AttribID;
                            extAttrib.DataType = paramItem.AttribValueType;
                            string paramValue = "";
                            string paramValueDesc = "";
                            GetParamValue(paramItem, out paramValue, out paramValueDesc);
                            extAttrib.Value = paramValue;
                            extendedParamList.Add(new KeyValuePair<int, Common.Model.RSMAttribute>(extAttrib.ID, extAttrib));
                        }
                        else if (!includeAttribs.Contains(paramItem.AttribID.ToString()) && exceptionAttribs.Contains(paramItem.AttribID.ToString()))
                        {
                            continue;
                        }
                        else
                        {
                            Common.Model.RSMAttribute paramItemAttrib = new Common.Model.RSMAttribute();
                            paramItemAttrib.ID = paramItem.AttribID;
                            paramItemAttrib.DataType = paramItem.AttribValueType;
                            if (paramItem.AttribID == 135)
                            {
                                paramItemAttrib.Value = synapseDataParser.EncodeSynapseBuffer(scannerObj);
                                if (EmptyBuffer(paramItemAttrib.Value))
                                {
                                    paramItemAttrib.Value = scnParams.DefaultSynapseBuffer;
                                }
                            }
                            else
                            {
                                //get parameter value (based on whether its ENUM, RANGE or FLAG)
                                if (paramItem.AttribDataType == "ENUM")
                                {
                                    if (paramItem.AttribValueType == "F")
                                    {
                                        paramItemAttrib.Value = (int.Parse(paramItem.CurrentItem.Id) == 1).ToString();
                                    }
                                    else
                                    {
                                        paramItemAttrib.Value = paramItem.CurrentItem.Id;
                                    }
                                }
                                else if (paramItem.AttribDataType == "RANGE")
                                {
                                    if (paramItem.AttribValueType == "F")
                                    {
                                        paramItemAttrib.Value = (paramItem.RangeCurrentValue == 1).ToString();
                                    }
                                    else
                                    {
                                        paramItemAttrib.Value = paramItem.RangeCurrentValue.ToString();
                                    }
                                }
                                else if (paramItem.AttribDataType == "FLAG")
                                {
                                    if (paramItem.AttribValueType == "F")
                                    {
                                        paramItemAttrib.Value = paramItem.CheckBoxValue.ToString();
                                    }
                                    else
                                    {
                                        paramItemAttrib.Value = (paramItem.CheckBoxValue ? 1 : 0).ToString();
                                    }
                                }
                                else
                                {
                                    paramItemAttrib.Value = paramItem.AttribValue;
                                }
                            }

                            paramList.Add(new KeyValuePair<int, Common.Model.RSMAttribute>(paramItemAttrib.ID, paramItemAttrib));
                        }
                    }
                }

                paramList.AddRange(extendedParamList);

                // The padding matches SaveConfig: spaces on the right up to at least 16
                // characters.
                if (plugInId != plugInDefaultStr)
                {
                    Common.Model.RSMAttribute plugInParamItemAttrib = new Common.Model.RSMAttribute();
                    plugInParamItemAttrib.ID = 616;
                    plugInParamItemAttrib.DataType = "S";
                    plugInParamItemAttrib.Value = plugInId.PadRight(16, ' ');
                    paramList.Add(new KeyValuePair<int, Common.Model.RSMAttribute>(plugInParamItemAttrib.ID, plugInParamItemAttrib));
                }

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        //Gets the plugin name from config file
        public static bool GetPlugInName(string configFilePath, out string plugInName, out string plugInBuild)
        {
            plugInName = "";
            // "1" is the build used when the plug-in tag has no build attribute.
            plugInBuild = "1"; //NFRSUP-3133 - Config file with no build # attribute in plugin
            // A missing file, missing metadata or missing plug-in element throws. The exception is
            // swallowed and the method returns false, leaving the defaults set above.
            try
            {
                XDocument doc = new XDocument();
                doc = XDocument.Load(configFilePath);
                XElement pluginTag = doc.Element("scannerconfig").Element("metadata").Element("plug-in");
                plugInName = pluginTag.Value;
                plugInBuild = pluginTag.Attribute("build")?.Value ?? plugInBuild;
                return true;
            }
            catch (Exception ex)
            {
            }
            return false;
        }
        /// <summary>
        /// Applies a text value according to the parameter's data type and value type. The boolean
        /// spellings "1"/"TRUE" and "0"/"FALSE" are trimmed and matched in any letter case, so the
        /// "True"/"False" text written by the save paths reads back correctly. Unrecognised text
        /// leaves type-F RANGE and FLAG parameters unchanged.
        /// </summary>
        public static void SetParamValue(ref Parameter paramItem, string attrNewValue)
        {
            if (paramItem.AttribDataType == "ENUM")
            {
                if (paramItem.AttribValueType == "F")
                {
                    // For type-F ENUMs a boolean spelling selects the "1" or "0" option. Any other
                    // text is used directly as an option key and throws if that key is absent.
                    if (attrNewValue.Trim() == "1" || attrNewValue.Trim().ToUpper() == "TRUE")
                    {
                        paramItem.CurrentItem = paramItem.AttribValuesList["1"];
                    }
                    else if (attrNewValue.Trim() == "0" || attrNewValue.Trim().ToUpper() == "FALSE")
                    {
                        paramItem.CurrentItem = paramItem.AttribValuesList["0"];
                    }
                    else
                    {
                        //NFRSUP-2516 - Fix for business logic parameters where
                        //scanning modes take a fale boolean value (1/0/true/false or ...)
                        //AND a non-boolean value (0-99
                        paramItem.CurrentItem = paramItem.AttribValuesList[attrNewValue];
                    }
                }
                else
                {
                    // A known key selects that option. An unknown key is stored as the raw
                    // AttribValue and leaves CurrentItem unchanged.
                    if (paramItem.AttribValuesList.ContainsKey(attrNewValue))
                    {
                        // For 1509 the option comes from the shared LinkProfileComboValues list,
                        // matched by Id. The loop does not break, so the last match wins; no match
                        // leaves CurrentItem as it was.
                        if (paramItem.AttribID == 1509)
                        {
                            for (int i = 0; i < Parameter.LinkProfileComboValues.Count; i++)
                            {
                                if (Parameter.LinkProfileComboValues[i].Id == attrNewValue)
                                {
                                    paramItem.CurrentItem = Parameter.LinkProfileComboValues[i];
                                }
                            }
                        }
                        else
                        {
                            paramItem.CurrentItem = paramItem.AttribValuesList[attrNewValue];
                        }
                    }
                    else
                    {
                        paramItem.AttribValue = attrNewValue;
                    }
                }
            }
            else if (paramItem.AttribDataType == "RANGE")
            {
                if (paramItem.AttribValueType == "F")
                {
                    if (attrNewValue.Trim() == "1" || attrNewValue.Trim().ToUpper() == "TRUE")
                    {
                        paramItem.RangeCurrentValue = 1;
                    }
                    else if (attrNewValue.Trim() == "0" || attrNewValue.Trim().ToUpper() == "FALSE")
                    {
                        paramItem.RangeCurrentValue = 0;
                    }
                }
                else
                {
                    // Non-F ranges need integer text; anything else makes int.Parse throw to the
                    // caller.
                    paramItem.RangeCurrentValue = int.Parse(attrNewValue);
                }
            }
            else if (paramItem.AttribDataType == "FLAG")
            {
                if (attrNewValue.Trim() == "1" || attrNewValue.Trim().ToUpper() == "TRUE")
                {
                    paramItem.CheckBoxValue = true;
                }
                else if (attrNewValue.Trim() == "0" || attrNewValue.Trim().ToUpper() == "FALSE")
                {
                    paramItem.CheckBoxValue = false;
                }
            }
            else
            {
                // Any other data type keeps the text exactly as given.
                paramItem.AttribValue = attrNewValue;
            }
        }
        /// <summary>
        /// Performs the same conversion as SetParamValue, but looks the parameter up by ID in the
        /// scanner's catalog and guards each step. An unknown ID, a null value, an option key not
        /// in the list or an empty range text changes nothing. Non-numeric range text still throws.
        /// </summary>
        public static void SetScannerParamValue(int attribID, string attrNewValue, ref Models.Scanner scnObj)
        {
            if (scnObj.PlugIn.ParamCat.AllParams.ContainsKey(attribID))
            {
                //get parameter value (based on whether its ENUM, RANGE or FLAG)
                if (attrNewValue != null)
                {
                    if (scnObj.PlugIn.ParamCat.AllParams[attribID].AttribDataType == "ENUM")
                    {
                        if (scnObj.PlugIn.ParamCat.AllParams[attribID].AttribValueType == "F")
                        {
                            if (attrNewValue.Trim() == "1" || attrNewValue.Trim().ToUpper() == "TRUE")
                            {
                                // The option is assigned only when it exists; otherwise the
                                // parameter keeps its current item.
                                if (scnObj.PlugIn.ParamCat.AllParams[attribID].AttribValuesList.ContainsKey("1"))
                                {
                                    scnObj.PlugIn.ParamCat.AllParams[attribID].CurrentItem
                                    = scnObj.PlugIn.ParamCat.AllParams[attribID].AttribValuesList["1"];
                                }
                            }
                            else if (attrNewValue.Trim() == "0" || attrNewValue.Trim().ToUpper() == "FALSE")
                            {
                                if (scnObj.PlugIn.ParamCat.AllParams[attribID].AttribValuesList.ContainsKey("0"))
                                {
                                    scnObj.PlugIn.ParamCat.AllParams[attribID].CurrentItem
                                    = scnObj.PlugIn.ParamCat.AllParams[attribID].AttribValuesList["0"];
                                }
                            }
                            else
                            {
                                //NFRSUP-2516 - Fix for business logic parameters where
                                //scanning modes take a fale boolean value (1/0/true/false or ...)
                                //AND a non-boolean value (0-99
                                if (scnObj.PlugIn.ParamCat.AllParams[attribID].AttribValuesList.ContainsKey(attrNewValue))
                                {
                                    scnObj.PlugIn.ParamCat.AllParams[attribID].CurrentItem
                                        = scnObj.PlugIn.ParamCat.AllParams[attribID].AttribValuesList[attrNewValue];
                                }
                            }
                        }
                        else
                        {
                            if (scnObj.PlugIn.ParamCat.AllParams[attribID].AttribValuesList.ContainsKey(attrNewValue))
                            {
                                // Uses the same last-match lookup in LinkProfileComboValues as
                                // SetParamValue.
                                if (scnObj.PlugIn.ParamCat.AllParams[attribID].AttribID == 1509)
                                {
                                    for (int i = 0; i < Parameter.LinkProfileComboValues.Count; i++)
                                    {
                                        if (Parameter.LinkProfileComboValues[i].Id == attrNewValue)
                                        {
                                            scnObj.PlugIn.ParamCat.AllParams[attribID].CurrentItem = Parameter.LinkProfileComboValues[i];
                                        }
                                    }
                                }
                                else
                                {
                                    scnObj.PlugIn.ParamCat.AllParams[attribID].CurrentItem = scnObj.PlugIn.ParamCat.AllParams[attribID].AttribValuesList[attrNewValue];
                                }
                            }
                            else
                            {
                                scnObj.PlugIn.ParamCat.AllParams[attribID].AttribValue = attrNewValue;
                            }
                        }
                    }
                    else if (scnObj.PlugIn.ParamCat.AllParams[attribID].AttribDataType == "RANGE")
                    {
                        if (scnObj.PlugIn.ParamCat.AllParams[attribID].AttribValueType == "F")
                        {
                            if (attrNewValue.Trim() == "1" || attrNewValue.Trim().ToUpper() == "TRUE")
                            {
                                scnObj.PlugIn.ParamCat.AllParams[attribID].RangeCurrentValue = 1;
                            }
                            else if (attrNewValue.Trim() == "0" || attrNewValue.Trim().ToUpper() == "FALSE")
                            {
                                scnObj.PlugIn.ParamCat.AllParams[attribID].RangeCurrentValue = 0;
                            }
                        }
                        else
                        {
                            // Empty text leaves the range untouched. Whitespace or other
                            // non-numeric text still reaches int.Parse and throws.
                            if (!string.IsNullOrEmpty(attrNewValue))
                            {
                                scnObj.PlugIn.ParamCat.AllParams[attribID].RangeCurrentValue = int.Parse(attrNewValue);
                            }
                        }
                    }
                    else if (scnObj.PlugIn.ParamCat.AllParams[attribID].AttribDataType == "FLAG")
                    {
                        if (attrNewValue.Trim() == "1" || attrNewValue.Trim().ToUpper() == "TRUE")
                        {
                            scnObj.PlugIn.ParamCat.AllParams[attribID].CheckBoxValue = true;
                        }
                        else if (attrNewValue.Trim() == "0" || attrNewValue.Trim().ToUpper() == "FALSE")
                        {
                            scnObj.PlugIn.ParamCat.AllParams[attribID].CheckBoxValue = false;
                        }
                    }
                    else
                    {
                        scnObj.PlugIn.ParamCat.AllParams[attribID].AttribValue = attrNewValue;
                    }
                }
            }
        }
        //Gets the param value as desription and value for report generation
        public static void GetParamValue(Parameter paramItem, out string attributeValue, out string attributeValueDesc)
        {
            // Produces the stored value text and a display description. Only ENUMs have a separate
            // description, the current option's Description; for every other type the description
            // repeats the value. Examples: a type-F FLAG set true gives "True", a non-F FLAG set
            // true gives "1", and a RANGE at 25 gives "25".
            attributeValue = "";
            attributeValueDesc = "";

            if (paramItem.AttribDataType == "ENUM")
            {
                if (paramItem.AttribValueType == "F")
                {
                    // The option Id must be integer text. Id "1" reads "True" and any other number
                    // reads "False".
                    attributeValue = (int.Parse(paramItem.CurrentItem.Id) == 1).ToString();
                    attributeValueDesc = paramItem.CurrentItem.Description;
                }
                else
                {
                    attributeValue = paramItem.CurrentItem.Id;
                    attributeValueDesc = paramItem.CurrentItem.Description;
                }
            }
            else if (paramItem.AttribDataType == "RANGE")
            {
                if (paramItem.AttribValueType == "F")
                {
                    attributeValue = (paramItem.RangeCurrentValue == 1).ToString();
                    attributeValueDesc = attributeValue;
                }
                else
                {
                    attributeValue = paramItem.RangeCurrentValue.ToString();
                    attributeValueDesc = attributeValue;
                }
            }
            else if (paramItem.AttribDataType == "FLAG")
            {
                if (paramItem.AttribValueType == "F")
                {
                    attributeValue = paramItem.CheckBoxValue.ToString();
                    attributeValueDesc = attributeValue;
                }
                else
                {
                    attributeValue = (paramItem.CheckBoxValue ? 1 : 0).ToString();
                    attributeValueDesc = attributeValue;
                }
            }
            else
            {
                attributeValue = paramItem.AttribValue;
                attributeValueDesc = attributeValue;
            }
        }

        //checks whether the config file lists a model matching the given reader model
        public static bool ValidateReaderConfigFileModel(string configFile, string model)
        {
            // Returns true on the first model entry that equals the given model after trimming and
            // upper-casing, or that shares one of the two prefixes tested below. No match, a load
            // error or any exception gives false.
            try
            {
                XDocument doc = new XDocument();
                doc = XDocument.Load(configFile);

                //go through all modelss with its type
                foreach (var modelElem in doc.Element("scannerconfig").Element("metadata").Element("models").Elements("model"))
                {
                    //if matches with any one value return true
                    if (model.ToUpper().Trim() == modelElem.Value.ToUpper().Trim())
                    {
                        return true;
                    }
                    else if ((model.ToUpper().Trim().StartsWith("RFD40") && modelElem.Value.ToUpper().Trim().StartsWith("RFD40")) ||
                        (model.ToUpper().Trim().StartsWith("RFD90") && modelElem.Value.ToUpper().Trim().StartsWith("RFD90")))
                    {
                        return true;
                    }
                }

                //if no match found - return false
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return false;
            }
        }
        #endregion
        #region FCDAT Processing
        public static int GenerateFCDat(ref Models.Scanner objScanner, ScannerParams scnParams, string inputFirmwareFile, bool includeFirmware, string fcDatFileName, bool IsOfflineConfig)
        {
            // Each run works in a temp folder named with a new GUID. Returns 20002 if the folder
            // cannot be created and 20001 if the config cannot be saved. Otherwise it returns the
            // result of GenerateFCDATFromConfigFile, where 0 means success.
            string datFilesGeneratedSubFolder = "DatFiles_" + Guid.NewGuid().ToString();
            string outputDATFilesPath = Path.GetTempPath() + datFilesGeneratedSubFolder;
            try
            {
                Directory.CreateDirectory(outputDATFilesPath);
            }
            catch (Exception e)
            {
                return 20002;
            }

            // The temporary config takes the base name of the requested DAT file with the .rfdcfg
            // extension.
            string OutputConfigFile = outputDATFilesPath + @"\" + System.IO.Path.GetFileNameWithoutExtension(fcDatFileName) + ".rfdcfg";

            //Saving the config file to a temporary folder
            if (!ScannerConfigManager.SaveConfig(OutputConfigFile, ref objScanner, scnParams))
            {
                try
                {
                    if (Directory.Exists(outputDATFilesPath))
                    {
                        // Directory.Delete without the recursive flag removes only an empty
                        // folder; any failure is ignored.
                        Directory.Delete(outputDATFilesPath); //delete temp files folder
                    }
                }
                catch (Exception e)
                {
                }
                return 20001;
            }
            #region start dat conversion
            //Generating the FCDAT

            int intGenerateFCDatResult = GenerateFCDATFromConfigFile(OutputConfigFile, ref objScanner, inputFirmwareFile, includeFirmware, fcDatFileName, outputDATFilesPath, IsOfflineConfig);

            //delete save config file
            File.Delete(OutputConfigFile);


            // The config file is deleted first so this non-recursive delete can succeed once
            // nothing else remains. Any leftover file makes it fail quietly.
            if (Directory.Exists(outputDATFilesPath))
            {
                try
                {
                    Directory.Delete(outputDATFilesPath); //delete temp files folder
                }
                catch (Exception e)
                {
                }
            }
            return intGenerateFCDatResult;
            #endregion
        }
        /// <summary>
        /// Builds the final DAT from a saved config. It resolves and copies the firmware, asks
        /// DATProcessor for intermediate DAT files, derives the PID from model and region, reads
        /// the firmware TLRN, then combines everything. Returns 0 on success, or a code from 20003
        /// to 20010 naming the step that failed.
        /// </summary>
        public static int GenerateFCDATFromConfigFile(string configFile, ref Models.Scanner objScanner, string datFirmwareFile,
            bool includeFirmware, string outputFCDatFileName, string outputDATFilesPath, bool IsOfflineConfig)
        {
            //Create new DAT processor
            DATProcessor datProcessor = new DATProcessor();

            #region firmware stuff
            //resolve firmware file from the plug-in when none is given
            if (string.IsNullOrEmpty(datFirmwareFile))
            {
                // With no firmware given, the plug-in's folder is searched for one. Returns 20003
                // if none is found and 20004 if the named file does not exist.
                string plugInFile = objScanner.PlugIn.PlugInFilePath;
                //get firmware file from plug-in
                if (!PlugInFile.GetPlugInFirmwareFile(Path.GetDirectoryName(plugInFile), out datFirmwareFile))
                {
                    return 20003;
                }

                if (!File.Exists(datFirmwareFile))
                {
                    return 20004;
                }
            }
            //Copy dat firmware file to the temp folder
            string modifiedDatFirmwareFile = outputDATFilesPath + @"\" + Path.GetFileName(datFirmwareFile);

            // The firmware is copied into the temp folder, overwriting any copy there, unless the
            // given path already points into it. Returns 20007 if the copy is missing afterwards.
            if (datFirmwareFile != modifiedDatFirmwareFile)
            {
                File.Copy(datFirmwareFile, modifiedDatFirmwareFile, true);
            }


            if (!File.Exists(modifiedDatFirmwareFile))
            {
                return 20007;
            }

            #endregion firmware stuff
            

            string outputDATFile = "";

            // ConvertConfigToDatFiles fills eCLevelStr, which becomes the padded ECLevel, and adds
            // the intermediate file names to datFilesList.
            string eCLevelStr = "";
            List<string> datFilesList = new List<string>();


            //generating intermediate DAT files for each key corresponding to config file
            if (!datProcessor.ConvertConfigToDatFiles(configFile, modifiedDatFirmwareFile,
                 out outputDATFile, out eCLevelStr, ref datFilesList))
            {
                return 20005;
            }
            else
            {
                // Entries without a backslash are bare names. Each is replaced with the
                // application-folder path only when that file exists there; otherwise it is left
                // as returned.
                for(int i=0; i< datFilesList.Count; i++)
                {
                    if (!datFilesList[i].Contains("\\"))
                    {
                        string completeFile = System.Windows.Forms.Application.StartupPath + "\\" + datFilesList[i];
                        if(File.Exists(completeFile))
                        {
                            datFilesList[i] = completeFile;
                        }
                    }
                }
            }

            List<string> finalSuperCombinedDatFilesList = new List<string>();
            finalSuperCombinedDatFilesList.AddRange(datFilesList);

            // Intermediate files come first, and the firmware, when included, is added last.
            if (includeFirmware)
            {
                //This comes last!
                finalSuperCombinedDatFilesList.Add(modifiedDatFirmwareFile);
            }

            //load FCDAT informational data
            DatInfo objDatInfo = new DatInfo();
            string SKU = "";
            int slNum = -1;

            //get list of models
            List<string> modelList = new List<string>();
            if (!ScannerConfigManager.GetConfigModels(configFile, ref modelList))
            {
                return 20007; //"\nError: Unable to retrieve model name from config!";
            }

            // The first config model that maps to a known type decides the type; if none does, the
            // result is 20009.
            RFD40Model objRfd40Model = RFD40Model.Unknown;
            foreach (string model in modelList)
            {
                objRfd40Model = GetRFD40ScannerType(model);
                if (objRfd40Model != RFD40Model.Unknown)
                {
                    break;
                }
            }

            // From this check onward, every exit deletes the copied firmware and the intermediate
            // .DAT files before returning.
            if (objRfd40Model == RFD40Model.Unknown)
            {
                File.Delete(modifiedDatFirmwareFile);
                ClearTempDatFiles(ref datFilesList);
                return 20009;
            }


            // The value of attribute 1583 in the saved config is used as a key into that
            // parameter's option list, and GetSKU turns the option's description into the region
            // code. A missing attribute, or a catalog without 1583, gives 20007.
            string pidValue = "";

            //get sku
            if (!GetConfigAttribIDValue(configFile, 1583, out pidValue))
            {
                File.Delete(modifiedDatFirmwareFile);
                ClearTempDatFiles(ref datFilesList);
                return 20007;
            }
            if (objScanner != null && objScanner.PlugIn != null && objScanner.PlugIn.ParamCat.AllParams.ContainsKey(1583))
            {
                SKU = GetSKU(objScanner.PlugIn.ParamCat.AllParams[1583].AttribValuesList[pidValue].Description).Trim().ToUpper();

                // Unless the config is offline, the derived code prefixed with "-" must equal the
                // selected reader's SKU; a mismatch gives 20008. The cast requires the selected
                // reader to be an HHReader.
                if(!IsOfflineConfig && ("-" + SKU != ((Common.Model.HHReader)Common.Globals.SelectedReader).SKU)) 
                {
                    File.Delete(modifiedDatFirmwareFile);
                    ClearTempDatFiles(ref datFilesList);
                    return 20008;
                }

                //get category number by sku (since its finite)
                if (RFD40SLNumberList.ContainsKey(SKU))
                {
                    // A code that is not in RFD40SLNumberList also gives 20008.
                    slNum = RFD40SLNumberList[SKU];
                }
                else
                {
                    File.Delete(modifiedDatFirmwareFile);
                    ClearTempDatFiles(ref datFilesList);
                    return 20008; // "\nError: Unable to resolve SL number for RFD40 model!";
                }
            }
            else
            {
                File.Delete(modifiedDatFirmwareFile);
                ClearTempDatFiles(ref datFilesList);
                return 20007;
            }

            // The PID is the model number followed by the region number, each zero-padded to two
            // digits. Example: Premium (2) with "ETSI" (2) gives "0202", and Standard (1) with
            // "IN" (9) gives "0109".
            objDatInfo.PIDValue = ((int)objRfd40Model).ToString().PadLeft(2, '0') + slNum.ToString().PadLeft(2, '0');

            // The EC level is left-padded with zeros to four characters, so "7" becomes "0007";
            // longer text is kept whole.
            objDatInfo.ECLevel = eCLevelStr.PadLeft(4, '0'); 

            //Get firmware TLRN
            string FWtlrn = "";
            // The TLRN is read from the copied firmware file; if it cannot be read the result is
            // 20010.
            if (PlugInFile.GetFirmwareTLRN(modifiedDatFirmwareFile, out FWtlrn))
            {
                objDatInfo.TLRN = FWtlrn;
            }
            else
            {
                File.Delete(modifiedDatFirmwareFile);
                ClearTempDatFiles(ref datFilesList);
                return 20010;
            }

            //COMBINING INTERMEDIATE DATFILES
            if (datProcessor.CombineDats(finalSuperCombinedDatFilesList.ToArray(), outputFCDatFileName, objDatInfo))
            {
                // CombineDats succeeded in writing outputFCDatFileName, so the method cleans up
                // and returns 0. A false result instead gives 20006 after the same cleanup.
                File.Delete(modifiedDatFirmwareFile);
                ClearTempDatFiles(ref datFilesList);
                return 0;
            }
            else
            {
                File.Delete(modifiedDatFirmwareFile);
                ClearTempDatFiles(ref datFilesList);
                return 20006;
            }
        }

        public static string AppendSuperCombinedDatPrefix(string inputDatFile)
        {
            // Adds the prefix to the file name and keeps the folder. Example: "out\cfg.dat"
            // becomes "out\Gcfg.dat". A bare file name has an empty directory part, which yields a
            // leading backslash.
            string inputFileDir = Path.GetDirectoryName(inputDatFile);
            string inputFileName = Path.GetFileName(inputDatFile);

            return inputFileDir + "\\" + SUPER_COMBINED_FC_DAT_PRFIX + inputFileName;
        }

        //internal api to clear out temporary DAT files generated
        private static void ClearTempDatFiles(ref List<string> tempIntermediateDATFiles)
        {
            // Deletes only existing files whose extension is .DAT in any letter case; other
            // entries are skipped but still counted. The counter is tested after each entry, so at
            // most MAX_TEMP_DAT_COMPONENT_FILES + 1 entries are examined, which is 11 with the
            // current value.
            int i = 0;
            foreach (string datFile in tempIntermediateDATFiles)
            {
                if (Path.GetExtension(datFile).ToUpper() == ".DAT")
                {
                    if (File.Exists(datFile)) //NFRPROD-5986
                    {
                        File.Delete(datFile);
                    }
                }
                i++;
                if (i > MAX_TEMP_DAT_COMPONENT_FILES)
                {
                    break;
                }
            }
        }
        #endregion

        #region utils
        public static bool IsConfigParamSpecified()
        {
            // GetCommandLineArgs puts the program path at index 0, so index 1 is the first real
            // argument. Returns true when that argument ends with .rfdcfg, ignoring letter case
            // and surrounding spaces.
            string[] cmdStrings = Environment.GetCommandLineArgs();
            if (cmdStrings.Length > 1)
            {
                if (cmdStrings[1].Trim().ToLower().EndsWith(".rfdcfg"))
                {
                    return true;
                }
            }
            return false;
        }

        //extracts region string from the full model attribute value string
        public static string GetRegionSubgroup(string regionStr)
        {
            // Returns the last comma-separated field, trimmed and upper-cased. Example: "A, B, c"
            // gives "C"; text without a comma gives an empty string.
            if (regionStr.Contains(","))
            {
                var tokens = regionStr.Split(',').ToArray();
                return tokens[tokens.Length - 1].Trim().ToUpper();
            }
            return "";
        }
        public static string GetRegionName(string regionStr)
        {
            // Returns everything before the last comma of the trimmed text. Example: "A, B, C"
            // gives "A, B".
            if (regionStr.Contains(","))
            {
                regionStr = regionStr.Trim();

                var pos = regionStr.LastIndexOf(",");

                return regionStr.Substring(0, pos);
            }
            return "";
        }
        public static string GetSKU(string regionStr)
        {
            // Returns the second comma-separated field untrimmed, except that "E900" maps to "WR".
            // Example: "X,FCC,Y" gives "FCC", while "X, FCC" gives " FCC", which
            // GenerateFCDATFromConfigFile then trims and upper-cases.
            if (regionStr.Contains(","))
            {
                regionStr = regionStr.Trim();

                var tokens = regionStr.Split(',').ToArray();

                if (tokens != null && tokens.Length > 1)
                {
                    //add WR check
                    if (tokens[1] == "E900")
                    {
                        return "WR";
                    }
                    else
                    {
                        return tokens[1];
                    }
                }
                else
                {
                    return "";
                }

            }
            else
            {
                return "";
            }
        }

        public static bool GetConfigAttribIDValue(string configFile, int attributeID, out string outValue)
        {
            // Returns the value of the first attribute whose id equals attributeID. Returns false
            // when none matches, or when loading or parsing fails, for example on a non-numeric id
            // met before the match; the error is written to the console.
            outValue = "";
            try
            {

                //open plugin file
                XDocument doc = new XDocument();
                doc = XDocument.Load(configFile);

                //go through all attributes
                foreach (var attribElem in doc.Element("scannerconfig").Element("attrib_list").Elements("attribute"))
                {
                    int elemAttrId = int.Parse(attribElem.Element("id").Value);
                    string elemAttrVal = attribElem.Element("value").Value;

                    if (elemAttrId == attributeID)
                    {
                        outValue = elemAttrVal;
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            return false;
        }

        public static bool GetConfigModels(string configFile, ref List<string> modelList)
        {
            // Clears the list, then adds every model under every metadata element, trimmed and
            // upper-cased. Returns true only if at least one model was found. An error keeps
            // whatever was added before it.
            bool rvalue = false;
            bool foundValue = false;
            try
            {

                //get models
                modelList.Clear();

                XDocument doc = new XDocument();
                doc = XDocument.Load(configFile);
                var metadataElems = doc.Descendants("metadata");
                foreach (var metaElement in metadataElems)
                {
                    var modelElems = metaElement.Element("models").Elements("model");

                    foreach (var modelElem in modelElems)
                    {
                        modelList.Add(modelElem.Value.Trim().ToUpper());
                        foundValue = true;
                    }
                }
                if (foundValue)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            return rvalue;
        }

        #endregion
        public static RFD40Model GetRFD40DATFileScannerType(string datFilePath)
        {
            // Reads the first two bytes as ASCII digits and maps 1, 2 and 3 to the model types.
            // Any other number, a missing file or a file of two bytes or fewer gives Unknown.
            // Bytes that are not digits make int.Parse throw to the caller.
            RFD40Model retval = RFD40Model.Unknown;

            if (File.Exists(datFilePath))
            {
                byte[] fcdatData = File.ReadAllBytes(datFilePath);
                if (fcdatData.Length > 2)
                {
                    byte[] slNum = new byte[2];
                    slNum[0] = fcdatData[0];
                    slNum[1] = fcdatData[1];

                    int categoryNum = int.Parse(Encoding.ASCII.GetString(slNum));
                    switch (categoryNum)
                    {
                        case 1: //standard model
                            retval = RFD40Model.Standard;
                            break;
                        case 2://premium model
                            retval = RFD40Model.Premium;
                            break;
                        case 3://premium plus model
                            retval = RFD40Model.PremiumPlus;
                            break;
                    }
                }
            }

            return retval;
        }
        public static string GetRFD40DATFileSKU(string datFilePath)
        {
            // Reads bytes 2 and 3 as an ASCII number and returns the region code whose number
            // matches in RFD40SLNumberList. Example: "05" gives 5, so "WR". With no match,
            // FirstOrDefault returns a default pair whose Key is null.
            string retval = "";
            if (File.Exists(datFilePath))
            {
                byte[] fcdatData = File.ReadAllBytes(datFilePath);
                if (fcdatData.Length > 2)
                {
                    byte[] skuNum = new byte[2];
                    skuNum[0] = fcdatData[2];
                    skuNum[1] = fcdatData[3];

                    string pid = Encoding.ASCII.GetString(skuNum);
                    retval = RFD40SLNumberList.FirstOrDefault(x => x.Value == Convert.ToInt32(pid)).Key;
                }
            }
            return retval;
        }

        //Convert model to rfd40 type
        public static RFD40Model GetRFD40ScannerType(string model)
        {
            // Tests the upper-cased name in a fixed order, by substring: the standard names, then
            // the premium name, then each premium-plus entry. The first hit wins, and anything
            // else stays Unknown.
            RFD40Model rfd40Type = RFD40Model.Unknown;
            string modelNameUpper = model.Trim().ToUpper();

            if (modelNameUpper.Contains(RFD40_STANDARD_MODEL_NAME_1) || model.Contains(RFD40_STANDARD_MODEL_NAME_2))
            {
                rfd40Type = RFD40Model.Standard;
            }
            else if (modelNameUpper.Contains(RFD40_PREMIUM_MODEL_NAME))
            {
                rfd40Type = RFD40Model.Premium;
            }
            else
            {
                foreach (string plusModel in RFD40PremiumPlusModels)
                {
                    if (modelNameUpper.Contains(plusModel))
                    {
                        rfd40Type = RFD40Model.PremiumPlus;
                        break;
                    }
                }
            }

            return rfd40Type;
        }

        /// <summary>
        /// These substrings mark the PremiumPlus type in GetRFD40ScannerType, which checks them
        /// only after the standard and premium names fail.
        /// </summary>
        public static readonly string[] RFD40PremiumPlusModels = new string[] { "RFD4031-G1", "RFD90" };
        /// <summary>
        /// Maps region codes, in the upper-cased form GetSKU yields after trimming, to the number
        /// used as the last two PID digits. GetRFD40DATFileSKU searches this map by value, so the
        /// numbers must stay unique.
        /// </summary>
        public static Dictionary<string, int> RFD40SLNumberList = new Dictionary<string, int>()
        {
            { "FCC", 1},
            { "ETSI", 2},
            { "JPN", 3},
            { "ISL", 4},
            { "WR", 5},
            { "SL", 6},
            { "TN", 7},
            { "TH", 8},
            { "IN", 9},
        };

        /// <summary>
        /// The first three constants are the substrings that GetRFD40ScannerType tests before the
        /// premium-plus list.
        /// </summary>
        public const string RFD40_STANDARD_MODEL_NAME_1 = "RFD40-STD";
        public const string RFD40_STANDARD_MODEL_NAME_2 = "RFD4030-G0";
        public const string RFD40_PREMIUM_MODEL_NAME = "RFD4031-G0";
        public const string RFD90_MODEL_NAME = "RFD90";
        public const string RFD90_MODEL_DESC = "RFD90";

        /// <summary>
        /// The numeric values become the first two PID digits, and GetRFD40DATFileScannerType maps
        /// 1, 2 and 3 to them. The prefixed names are aliases with the same numbers.
        /// </summary>
        public enum RFD40Model
        {
            Unknown = 0,
            Standard = 1,
            Premium = 2,
            PremiumPlus = 3,
            RFD40_Standard = Standard,
            RFD40_Premium = Premium,
            RFD40_Premium_Plus = PremiumPlus
        }

        /// <summary>
        /// These ID lists are compared as strings against AttribID.ToString(). InitConfigParams,
        /// SaveConfig and SaveConfigParamList assign them and GetParamXML reads them;
        /// GenerateBarcodeReport replaces exceptionAttribs with a widened copy.
        /// </summary>
        public static List<string> extAtriibList = new List<string>();
        public static List<string> exceptionAttribs = new List<string>();
        public static List<string> includeAttribs = new List<string>();
        public static List<string> skipAttribs = new List<string>();

        /// <summary>
        /// When this flag is set, SaveConfig re-keys the 1509 options by their description number
        /// once and then clears it.
        /// </summary>
        public static bool isSaveConfigFromConnectedReader = false;
    }
}
