/*
 * Builds an XML parameter report for a scanner configuration from the scanner's plug-in parameter
 * catalog and the report options in ScannerParams. CreateReportHeader puts version attributes on
 * root, attaches root to doc and fills a metadata element. CreateParameterReportContent then walks
 * the catalog's nested groups and hangs three lists under root: start entries, grouped parameters
 * and end entries. Both methods write into the caller's doc and root and return nothing, so
 * running the header first puts the metadata ahead of the lists. Every element is created through
 * doc, so root must come from the same XmlDocument or XmlNode.AppendChild throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RFIDReaderTool.ConfigSettings.ViewModels;

namespace RFIDReaderTool.ConfigSettings
{
    /// <summary>
    /// Stateless: both methods are static and share nothing but the doc and root passed to them.
    /// </summary>
    public class ParamSummaryGen
    {
        /// <summary>
        /// Writes the report header: version attributes on root, then a metadata element holding
        /// timestamp, plug-in, models, firmware, config name, config version and notes. Both doc and root are
        /// passed by ref, but neither is reassigned here, so callers keep the same objects.
        /// </summary>
        public static void CreateReportHeader(ref XmlDocument doc, ref XmlElement root, RFIDReaderTool.ConfigSettings.Models.Scanner scannerObj, ScannerParams scnParams)
        {
            XmlAttribute verAttrib = doc.CreateAttribute("version");
            verAttrib.InnerText = scnParams.Version;
            root.Attributes.Append(verAttrib);
            XmlAttribute verAppVerAttrb = doc.CreateAttribute("app-version");
            verAppVerAttrb.InnerText = scnParams.AppVersion;
            root.Attributes.Append(verAppVerAttrb);

            // XmlDocument accepts only one document element, so calling this twice on one doc, or
            // on a doc that already has a root, throws InvalidOperationException.
            doc.AppendChild(root);

            // Add metadata information
            XmlElement metaDataElement = doc.CreateElement("metadata");
            root.AppendChild(metaDataElement);

            // Add a plug-in Node.
            XmlElement plugInFileInfoElement;
           
            // The element text is the plug-in name, with its build in an attribute. Like every
            // metadata element, it carries a desc attribute holding a readable label.
            plugInFileInfoElement = doc.CreateElement("plug-in");
            XmlAttribute plugInDescAttrib = doc.CreateAttribute("desc");
            plugInDescAttrib.InnerText = "Plug-in";
            plugInFileInfoElement.Attributes.Append(plugInDescAttrib);
            plugInFileInfoElement.InnerText = scannerObj.PlugIn.PlugInName;
            XmlAttribute plugInBuildAttrib = doc.CreateAttribute("build");
            plugInBuildAttrib.InnerText = scannerObj.PlugIn.Build;
            plugInFileInfoElement.Attributes.Append(plugInBuildAttrib);

            // Add a models Node.
            XmlElement modelInfoElement;
          
            modelInfoElement = doc.CreateElement("models");
            XmlAttribute modelDescAttrib = doc.CreateAttribute("desc");
            modelDescAttrib.InnerText = "Models";
            modelInfoElement.Attributes.Append(modelDescAttrib);
            // Adds one model child per name, in list order. An empty Models list leaves a models
            // element that carries only its desc attribute.
            foreach (string modelName in scannerObj.PlugIn.Models)
            {
                XmlElement modelInfo = doc.CreateElement("model");
                modelInfo.InnerText = modelName;
                modelInfoElement.AppendChild(modelInfo);
            }

            // Add a firmware Node.
            XmlElement firmwareInfoElement;
       
            firmwareInfoElement = doc.CreateElement("firmware");
            XmlAttribute firmwareDescAttrib = doc.CreateAttribute("desc");
            firmwareDescAttrib.InnerText = "Firmware";
            firmwareInfoElement.Attributes.Append(firmwareDescAttrib);
            firmwareInfoElement.InnerText = scannerObj.PlugIn.CombinedFirmwareName;

            // Add config name
            XmlElement configNameElement;
         
            configNameElement = doc.CreateElement("config-name");
            XmlAttribute configNameAttrib = doc.CreateAttribute("desc");
            configNameAttrib.InnerText = "Config Name";
            configNameElement.Attributes.Append(configNameAttrib);
            configNameElement.InnerText = scannerObj.ConfigName;

            // Add config version
            XmlElement configVersionElement;
        
            configVersionElement = doc.CreateElement("config-version");
            XmlAttribute configVersionAttrib = doc.CreateAttribute("desc");
            configVersionAttrib.InnerText = "Config Version";
            configVersionElement.Attributes.Append(configVersionAttrib);
            configVersionElement.InnerText = scannerObj.ConfigFileVersion;

            // Add config notes.
            XmlElement configNotesElement;
          
            configNotesElement = doc.CreateElement("config-notes");
            XmlAttribute configNotesAttrib = doc.CreateAttribute("desc");
            configNotesAttrib.InnerText = "Config Notes";
            configNotesElement.Attributes.Append(configNotesAttrib);
            configNotesElement.InnerText = scannerObj.Notes;
       
            // Add time
            XmlElement timeParamElement;
         
            timeParamElement = doc.CreateElement("date-time");
            XmlAttribute timeParamAttrib = doc.CreateAttribute("desc");
            timeParamAttrib.InnerText = "Timestamp";
            timeParamElement.Attributes.Append(timeParamAttrib);
            // Uses local time from DateTime.Now: four-digit year, month and day joined by hyphens,
            // then the quoted literal ' Time ' copied verbatim, then 24-hour hours, minutes and
            // seconds.
            timeParamElement.InnerText = DateTime.Now.ToString("yyyy-MM-dd' Time 'HH:mm:ss");
            // Add all child element to root element.  
            metaDataElement.AppendChild(timeParamElement);
            // Output order follows these AppendChild calls, not the order of creation, so the
            // timestamp is built last but is the first child of metadata.
            metaDataElement.AppendChild(plugInFileInfoElement);
            metaDataElement.AppendChild(modelInfoElement);
            metaDataElement.AppendChild(firmwareInfoElement);
            metaDataElement.AppendChild(configNameElement);
            metaDataElement.AppendChild(configVersionElement);
            metaDataElement.AppendChild(configNotesElement);
        }

        /// <summary>
        /// Fills start_attrib_list with optional synthetic command entries. Fills attrib_list with
        /// a mirror of the catalog hierarchy below MainGroup, leaving out groups that end up empty.
        /// Fills end_attrib_list with data-format, prefix and suffix entries, the configuration
        /// name and an optional closing command. Throws if scannerObj is null, because its
        /// ConfigName is read before any check.
        /// </summary>
        public static  void CreateParameterReportContent(ref XmlDocument doc,ref XmlElement root,RFIDReaderTool.ConfigSettings.Models.Scanner scannerObj, ScannerParams scnParams)
        {
            // The list elements are created up front but attached to root only at the end. Each
            // entry is appended to its list as soon as it is produced.
            XmlElement extendedAttribListElement = doc.CreateElement("extended_attrib_list");
            XmlElement startAttribListElement = doc.CreateElement("start_attrib_list");
            XmlElement endAttribListElement = doc.CreateElement("end_attrib_list");
            XmlElement attribListElement = doc.CreateElement("attrib_list");

            string cnfgName = scannerObj.ConfigName;
            bool isExtendedParam = false;
            bool rfidSettingsOnly = scnParams.RFIDSettingsOnly;
            // Synthetic entries use IDs that are not catalog lookups, with type F and value True,
            // and go through GetParamXML like catalog parameters. This one is appended before any
            // defaults entry, so it leads the start list.
            if (scnParams.FirstBarcodeEnableReading)
            {
                RFIDReaderTool.ConfigSettings.Models.Parameter p = new RFIDReaderTool.ConfigSettings.Models.Parameter();
                p.AttribID = 1000002;
                p.AttribName = "Enable Parameter Scanning:";
                p.AttribTitle = p.AttribName;
                p.AttribDesc = p.AttribName;
                p.AttribValueType = "F";
                p.AttribValue = "True";
                XmlElement ele = ScannerConfigManager.GetParamXML(doc, p, out isExtendedParam);
                startAttribListElement.AppendChild(ele);
            }
            if (scnParams.StartsWithSetDefaults) {
                // Only non-RSM2 scanners get ID 1000001, titled Set Defaults. RSM2 scanners take
                // the else branch and get ID 1000004, titled Set Factory Defaults.
                if (scannerObj != null && !scannerObj.IsRSM2)
                {
                    RFIDReaderTool.ConfigSettings.Models.Parameter p = new RFIDReaderTool.ConfigSettings.Models.Parameter();
                    p.AttribID = 1000001;
                    p.AttribName = "Set Defaults:";
                    p.AttribTitle = p.AttribName;
                    p.AttribDesc = p.AttribName;
                    p.AttribValueType = "F";
                    p.AttribValue = "True";
                    XmlElement ele = ScannerConfigManager.GetParamXML(doc, p, out isExtendedParam);
                    startAttribListElement.AppendChild(ele);
                }
                else
                {
                    RFIDReaderTool.ConfigSettings.Models.Parameter p = new RFIDReaderTool.ConfigSettings.Models.Parameter();
                    p.AttribID = 1000004;
                    p.AttribName = "Set Factory Defaults:";
                    p.AttribTitle = p.AttribName;
                    p.AttribDesc = p.AttribName;
                    p.AttribValueType = "F";
                    p.AttribValue = "True";
                    XmlElement ele = ScannerConfigManager.GetParamXML(doc, p, out isExtendedParam);
                    startAttribListElement.AppendChild(ele);
                }
            }

            // Top-level groups are visited in the dictionary's enumeration order. The key
            // comparisons are ordinal and case-sensitive: HIDDEN is always skipped, and with
            // RFIDSettingsOnly set only the RFID group is reported. A catalog without an RFID key
            // then yields an empty attrib_list.
            foreach (KeyValuePair<string, RFIDReaderTool.ConfigSettings.Models.Group> p in scannerObj.PlugIn.ParamCat.MainGroup.Subgroups)
                if (p.Key != "HIDDEN") { 
                if (!rfidSettingsOnly || p.Key == "RFID") { 
                        // The main-group title and desc text come from the group's Title and Desc.
                        RFIDReaderTool.ConfigSettings.ViewModels.MainGroup mg = new ViewModels.MainGroup()
                {
                    SubGroups = new System.Collections.ObjectModel.ObservableCollection<ViewModels.SubGroup>(),
                    MainGroupDesc = p.Value.Title,
                    MainGroupDetailDesc = p.Value.Desc
                };
                XmlElement mainGroup = doc.CreateElement("main-group");
                XmlElement mainGroupTitle = doc.CreateElement("main-group-title");
                mainGroupTitle.InnerText = mg.MainGroupDesc;
                XmlElement mainGroupDesc = doc.CreateElement("main-group-desc");
                mainGroupDesc.InnerText = mg.MainGroupDetailDesc;
                // The second level emits no element of its own. Every third-level group under
                // every second-level group becomes a sub-group placed directly inside this
                // main-group.
                foreach (KeyValuePair<string, RFIDReaderTool.ConfigSettings.Models.Group> q in scannerObj.PlugIn.ParamCat.MainGroup.Subgroups[p.Key].Subgroups)
                {
                    // Each group is taken from Values and then looked up again by rr.Name, so a
                    // group's dictionary key must equal its Name or the indexer throws
                    // KeyNotFoundException. The same holds for v and v1 below.
                    foreach (RFIDReaderTool.ConfigSettings.Models.Group rr in scannerObj.PlugIn.ParamCat.MainGroup.Subgroups[p.Key].Subgroups[q.Key].Subgroups.Values)
                    {
                        ViewModels.SubGroup subG = new ViewModels.SubGroup()
                        {
                            ScnParams = new System.Collections.ObjectModel.ObservableCollection<RFIDReaderTool.ConfigSettings.Models.Parameter>(), 
                            DetailGroups = new System.Collections.ObjectModel.ObservableCollection<ViewModels.DetailGroup>(),
                            SubGroupDesc = rr.Title
                        };
                        // The sub-group's XML is built bottom-up: its parameters first, then its
                        // nested detail-groups, and only then, if anything was added, its title
                        // and desc. Both title and desc carry the group's Title.
                        XmlElement subGroup = doc.CreateElement("sub-group");
                        XmlElement subGroupTitle = doc.CreateElement("sub-group-title");
                        subGroupTitle.InnerText = subG.SubGroupDesc;
                        XmlElement subGroupDesc = doc.CreateElement("sub-group-desc");
                        subGroupDesc.InnerText = subG.SubGroupDesc;
                        foreach (RFIDReaderTool.ConfigSettings.Models.Parameter s in scannerObj.PlugIn.ParamCat.MainGroup.Subgroups[p.Key].Subgroups[q.Key].Subgroups[rr.Name].Parameters)
                        {

                            // A parameter is written when OnlyChangedParams is off, or when its
                            // current value differs from its default. Example: with
                            // OnlyChangedParams on and three parameters of which one was changed,
                            // only that one produces an element. A null return from GetParamXML
                            // skips the parameter.
                            if (!scnParams.OnlyChangedParams || s.AttribValue != s.DefaultAttribValue)
                            {
                                isExtendedParam = false;
                                XmlElement ele = ScannerConfigManager.GetParamXML(doc, s, out isExtendedParam);
                                if (ele != null)
                                {
                                    if (isExtendedParam)
                                    {
                                        extendedAttribListElement.AppendChild(ele);
                                    }
                                    subGroup.AppendChild(ele);
                                }
                            }
                        }

                        foreach (RFIDReaderTool.ConfigSettings.Models.Group v in scannerObj.PlugIn.ParamCat.MainGroup.Subgroups[p.Key].Subgroups[q.Key].Subgroups[rr.Name].Subgroups.Values)
                        {
                            ViewModels.DetailGroup detailG = new ViewModels.DetailGroup()
                            {
                                ScnParams = new System.Collections.ObjectModel.ObservableCollection<RFIDReaderTool.ConfigSettings.Models.Parameter>(), 
                                DetailLevel2Groups = new System.Collections.ObjectModel.ObservableCollection<ViewModels.DetailGroupLevel2>(),
                                SubGroupDesc = v.Title
                            };
                            // A detail-group nests inside the current sub-group, and its
                            // parameters are filtered exactly as at sub-group level.
                            XmlElement dtlSubGroup = doc.CreateElement("detail-group");
                            XmlElement dtlSubGroupTitle = doc.CreateElement("detail-group-title");
                            dtlSubGroupTitle.InnerText = detailG.SubGroupDesc;
                            XmlElement dtlSubGroupDesc = doc.CreateElement("detail-group-desc");
                            dtlSubGroupDesc.InnerText = detailG.SubGroupDesc;
                            foreach (RFIDReaderTool.ConfigSettings.Models.Parameter s in scannerObj.PlugIn.ParamCat.MainGroup.Subgroups[p.Key].Subgroups[q.Key].Subgroups[rr.Name].Subgroups[v.Name].Parameters)
                            {

                                if (!scnParams.OnlyChangedParams || s.AttribValue != s.DefaultAttribValue)
                                {
                                    isExtendedParam = false;
                                    XmlElement ele = ScannerConfigManager.GetParamXML(doc, s, out isExtendedParam);
                                    if (ele != null)
                                    {
                                        if (isExtendedParam)
                                        {
                                            extendedAttribListElement.AppendChild(ele);
                                        }
                                        dtlSubGroup.AppendChild(ele);
                                    }
                                }
                            }
                            // Level-2 groups nest inside the detail-group and follow the same
                            // filter-then-attach pattern.
                            foreach (RFIDReaderTool.ConfigSettings.Models.Group v1 in scannerObj.PlugIn.ParamCat.MainGroup.Subgroups[p.Key].Subgroups[q.Key].Subgroups[rr.Name].Subgroups[v.Name].Subgroups.Values)
                            {
                                ViewModels.DetailGroupLevel2 detailG2 = new ViewModels.DetailGroupLevel2()
                                {
                                    ScnParams = new System.Collections.ObjectModel.ObservableCollection<RFIDReaderTool.ConfigSettings.Models.Parameter>(), 
                                    SubGroupDesc = v1.Title
                                };
                                // A level-2 title starting with COL (case-sensitive) is blanked.
                                // That group's title and desc elements are then written empty,
                                // while its parameters are still reported.
                                if (detailG2.SubGroupDesc.StartsWith("COL"))
                                {
                                    detailG2.SubGroupDesc = "";
                                }
                                XmlElement dtlSubGroup2 = doc.CreateElement("detail2-group");
                                XmlElement dtlSubGroup2Title = doc.CreateElement("detail2-group-title");
                                dtlSubGroup2Title.InnerText = detailG2.SubGroupDesc;
                                XmlElement dtlSubGroup2Desc = doc.CreateElement("detail2-group-desc");
                                dtlSubGroup2Desc.InnerText = detailG2.SubGroupDesc;
                                foreach (RFIDReaderTool.ConfigSettings.Models.Parameter s in scannerObj.PlugIn.ParamCat.MainGroup.Subgroups[p.Key].Subgroups[q.Key].Subgroups[rr.Name].Subgroups[v.Name].Subgroups[v1.Name].Parameters)
                                {

                                    if (!scnParams.OnlyChangedParams || s.AttribValue != s.DefaultAttribValue)
                                    {
                                        isExtendedParam = false;
                                        XmlElement ele = ScannerConfigManager.GetParamXML(doc, s, out isExtendedParam);
                                        if (ele != null)
                                        {
                                            if (isExtendedParam)
                                            {
                                                extendedAttribListElement.AppendChild(ele);
                                            }
                                            dtlSubGroup2.AppendChild(ele);
                                        }
                                    }
                                }
                                // Groups one level deeper get no element. Their parameters are
                                // flattened into the enclosing detail2-group after its own
                                // parameters, and anything nested below them is not visited.
                                foreach (RFIDReaderTool.ConfigSettings.Models.Group v2 in scannerObj.PlugIn.ParamCat.MainGroup.Subgroups[p.Key].Subgroups[q.Key].Subgroups[rr.Name].Subgroups[v.Name].Subgroups[v1.Name].Subgroups.Values)
                                {
                                    foreach (RFIDReaderTool.ConfigSettings.Models.Parameter s in v2.Parameters)
                                    {
                                        if (!scnParams.OnlyChangedParams || s.AttribValue != s.DefaultAttribValue)
                                        {
                                            isExtendedParam = false;
                                            XmlElement ele = ScannerConfigManager.GetParamXML(doc, s, out isExtendedParam);
                                            if (ele != null)
                                            {
                                                if (isExtendedParam)
                                                {
                                                    extendedAttribListElement.AppendChild(ele);
                                                }
                                                dtlSubGroup2.AppendChild(ele);
                                            }
                                        }
                                    }
                                }
                                // The count is checked before the title and desc are added, so it
                                // counts only kept parameters. A level-2 group that kept none is
                                // dropped whole rather than left as an empty heading.
                                if (dtlSubGroup2.ChildNodes.Count > 0)
                                {
                                    dtlSubGroup2.AppendChild(dtlSubGroup2Title);
                                    dtlSubGroup2.AppendChild(dtlSubGroup2Desc);
                                    dtlSubGroup.AppendChild(dtlSubGroup2);
                                }
                            }
                            // The same rule applies one level up: a detail-group survives if it
                            // kept a parameter or a non-empty detail2-group. Its children come
                            // before its title and desc in document order.
                            if (dtlSubGroup.ChildNodes.Count > 0)
                            {
                                dtlSubGroup.AppendChild(dtlSubGroupTitle);
                                dtlSubGroup.AppendChild(dtlSubGroupDesc);
                                subGroup.AppendChild(dtlSubGroup);
                            }
                        }
                        // A sub-group is attached only if it kept a parameter or a non-empty
                        // detail-group. An unchanged sub-group vanishes from the report when
                        // OnlyChangedParams is on.
                        if (subGroup.ChildNodes.Count > 0)
                        {
                            subGroup.AppendChild(subGroupTitle);
                            subGroup.AppendChild(subGroupDesc);
                            mainGroup.AppendChild(subGroup);
                        }

                    }

                }
                if (mainGroup.ChildNodes.Count > 0)
                {
                    // Here desc is appended before title, the reverse of the order used at the
                    // lower levels.
                    mainGroup.AppendChild(mainGroupDesc);
                    mainGroup.AppendChild(mainGroupTitle);
                    attribListElement.AppendChild(mainGroup);
                }
                }
            }
            // Created once and used both to map the format code to a name and to turn prefix and
            // suffix value pairs into key codes.
            DataFormattingLib.DataFormatting dataF = new DataFormattingLib.DataFormatting();

            // Handle Scanner Data Format Parameters
            List<RFIDReaderTool.ConfigSettings.Models.Parameter> scnPramList = scannerObj.PlugIn.ParamCat.GetParameters();
            // Finds the data-format parameter by ID 235 in the flat parameter list; int.Parse on
            // the literal just yields 235. FirstOrDefault gives null when the catalog lacks it,
            // and dataFormatting then stays empty, so only the configuration name and the disable
            // entry are written below.
            RFIDReaderTool.ConfigSettings.Models.Parameter parm = scnPramList.Where(p => p.AttribID == int.Parse("235")).FirstOrDefault();
            string dataFormatting = "";
 
            if (parm != null)
            {
                // The stored value is a numeric code used as an index into DataFormmatingTypes,
                // and the resulting name is what the checks below search. int.Parse throws on a
                // non-numeric value. The lookup runs even when the value is the default, so prefix
                // and suffix entries can still appear.
                dataFormatting = dataF.DataFormmatingTypes[int.Parse(parm.AttribValue)];
            }
            // Only a changed format is written, with type B and its value replaced by the
            // looked-up name instead of the raw code.
            if (parm != null && parm.AttribValue != parm.DefaultAttribValue)
            {
                RFIDReaderTool.ConfigSettings.Models.Parameter p = new RFIDReaderTool.ConfigSettings.Models.Parameter();
                p.AttribID = int.Parse("235");
                p.AttribName = "Scan Data Format:";
                p.AttribTitle = "Scan Data Format:";
                p.AttribDesc = "Scan Data Format";
                p.AttribValueType = "B";
                p.AttribValue = dataFormatting;
                XmlElement ele = ScannerConfigManager.GetParamXML(doc, p, out isExtendedParam);
                endAttribListElement.AppendChild(ele);
            }
            // These are ordinal, case-sensitive substring tests, so one format name can trigger
            // several blocks. They run in the order prefix, suffix 1, suffix 2, which fixes their
            // order in end_attrib_list.
            if (dataFormatting.Contains("PREFIX"))
            {
                RFIDReaderTool.ConfigSettings.Models.Parameter prefix0 = scnPramList.Where(p => p.AttribID == int.Parse("99")).FirstOrDefault();
                RFIDReaderTool.ConfigSettings.Models.Parameter prefix1 = scnPramList.Where(p => p.AttribID == int.Parse("105")).FirstOrDefault();
                DataFormattingLib.ADFKeyCode adf = null;
                // The prefix is held in two catalog parameters, 99 and 105. Both must exist, and
                // an entry is written when either has changed. GetADFKeyCode combines the two
                // values into one key code, and the entry reports that code's Description under ID
                // 105 with type A.
                if (prefix0 != null && prefix1 != null)
                {
                    if (prefix0.AttribValue != prefix0.DefaultAttribValue || prefix1.AttribValue != prefix1.DefaultAttribValue)
                    {
                        dataF.GetADFKeyCode(prefix0.AttribValue, prefix1.AttribValue, out adf);
                        RFIDReaderTool.ConfigSettings.Models.Parameter prefix = new RFIDReaderTool.ConfigSettings.Models.Parameter();
                        prefix.AttribID = int.Parse("105");
                        prefix.AttribName = "Scan Data Prefix:";
                        prefix.AttribTitle = "Prefix:";
                        prefix.AttribDesc = "Scan Data Prefix";
                        prefix.AttribValueType = "A";
                        prefix.AttribValue = adf.Description;
                        XmlElement ele = ScannerConfigManager.GetParamXML(doc, prefix, out isExtendedParam);
                        endAttribListElement.AppendChild(ele);
                    }
                }
            }
            if (dataFormatting.Contains("SUFFIX1"))
            {
                // Suffix 1 follows the prefix pattern using parameters 98 and 104, and is reported
                // under ID 104.
                RFIDReaderTool.ConfigSettings.Models.Parameter suffix10 = scnPramList.Where(p => p.AttribID == int.Parse("98")).FirstOrDefault();
                RFIDReaderTool.ConfigSettings.Models.Parameter suffix11 = scnPramList.Where(p => p.AttribID == int.Parse("104")).FirstOrDefault();
                DataFormattingLib.ADFKeyCode adf = null;
                if (suffix10 != null && suffix11 != null)
                {
                    if (suffix10.AttribValue != suffix10.DefaultAttribValue || suffix11.AttribValue != suffix11.DefaultAttribValue)
                    {
                        dataF.GetADFKeyCode(suffix10.AttribValue, suffix11.AttribValue, out adf);
                        RFIDReaderTool.ConfigSettings.Models.Parameter suffix1 = new RFIDReaderTool.ConfigSettings.Models.Parameter();
                        suffix1.AttribID = int.Parse("104");
                        suffix1.AttribName = "Scan Data Suffix1:";
                        suffix1.AttribTitle = "Suffix1:";
                        suffix1.AttribDesc = "Scan Data Suffix1";
                        suffix1.AttribValueType = "A";
                        suffix1.AttribValue = adf.Description;
                        XmlElement ele = ScannerConfigManager.GetParamXML(doc, suffix1, out isExtendedParam);
                        endAttribListElement.AppendChild(ele);
                    }
                }
            }
            if (dataFormatting.Contains("SUFFIX2"))
            {
                // Suffix 2 uses parameters 100 and 106, and is reported under ID 106.
                RFIDReaderTool.ConfigSettings.Models.Parameter suffix20 = scnPramList.Where(p => p.AttribID == int.Parse("100")).FirstOrDefault();
                RFIDReaderTool.ConfigSettings.Models.Parameter suffix21 = scnPramList.Where(p => p.AttribID == int.Parse("106")).FirstOrDefault();
                DataFormattingLib.ADFKeyCode adf = null;
                if (suffix20 != null && suffix21 != null)
                {
                    if (suffix20.AttribValue != suffix20.DefaultAttribValue || suffix21.AttribValue != suffix21.DefaultAttribValue)
                    {
                        dataF.GetADFKeyCode(suffix20.AttribValue, suffix21.AttribValue, out adf);
                        RFIDReaderTool.ConfigSettings.Models.Parameter suffix2 = new RFIDReaderTool.ConfigSettings.Models.Parameter();
                        suffix2.AttribID = int.Parse("106");
                        suffix2.AttribName = "Scan Data Suffix2:";
                        suffix2.AttribTitle = "Suffix2:";
                        suffix2.AttribDesc = "Scan Data Suffix2";
                        suffix2.AttribValueType = "A";
                        suffix2.AttribValue = adf.Description;
                        XmlElement ele = ScannerConfigManager.GetParamXML(doc, suffix2, out isExtendedParam);
                        endAttribListElement.AppendChild(ele);
                    }
                }
            }
            // The configuration name entry is always written, whatever OnlyChangedParams says.
            RFIDReaderTool.ConfigSettings.Models.Parameter cfgNameParam = new RFIDReaderTool.ConfigSettings.Models.Parameter();
            cfgNameParam.AttribID = 616;
            cfgNameParam.AttribValueType = "S";
            cfgNameParam.AttribValue = scannerObj.ConfigName;

            // This entry is assembled by hand instead of through GetParamXML. Its children are id,
            // name, datatype, value and value_desc, with both value and value_desc set to
            // ConfigName.
            XmlElement attributeElemnt = doc.CreateElement("attribute");
            XmlElement cidElement = doc.CreateElement("id");
            XmlElement csValueTypeElement = doc.CreateElement("datatype");
            XmlElement cValueElement = doc.CreateElement("value");
            XmlElement cNameElement = doc.CreateElement("name");
            XmlElement cVDescElement = doc.CreateElement("value_desc");

            cidElement.InnerText = cfgNameParam.AttribID.ToString();
            cNameElement.InnerText = "Configuration Name:";
            csValueTypeElement.InnerText = cfgNameParam.AttribValueType.ToString();
            cValueElement.InnerText = cfgNameParam.AttribValue;
            cVDescElement.InnerText = cfgNameParam.AttribValue;
            attributeElemnt.AppendChild(cidElement);
            attributeElemnt.AppendChild(cNameElement);
            attributeElemnt.AppendChild(csValueTypeElement);
            attributeElemnt.AppendChild(cValueElement);
            attributeElemnt.AppendChild(cVDescElement);

            endAttribListElement.AppendChild(attributeElemnt);


            // This is appended after the configuration name, so when enabled it is the last entry
            // in end_attrib_list.
            if (scnParams.LastBarcodeDisableReading)
            {
                RFIDReaderTool.ConfigSettings.Models.Parameter p = new RFIDReaderTool.ConfigSettings.Models.Parameter();
                p.AttribID = 1000003;
                p.AttribName = "Disable Parameter Scanning:";
                p.AttribTitle = p.AttribName;
                p.AttribDesc = p.AttribName;
                p.AttribValueType = "F";
                p.AttribValue = "True";
                XmlElement ele = ScannerConfigManager.GetParamXML(doc, p, out isExtendedParam);
                endAttribListElement.AppendChild(ele);

            }
            // The lists are attached only now, after all their children are in place. They follow
            // whatever root already holds, in the order start, grouped parameters, end.
            root.AppendChild(startAttribListElement);
            root.AppendChild(attribListElement);
            root.AppendChild(endAttribListElement);
        }
    }
}
