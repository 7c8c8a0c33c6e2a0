/*
 * Stores one object of type T as XML inside a caller-supplied Stream, acting as a Persistence for
 * PersistAndSync<T>. Save serializes with SerializationUtil.SerializeObject and overwrites the
 * whole stream. Load copies the stream to bytes, trims them to the span from the first '<' to the
 * last '>', and rebuilds the object with SerializationUtil.DeserializeObject. A null stream makes
 * Load report Create and makes Save do nothing. An empty stream leaves Load at Succeded with
 * default(T), and parse errors give Retry. The stream must be seekable, since Length, Position and
 * SetLength are used.
 */
using System;
using System.Text;

using com.quadaro.commons;

using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;

namespace PelveRix.IO
{
    public class StreamPersistence<T>:PersistAndSync<T>.Persistence
        where T : new()
    {
        protected Stream streamData;

        public Stream Stream
        {
            get
            {
                return streamData;
            }
        }

        public override bool CanLoad
        {
            get
            {
                return (Stream != null && (Stream.Length>0) );
            }
        }

        public override bool CanSave
        {
            get
            {
                return (Stream != null);
            }
        }

        
        private void _Load(Stream _streamData, out T targetObject)
        {
            XmlSerializer deserializer = new XmlSerializer(typeof(T));
            XmlTextReader xmlReader=null;

            streamData.Position = 0;
            xmlReader = new XmlTextReader(_streamData);
            T myObject = (T)deserializer.Deserialize(xmlReader);
            targetObject = myObject;

            if (myObject != null)
            {
                targetObject = myObject;
            }
            else
            {
                targetObject = default(T);
            }
        }

        /// <summary>
        /// Copies the whole stream from its start into a new MemoryStream in 1024-byte chunks,
        /// leaving the source open and the copy positioned at 0.
        /// </summary>
        private static MemoryStream Stream2MemoryStream(Stream stream)
        {
            MemoryStream mem = null;

            // Read from the start, and leave the caller's stream open.
            stream.Position = 0;
            using (BinaryReader br = new BinaryReader(stream, Encoding.UTF8, true))
            {
                MemoryStream ms = new MemoryStream();
                byte[] bytes = new byte[1024];
                int retVal=0;
                int totalBytes = 0;
                while ((retVal = br.Read(bytes, 0, 1024)) > 0)
                {
                    ms.Write(bytes, 0, retVal);
                    totalBytes += retVal;
                }
                ms.Position = 0;
                byte[] arr = new byte[totalBytes];
                ms.Read(arr, 0, totalBytes);
                mem = ms;
            }
            return mem;
        }
        
        /// <summary>
        /// Cuts away anything before the first '&lt;' and after the last '&gt;'; for example,
        /// xx&lt;a&gt;1&lt;/a&gt;yy becomes &lt;a&gt;1&lt;/a&gt;. If no '&gt;' follows a '&lt;',
        /// the data is returned unchanged and xmlString stays empty, so the later parse fails.
        /// </summary>
        private byte[] fixXMLData(byte[] data, out String xmlString)
        {
            byte[] returnValue = data;
            xmlString = String.Empty;

            if (data.Length > 0)
            {
                string myXmlString = System.Text.Encoding.UTF8.GetString(data);

                // Start from the first opened XML tag
                int firstIndex = myXmlString.IndexOf("<");

                // Get the last XML tag index, this is important since IndexOf(">") would give 
                // you the first XML tag in the sequence of xml tags instead of the last one
                int lastIndex = myXmlString.LastIndexOf(">");

                if ((firstIndex >= 0) && lastIndex > firstIndex)
                {
                    myXmlString = myXmlString.Substring(firstIndex, lastIndex - firstIndex + 1);
                    returnValue = System.Text.Encoding.UTF8.GetBytes(myXmlString);
                    xmlString = myXmlString;

                
                }
            }
            return returnValue;
        }

        public override PersistAndSync<T>.PersistResult Load(out T targetObject)
        {
            PersistAndSync<T>.PersistResult returnValue = PersistAndSync<T>.PersistResult.Succeded;
            targetObject = default(T);
            string xmlString = string.Empty;

            if (streamData != null)
            {
                if (streamData.Length > 0)
                {
                    try
                    {
                        // A MemoryStream is read through ToArray, which returns all its bytes
                        // whatever the current position; any other stream is copied first.
                        MemoryStream mem = streamData as MemoryStream;

                        if (mem == null)
                        {
                            mem = Stream2MemoryStream(streamData);
                        }
                        byte[] data = mem.ToArray();
                        data = fixXMLData(data, out xmlString);

                        // A fresh T is passed because DeserializeObject builds its XmlSerializer
                        // from the runtime type of the object it receives, then replaces that
                        // object with the parsed one.
                        object myObject = new T();

                        SerializationUtil.DeserializeObject(ref myObject, xmlString);

                        targetObject = (T)myObject;

                    }
                    catch (System.Exception ex)
                    {
                        Log4NetHelper.LogInstance.Error("Error Saving " + xmlString, ex);
                        // Any failure, including an empty xmlString after trimming, is logged and
                        // reported as Retry, with targetObject left at default(T).
                        returnValue = PersistAndSync<T>.PersistResult.Retry;
                    }
                }
            }
            else
                returnValue = PersistAndSync<T>.PersistResult.Create;

            return returnValue;
        }

        public override PersistAndSync<T>.PersistResult Save(T targetObject)
        {
            PersistAndSync<T>.PersistResult returnValue = PersistAndSync<T>.PersistResult.Succeded;
            string xmlString = null;

            if (streamData != null)
            {
                try
                {
                    // A null targetObject serializes to an empty string, so the stream ends up
                    // empty and CanLoad becomes false.
                    xmlString = SerializationUtil.SerializeObject(targetObject);
                    // Rewinding and truncating before writing means a shorter document leaves no
                    // bytes of the previous one behind.
                    streamData.Position = 0;
                    streamData.SetLength(0);
                    byte[] bytes = Encoding.UTF8.GetBytes(xmlString);
                    streamData.Write(bytes, 0, bytes.Length);
                }
                catch (System.Exception ex)
                {
                    Log4NetHelper.LogInstance.Error("Error Saving " + xmlString, ex);
                    Trace.TraceError(ToString(), new object[] { ex, this });
                    returnValue = PersistAndSync<T>.PersistResult.Failed;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Without a stream, CanSave is false, Save returns Succeded without writing, and Load
        /// returns Create.
        /// </summary>
        public StreamPersistence()
        {
        }

        public StreamPersistence(Stream stream)
        {
            streamData = stream;
        }
    }

}
