/*
 * Stores application settings in a user.config XML file under the directory given by AppDataPath,
 * laid out like a standard .NET user config: a configSections block that declares a userSettings
 * group with six sections, then a userSettings element holding one child element per section. On
 * load, GetPropertyValues sends each property through GetSetting. Five named list settings are
 * parsed from XML into static lists on ComunityCtrl, Utilities, IdentificationCtrl and
 * ImportantNoticeLoalData, and the property itself gets an empty string. Every other property is
 * read as plain text or as a string array. On save, SetSetting rebuilds those XML blocks from the
 * same static lists, and the whole document is written back once. The document is cached in xmlDoc
 * and built lazily by XMLConfig, and Reset clears the cache.
 */
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Model.ImportantNotice;
using PrintScanHub.Controller.Device;
using PrintScanHub.Controller.ImportantNotice;
using PrintScanHub.Controller.PullScan;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Xml;

namespace PrintScanHub.Common
{
    public class PortableSettingsProviderEx : SettingsProvider, IApplicationSettingsProvider
    {
        /// <summary>
        /// Cached settings document. It stays null until XMLConfig is first read, and again after
        /// Reset. CreateNode and the Set* builders use it directly, so they only work after
        /// XMLConfig has created it.
        /// </summary>
        private XmlDocument xmlDoc;

        /// <summary>
        /// Name of the module element that holds every ordinary setting, and the name attribute of
        /// its section declaration. This value and the five that follow are put into XPath
        /// expressions without quotes, like "//" + APPNODE, so each must be a valid element name.
        /// </summary>
        private string APPNODE = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".Properties.Settings";

        /// <summary>
        /// Module element that holds the SNMPSettings setting, which is built from
        /// ComunityCtrl.m_ListCommunityData.
        /// </summary>
        private string COMMUNITYNODE = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".Controller.Device.CommunitySettingHelper";

        /// <summary>
        /// Module element that holds the DefaultScanIcon setting, which is built from
        /// Utilities.m_ProviderListScanIconSettingData.
        /// </summary>
        private string SCANICONNODE = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".Common.ScanIconSettingHelper";
        /// <summary>
        /// Module element that holds the IdentificationSettings setting, which is built from
        /// IdentificationCtrl.m_ListIdentificationData.
        /// </summary>
        private string IDENTIFICATION_NODE = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".Common.IdentifcationSettingHelper";
        /// <summary>
        /// Module element that holds the ImportantNoticeSettings setting, which is built from
        /// ImportantNoticeLoalData.m_ListImportantNoticeData.
        /// </summary>
        private string IMPORTANCE_NOTICE_NODE = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".Common.ImportantSettingHelper";

        /// <summary>
        /// Module element that holds the ScanIconSettingCurrent setting, which is built from
        /// Utilities.m_ScanSettingCurrentList.
        /// </summary>
        private string SCANICONCURRENTNODE = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".Common.ScanIconSettingCurrentHelper";


        #region IApplicationSettingsProvider

        /// <summary>
        /// Drops the cached document without saving it. The next XMLConfig access reloads the file
        /// from disk, so any in-memory changes not yet saved are lost.
        /// </summary>
        public void Reset(SettingsContext context)
        {
            xmlDoc = null;
        }

        /// <summary>
        /// Earlier settings versions are not kept, so any call to this method throws.
        /// </summary>
        public SettingsPropertyValue GetPreviousVersion(SettingsContext context, SettingsProperty property)
        {
            throw new NotImplementedException("Not supported.");
        }

        /// <summary>
        /// Upgrading from an earlier settings version is not offered, and any call throws.
        /// </summary>
        public void Upgrade(SettingsContext context,
            SettingsPropertyCollection properties)
        {
            throw new NotImplementedException("Not supported.");
        }

        #endregion

        /// <summary>
        /// Passes ApplicationName, the assembly name, to the base class instead of the incoming
        /// name, so the provider's Name always equals the assembly name.
        /// </summary>
        public override void Initialize(string name,
            System.Collections.Specialized.NameValueCollection config)
        {
            // This references the ApplicationName property to automatically 
            // pick up the name of the app.
            base.Initialize(ApplicationName, config);
        }

        /// <summary>
        /// Always reports the executing assembly's name. Writes to this property are ignored, so
        /// callers cannot change it.
        /// </summary>
        public override string ApplicationName
        {
            get
            {
                // This returns the name of the executing .exe.
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            }
            set
            {
                // Do nothing.
            }
        }

        /// <summary>
        /// File name joined to GetAppPath for both load and save. A subclass can override it to use
        /// another file.
        /// </summary>
        public virtual string GetSettingsFilename()
        {
            return "user.config";
        }

        /// <summary>
        /// Base directory for the settings file, taken from AppDataPath with an empty argument. It
        /// is virtual so a subclass can point the provider elsewhere.
        /// </summary>
        public virtual string GetAppPath()
        {
            return AppDataPath.GetBasePath(string.Empty);
        }

        /// <summary>
        /// Gets property values 
        /// </summary>
        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext sContext, SettingsPropertyCollection settingsColl)
        {
            // Builds one value per requested property. Each value is marked not dirty, so a
            // freshly loaded value is not treated as changed.
            SettingsPropertyValueCollection svc = new SettingsPropertyValueCollection();
            SettingsPropertyValue spv;

            foreach (SettingsProperty sp in settingsColl)
            {
                spv = new SettingsPropertyValue(sp);

                spv.IsDirty = false;

                // GetSetting returns plain text, a StringCollection or an empty string. For the
                // five list settings the real data goes into static lists and the serialized value
                // is the empty string.
                spv.SerializedValue = GetSetting(sp);

                // Only a non-empty StringCollection is placed straight into PropertyValue. For
                // text, empty strings and empty collections, PropertyValue is left for the
                // framework to deserialize from SerializedValue when it is first read.
                if ((spv.SerializedValue is StringCollection) && (((StringCollection)spv.SerializedValue).Count > 0))
                {
                    spv.PropertyValue = spv.SerializedValue;
                }

                svc.Add(spv);
            }

            return svc;
        }

        /// <summary>
        /// Writes each value into the cached document first and then saves the whole document once.
        /// Values that are not dirty are written too, so every list setting is rebuilt from its
        /// static list on each save.
        /// </summary>
        public override void SetPropertyValues(SettingsContext sContext,
            SettingsPropertyValueCollection settingsColl)
        {
            // Iterate through the properties that have been set.
            foreach (SettingsPropertyValue spv in settingsColl)
            {
                SetSetting(spv);
            }

            // Persist the data on disk by calling the Save() method of the XML doc.
            try
            {
                // Saves to the same path XMLConfig loaded from. If the save fails the error is
                // logged and not rethrown: the caller is not told, and the changes stay only in
                // memory.
                XMLConfig.Save(Path.Combine(GetAppPath(), GetSettingsFilename()));
            }
            catch (Exception DEx)
            {
                Logger.WriteError(DEx);
            }
        }

        /// <summary>
        /// Lazily creates the cached document. If the file exists it is loaded as it is. If not, a
        /// skeleton is built with the declaration, a configuration root, the userSettings section
        /// group listing all six sections, and one empty module element per section. xmlDoc is
        /// assigned before the try, so after a logged failure the partly built document stays
        /// cached and is not reloaded until Reset.
        /// </summary>
        private XmlDocument XMLConfig
        {
            get
            {
                // Create the XML document.
                if (xmlDoc == null)
                {
                    // Load the XML document from the specific file.
                    xmlDoc = new XmlDocument();
                    try
                    {
                        string pathConfig = Path.Combine(GetAppPath(), GetSettingsFilename());
                        // Only a fixed message is logged here; the path itself is not written to
                        // the log.
                        Logger.WriteInfo("pathConfig : ");

                        if (File.Exists(pathConfig))
                        {
                            Logger.WriteInfo("pathConfig exist");

                            // An existing file is kept as found. If it lacks sections or module
                            // elements, those are added later by PrepareConfigSectionsGroup and
                            // SetSetting when a setting is written.
                            xmlDoc.Load(pathConfig);
                            Logger.WriteInfo("xmlDoc loaded : {0} chars", xmlDoc.InnerXml.Length);
                        }
                        else
                        {
                            Logger.WriteInfo("pathConfig not exist create new userconfig");

                            // Create a new config XML document for Init load. 
                            XmlDeclaration xmldecl;
                            // The declaration must be appended before the root element, so that it
                            // ends up as the first node of the document.
                            xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                            xmlDoc.AppendChild(xmldecl);
                            XmlElement root = xmlDoc.CreateElement("configuration");
                            xmlDoc.AppendChild(root);

                            //Create repeat module
                            XmlElement nodeConfigRoot = xmlDoc.CreateElement("configSections");
                            // PrependChild makes configSections the first child of configuration,
                            // ahead of the userSettings element added below.
                            xmlDoc.DocumentElement.PrependChild(nodeConfigRoot);
                            XmlElement groupNode = xmlDoc.CreateElement("sectionGroup");
                            groupNode.SetAttribute("name", "userSettings");
                            groupNode.SetAttribute("type", "System.Configuration.UserSettingsGroup");
                            nodeConfigRoot.AppendChild(groupNode);

                            // All six sections are declared in a fixed order. They share one type
                            // string through CreateNode and differ only in their name attribute.
                            groupNode.AppendChild(CreateNode(APPNODE));
                            groupNode.AppendChild(CreateNode(COMMUNITYNODE));
                            groupNode.AppendChild(CreateNode(SCANICONNODE));
                            groupNode.AppendChild(CreateNode(IDENTIFICATION_NODE));
                            groupNode.AppendChild(CreateNode(IMPORTANCE_NOTICE_NODE));
                            groupNode.AppendChild(CreateNode(SCANICONCURRENTNODE));


                            // Holds one module element per section. The setting elements inside
                            // them are created on the first save by SetSetting.
                            XmlElement userSetting = xmlDoc.CreateElement("userSettings");
                            xmlDoc.DocumentElement.AppendChild(userSetting);

                            // Empty module for ordinary settings. SetSetting appends plain setting
                            // elements here and does not create this element if it is missing.
                            XmlElement node = xmlDoc.CreateElement(APPNODE);
                            userSetting.AppendChild(node);

                            // Empty module for the SNMPSettings setting element.
                            XmlElement node2 = xmlDoc.CreateElement(COMMUNITYNODE);
                            userSetting.AppendChild(node2);

                            // Empty module for the DefaultScanIcon setting element.
                            XmlElement node3 = xmlDoc.CreateElement(SCANICONNODE);
                            userSetting.AppendChild(node3);

                            // Empty module for the IdentificationSettings setting element.
                            XmlElement node4 = xmlDoc.CreateElement(IDENTIFICATION_NODE);
                            userSetting.AppendChild(node4);

                            // Empty module for the ImportantNoticeSettings setting element.
                            XmlElement node5 = xmlDoc.CreateElement(IMPORTANCE_NOTICE_NODE);
                            userSetting.AppendChild(node5);

                            // Empty module for the ScanIconSettingCurrent setting element.
                            XmlElement node6 = xmlDoc.CreateElement(SCANICONCURRENTNODE);
                            userSetting.AppendChild(node6);
                        }

                    }
                    catch (Exception ex)
                    {
                        Logger.WriteError(ex);
                    }
                }
                // Returns the cached document, whether it was just loaded, just built, or built
                // earlier.
                return xmlDoc;
            }
        }

