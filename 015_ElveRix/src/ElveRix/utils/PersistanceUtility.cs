/*
 * Saves an object to a file by serializing it to a string, encrypting that text and writing it
 * out, and loads it back by reversing those steps in the opposite order into an instance the
 * caller supplies.
 */
using System;
using System.Linq;
using System.IO;
using com.quadaro.commons;
using PelveRix;

namespace ElveRix.utils
{
    public class PersistanceUtility
    {
        internal static void storeObject(object obj, string filename)
        {
            string serialized = SerializationUtil.SerializeObject(obj);
            string encrypted = EncryptionHelper.Encrypt(serialized);
            File.WriteAllText(filename, encrypted);
        }

        internal static void readObject(ref object obj, string filename)
        {
            // A null target is rejected before the file is read, because the deserializer receives
            // this existing instance by reference.
            if (obj == null)
            {
                throw new NullReferenceException("object to be read into it is null");
            }
            else if (File.Exists(filename))
            {
                string encrypted = File.ReadAllText(filename);
                // This must undo the Encrypt step in storeObject.
                string serialized = EncryptionHelper.Decrypt(encrypted);
                SerializationUtil.DeserializeObject(ref obj, serialized);                
            }
            else
            {
                throw new FileNotFoundException("Could not read object from file " + filename + ". File doesn't exist.");
            }
        }
    }
}
