/*
 * Loads a plug-in XML definition whose root is scanner-def into an in-memory model of its
 * metadata, supported models and a tree of parameter groups. Load reads the metadata and builds
 * PlugInName, collects every model element, then walks parameter-categories through the recursive
 * ProcessGroup. ProcessGroup turns each parameter element into a Parameter with ProcessAttribute,
 * which uses GetOptions for ENUM data and ProcessRange for RANGE data. Groups whose subtree keeps
 * no parameters are dropped. Load refreshes the shared TriggerParam list before parsing parameters
 * and calls ParamCat.LoadParams only after the whole tree is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using RFIDReaderTool.ConfigSettings.Helpers;

namespace RFIDReaderTool.ConfigSettings.Models
{
    public class PlugIn
    {
        /// <summary>
        /// Replaced by a fresh ParamCategory on every Load, so a second Load does not merge with
        /// the first.
        /// </summary>
        public ParamCategory ParamCat { get; set; } = new ParamCategory();

        public List<string> Models { get; } = new List<string>();

        public string Description { get; private set; } = "";

        public string Build { get; private set; } = "";

        public GlobalEnums.NGPluginTypes Type { get; set; } = GlobalEnums.NGPluginTypes.UNKNOWN;

        public string Firmware { get; private set; } = "";

        public string PlugInName { get; private set; } = "";

        public string ConfigName { get; set; } = "Untitled1";

        public string ConfigVersion { get; set; } = "001";

        public string ReleaseType { get; set; } = "";

        public string ReleaseDate { get; set; } = "";

        public string CombinedFirmwareName { get; set; } = "";

        public string PlugInFilePath { get; set; } = "";

        public PlugIn() : base()
        {
        }

        /// <summary>
        /// Writes the backing fields directly, bypassing the Name and Family property setters.
        /// </summary>
        public PlugIn(string Family, string PlugInName)
        {
            this.family = Family;
            this.name = PlugInName;
        }

        /// <summary>
        /// Single-letter release code set in Load from ReleaseType (S, B or C); for any other
        /// release type it keeps its previous value, "" on a new object.
        /// </summary>
        private string relType = "";

        private XDocument openProj;

        /// <summary>
        /// The hash is taken from the name field alone.
        /// </summary>
        public override int GetHashCode()
        {
            return name.GetHashCode();
        }
        public override string ToString()
        {
            return name;
        }
        /// <summary>
        /// Two plug-ins are equal when they have the same runtime type, Name, Family and padded
        /// Revision compared case-insensitively, and the same Type.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }

            PlugIn p = (PlugIn)obj;
            if ((string.Compare(Name, p.Name, true) == 0) && (string.Compare(Family, p.Family, true) == 0) && (string.Compare(Revision, p.Revision, true) == 0) && Type == p.Type)
            {
                return true;

            }

            return false;
        }

        

        /// <summary>
        /// Requires scanner-def as the root with a metadata child holding family, name, firmware,
        /// revision, release-type, release-date, description, build and combined-firmware with a
        /// name attribute; a missing element makes Element return null and the following .Value
        /// throws.
        /// </summary>
        public void Load(string fileOpenPath)
        {
            // Must run before the parameters are parsed, because ProcessAttribute flags trigger
            // values in this shared list.
            TriggerParam.LoadTriggerParamList();
            openProj = new XDocument();
            openProj = XDocument.Load(fileOpenPath);


            // Descendants finds metadata at any depth, while the reads guarded below go through
            // scanner-def/metadata directly.
            IEnumerable<XElement> metadataEle = openProj.Descendants("metadata");

            if (metadataEle.Elements("config-version").Count() > 0)
            {
                ConfigVersion = openProj.Element("scanner-def").Element("metadata").Element("config-version").Value;
            }

            if (metadataEle.Elements("config-name").Count() > 0)
            {
                ConfigName = openProj.Element("scanner-def").Element("metadata").Element("config-name").Value;
            }

            
            // With more than one metadata element, the fields end up holding the last one's
            // values.
            foreach (XElement metaEle in metadataEle)
            {
                family = metaEle.Element("family").Value;
                name = metaEle.Element("name").Value;
                Firmware = metaEle.Element("firmware").Value;
                // int.Parse throws FormatException if the revision text is not an integer.
                revision = int.Parse(metaEle.Element("revision").Value);
                ReleaseType = metaEle.Element("release-type").Value;
                ReleaseDate = metaEle.Element("release-date").Value;
                Description = metaEle.Element("description").Value;
                if (ReleaseType == "STANDARD")
                {
                    relType = "S";
                }
                else if (ReleaseType == "BETA")
                {
                    relType = "B";
                }
                else if (ReleaseType == "CUSTOM")
                {
                    relType = "C";
                }

                Build = metaEle.Element("build").Value;
                XElement combinedFW = metaEle.Element("combined-firmware");
                CombinedFirmwareName = combinedFW.Attribute("name").Value;
                var components = new Dictionary<string, string>();
                foreach (XElement e in combinedFW.Descendants("component"))
                {
                    string name = e.Attribute("name").Value;
                    if (name != null && name.Length > 0)
                    {
                        components.Add(name, e.Value);
                    }
                }
                // Example: family "FAM", name "N", release-type STANDARD and revision 7 give
                // "FAM-N-S-007".
                PlugInName = family + "-" + name + "-" + relType + "-" + revision.ToString().PadLeft(3, '0');
            }

            // Model elements are collected from anywhere in the document; clearing first keeps a
            // reload from adding to the old list.
            IEnumerable<XElement> modelsEle = openProj.Descendants("model");
            Models.Clear();
            foreach (XElement modelEle in modelsEle)
            {
                Models.Add(modelEle.Value);
            }

            IEnumerable<XElement> batchModeAttrib = from attribute in openProj.Descendants("attribute") where attribute.Attribute("id").Value == "RSM-BATCH-SIZE" select attribute;

            ParamCat = new ParamCategory();
            ParamCat.MainGroup = new Group();
            // Each top-level group under parameter-categories becomes a child of
            // ParamCat.MainGroup; any "&#xD;" text left in its description becomes a CRLF line
            // break.
            foreach (XElement group in openProj.Element("scanner-def").Element("parameter-categories").Elements("group"))
            {
                Group mainGrp = new Group
                {
                    Name = group.Attribute("name").Value,
                    Title = group.Element("title").Value,
                    Desc = group.Element("desc").Value.Replace("&#xD;", "\r\n")
                    
                };

                // The group is passed both as the group being filled and as the top-level group,
                // so every parameter in its subtree records this top-level name.
                int paramCnt = ProcessGroup(group, ref mainGrp, mainGrp);

                // A top-level group is added only if it or one of its subgroups kept at least one
                // parameter.
                if (paramCnt > 0)
                {
                    ParamCat.MainGroup.Subgroups.Add(group.Attribute("name").Value, mainGrp);
                }
            }

            PlugInFilePath = fileOpenPath;

            // Runs last, once the whole group tree is in place.
            ParamCat.LoadParams();

        }

        /// <summary>
        /// Returns the number of parameters kept in this group and all nested groups; for example,
        /// 2 kept here plus a subgroup keeping 3 gives 5. Each subgroup must have a style element
        /// with a ui-type attribute.
        /// </summary>
        private int ProcessGroup(XElement grpElement, ref Group grp, Group mainGroup)
        {
            int count = 0;

            foreach (XElement paramElement in grpElement.Elements("parameter"))
            {
                bool result = ProcessAttribute(paramElement, ref grp.Parameters, mainGroup.Name);
                if (result)
                {
                    count++;
                }
            }

            foreach (XElement subGroup in grpElement.Elements("group"))
            {
                Group subGrp = new Group
                {
                    Name = subGroup.Attribute("name").Value,
                    Title = subGroup.Element("title").Value
                    
                };

                subGrp.UIType = subGroup.Element("style").Attribute("ui-type").Value;

                // mainGroup is passed on unchanged, so parameters at any depth report the
                // top-level group's name.
                int numParams = ProcessGroup(subGroup, ref subGrp, mainGroup);

                // Empty subgroups are left out, but their count of zero is still added below.
                if (numParams > 0)
                {
                    grp.Subgroups.Add(subGroup.Attribute("name").Value, subGrp);
                }

                count += numParams;
            }

            return count;

        }
        /// <summary>
        /// Builds a Parameter from a parameter element and adds it to paramObj; it returns false
        /// only when the id is in ScannerConfigManager.skipAttribs. The id, value-type, name and
        /// permission attributes, default-value and options/data-type are read before that check,
        /// so even a skipped element must have them.
        /// </summary>
        private bool ProcessAttribute(XElement ele, ref List<Parameter> paramObj, string groupDesc)
        {
            string ValueAttribID = ele.Attribute("id").Value;
            string ValueAttrType = ele.Attribute("value-type").Value;
            string ValueAttrName = ele.Attribute("name").Value;
            string ValueAttrUserCli = ele.Attribute("permission").Value;
            string ValueAttrDefValue = ele.Element("default-value").Value as string;
            string ValueAttrDataType = ele.Element("options").Attribute("data-type").Value;
            string _defValue = ValueAttrDefValue;

            if (ScannerConfigManager.skipAttribs.Contains(ValueAttribID))
            {
                return false;
            }


            // The parameter with id 616 also sets the plug-in's ConfigName from its default value;
            // the match is on the exact id text.
            if (ele.Attribute("id").Value == 616.ToString())
            {
                ConfigName = _defValue;
            }
            // ParamXml holds an attrib_list with this single attribute and its default as the
            // value.
            string xmlData = CreateXMLAttribute(ValueAttribID, ValueAttrType, _defValue);
            var paramItem = new Parameter
            {
                ParamXml = xmlData,
                AttribID = int.Parse(ValueAttribID),
                AttribName = ValueAttrName,
                AttribPermission = ValueAttrUserCli,
                AttribDataType = ValueAttrDataType,
                AttribValueType = ValueAttrType,
                AttribValue = ValueAttrDefValue
            };
            paramItem.AttribGroup = groupDesc;
            paramItem.DefaultAttribValue = ValueAttrDefValue;

            paramItem.AttribTitle = ele.Element("title").Value;
            paramItem.AttribDesc = ele.Element("desc").Value;

            // The description falls back to the title, and if both are empty, to the attribute
            // name.
            if (paramItem.AttribDesc.Length == 0 && paramItem.AttribTitle.Length > 0)
            {
                paramItem.AttribDesc = paramItem.AttribTitle;
            }
            if (paramItem.AttribDesc.Length == 0 && paramItem.AttribTitle.Length == 0)
            {
                paramItem.AttribDesc = paramItem.AttribName;
            }

            if (paramItem.AttribDataType == "ENUM")
            {
                // For the PARAM_COUNTRY_OF_OPERATION id the option list is sorted as well;
                // otherwise it keeps the order from GetOptions.
                if (paramItem.AttribID == PARAM_COUNTRY_OF_OPERATION)
                {
                    ParamOption comboItem = new ParamOption();
                    // GetOptions replaces comboItem with the option whose value equals the
                    // default; if none matches, the empty ParamOption stays and only gets the Id
                    // set below.
                    GetOptions(ele.Element("options"), ref paramItem, ref comboItem);
                    comboItem.Id = paramItem.AttribValue;
                    paramItem.ComboValues.AddRange(paramItem.AttribValuesList.Values);
                    paramItem.ComboValues.Sort();
                    paramItem.CurrentItem = comboItem;
                }
                else
                {
                    ParamOption comboItem = new ParamOption();
                    GetOptions(ele.Element("options"), ref paramItem, ref comboItem);
                    comboItem.Id = paramItem.AttribValue;
                    paramItem.ComboValues.AddRange(paramItem.AttribValuesList.Values);
                    paramItem.CurrentItem = comboItem;
                }

                // Id 1509's options are copied into the static AllLinkProfileComboValues, shared
                // by all Parameter objects and replaced on each Load.
                if (ele.Attribute("id").Value == 1509.ToString())
                {
                    RFIDReaderTool.ConfigSettings.Models.Parameter.AllLinkProfileComboValues.Clear();
                    RFIDReaderTool.ConfigSettings.Models.Parameter.AllLinkProfileComboValues.AddRange(paramItem.AttribValuesList.Values);
                }
            }
            else if (paramItem.AttribDataType == "RANGE")
            {
                // Only Max, Min, Stepper and Measure are requested here; each call still parses
                // min, max and stepper as integers.
                paramItem.MaxAttribValue = ProcessRange("Max", ele);
                paramItem.MinAttribValue = ProcessRange("Min", ele);
                string stepper = ProcessRange("Stepper", ele);
                string measurement = ProcessRange("Measure", ele);

                paramItem.RangeMin = Convert.ToInt32(paramItem.MinAttribValue);
                paramItem.RangeMax = Convert.ToInt32(paramItem.MaxAttribValue);
                paramItem.RangeCurrentValue = Convert.ToInt32(paramItem.DefaultAttribValue);
                // The default is rewritten as plain integer text, for example "05" becomes "5".
                paramItem.DefaultAttribValue = paramItem.RangeCurrentValue.ToString();
                paramItem.RangeDefaultValue = paramItem.RangeCurrentValue;
                paramItem.RangeStep = Convert.ToInt32(stepper);
                paramItem.RangeMeasurement = measurement;
                paramItem.RangeText = paramItem.RangeCurrentValue.ToString();
            }
            else if (paramItem.AttribDataType == "FLAG")
            {
                // Only the exact text "1" checks the box.
                paramItem.CheckBoxValue = paramItem.AttribValue == "1";
            }

            ////Check for Trigger options
            if (TriggerParam.TriggerParamList.ContainsKey(paramItem.AttribID))
            {
                // Enables the trigger value equal to this parameter's value, if the shared list
                // has this parameter and value.
                if (TriggerParam.TriggerParamList[paramItem.AttribID].TriggerParamValueList.ContainsKey(paramItem.AttribValue))
                {
                    TriggerParam.TriggerParamList[paramItem.AttribID].TriggerParamValueList[paramItem.AttribValue].Enable = true;
                }
            }

            // Mark Changed parameter
            if (paramItem.AttribValue != paramItem.DefaultAttribValue)
            {
                // With AttribValue set to the default at creation, this flag appears only when the
                // two differ in text, such as a RANGE default rewritten above.
                paramItem.ChangedFromDefault = ScannerParams.ValueChangedFlag;

            }
            else
            {
                paramItem.ChangedFromDefault = "";
            }

            // The id is prefixed after the fallbacks: id 12 with description "Beep" gives " [12]
            // Beep".
            paramItem.AttribDesc = " [" + paramItem.AttribID.ToString() + "] " + paramItem.AttribDesc;

            // Id 1631 is the only parameter whose AttribEnabled is forced to true here.
            if (ele.Attribute("id").Value == 1631.ToString())
            {
                paramItem.AttribEnabled = true;
            }

            paramObj.Add(paramItem);


            return true;

        }
        /// <summary>
        /// Example: id "5", type "B", value "1" give attrib_list, attribute,
        /// &lt;id&gt;5&lt;/id&gt;, &lt;datatype&gt;B&lt;/datatype&gt;, &lt;value&gt;1&lt;/value&gt;
        /// and the closing tags, one per line.
        /// </summary>
        private string CreateXMLAttribute(string id, string attrDataType, string val)
        {
            string ret = "<attrib_list>" + Environment.NewLine;
            ret += "<attribute>" + Environment.NewLine;
            ret += ("<id>" + id + "</id>" + Environment.NewLine);
            ret += ("<datatype>" + attrDataType + "</datatype>" + Environment.NewLine);
            ret += ("<value>" + val + "</value>" + Environment.NewLine);
            ret += "</attribute>" + Environment.NewLine;
            ret += "</attrib_list>" + Environment.NewLine;
            return ret;
        }
        /// <summary>
        /// Returns the requested range field as text, or null for an unknown type; min, max and
        /// stepper are always parsed first, so they must exist and be integers for every type.
        /// </summary>
        private string ProcessRange(string type, XElement elemnt)
        {
            string result = null;
            int min = Convert.ToInt32(elemnt.Element("options").Element("min").Attribute("value").Value);
            int max = Convert.ToInt32(elemnt.Element("options").Element("max").Attribute("value").Value);
            int stepper = Convert.ToInt32(elemnt.Element("options").Element("stepper").Attribute("value").Value);

            switch (type)
            {
                case "Measure":
                    result = elemnt.Element("options").Element("measurement").Attribute("value").Value;
                    break;
                case "Stepper":
                    result = elemnt.Element("options").Element("stepper").Attribute("value").Value;
                    break;
                case "Max":
                    result = elemnt.Element("options").Element("max").Attribute("value").Value;
                    break;
                case "Min":
                    result = elemnt.Element("options").Element("min").Attribute("value").Value;
                    break;
                case "Mid":
                    // Integer midpoint rounded up to the next multiple of stepper: min 0, max 11,
                    // stepper 4 gives 5, then 8. A stepper of 0 throws DivideByZeroException.
                    int mid = (min + max) / 2;
                    if (mid % stepper != 0)
                    {
                        do
                        {
                            ++mid;
                        } while (mid % stepper != 0);

                        result = mid.ToString();
                    }
                    else
                    {
                        result = mid.ToString();
                    }
                    break;
                case "Def":
                    result = elemnt.Element("default-value").Value;
                    break;
                case "All_Change":
                    ////special case to make all parameter with range have some values different from default
                    if (elemnt.Element("default-value").Value == min.ToString())
                    {
                        result = (min + stepper).ToString();
                    }
                    else
                    {
                        result = elemnt.Element("options").Element("min").Attribute("value").Value;
                    }
                    break;
                default:
                    break;
            }


            return result;
        }

        /// <summary>
        /// Fills the parameter's option values from option elements, sorted by their value text, so
        /// "10" comes before "2". selectedItem becomes the option whose value equals
        /// DefaultAttribValue. The validation, choice and info lists are cleared and refilled from
        /// the value attributes of their elements.
        /// </summary>
        private void GetOptions(XElement elemnt, ref RFIDReaderTool.ConfigSettings.Models.Parameter paramObj, ref ParamOption selectedItem)
        {


            IOrderedEnumerable< XElement> Options = (from XElement elm in elemnt.Descendants("option") orderby elm.Attribute("value").Value select elm);
            paramObj.AttribValuesList.Clear();
            foreach (XElement e in Options)
            {
                string valueAttrib = e.Attribute("value").Value;
                string valueDesc = e.Element("caption").Value;
                var comboItem = new ParamOption { Id = valueAttrib, Description = valueDesc };
                paramObj.AttribValuesList.Add(valueAttrib, comboItem);
                if (valueAttrib == paramObj.DefaultAttribValue)
                {
                    selectedItem = comboItem;
                }

            }


            paramObj.AttribValidationOptions.Clear();
            foreach (XElement item in from XElement elm in elemnt.Descendants("validation") select elm)
            {
                paramObj.AttribValidationOptions.Add(item.Attribute("value").Value);
            }

            paramObj.AttribChoiceOptions.Clear();
            foreach (XElement item in from XElement elm in elemnt.Descendants("choice") select elm)
            {
                paramObj.AttribChoiceOptions.Add(item.Attribute("value").Value);
            }

            paramObj.AttribInfoOptions.Clear();
            foreach (XElement item in from XElement elm in elemnt.Descendants("info") select elm)
            {
                paramObj.AttribInfoOptions.Add(item.Attribute("value").Value);
            }

        }

        private string family;
        /// <summary>
        /// Not set by Load.
        /// </summary>
        public double RSMVersion 
        { 
            get { return rsmVersion;  }
            set { rsmVersion = value; } 
        }

        public string Name 
        {
            get
            {
                return name;
            }

            set
            {
                if (name != "")
                {
                    name = value;
                }
            }
        

        }

        public string Family
        {
            get
            {
                return family;
            }

            set
            {
                if (family != "")
                {
                    family = value;
                }
            }

        }
        /// <summary>
        /// Family and name joined by a hyphen, without release type or revision.
        /// </summary>
        public string FullName
        {
            get
            {
                return $"{family}-{name}";
            }

        }

        private int revision;
        /// <summary>
        /// The getter pads to three digits: 7 gives "007", 1234 stays "1234". The setter ignores
        /// values of zero or less and throws FormatException for non-numeric text.
        /// </summary>
        public string Revision { get { return revision.ToString().Trim().PadLeft(3, '0'); }
            set
            {
                if (Convert.ToInt32(value) > 0)
                {
                    revision = Convert.ToInt32(value);
                }
            }
        }

        private const int PARAM_COUNTRY_OF_OPERATION = 1583;
        private double rsmVersion;
        private string name = "";
        /// <summary>
        /// Not set anywhere in this class except through PictureFile.
        /// </summary>
        private string pictureFile;

        public string PictureFile
        {
            get { return pictureFile; }
            set { pictureFile = value; }
        }
    }
}