        /// <summary>
        /// Create setting.config module name for reader / writer 
        /// </summary>
        /// <param name="NODE"></param>
        /// <returns></returns>
        private XmlElement CreateNode(string NODE)
        {
            // Builds one section declaration with the given name and fixed type and permission
            // attributes. It uses xmlDoc directly, so it must only be called once XMLConfig has
            // created the document.
            XmlElement childNode = xmlDoc.CreateElement("section");
            childNode.SetAttribute("name", NODE);
            childNode.SetAttribute("type", "System.Configuration.ClientSettingsSection, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
            childNode.SetAttribute("allowExeDefinition", "MachineToLocalUser");
            childNode.SetAttribute("requirePermission", "false");

            return childNode;
        }

        // Return setting Object 
        private object GetSetting(SettingsProperty setProp)
        {
            // Chooses the reader by an exact, case-sensitive match on the property name, and any
            // name not in the list goes to GetSettingSerialized. If any reader throws, the error
            // is logged and an empty string is returned, so loading goes on with the next property
            // instead of failing.
            try
            {
                #region Snmp settings
                if (setProp.Name.ToString() == "SNMPSettings")
                {
                    // The five list readers below return an empty string when they parse stored
                    // XML, and fill a static list as a side effect.
                    return GetSnmpSettings(setProp);
                }
                #endregion
                #region Default scan icon settings
                else if (setProp.Name.ToString() == "DefaultScanIcon")
                {
                    return GetDefaultScanIcon(setProp);
                }
                #endregion
                #region Identification settings
                else if (setProp.Name.ToString() == "IdentificationSettings")
                {
                    return GetIdentificationSettings(setProp);
                }
                #endregion
                #region Important notice settings
                else if (setProp.Name.ToString() == "ImportantNoticeSettings")
                {
                    return GetImportanceNoticeSettings(setProp);
                }
                #endregion
                else if (setProp.Name.ToString() == "ScanIconSettingCurrent")
                {
                    return GetScanIconSettingsCurrent(setProp);
                }
                else
                {
                    // Plain settings, read either as text or as an XML string array.
                    return GetSettingSerialized(setProp);
                }
            }
            catch (Exception dex)
            {
                Logger.WriteError(dex);
                // An empty string becomes the serialized value of the property that failed. Any
                // static list the failed reader had not yet replaced keeps its old contents.
                return "";
            }

        }

        /// <summary>
        /// Finds the setting element by name anywhere in the document and expects the layout
        /// setting, then value, then ArrayOfImportantNoticeSettingData. The name is placed inside
        /// single quotes in the XPath text.
        /// </summary>
        private object GetImportanceNoticeSettings(SettingsProperty setProp)
        {
            XmlNode SelectNote = XMLConfig.SelectSingleNode("//setting[@name='" + setProp.Name + "']");
            XmlNode SelectFirstNote = null;

            // If no setting element exists yet, the default value from the property metadata is
            // returned and ImportantNoticeLoalData is left untouched.
            if (SelectNote != null) { SelectFirstNote = SelectNote.FirstChild; } else { return ValueNoteSettings(setProp); }

            if (SelectFirstNote != null)
            {
                if (SelectFirstNote.Name == "value")
                {
                    // The array element must be the first child of value. If the first child has
                    // any other name, nothing is parsed and the static list keeps its contents.
                    XmlNode ImportantNoticeNote = SelectFirstNote.FirstChild;

                    if (ImportantNoticeNote.Name == "ArrayOfImportantNoticeSettingData")
                    {
                        // Check data node 
                        XmlNodeList listImportantNoticeImportant = ImportantNoticeNote.SelectNodes("ImportantNoticeSettingData");
                        // Replaces ImportantNoticeLoalData.m_ListImportantNoticeData with the
                        // entries parsed from the file.
                        GetArrayImportainNotice(listImportantNoticeImportant);
                    }
                }
            }
            // The property gets an empty string; the real data is now in the static list.
            return "";
        }

        /// <summary>
        /// Same lookup as the important-notice reader, but it expects
        /// ArrayOfIdentificationSettingData and fills IdentificationCtrl.m_ListIdentificationData.
        /// </summary>
        private object GetIdentificationSettings(SettingsProperty setProp)
        {
            XmlNode SelectNote = XMLConfig.SelectSingleNode("//setting[@name='" + setProp.Name + "']");
            XmlNode SelectFirstNote = null;

            // A missing setting element gives the property's default value, and the identification
            // list is not changed.
            if (SelectNote != null) { SelectFirstNote = SelectNote.FirstChild; } else { return ValueNoteSettings(setProp); }

            if (SelectFirstNote != null)
            {
                if (SelectFirstNote.Name == "value")
                {
                    XmlNode DefaultScanIconNote = SelectFirstNote.FirstChild;

                    if (DefaultScanIconNote.Name == "ArrayOfIdentificationSettingData")
                    {
                        // Check data node 
                        XmlNodeList listIdentificationNote = DefaultScanIconNote.SelectNodes("IdentificationSettingData");
                        // Each IdentificationSettingData child becomes one entry. An array element
                        // with no children leaves the static list empty.
                        GetArrayIdentification(listIdentificationNote);
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Reads the DefaultScanIcon setting. It expects ArrayOfScanIconSettingData and fills
        /// Utilities.m_ProviderListScanIconSettingData.
        /// </summary>
        private object GetDefaultScanIcon(SettingsProperty setProp)
        {
            XmlNode SelectNote = XMLConfig.SelectSingleNode("//setting[@name='" + setProp.Name + "']");
            XmlNode SelectFirstNote = null;

            // A missing setting element gives the property's default value, and the scan icon list
            // is not changed.
            if (SelectNote != null) { SelectFirstNote = SelectNote.FirstChild; } else { return ValueNoteSettings(setProp); }

            if (SelectFirstNote != null)
            {
                if (SelectFirstNote.Name == "value")
                {
                    XmlNode DefaultScanIconNote = SelectFirstNote.FirstChild;

                    if (DefaultScanIconNote.Name == "ArrayOfScanIconSettingData")
                    {
                        // Check data node 
                        XmlNodeList listCommunityNote = DefaultScanIconNote.SelectNodes("ScanIconSettingData");
                        GetArrayScanIcon(listCommunityNote);
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Reads the SNMPSettings setting into ComunityCtrl.m_ListCommunityData. It expects value,
        /// then ArrayOfSNMPSettingData, then SNMPSettingData items.
        /// </summary>
        private object GetSnmpSettings(SettingsProperty setProp)
        {
            XmlNode SelectNote = XMLConfig.SelectSingleNode("//setting[@name='" + setProp.Name + "']");
            XmlNode SelectFirstNote = null;

            if (SelectNote != null) { SelectFirstNote = SelectNote.FirstChild; } else { return ValueNoteSettings(setProp); }

            if (SelectFirstNote != null)
            {
                if (SelectFirstNote.Name == "value")
                {
                    XmlNode CommunityNote = SelectFirstNote.FirstChild;

                    // A value element with no child skips parsing, so an empty stored value
                    // returns an empty string and leaves the community list as it was.
                    if (CommunityNote != null)
                    {
                        if (CommunityNote.Name == "ArrayOfSNMPSettingData")
                        {
                            // Check data node 
                            XmlNodeList listCommunityNote = CommunityNote.SelectNodes("SNMPSettingData");
                            GetArraySnmp(listCommunityNote);
                        }
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Reads a plain setting by its SerializeAs mode. String settings return the text of the
        /// value element. Any other mode deserializes the value's inner XML as a string array, and
        /// returns it only for StringCollection properties.
        /// </summary>
        private object GetSettingSerialized(SettingsProperty setProp)
        {
            SettingsSerializeAs PropertyFormat = setProp.SerializeAs;
            XmlNode SelectNote;

            // The enum is compared by its name, so Xml, Binary and ProviderSpecific all take the
            // array branch below.
            if (PropertyFormat.ToString() == "String") // check Data serialized 
            {
                // return value in string format  (PathCapture,FileName)
                SelectNote = XMLConfig.SelectSingleNode("//setting[@name='" + setProp.Name + "']");

                // FirstChild is the value element. For example, <setting
                // name="X"><value>abc</value></setting> returns "abc".
                if ((SelectNote != null) && (SelectNote.FirstChild != null))
                {
                    Logger.WriteInfo("SelectNote.FirstChild.InnerText name :{0} / value :{1}", setProp.Name, SelectNote.FirstChild.InnerText);

                    return SelectNote.FirstChild.InnerText;
                }
                else
                {
                    // Falls back to the property's default when the setting element or its value
                    // child is missing.
                    return ValueNoteSettings(setProp);
                }
            }

            else  // return it the deserializable object.   (IPAddress list)
            {
                string propType = setProp.PropertyType.ToString();
                // This branch has no fallback to the default: the setting element and its child
                // must exist. If they don't, the exception reaches GetSetting, which logs it and
                // returns an empty string.
                string propXMLData = XMLConfig.SelectSingleNode("//setting[@name='" + setProp.Name + "']").FirstChild.InnerXml;
                // An XmlSerializer for string[] reads an ArrayOfString root with string children.
                // For example, <ArrayOfString><string>a</string><string>b</string></ArrayOfString>
                // gives {"a","b"}.
                System.Xml.Serialization.XmlSerializer xmlSer = new System.Xml.Serialization.XmlSerializer(typeof(string[]));

                // The inner XML is read as an element fragment, and DTD processing is prohibited
                // for that read.
                string[] PropertyValues = (string[])xmlSer.Deserialize(new XmlTextReader(propXMLData, XmlNodeType.Element, null) { DtdProcessing = DtdProcessing.Prohibit });

                // Scanner .Config
                if (propType == typeof(StringCollection).ToString())
                {
                    // Copies the array into a new collection. With the example above Count is 2,
                    // so GetPropertyValues assigns it straight to PropertyValue.
                    StringCollection CollectionProperty = new StringCollection();
                    CollectionProperty.AddRange(PropertyValues);
                    return CollectionProperty;
                }
            }

            // The array is parsed even for property types other than StringCollection, but those
            // return an empty string.
            return "";
        }

        #region GetArrayAppSetting
        /// <summary>
        /// Builds a new list from the ImportantNoticeSettingData nodes. Every child element is
        /// optional, and a missing one leaves the field as the constructor set it. The static list
        /// is replaced only when a node list was passed in.
        /// </summary>
        private void GetArrayImportainNotice(XmlNodeList imNodes)
        {
            List<DocumentDevicePortalLibrary.Entities.ImportantSettingData> copyImprantSetting = new List<DocumentDevicePortalLibrary.Entities.ImportantSettingData>();

            if (imNodes != null)
            {
                for (int ndCount = 0; ndCount < imNodes.Count; ndCount++)
                {
                    DocumentDevicePortalLibrary.Entities.ImportantSettingData importantSetting = new DocumentDevicePortalLibrary.Entities.ImportantSettingData();
                    // ProductionCode is optional; without it the entry keeps its constructed code.
                    if (imNodes[ndCount].SelectSingleNode("ProductionCode") != null)
                    {
                        importantSetting.ProductionCode = imNodes[ndCount].SelectSingleNode("ProductionCode").InnerText;
                    }

                    // Each ImportantNoticeData child becomes one ImportantNoticeInfo in the order
                    // it appears in the file.
                    XmlNodeList listImportantnoticeList = imNodes[ndCount].SelectNodes("ImportantNoticeData");

                    if (listImportantnoticeList != null)
                    {
                        importantSetting.NoticeInfo = new List<ImportantNoticeInfo>();

                        for (int noticeIndex = 0; noticeIndex < listImportantnoticeList.Count; noticeIndex++)
                        {
                            ImportantNoticeInfo importantNoticeInfo = new ImportantNoticeInfo();

                            if (listImportantnoticeList[noticeIndex].SelectSingleNode("ID") != null)
                            {
                                importantNoticeInfo.Notice.ID = listImportantnoticeList[noticeIndex].SelectSingleNode("ID").InnerText;
                            }

                            if (listImportantnoticeList[noticeIndex].SelectSingleNode("UpdateDateTime") != null)
                            {
                                // The text is parsed by Utilities.ConvertStrToDateUTC. The writer
                                // stores it in yyyy-MM-dd'T'HH:mm:ssZ form, or as empty text when
                                // there is no value.
                                importantNoticeInfo.Notice.UpdateDateTime = Utilities.ConvertStrToDateUTC(listImportantnoticeList[noticeIndex].SelectSingleNode("UpdateDateTime").InnerText);
                            }

                            // Only the exact text "1" marks the notice as read. "0", "true" or a
                            // missing element leave it in its constructed state. The writer stores
                            // the flag as 1 or 0.
                            if (listImportantnoticeList[noticeIndex].SelectSingleNode("IsRead") != null && "1".Equals(listImportantnoticeList[noticeIndex].SelectSingleNode("IsRead").InnerText))
                            {
                                importantNoticeInfo.Read();
                            }

                            if (listImportantnoticeList[noticeIndex].SelectSingleNode("Importance") != null)
                            {
                                // The raw Importance text is handed to SetImportance unchanged.
                                importantNoticeInfo.Notice.SetImportance(listImportantnoticeList[noticeIndex].SelectSingleNode("Importance").InnerText);
                            }

                            if (listImportantnoticeList[noticeIndex].SelectSingleNode("RelateURL") != null)
                            {
                                importantNoticeInfo.Notice.RelateURL = listImportantnoticeList[noticeIndex].SelectSingleNode("RelateURL").InnerText;
                            }

                            XmlNodeList listSerialNoRange = listImportantnoticeList[noticeIndex].SelectNodes("SerialNoRange");
                            // The range list is created only when at least one SerialNoRange
                            // element exists. Otherwise Notice.SerialNoRange stays as constructed,
                            // and the writer skips it when it is null.
                            if (listSerialNoRange != null && listSerialNoRange.Count != 0)
                            {
                                importantNoticeInfo.Notice.SerialNoRange = new List<SerialNoRange>();
                                for (var serialIndex = 0; serialIndex < listSerialNoRange.Count; serialIndex++)
                                {
                                    SerialNoRange serialNoRange = new SerialNoRange();

                                    if (listSerialNoRange[serialIndex].SelectSingleNode("From") != null)
                                    {
                                        serialNoRange.From = listSerialNoRange[serialIndex].SelectSingleNode("From").InnerText;
                                    }

                                    if (listSerialNoRange[serialIndex].SelectSingleNode("To") != null)
                                    {
                                        serialNoRange.To = listSerialNoRange[serialIndex].SelectSingleNode("To").InnerText;
                                    }
                                    importantNoticeInfo.Notice.SerialNoRange.Add(serialNoRange);
                                }
                            }

                            importantSetting.NoticeInfo.Add(importantNoticeInfo);
                        }
                        copyImprantSetting.Add(importantSetting);
                    }
                }

                // Clear empties the old list object before the field is pointed at the new one, so
                // any other code still holding the old list sees it empty.
                ImportantNoticeLoalData.m_ListImportantNoticeData.Clear();
                ImportantNoticeLoalData.m_ListImportantNoticeData = copyImprantSetting;
            }
        }

        /// <summary>
        /// Parses SNMPSettingData nodes into a new list and then swaps it into
        /// ComunityCtrl.m_ListCommunityData. Every child element is optional.
        /// </summary>
        private void GetArraySnmp(XmlNodeList comNodes)
        {
            List<DocumentDevicePortalLibrary.Entities.SNMPSettingData> copyComSetting = new List<DocumentDevicePortalLibrary.Entities.SNMPSettingData>();

            if (comNodes != null)
            {
                for (int ndCount = 0; ndCount < comNodes.Count; ndCount++)
                {
                    DocumentDevicePortalLibrary.Entities.SNMPSettingData SnmpSetting = new DocumentDevicePortalLibrary.Entities.SNMPSettingData();

                    if (comNodes[ndCount].SelectSingleNode("LogicalDeviceName") != null)
                    {
                        SnmpSetting.LogicalDeviceName = comNodes[ndCount].SelectSingleNode("LogicalDeviceName").InnerText;
                    }
                    if (comNodes[ndCount].SelectSingleNode("LogicalDeviceCategory") != null)
                    {
                        SnmpSetting.LogicalDeviceCategory = comNodes[ndCount].SelectSingleNode("LogicalDeviceCategory").InnerText;
                    }
                    if (comNodes[ndCount].SelectSingleNode("CommunityName") != null)
                    {
                        SnmpSetting.CommunityName = comNodes[ndCount].SelectSingleNode("CommunityName").InnerText;
                    }

                    if (comNodes[ndCount].SelectSingleNode("IsNeedCommunity") != null)
                    {
                        // Convert.ToBoolean accepts "True" or "False" in any letter case, which
                        // matches what SetSNMPSettings writes. Any other text throws before the
                        // swap below, so the community list keeps its previous contents and
                        // GetSetting logs the error.
                        SnmpSetting.IsNeedCommunity = Convert.ToBoolean(comNodes[ndCount].SelectSingleNode("IsNeedCommunity").InnerText);
                    }

                    copyComSetting.Add(SnmpSetting);
                }

                // As with the other readers, the old list object is emptied before it is replaced.
                ComunityCtrl.m_ListCommunityData.Clear();
                ComunityCtrl.m_ListCommunityData = copyComSetting;
            }
        }

        /// <summary>
        /// Parses ScanIconSettingData nodes, which contain PhysicalDevice and ScanDeviceId, into a
        /// new list for Utilities.m_ProviderListScanIconSettingData. Missing fields keep their
        /// constructed values.
        /// </summary>
        private void GetArrayScanIcon(XmlNodeList comNodes)
        {
            List<DocumentDevicePortalLibrary.Common.ScanIconSettingData> copyProviderScanIcon = new List<DocumentDevicePortalLibrary.Common.ScanIconSettingData>();
            if (comNodes != null)
            {
                for (int ndCount = 0; ndCount < comNodes.Count; ndCount++)
                {
                    DocumentDevicePortalLibrary.Common.ScanIconSettingData tmpScanIcon = new DocumentDevicePortalLibrary.Common.ScanIconSettingData();
                    if (comNodes[ndCount].SelectSingleNode("PhysicalDevice") != null)
                    {
                        tmpScanIcon.PhysicalDevice = comNodes[ndCount].SelectSingleNode("PhysicalDevice").InnerText;
                    }
                    if (comNodes[ndCount].SelectSingleNode("ScanDeviceId") != null)
                    {
                        tmpScanIcon.ScanDeviceId = comNodes[ndCount].SelectSingleNode("ScanDeviceId").InnerText;
                    }

                    copyProviderScanIcon.Add(tmpScanIcon);
                }

                // The old list object is cleared and then replaced by the newly parsed one.
                Utilities.m_ProviderListScanIconSettingData.Clear();
                Utilities.m_ProviderListScanIconSettingData = copyProviderScanIcon;
            }
        }

        /// <summary>
        /// Parses IdentificationSettingData nodes into a new list for
        /// IdentificationCtrl.m_ListIdentificationData. Missing child elements keep their
        /// constructed values.
        /// </summary>
        private void GetArrayIdentification(XmlNodeList idenNodes)
        {
            List<DocumentDevicePortalLibrary.Entities.IdentificationSettingData> copyIdentificationSetting = new List<DocumentDevicePortalLibrary.Entities.IdentificationSettingData>();
            if (idenNodes != null)
            {
                for (int ndCount = 0; ndCount < idenNodes.Count; ndCount++)
                {
                    DocumentDevicePortalLibrary.Entities.IdentificationSettingData tmpIdentification = new DocumentDevicePortalLibrary.Entities.IdentificationSettingData();
                    if (idenNodes[ndCount].SelectSingleNode("LogicalDeviceName") != null)
                    {
                        tmpIdentification.LogicalDeviceName = idenNodes[ndCount].SelectSingleNode("LogicalDeviceName").InnerText;
                    }
                    if (idenNodes[ndCount].SelectSingleNode("LogicalDeviceCategory") != null)
                    {
                        tmpIdentification.LogicalDeviceCategory = idenNodes[ndCount].SelectSingleNode("LogicalDeviceCategory").InnerText;
                    }
                    if (idenNodes[ndCount].SelectSingleNode("SerialNumber") != null)
                    {
                        tmpIdentification.SerialNumber = idenNodes[ndCount].SelectSingleNode("SerialNumber").InnerText;
                    }
                    if (idenNodes[ndCount].SelectSingleNode("ProductionCode") != null)
                    {
                        // The XML element is named ProductionCode but fills the ProductCode
                        // property. SetIdentificationSettings writes it under the same element
                        // name, so the two stay paired.
                        tmpIdentification.ProductCode = idenNodes[ndCount].SelectSingleNode("ProductionCode").InnerText;
                    }
                    if (idenNodes[ndCount].SelectSingleNode("FirmwareVersion") != null)
                    {
                        tmpIdentification.FirmwareVersion = idenNodes[ndCount].SelectSingleNode("FirmwareVersion").InnerText;
                    }
                    copyIdentificationSetting.Add(tmpIdentification);
                }
                // The old list object is cleared and then replaced by the newly parsed one.
                IdentificationCtrl.m_ListIdentificationData.Clear();
                IdentificationCtrl.m_ListIdentificationData = copyIdentificationSetting;
            }
        }

        #endregion

        /// <summary>
        /// Supplies the value used when the file has no setting element. It returns an empty string
        /// if the property has no default, the default's text for String settings, and for other
        /// modes the default parsed as an XML string array, returned only for StringCollection
        /// properties. A parse error propagates to GetSetting.
        /// </summary>
        private object ValueNoteSettings(SettingsProperty setProp)
        {
            if (setProp.DefaultValue != null)
            {
                SettingsSerializeAs PropertyFormat = setProp.SerializeAs;

                if (PropertyFormat.ToString() == "String") // check Data serialized 
                {
                    // Logs the name and the default text before returning it, in the same way
                    // GetSettingSerialized logs values read from the file.
                    Logger.WriteInfo("ValueNoteSettings name:{0} /value :{1}", setProp.Name, setProp.DefaultValue.ToString());
                    // return value in string format  (PathCapture,FileName)
                    return setProp.DefaultValue.ToString();
                }

                else  // return it the deserializable object.   (IPAddress list)
                {
                    string propType = setProp.PropertyType.ToString();
                    // The default is expected to be ArrayOfString markup, in the same form
                    // GetSettingSerialized reads from the file.
                    string propXMLData = setProp.DefaultValue.ToString();
                    System.Xml.Serialization.XmlSerializer xmlSer = new System.Xml.Serialization.XmlSerializer(typeof(string[]));

                    string[] PropertyValues = (string[])xmlSer.Deserialize(new XmlTextReader(propXMLData, XmlNodeType.Element, null) { DtdProcessing = DtdProcessing.Prohibit });

                    // Scanner .Config
                    if (propType == typeof(StringCollection).ToString())
                    {
                        // Copies the parsed array into a new collection, for example {"a","b"}
                        // gives Count 2.
                        StringCollection CollectionProperty = new StringCollection();
                        CollectionProperty.AddRange(PropertyValues);
                        return CollectionProperty;
                    }
                }
                // Non-collection properties with a non-string default give an empty string.
                return "";
            }
            return "";
        }

        // Create new settingsection node 
        private void PrepareConfigSectionsGroup()
        {
            try
            {
                // Each section is looked up by its name attribute anywhere in the document, so a
                // declaration in any group counts as present.
                XmlNode OldAPPNOTE = XMLConfig.SelectSingleNode("//section[@name='" + APPNODE + "']");
                XmlNode OldCommunityNote = XMLConfig.SelectSingleNode("//section[@name='" + COMMUNITYNODE + "']");
                XmlNode OldScanIconNote = XMLConfig.SelectSingleNode("//section[@name='" + SCANICONNODE + "']");
                XmlNode OldIdentificationNote = XMLConfig.SelectSingleNode("//section[@name='" + IDENTIFICATION_NODE + "']");
                XmlNode OldImportanceNoticeNote = XMLConfig.SelectSingleNode("//section[@name='" + IMPORTANCE_NOTICE_NODE + "']");
                XmlNode OldScanIconCurrentNote = XMLConfig.SelectSingleNode("//section[@name='" + SCANICONCURRENTNODE + "']");
                if (OldAPPNOTE == null || OldCommunityNote == null || OldScanIconNote == null || OldIdentificationNote == null || OldImportanceNoticeNote == null || OldScanIconCurrentNote == null)
                {
                    //Check parentConfig
                    XmlNode ExistGroupNote = XMLConfig.SelectSingleNode("//sectionGroup[@name='userSettings']");

                    if (ExistGroupNote == null)
                    {
                        XmlElement groupNode = xmlDoc.CreateElement("sectionGroup");
                        groupNode.SetAttribute("name", "userSettings");
                        groupNode.SetAttribute("type", "System.Configuration.UserSettingsGroup");

                        // This matches a sectionGroup whose name attribute is configSections. When
                        // there is none, a new configSections element is prepended to the root and
                        // receives the new group.
                        XmlNode ConfigSectionNote = XMLConfig.SelectSingleNode("//sectionGroup[@name='configSections']");

                        if (ConfigSectionNote == null)
                        {
                            //Create repeat module
                            XmlElement nodeConfigRoot = xmlDoc.CreateElement("configSections");
                            // Prepending keeps the new configSections ahead of the other children
                            // of the root.
                            xmlDoc.DocumentElement.PrependChild(nodeConfigRoot);
                            nodeConfigRoot.AppendChild(groupNode);
                        }
                        else
                        {
                            ConfigSectionNote.AppendChild(groupNode);
                        }

                        // Inside the new group only the sections found missing above are declared,
                        // so existing declarations elsewhere are not duplicated.
                        if (OldAPPNOTE == null)
                        {
                            groupNode.AppendChild(CreateNode(APPNODE));
                        }

                        if (OldCommunityNote == null)
                        {
                            groupNode.AppendChild(CreateNode(COMMUNITYNODE));
                        }
                        if (OldScanIconNote == null)
                        {
                            groupNode.AppendChild(CreateNode(SCANICONNODE));
                        }
                        if (OldIdentificationNote == null)
                        {
                            groupNode.AppendChild(CreateNode(IDENTIFICATION_NODE));
                        }
                        if (OldImportanceNoticeNote == null)
                        {
                            groupNode.AppendChild(CreateNode(IMPORTANCE_NOTICE_NODE));
                        }
                        if(OldScanIconCurrentNote == null)
                        {
                            groupNode.AppendChild(CreateNode(SCANICONCURRENTNODE));
                        }
                    }
                    else
                    {
                        // The group already exists, so only the missing section declarations are
                        // appended to it.
                        if (OldAPPNOTE == null)
                        {
                            ExistGroupNote.AppendChild(CreateNode(APPNODE));
                        }

                        if (OldCommunityNote == null)
                        {
                            ExistGroupNote.AppendChild(CreateNode(COMMUNITYNODE));
                        }
                        if (OldScanIconNote == null)
                        {
                            ExistGroupNote.AppendChild(CreateNode(SCANICONNODE));
                        }

                        if (OldIdentificationNote == null)
                        {
                            ExistGroupNote.AppendChild(CreateNode(IDENTIFICATION_NODE));
                        }

                        if (OldImportanceNoticeNote == null)
                        {
                            ExistGroupNote.AppendChild(CreateNode(IMPORTANCE_NOTICE_NODE));
                        }
                        if (OldScanIconCurrentNote == null)
                        {
                            ExistGroupNote.AppendChild(CreateNode(SCANICONCURRENTNODE));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// Writes one property into the cached document without saving it. If the setting exists,
        /// the content of its value element is replaced. If not, the section declarations are
        /// checked, and a new setting element holding a value element is created under the matching
        /// module element.
        /// </summary>
        private void SetSetting(SettingsPropertyValue setProp)
        {
            XmlNode oldNote = null;
            try
            {
                // If the setting element is missing, SelectSingleNode yields null and reading
                // FirstChild throws. The catch turns that into null, which sends the code to the
                // create branch.
                oldNote = XMLConfig.SelectSingleNode("//setting[@name='" + setProp.Name + "']").FirstChild;
            }
            catch (Exception)
            {
                oldNote = null;
            }

            if (oldNote != null)  // Module exist
            {
                #region Snmp settings
                // The list settings ignore the property value passed in and rebuild their XML from
                // the static lists. RemoveAll also clears the value element's attributes before
                // the new array is appended.
                if (setProp.Name.ToString() == "SNMPSettings")
                {
                    oldNote.RemoveAll();
                    oldNote.AppendChild(SetSNMPSettings());
                }
                #endregion
                #region Default scan icon settings
                else if (setProp.Name.ToString() == "DefaultScanIcon")
                {
                    oldNote.RemoveAll();
                    oldNote.AppendChild(SetScanIconSettings());
                }
                #endregion
                #region Identification settings
                else if (setProp.Name.ToString() == "IdentificationSettings")
                {
                    oldNote.RemoveAll();
                    oldNote.AppendChild(SetIdentificationSettings());
                }
                #endregion
                #region Important settings
                else if (setProp.Name.ToString() == "ImportantNoticeSettings")
                {
                    oldNote.RemoveAll();
                    oldNote.AppendChild(SetImportantNoticeSettings());
                }
                #endregion
                
                else if (setProp.Name.ToString() == "ScanIconSettingCurrent")
                {
                    oldNote.RemoveAll();
                    oldNote.AppendChild(SetScanIconSettingsCurrent());
                }
                else
                {
                    // Ordinary settings store the serialized value that the framework supplies.
                    SettingsSerializeAs PropertyFormat = setProp.Property.SerializeAs;

                    if (PropertyFormat.ToString() == "String")  // check Data serialized 
                    {
                        // In String mode the serialized value is stored as escaped text.
                        oldNote.InnerText = setProp.SerializedValue.ToString();
                    }
                    else  // return it the deserializable xml data if not deserializable string 
                    {
                        // In other modes the serialized value is treated as markup. Only this
                        // exact utf-16 declaration text is removed, so the element markup alone
                        // goes inside value.
                        oldNote.InnerXml = setProp.SerializedValue.ToString().Replace("<?xml version=\"1.0\" encoding=\"utf-16\"?>", "");
                    }
                }
            }
            else // Not Exist Module create new.
            {
                // These lookups run before PrepareConfigSectionsGroup, which only changes section
                // declarations, so the module references stay valid afterwards.
                XmlNode SettingNote = XMLConfig.SelectSingleNode("//userSettings");
                XmlNode AppNote = XMLConfig.SelectSingleNode("//" + APPNODE);
                XmlNode CommunityNote = XMLConfig.SelectSingleNode("//" + COMMUNITYNODE);
                XmlNode ScanIcon = XMLConfig.SelectSingleNode("//" + SCANICONNODE);
                XmlNode Identification = XMLConfig.SelectSingleNode("//" + IDENTIFICATION_NODE);
                XmlNode ImportanceNotice = XMLConfig.SelectSingleNode("//" + IMPORTANCE_NOTICE_NODE);
                XmlNode ScanIconCurrent = XMLConfig.SelectSingleNode("//" + SCANICONCURRENTNODE);

                // Declarations are completed before the new setting is added, so a file that
                // lacked some sections gets them on this same save.
                PrepareConfigSectionsGroup();

                // The value element is filled by the branch below and attached to the setting
                // element at the end of the method.
                XmlElement SettingElement = xmlDoc.CreateElement("setting");
                SettingElement.SetAttribute("name", setProp.Name);
                XmlElement SettingDataInfo = xmlDoc.CreateElement("value");

                #region Snmp settings
                // If the module element is missing it is created under userSettings and looked up
                // again, and then the setting goes inside it.
                if (setProp.Name.ToString() == "SNMPSettings")
                {
                    if (CommunityNote == null)
                    {
                        XmlElement CommunityModule = xmlDoc.CreateElement(COMMUNITYNODE);
                        SettingNote.AppendChild(CommunityModule);
                        CommunityNote = XMLConfig.SelectSingleNode("//" + COMMUNITYNODE);
                    }

                    // List settings are always marked serializeAs Xml, because their value holds
                    // an element tree rather than text.
                    SettingElement.SetAttribute("serializeAs", "Xml");
                    CommunityNote.AppendChild(SettingElement);
                    // The value content is built from ComunityCtrl.m_ListCommunityData.
                    SettingDataInfo.AppendChild(SetSNMPSettings());
                }
                #endregion
                #region Default scan icon settings
                else if (setProp.Name.ToString() == "DefaultScanIcon")
                {
                    // Creates the scan icon module under userSettings if it is missing and looks
                    // it up again.
                    if (ScanIcon == null)
                    {
                        XmlElement ScanIconModule = xmlDoc.CreateElement(SCANICONNODE);
                        SettingNote.AppendChild(ScanIconModule);
                        ScanIcon = XMLConfig.SelectSingleNode("//" + SCANICONNODE);
                    }

                    SettingElement.SetAttribute("serializeAs", "Xml");
                    ScanIcon.AppendChild(SettingElement);
                    // The value content is built from Utilities.m_ProviderListScanIconSettingData.
                    SettingDataInfo.AppendChild(SetScanIconSettings());
                }
                #endregion
                #region Identification settings
                else if (setProp.Name.ToString() == "IdentificationSettings")
                {
                    // Creates the identification module under userSettings if it is missing.
                    if (Identification == null)
                    {
                        XmlElement IdentificationModule = xmlDoc.CreateElement(IDENTIFICATION_NODE);
                        SettingNote.AppendChild(IdentificationModule);
                        Identification = XMLConfig.SelectSingleNode("//" + IDENTIFICATION_NODE);
                    }

                    SettingElement.SetAttribute("serializeAs", "Xml");
                    Identification.AppendChild(SettingElement);
                    SettingDataInfo.AppendChild(SetIdentificationSettings());
                }
                #endregion
                #region Important notice settings
                else if (setProp.Name.ToString() == "ImportantNoticeSettings")
                {
                    // Creates the important-notice module under userSettings if it is missing.
                    if (ImportanceNotice == null)
                    {
                        XmlElement ImportanceNoticeModule = xmlDoc.CreateElement(IMPORTANCE_NOTICE_NODE);
                        SettingNote.AppendChild(ImportanceNoticeModule);
                        ImportanceNotice = XMLConfig.SelectSingleNode("//" + IMPORTANCE_NOTICE_NODE);
                    }

                    SettingElement.SetAttribute("serializeAs", "Xml");
                    ImportanceNotice.AppendChild(SettingElement);
                    SettingDataInfo.AppendChild(SetImportantNoticeSettings());
                }
                #endregion
                else if (setProp.Name.ToString() == "ScanIconSettingCurrent")
                {
                    // Creates the current scan settings module under userSettings if it is
                    // missing.
                    if (ScanIconCurrent == null)
                    {
                        XmlElement ScanIconCurrentModule = xmlDoc.CreateElement(SCANICONCURRENTNODE);
                        SettingNote.AppendChild(ScanIconCurrentModule);
                        ScanIconCurrent = XMLConfig.SelectSingleNode("//" + SCANICONCURRENTNODE);
                    }

                    SettingElement.SetAttribute("serializeAs", "Xml");
                    ScanIconCurrent.AppendChild(SettingElement);
                    // SetScanIconSettingsCurrent first merges the controller state into
                    // Utilities.m_ScanSettingCurrentList and then serializes that list.
                    SettingDataInfo.AppendChild(SetScanIconSettingsCurrent());
                }
                else
                {
                    // The serializeAs attribute records the property's mode, either String or Xml,
                    // and GetSettingSerialized reads it back in the same mode.
                    SettingsSerializeAs PropertyFormat = setProp.Property.SerializeAs;

                    if (PropertyFormat.ToString() == "String")  // check Data serialized 
                    {
                        SettingElement.SetAttribute("serializeAs", "String");
                    }
                    else  // return it the deserializable xml data if not deserializable string 
                    {
                        SettingElement.SetAttribute("serializeAs", "Xml");
                    }
                    // Ordinary settings are placed in the APPNODE module. This branch does not
                    // create that module, so it relies on XMLConfig or an existing file having
                    // made it.
                    AppNote.AppendChild(SettingElement);

                    PropertyFormat = setProp.Property.SerializeAs;
                    if (PropertyFormat.ToString() == "String")  // check Data serialized 
                    {
                        // Text mode stores the serialized value as escaped text inside value.
                        SettingDataInfo.InnerText = setProp.SerializedValue.ToString();
                    }
                    else  // return it the deserializable xml data if not deserializable string 
                    {
                        // Xml mode inserts the serialized markup with the utf-16 declaration
                        // removed, as in the update branch above.
                        SettingDataInfo.InnerXml = setProp.SerializedValue.ToString().Replace("<?xml version=\"1.0\" encoding=\"utf-16\"?>", "");
                    }
                }

                // Add new elements to XML node.
                SettingElement.AppendChild(SettingDataInfo);
            }
        }

        /// <summary>
        /// Builds a detached ArrayOfSNMPSettingData element from ComunityCtrl.m_ListCommunityData,
        /// with one SNMPSettingData child per entry. An empty list gives an empty array element,
        /// which GetArraySnmp reads back as an empty list.
        /// </summary>
        private XmlElement SetSNMPSettings()
        {
            XmlElement node = xmlDoc.CreateElement("ArrayOfSNMPSettingData");

            if (ComunityCtrl.m_ListCommunityData.Count > 0)
            {
                foreach (DocumentDevicePortalLibrary.Entities.SNMPSettingData e in ComunityCtrl.m_ListCommunityData)
                {
                    XmlElement snmpData = xmlDoc.CreateElement("SNMPSettingData");
                    XmlElement logicalDeviceName = xmlDoc.CreateElement("LogicalDeviceName");
                    logicalDeviceName.InnerText = e.LogicalDeviceName;
                    XmlElement logicalDeviceCategory = xmlDoc.CreateElement("LogicalDeviceCategory");
                    logicalDeviceCategory.InnerText = e.LogicalDeviceCategory;
                    XmlElement communityName = xmlDoc.CreateElement("CommunityName");
                    communityName.InnerText = e.CommunityName;
                    XmlElement isNeedCommunity = xmlDoc.CreateElement("IsNeedCommunity");
                    // bool.ToString writes "True" or "False", which Convert.ToBoolean in
                    // GetArraySnmp reads back.
                    isNeedCommunity.InnerText = e.IsNeedCommunity.ToString();

                    snmpData.AppendChild(logicalDeviceName);
                    snmpData.AppendChild(logicalDeviceCategory);
                    snmpData.AppendChild(communityName);
                    snmpData.AppendChild(isNeedCommunity);
                    // Child order does not matter for reading, because GetArraySnmp looks each
                    // field up by element name.
                    node.AppendChild(snmpData);
                }
            }

            return node;
        }

        /// <summary>
        /// Builds ArrayOfImportantNoticeSettingData from
        /// ImportantNoticeLoalData.m_ListImportantNoticeData. Each entry writes ProductionCode and
        /// then one ImportantNoticeData per notice, holding IsRead, ID, UpdateDateTime, Importance,
        /// RelateURL and any SerialNoRange elements. This is the layout GetArrayImportainNotice
        /// parses.
        /// </summary>
        private XmlElement SetImportantNoticeSettings()
        {
            XmlElement node = xmlDoc.CreateElement("ArrayOfImportantNoticeSettingData");

            if (ImportantNoticeLoalData.m_ListImportantNoticeData.Count > 0)
            {
                foreach (DocumentDevicePortalLibrary.Entities.ImportantSettingData importantNoticeSettingData in ImportantNoticeLoalData.m_ListImportantNoticeData)
                {
                    XmlElement importantSettingData = xmlDoc.CreateElement("ImportantNoticeSettingData");
                    XmlElement productionCode = xmlDoc.CreateElement("ProductionCode");
                    productionCode.InnerText = importantNoticeSettingData.ProductionCode;

                    importantSettingData.AppendChild(productionCode);

                    foreach (ImportantNoticeInfo importantNoticeInfo in importantNoticeSettingData.NoticeInfo)
                    {
                        XmlElement importantNoticeData = xmlDoc.CreateElement("ImportantNoticeData");


                        XmlElement isRead = xmlDoc.CreateElement("IsRead");
                        // Convert.ToInt32 turns the flag into 1 or 0. The reader treats only "1"
                        // as read.
                        isRead.InnerText = Convert.ToInt32(importantNoticeInfo.bRead).ToString();
                        importantNoticeData.AppendChild(isRead);

                        if (importantNoticeInfo != null)
                        {
                            XmlElement id = xmlDoc.CreateElement("ID");
                            id.InnerText = importantNoticeInfo.Notice.ID;
                            importantNoticeData.AppendChild(id);

                            XmlElement updateDateTime = xmlDoc.CreateElement("UpdateDateTime");
                            // A missing timestamp is written as empty text. Otherwise the literal
                            // Z follows the seconds, and ConvertStrToDateUTC reads it back.
                            updateDateTime.InnerText = importantNoticeInfo.Notice.UpdateDateTime.HasValue ? importantNoticeInfo.Notice.UpdateDateTime.Value.ToString("yyyy-MM-dd'T'HH:mm:ssZ") : "";
                            importantNoticeData.AppendChild(updateDateTime);

                            XmlElement importance = xmlDoc.CreateElement("Importance");
                            importance.InnerText = importantNoticeInfo.Notice.Importance;
                            importantNoticeData.AppendChild(importance);

                            XmlElement relateUrl = xmlDoc.CreateElement("RelateURL");
                            relateUrl.InnerText = importantNoticeInfo.Notice.RelateURL;
                            importantNoticeData.AppendChild(relateUrl);

                            // Range elements are written only when a list exists. Each From and To
                            // pair becomes one SerialNoRange element, in list order.
                            if (importantNoticeInfo.Notice.SerialNoRange != null)
                            {
                                foreach (SerialNoRange snr in importantNoticeInfo.Notice.SerialNoRange)
                                {
                                    XmlElement serialNoRange = xmlDoc.CreateElement("SerialNoRange");

                                    XmlElement from = xmlDoc.CreateElement("From");
                                    from.InnerText = snr.From;
                                    serialNoRange.AppendChild(from);

                                    XmlElement to = xmlDoc.CreateElement("To");
                                    to.InnerText = snr.To;
                                    serialNoRange.AppendChild(to);

                                    importantNoticeData.AppendChild(serialNoRange);
                                }
                            }
                        }
                        importantSettingData.AppendChild(importantNoticeData);
                    }

                    node.AppendChild(importantSettingData);
                }
            }
            return node;
        }

        /// <summary>
        /// Builds ArrayOfIdentificationSettingData from
        /// IdentificationCtrl.m_ListIdentificationData, with five text children per entry. The
        /// element names match the ones GetArrayIdentification reads.
        /// </summary>
        private XmlElement SetIdentificationSettings()
        {
            XmlElement node = xmlDoc.CreateElement("ArrayOfIdentificationSettingData");

            if (IdentificationCtrl.m_ListIdentificationData.Count > 0)
            {
                foreach (DocumentDevicePortalLibrary.Entities.IdentificationSettingData e in IdentificationCtrl.m_ListIdentificationData)
                {
                    XmlElement identificationData = xmlDoc.CreateElement("IdentificationSettingData");
                    XmlElement logicalDeviceName = xmlDoc.CreateElement("LogicalDeviceName");
                    logicalDeviceName.InnerText = e.LogicalDeviceName;
                    XmlElement logicalDeviceCategory = xmlDoc.CreateElement("LogicalDeviceCategory");
                    logicalDeviceCategory.InnerText = e.LogicalDeviceCategory;
                    XmlElement SerialNumber = xmlDoc.CreateElement("SerialNumber");
                    SerialNumber.InnerText = e.SerialNumber;
                    XmlElement ProductionCode = xmlDoc.CreateElement("ProductionCode");
                    // ProductCode is written under the ProductionCode element name, which is the
                    // name the reader expects.
                    ProductionCode.InnerText = e.ProductCode;
                    XmlElement FirmwareVersion = xmlDoc.CreateElement("FirmwareVersion");
                    FirmwareVersion.InnerText = e.FirmwareVersion;

                    identificationData.AppendChild(logicalDeviceName);
                    identificationData.AppendChild(logicalDeviceCategory);
                    identificationData.AppendChild(SerialNumber);
                    identificationData.AppendChild(ProductionCode);
                    identificationData.AppendChild(FirmwareVersion);
                    node.AppendChild(identificationData);
                }
            }

            return node;
        }

        /// <summary>
        /// Builds ArrayOfScanIconSettingData from Utilities.m_ProviderListScanIconSettingData. Each
        /// entry writes PhysicalDevice and ScanDeviceId, the two fields GetArrayScanIcon reads.
        /// </summary>
        private XmlElement SetScanIconSettings()
        {
            XmlElement node = xmlDoc.CreateElement("ArrayOfScanIconSettingData");

            if (Utilities.m_ProviderListScanIconSettingData.Count > 0)
            {
                foreach (DocumentDevicePortalLibrary.Common.ScanIconSettingData e in Utilities.m_ProviderListScanIconSettingData)
                {
                    XmlElement scanIconData = xmlDoc.CreateElement("ScanIconSettingData");
                    XmlElement physicalDevice = xmlDoc.CreateElement("PhysicalDevice");
                    physicalDevice.InnerText = e.PhysicalDevice;
                    XmlElement displayName = xmlDoc.CreateElement("ScanDeviceId");
                    displayName.InnerText = e.ScanDeviceId;

                    scanIconData.AppendChild(physicalDevice);
                    scanIconData.AppendChild(displayName);
                    node.AppendChild(scanIconData);
                }
            }

            return node;
        }

        #region scan icon current
        /// <summary>
        /// Parses ScanIconSettingCurrentData nodes into a new list for
        /// Utilities.m_ScanSettingCurrentList. The static list is replaced only when a node list
        /// was passed in.
        /// </summary>
        private void GetArrayScanIconCurrent(XmlNodeList comNodes)
        {
            if (comNodes != null)
            {
                List<ScanSettingsCurrent> tempScanSettingCurrentList = new List<ScanSettingsCurrent>();
                for (int ndCount = 0; ndCount < comNodes.Count; ndCount++)
                {
                    ScanSettingsCurrent tmpScanSettingsCurrent = new ScanSettingsCurrent();
                    if (comNodes[ndCount].SelectSingleNode("DisplayName") != null)
                    {
                        tmpScanSettingsCurrent.DisplayName = comNodes[ndCount].SelectSingleNode("DisplayName").InnerText;
                    }
                    if (comNodes[ndCount].SelectSingleNode("PhysicalDeviceID") != null)
                    {
                        tmpScanSettingsCurrent.PhysicalDeviceID = comNodes[ndCount].SelectSingleNode("PhysicalDeviceID").InnerText;
                    }
                    if (comNodes[ndCount].SelectSingleNode("BrightnessCurrent") != null)
                    {
                        // TryParse writes straight into the field, so text that cannot be parsed,
                        // such as "abc" or an empty string, leaves it at 0 instead of throwing.
                        int.TryParse(comNodes[ndCount].SelectSingleNode("BrightnessCurrent").InnerText, out tmpScanSettingsCurrent.BrightnessCurrent);
                    }
                    if (comNodes[ndCount].SelectSingleNode("ColorNameCurrent") != null)
                    {
                        tmpScanSettingsCurrent.ColorNameCurrent = comNodes[ndCount].SelectSingleNode("ColorNameCurrent").InnerText;
                    }
                    if (comNodes[ndCount].SelectSingleNode("ContrastCurrent") != null)
                    {
                        // Contrast follows the same rule, and unparsable text gives 0.
                        int.TryParse(comNodes[ndCount].SelectSingleNode("ContrastCurrent").InnerText, out tmpScanSettingsCurrent.ContrastCurrent);
                    }
                    if (comNodes[ndCount].SelectSingleNode("PageNameCurrent") != null)
                    {
                        tmpScanSettingsCurrent.PageNameCurrent = comNodes[ndCount].SelectSingleNode("PageNameCurrent").InnerText;
                    }
                    if (comNodes[ndCount].SelectSingleNode("ResolutionNameCurrent") != null)
                    {
                        tmpScanSettingsCurrent.ResolutionNameCurrent = comNodes[ndCount].SelectSingleNode("ResolutionNameCurrent").InnerText;
                    }
                    if (comNodes[ndCount].SelectSingleNode("SourceNameCurrent") != null)
                    {
                        tmpScanSettingsCurrent.SourceNameCurrent = comNodes[ndCount].SelectSingleNode("SourceNameCurrent").InnerText;
                    }
                    if (comNodes[ndCount].SelectSingleNode("DisplayFileTypeCurrent") != null)
                    {
                        tmpScanSettingsCurrent.DisplayFileTypeCurrent = comNodes[ndCount].SelectSingleNode("DisplayFileTypeCurrent").InnerText;
                    }
                    if (comNodes[ndCount].SelectSingleNode("DisplayPathCurrent") != null)
                    {
                        tmpScanSettingsCurrent.DisplayPathCurrent = comNodes[ndCount].SelectSingleNode("DisplayPathCurrent").InnerText;
                    }
                    if (comNodes[ndCount].SelectSingleNode("DisplaySaveToCurrent") != null)
                    {
                        tmpScanSettingsCurrent.DisplaySaveToCurrent = comNodes[ndCount].SelectSingleNode("DisplaySaveToCurrent").InnerText;
                    }
                    // The element name FileNamCurrente is used as it stands by both this reader
                    // and SetScanIconSettingsCurrent. Renaming it in one place only would break
                    // the round trip.
                    if (comNodes[ndCount].SelectSingleNode("FileNamCurrente") != null)
                    {
                        tmpScanSettingsCurrent.FileNameCurrent = comNodes[ndCount].SelectSingleNode("FileNamCurrente").InnerText;
                    }
                    if (comNodes[ndCount].SelectSingleNode("IsSaveSinglePageCurrent") != null)
                    {
                        // bool.TryParse reads the "True" or "False" text written by the builder,
                        // and any other text gives false.
                        bool.TryParse(comNodes[ndCount].SelectSingleNode("IsSaveSinglePageCurrent").InnerText, out tmpScanSettingsCurrent.IsSaveSinglePageCurrent);
                    }

                    tempScanSettingCurrentList.Add(tmpScanSettingsCurrent);
                }

                // The old list object is cleared and then replaced by the newly parsed one.
                Utilities.m_ScanSettingCurrentList.Clear();
                Utilities.m_ScanSettingCurrentList = tempScanSettingCurrentList;
            }
        }

        /// <summary>
        /// Reads the ScanIconSettingCurrent setting. It expects ArrayOfScanIconSettingCurrentData
        /// and fills Utilities.m_ScanSettingCurrentList, and falls back to the property default
        /// when the setting is missing.
        /// </summary>
        private object GetScanIconSettingsCurrent(SettingsProperty setProp)
        {
            XmlNode SelectNote = XMLConfig.SelectSingleNode("//setting[@name='" + setProp.Name + "']");
            XmlNode SelectFirstNote = null;

            // A missing setting element gives the default value, and the current list is not
            // changed.
            if (SelectNote != null) { SelectFirstNote = SelectNote.FirstChild; } else { return ValueNoteSettings(setProp); }

            if (SelectFirstNote != null)
            {
                if (SelectFirstNote.Name == "value")
                {
                    XmlNode DefaultScanIconNote = SelectFirstNote.FirstChild;

                    if (DefaultScanIconNote.Name == "ArrayOfScanIconSettingCurrentData")
                    {
                        // Check data node 
                        XmlNodeList listScanIconCurrentNote = DefaultScanIconNote.SelectNodes("ScanIconSettingCurrentData");
                        GetArrayScanIconCurrent(listScanIconCurrentNote);
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Merges controller state into Utilities.m_ScanSettingCurrentList and then serializes the
        /// whole list. This changes the static list even if the later file save fails.
        /// </summary>
        private XmlElement SetScanIconSettingsCurrent()
        {
            #region Compare list process.
            // Update existing entries in m_ScanSettingCurrentList from m_ScanSettingsCtrlList, add missing ones.

            int orderScanSaveCtrl = 0;
            // Save options are paired with scanners by position in the list, not by name. For
            // example, with controllers [A, B], one save entry and a current list [B, C]: B gets
            // A's scan values only if it matches A, which it doesn't. Instead B is updated without
            // save options because index 1 is out of range, C is kept unchanged, and A is appended
            // with the save options at index 0. The result order is B, C, A.
            foreach (ScanSettingsCtrl scanitem in Utilities.m_ScanSettingsCtrlList)
            {
                bool existScanner = false;
                foreach (ScanSettingsCurrent scanCurrentitem in Utilities.m_ScanSettingCurrentList)
                {
                    // An entry matches only when both DisplayName and PhysicalDeviceID are equal,
                    // and the first match wins.
                    if (scanCurrentitem.DisplayName == scanitem.m_ScanSetting.DisplayName &&
                        scanCurrentitem.PhysicalDeviceID == scanitem.m_ScanSetting.PhysicalDeviceID)
                    {
                        // copy value 
                        scanCurrentitem.BrightnessCurrent = scanitem.m_ScanSetting.BrightnessCurrent;
                        scanCurrentitem.ColorNameCurrent = scanitem.m_ScanSetting.ColorNameCurrent;
                        scanCurrentitem.ContrastCurrent = scanitem.m_ScanSetting.ContrastCurrent;
                        scanCurrentitem.PageNameCurrent = scanitem.m_ScanSetting.PageNameCurrent;
                        scanCurrentitem.ResolutionNameCurrent = scanitem.m_ScanSetting.ResolutionNameCurrent;
                        scanCurrentitem.SourceNameCurrent = scanitem.m_ScanSetting.SourceNameCurrent;

                        // Save options are copied only when the save list has an entry at this
                        // index. Otherwise the matched entry keeps its earlier save values.
                        if (orderScanSaveCtrl < Utilities.m_SaveCtrlList.Count)
                        {
                            scanCurrentitem.DisplayFileTypeCurrent = Utilities.m_SaveCtrlList[orderScanSaveCtrl].m_SaveOption.DisplayFileTypeCurrent;
                            scanCurrentitem.DisplayPathCurrent = Utilities.m_SaveCtrlList[orderScanSaveCtrl].m_SaveOption.DisplayPath;
                            scanCurrentitem.DisplaySaveToCurrent = Utilities.m_SaveCtrlList[orderScanSaveCtrl].m_SaveOption.DisplaySaveToCurrent;
                            scanCurrentitem.FileNameCurrent = Utilities.m_SaveCtrlList[orderScanSaveCtrl].m_SaveOption.FileName;
                            scanCurrentitem.IsSaveSinglePageCurrent = Utilities.m_SaveCtrlList[orderScanSaveCtrl].m_SaveOption.IsSaveSinglePage;
                        }
                        existScanner = true;
                        break;
                    }
                }
                // A scanner with no matching entry is appended to the end of the current list.
                // Entries that match no scanner are kept and still written out.
                if (!existScanner)
                {
                    ScanSettingsCurrent newItem = new ScanSettingsCurrent();
                    newItem.DisplayName = scanitem.m_ScanSetting.DisplayName;
                    newItem.PhysicalDeviceID = scanitem.m_ScanSetting.PhysicalDeviceID;
                    newItem.BrightnessCurrent = scanitem.m_ScanSetting.BrightnessCurrent;
                    newItem.ColorNameCurrent = scanitem.m_ScanSetting.ColorNameCurrent;
                    newItem.ContrastCurrent = scanitem.m_ScanSetting.ContrastCurrent;
                    newItem.PageNameCurrent = scanitem.m_ScanSetting.PageNameCurrent;
                    newItem.ResolutionNameCurrent = scanitem.m_ScanSetting.ResolutionNameCurrent;
                    newItem.SourceNameCurrent = scanitem.m_ScanSetting.SourceNameCurrent;

                    if (orderScanSaveCtrl < Utilities.m_SaveCtrlList.Count)
                    {
                        newItem.DisplayFileTypeCurrent = Utilities.m_SaveCtrlList[orderScanSaveCtrl].m_SaveOption.DisplayFileTypeCurrent;
                        newItem.DisplayPathCurrent = Utilities.m_SaveCtrlList[orderScanSaveCtrl].m_SaveOption.DisplayPath;
                        newItem.DisplaySaveToCurrent = Utilities.m_SaveCtrlList[orderScanSaveCtrl].m_SaveOption.DisplaySaveToCurrent;
                        newItem.FileNameCurrent = Utilities.m_SaveCtrlList[orderScanSaveCtrl].m_SaveOption.FileName;
                        newItem.IsSaveSinglePageCurrent = Utilities.m_SaveCtrlList[orderScanSaveCtrl].m_SaveOption.IsSaveSinglePage;
                    }
                    Utilities.m_ScanSettingCurrentList.Add(newItem);
                }
                // The index advances for every scanner, matched or not, so it stays aligned with
                // m_SaveCtrlList.
                orderScanSaveCtrl++;
            }
            #endregion

            // Every entry of the merged list is written, including ones for scanners not in the
            // controller list.
            XmlElement node = xmlDoc.CreateElement("ArrayOfScanIconSettingCurrentData");

            foreach (ScanSettingsCurrent scanCurrent in Utilities.m_ScanSettingCurrentList)
            {
                XmlElement sanIconCurrentData = xmlDoc.CreateElement("ScanIconSettingCurrentData");

                XmlElement displayName = xmlDoc.CreateElement("DisplayName");
                displayName.InnerText = scanCurrent.DisplayName;
                XmlElement physicalDeviceID = xmlDoc.CreateElement("PhysicalDeviceID");
                physicalDeviceID.InnerText = scanCurrent.PhysicalDeviceID;
                XmlElement brightnessCurrent = xmlDoc.CreateElement("BrightnessCurrent");
                // The integers are written with ToString, and GetArrayScanIconCurrent reads them
                // back with int.TryParse.
                brightnessCurrent.InnerText = scanCurrent.BrightnessCurrent.ToString();
                XmlElement colorNameCurrent = xmlDoc.CreateElement("ColorNameCurrent");
                colorNameCurrent.InnerText = scanCurrent.ColorNameCurrent;
                XmlElement contrastCurrent = xmlDoc.CreateElement("ContrastCurrent");
                contrastCurrent.InnerText = scanCurrent.ContrastCurrent.ToString();
                XmlElement pageNameCurrent = xmlDoc.CreateElement("PageNameCurrent");
                pageNameCurrent.InnerText = scanCurrent.PageNameCurrent;
                XmlElement resolutionNameCurrent = xmlDoc.CreateElement("ResolutionNameCurrent");
                resolutionNameCurrent.InnerText = scanCurrent.ResolutionNameCurrent;
                XmlElement sourceNameCurrent = xmlDoc.CreateElement("SourceNameCurrent");
                sourceNameCurrent.InnerText = scanCurrent.SourceNameCurrent;

                XmlElement displayFileTypeCurrent = xmlDoc.CreateElement("DisplayFileTypeCurrent");
                displayFileTypeCurrent.InnerText = scanCurrent.DisplayFileTypeCurrent;
                XmlElement displayPathCurrent = xmlDoc.CreateElement("DisplayPathCurrent");
                displayPathCurrent.InnerText = scanCurrent.DisplayPathCurrent;
                XmlElement displaySaveToCurrent = xmlDoc.CreateElement("DisplaySaveToCurrent");
                displaySaveToCurrent.InnerText = scanCurrent.DisplaySaveToCurrent;
                // The element name FileNamCurrente must stay the same as the one
                // GetArrayScanIconCurrent reads.
                XmlElement fileNameCurrent = xmlDoc.CreateElement("FileNamCurrente");
                fileNameCurrent.InnerText = scanCurrent.FileNameCurrent;
                XmlElement isSaveSinglePageCurrent = xmlDoc.CreateElement("IsSaveSinglePageCurrent");
                // bool.ToString gives "True" or "False", which bool.TryParse reads back.
                isSaveSinglePageCurrent.InnerText = scanCurrent.IsSaveSinglePageCurrent.ToString();

                sanIconCurrentData.AppendChild(displayName);
                sanIconCurrentData.AppendChild(physicalDeviceID);
                sanIconCurrentData.AppendChild(brightnessCurrent);
                sanIconCurrentData.AppendChild(colorNameCurrent);
                sanIconCurrentData.AppendChild(contrastCurrent);
                sanIconCurrentData.AppendChild(pageNameCurrent);
                sanIconCurrentData.AppendChild(resolutionNameCurrent);
                sanIconCurrentData.AppendChild(sourceNameCurrent);
                sanIconCurrentData.AppendChild(displayFileTypeCurrent);
                sanIconCurrentData.AppendChild(displayPathCurrent);
                sanIconCurrentData.AppendChild(displaySaveToCurrent);
                sanIconCurrentData.AppendChild(fileNameCurrent);
                sanIconCurrentData.AppendChild(isSaveSinglePageCurrent);

                node.AppendChild(sanIconCurrentData);
            }

            return node;
        }
        #endregion
    }
}
