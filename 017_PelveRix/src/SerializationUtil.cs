/*
 * Converts any object to XML and back with XmlSerializer, wrapping the output in a uniform root
 * element. SerializeObject renames the serializer's root to Root, recording the old element name
 * in a name attribute and the full type name in a type attribute. DeserializeObject reads the name
 * attribute back to restore the original root before parsing. The two methods must be used as a
 * pair, and deserializing needs an existing instance of the target type.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using com.quadaro.commons;

namespace PelveRix
{
    public class SerializationUtil
    {
        const string TYPE="type";
        const string NAME="name";
        const string ROOT = "Root";

        static private string UTF8ByteArrayToString(Byte[] characters)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            return encoding.GetString(characters);
        }

        static private Byte[] StringToUTF8ByteArray(String pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            return encoding.GetBytes(pXmlString);
        }

        //
        // Serialize pObject to a string include with declaration of Assembly type.
        static public string SerializeObject(object pObject)
        {
            // A null object produces an empty string rather than an exception.
            if (pObject == null)
            {
                // we don't have a schema
                return string.Empty;
            }

            try
            {
                string XmlizedString = null;
                
                // Begin serialization and return string
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);
                xs.Serialize(memoryStream, pObject);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());

                // now we have to add a special attribute that will help generic deserialization
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(XmlizedString);
                XmlElement theOnlyRoot = doc.DocumentElement;
                // Example: <Foo a="1"><B>2</B></Foo> from class N.Foo becomes <Root name="Foo"
                // type="N.Foo" a="1"><B>2</B></Root>.
                XmlElement newRoot = doc.CreateElement(ROOT);
                newRoot.SetAttribute(NAME, theOnlyRoot.Name);
                // Original root attributes called name or type are dropped, because those names
                // are taken by the markers.
                newRoot.SetAttribute(TYPE, pObject.GetType().FullName);
                // members kept as attributes of the root go along (namespace declarations do not)
                foreach (XmlAttribute attribute in theOnlyRoot.Attributes)
                    if (attribute.Name != NAME && attribute.Name != TYPE && attribute.NamespaceURI != "http://www.w3.org/2000/xmlns/")
                        newRoot.SetAttributeNode((XmlAttribute)attribute.Clone());
                
                newRoot.InnerXml = theOnlyRoot.InnerXml;
                doc.RemoveChild(theOnlyRoot);
                doc.AppendChild(newRoot);
                return doc.InnerXml;
            }
            catch (Exception e)
            {
                // Errors are logged and rethrown, so callers still see the original exception.
                Log4NetHelper.LogInstance.Error(e);
                throw;
            }
        }

        //
        // Deserialize a string to assembly pObject with declaration of Assembly type.
        static public void DeserializeObject(ref object pObject, string pXmlizedString)
        {
            try
            {
                // convert the tags back to original types
                //
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(pXmlizedString);
                XmlElement theOnlyRoot = doc.DocumentElement;

                // The name attribute restores the original root tag; if it is missing,
                // GetAttribute returns an empty string, CreateElement throws, and the error is
                // logged and rethrown.
                string newTag = theOnlyRoot.GetAttribute(NAME);
                XmlElement newRoot = doc.CreateElement(newTag);
                // Every other attribute returns to the rebuilt root; the type attribute is dropped
                // and plays no part in choosing the class.
                foreach (XmlAttribute attribute in theOnlyRoot.Attributes)
                    if (attribute.Name != NAME && attribute.Name != TYPE)
                        newRoot.SetAttributeNode((XmlAttribute)attribute.Clone());
                newRoot.InnerXml = theOnlyRoot.InnerXml;
                doc.RemoveChild(theOnlyRoot);
                doc.AppendChild(newRoot);
                pXmlizedString = doc.InnerXml;

                
                // The serializer comes from the runtime type of the incoming pObject, so pObject
                // must be a non-null instance of the target class; through ref it is replaced by
                // the parsed object.
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlizedString));
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);
                pObject = xs.Deserialize(memoryStream);
            }
            catch (Exception e)
            {
                Log4NetHelper.LogInstance.Error(pXmlizedString, e);
                throw;
            }
        }

    }

}
