/*
 * Stores one object of type T as an XML file at Path using XmlSerializer, acting as the
 * Persistence for PersistAndSync<T>. Callers set Path first, either through the constructor or the
 * property, and can check CanLoad and CanSave before calling Load or Save. Load reports Create
 * when the file is missing and Retry when reading or parsing fails. Save reports Failed on any
 * error. Both log the exception instead of throwing it. ByteArray returns the raw file bytes
 * rather than the parsed object.
 */
#region Using

using System;
using System.Text;

using com.quadaro.commons;

using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Serialization;

#endregion

namespace PelveRix.IO
{
    public class FilePersistence<T>:PersistAndSync<T>.Persistence
        where T : new()
    {
        protected string filePath;
        
        public string Path
        {
            get { 
                return filePath; 
            }
            set { 
                filePath = value;
            }
        }

        public byte[] ByteArray
        {
            get
            {
                // Returns the raw, unparsed file contents; a null Path raises a CriticalException
                // instead of yielding an empty array.
                if (Path != null)
                {
                    
                    using (FileStream fs = new FileStream(Path, FileMode.Open, FileAccess.Read))
                    {
                        byte[] bytes = new byte[fs.Length];
                        fs.Read(bytes, 0, (int)fs.Length);

                        return bytes;
                    }
                }
                throw new CriticalException("Please specify a Path before converting to a byte array.");
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override bool CanLoad
        {
            get { 
                return (Path != null && File.Exists(Path));
            }
        }

        public override bool CanSave
        {
            get { 
                // Only a path is needed to save, because Save creates the file if it does not
                // exist.
                return (Path!=null);
            }
        }

        public override PersistAndSync<T>.PersistResult Load(out T targetObject)
        {
            PersistAndSync<T>.PersistResult returnValue = PersistAndSync<T>.PersistResult.Succeded;
            // With a null Path nothing is read, so the result stays Succeded and targetObject
            // stays default(T).
            targetObject = default(T);

            if (Path != null)
            {
                // A missing file is not an error here: the result is Create and targetObject stays
                // default(T).
                if (File.Exists(Path))
                {
                    XmlTextReader xmlReader = null;
                    try
                    {
                        // if there is something in the file, unserilaize using XML.
                        XmlSerializer deserializer = new XmlSerializer(typeof(T));
                        xmlReader = new XmlTextReader(Path);
                        // With no resolver, the reader does not fetch external DTDs or entities
                        // named in the file.
                        xmlReader.XmlResolver = null;

                        T myObject = (T)deserializer.Deserialize(xmlReader);
                        xmlReader.Close();

                        if (myObject != null)
                            targetObject = myObject;

                    }
                    catch (System.Exception ex)
                    {
                        // The reader is closed here too, so a failed parse does not keep the file
                        // open; the caller gets Retry.
                        if (xmlReader != null)
                            xmlReader.Close();
                        Log4NetHelper.LogInstance.Error(ex.Message, ex);
                        returnValue = PersistAndSync<T>.PersistResult.Retry;
                    }
                }
                else
                    returnValue = PersistAndSync<T>.PersistResult.Create;
            }

            return returnValue;
        }

        public override PersistAndSync<T>.PersistResult Save(T targetObject)
        {
            PersistAndSync<T>.PersistResult returnValue = PersistAndSync<T>.PersistResult.Succeded;

            if (Path != null)
            {
                XmlTextWriter xmlWriter = null;
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    // Opening the writer on the path creates or truncates the file, so the
                    // previous contents are replaced by UTF-8 XML.
                    xmlWriter = new XmlTextWriter(Path, Encoding.UTF8);
                    serializer.Serialize(xmlWriter, targetObject);
                    xmlWriter.Flush();
                    xmlWriter.Close();
                }
                catch (System.Exception ex)
                {
                    // On failure the writer is closed to release the file, and the error is logged
                    // rather than rethrown.
                    if (xmlWriter != null)
                        xmlWriter.Close();
                    Log4NetHelper.LogInstance.Error(ex.Message, ex);
                    returnValue = PersistAndSync<T>.PersistResult.Failed;
                }
            }

            return returnValue;
        }

        public FilePersistence()
            :base()
        {
        }
        
        public FilePersistence(string path)
        {
            Path = path;
        }
    }

}
