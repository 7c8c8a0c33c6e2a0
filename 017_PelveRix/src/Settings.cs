/*
 * Keeps named string settings in memory and stores them in an XML file at FullPath, which is built
 * from Path and FileName. Each entry carries a flag marking it for encryption. Save writes one
 * item element per entry and passes flagged ones to GeneralUtils for encryption. Load has
 * GeneralUtils decrypt the document, reads the items back, then saves again at once. Typed getters
 * return values as int, bool or string, with a default for missing names. SetValue only changes
 * memory, so Save must be called to persist a change.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using PelveRix;
using PelveRix.IO;

using System.Xml;
using System.Xml.Serialization;


using System.Diagnostics;
using com.quadaro.commons;

using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security;

using System.Security.Permissions;

namespace PelveRix
{
    public class Settings
    {
        /// <summary>
        /// One stored setting: its text and whether Save should encrypt it.
        /// </summary>
        public struct Value
        {
            public string value;
            public bool encrypted;
        }

        const string xmlTag="item";
        const string xmlTagEncrypt="encrypted";

        // name/value pairs
        private string xmlPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        private string xmlFileName="settings.xml";
        /// <summary>
        /// Keys are setting names, compared case-sensitively by the default comparer.
        /// </summary>
        protected Dictionary<string, Value> dictionaryNameValue = new Dictionary<string, Value>();

        // encryption key
        private byte[] btKey = new byte[24];

        // encryption Init vector
        private byte[] btIV = new byte[8];

        #region Properties
		[XmlIgnore]
        public string FullPath
        {
            get
            {
                return System.IO.Path.Combine(xmlPath,xmlFileName);
            }
        }

		[XmlIgnore]
        public string Path
        {
            get
            {
                return xmlPath;
            }
            set
            {
                xmlPath = value;
            }
        }


		[XmlIgnore]
        public string FileName
        {
            get
            {
                return xmlFileName;
            }
            set
            {
                xmlFileName = value;
            }
        }

        /// <summary>
        /// Each call extends the current path, so calling with "A" and then "B" leaves Path ending
        /// in A\B; a rooted argument replaces the path, as Path.Combine does.
        /// </summary>
        public void AppendToPath(string appendPath)
        {
            xmlPath = System.IO.Path.Combine(xmlPath,appendPath);
        }

        public Dictionary<string,Value> Values
        {
            get
            {
                return dictionaryNameValue;
            }
        }

        #endregion

        /// <summary>
        /// A missing name is only traced as a warning; the default Value is returned, and since its
        /// value is null, the typed getters fall back to their defaults.
        /// </summary>
        public object GetValue(string Name)
        {
            Value valueEncrypted;
            if (!dictionaryNameValue.TryGetValue(Name, out valueEncrypted))
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(Name);
                sb.Append(" not found.");
                Trace.TraceWarning(sb.ToString(), new object[] { this.ToString() });
            }
            return (valueEncrypted.value);
        }

        
        public int GetValueAsInt(string Name)
        {
            return this.GetValueAsInt(Name, 0);
        }

        /// <summary>
        /// Values are stored as text, so this parses them: SetValue("Port", 8080) stores "8080" and
        /// this returns 8080. The default applies only to a missing name, and non-numeric text
        /// makes Convert.ToInt32 throw FormatException.
        /// </summary>
        public int GetValueAsInt(string Name, int defaultValue)
        {
            object myObj = this.GetValue(Name);
            int returnValue = defaultValue;
            if (myObj != null)
            {
                returnValue = Convert.ToInt32(myObj);
            }
            return returnValue;
        }
        
        public bool GetValueAsBool(string Name)
        {
            return this.GetValueAsBool(Name, false);
        }

        /// <summary>
        /// Convert.ToBoolean accepts only "True" or "False" text, ignoring case, so a stored "1"
        /// throws FormatException instead of returning the default.
        /// </summary>
        public bool GetValueAsBool(string Name, bool defaultValue)
        {
            object myObj = this.GetValue(Name);
            bool returnValue = defaultValue;
            if (myObj != null)
            {
                returnValue = Convert.ToBoolean(myObj);
            }
            return returnValue;
        }

        public string GetValueAsString(string Name)
        {
            return this.GetValueAsString(Name, null);
        }

        public string GetValueAsString(string Name, string defaultValue)
        {
            object myObj = this.GetValue(Name);
            string returnValue = defaultValue;
            if (myObj != null)
            {
                returnValue =myObj.ToString();
            }
            return returnValue;
        }

        /// <summary>
        /// A new name starts as an unencrypted entry, while an existing entry keeps its encrypted
        /// flag and only its text changes. Value must be non-null, since its ToString result is
        /// stored.
        /// </summary>
        public void SetValue(string Name, object Value)
        {
            if (!dictionaryNameValue.ContainsKey(Name))
            {
                Settings.Value valueEncrypted = new Value();
                valueEncrypted.value = null;
                valueEncrypted.encrypted = false;
                dictionaryNameValue.Add(Name, valueEncrypted);
            }

            // Value is a struct, so the copy is changed and then written back into the dictionary.
            Settings.Value currval = dictionaryNameValue[Name];
            currval.value=Value.ToString();
            dictionaryNameValue[Name] = currval;
        }

        /// <summary>
        /// CBC mode with PKCS7 padding is passed to both the decrypt and encrypt calls, so a file
        /// must be read with the same settings that wrote it.
        /// </summary>
        private static System.Security.Cryptography.CipherMode cipherMode = System.Security.Cryptography.CipherMode.CBC;
        private static System.Security.Cryptography.PaddingMode paddingMode = System.Security.Cryptography.PaddingMode.PKCS7;

        /// <summary>
        /// Entries from the file are added on top of those already in memory: a name in the file
        /// overwrites the same name, and among duplicates in the file the last one wins. Every
        /// error, including one from the Save below, is logged and swallowed. The result is true
        /// whenever at least one setting is held.
        /// </summary>
        public bool Load()
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            
            try
            {
                xmlDocument.Load(this.FullPath);

                try
                {
                    // A CriticalException here is only logged, so a document this call cannot
                    // decrypt is still scanned for item elements.
                    GeneralUtils.DecryptXmlDocument(xmlDocument,  btKey, btIV, cipherMode, paddingMode);
                }
                catch(CriticalException ex)
                {
                    Log4NetHelper.LogInstance.Error(ex.Message, ex);
                }
                XmlNodeList xmlNodeList = xmlDocument.GetElementsByTagName(xmlTag);

                if (xmlNodeList != null)
                {
                    foreach(XmlNode myXmlNode in xmlNodeList)
                    {
                        XmlElement xmlElement = (XmlElement)myXmlNode;

                        Settings.Value value = new Settings.Value();
                        value.value = xmlElement.InnerText;
                        value.encrypted = false;

                        // GetAttribute yields an empty string for a missing attribute, which
                        // leaves the flag false; Save writes the flag as "True" or "False", which
                        // Convert.ToBoolean reads back.
                        string encryptedFlag = xmlElement.GetAttribute(xmlTagEncrypt);
                        if (encryptedFlag != null && encryptedFlag != "")
                        {
                            value.encrypted = Convert.ToBoolean(encryptedFlag);
                        }

                        dictionaryNameValue[xmlElement.GetAttribute("name")] = value;
                    }

                    // immediately after we loaded the values, saved it back using
                    // unencrypted value (most of the cases)
                    //
                    Save();
                }
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogInstance.Error(ex.Message, ex);
                Trace.TraceWarning(ex.Message, new object[] { this.ToString() });
            }

            return dictionaryNameValue.Count > 0;
        }

        /// <summary>
        /// Writes every entry as an item element, carrying name and encrypted attributes and the
        /// text as content, under a settings root, replacing the file at FullPath. With no entries
        /// nothing is written and any existing file stays. Errors are logged and rethrown.
        /// </summary>
        public void Save()
        {
            try
            {
                if (dictionaryNameValue.Count > 0)
                {
                    Dictionary<string, Value>.Enumerator dictEnum = dictionaryNameValue.GetEnumerator();
                    XmlDocument xmlDocument = new XmlDocument();
                    XmlElement xmlRootElement = xmlDocument.CreateElement("settings");
                    XmlElement xmlElement = null;
                    XmlAttribute xmlAttribute = null;
                    
                    // root element, settings
                    xmlDocument.AppendChild(xmlRootElement);

                    while (dictEnum.MoveNext())
                    {
                        KeyValuePair<string, Value> valueEncryptedPair = dictEnum.Current;

                        xmlElement = xmlDocument.CreateElement(xmlTag);

                        xmlAttribute = xmlDocument.CreateAttribute("name");
                        xmlAttribute.Value = valueEncryptedPair.Key;
                        xmlElement.Attributes.Append(xmlAttribute);

                        xmlAttribute = xmlDocument.CreateAttribute(xmlTagEncrypt);
                        xmlAttribute.Value = valueEncryptedPair.Value.encrypted.ToString();
                        xmlElement.Attributes.Append(xmlAttribute);
                        // The element is attached and its text is set before the GeneralUtils
                        // call, so that call receives the complete element already inside the
                        // document.
                        xmlRootElement.AppendChild(xmlElement);

                        xmlElement.InnerText = valueEncryptedPair.Value.value;
    
                        // do encrypt upon request by caller
                        //
                        if (valueEncryptedPair.Value.encrypted == true)
                        {
                            GeneralUtils.EncryptXmlDocument(xmlDocument, xmlElement, btKey, btIV, cipherMode, paddingMode);
                        }
                    }

                    xmlDocument.Save(FullPath);
                }
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogInstance.Error(ex.Message, ex);
                Trace.TraceError(this.ToString(), new object[] { ex });
                throw;
            }
        }

        public Settings()
        {
        }

    }
}
