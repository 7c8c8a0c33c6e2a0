using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security;
using System.Xml;


#region Non-CLSCompliant

#pragma warning disable 1591

[assembly: System.Security.SecurityRules(System.Security.SecurityRuleSet.Level1)]
namespace PelveRix
{
    /// <summary>
    /// Symmetric XML encryption helpers. Algorithm, key, IV, mode and padding must be the same for
    /// Encrypt and Decrypt.
    /// </summary>
    internal static class XmlCryptography
    {
        /// <summary>
        /// Decrypt every EncryptedData element of the document
        /// </summary>
        public static void Decrypt(XmlDocument xmlDocument,
                                       SymmetricAlgorithm algorithm,
                                          string encMethod,
                                          byte[] btKey,
                                          byte[] btIV,
                                          CipherMode cipherMode,
                                          PaddingMode paddingMode)
        {
            if (xmlDocument != null)
            {
                // A document with no EncryptedData at all raises CriticalException.
                XmlElement encryptedElement = (XmlElement)xmlDocument.GetElementsByTagName("EncryptedData")[0];

                if (encryptedElement == null)
                    throw new CriticalException("File not encrypted.");


                // Each pass decrypts the first remaining EncryptedData and then searches again,
                // since the replacement changes the document.
                while (encryptedElement != null)
                {
                    // create an EncryptedData for decoding; otherwise - exception
                    //
                    EncryptedData encryptedData = new EncryptedData();

                    // create an encryptedXml to do the work
                    //
                    EncryptedXml encryptedXml = new EncryptedXml(xmlDocument);
                    // The EncryptionMethod set next overrides whatever the loaded element
                    // declares.
                    encryptedData.LoadXml(encryptedElement);   

                    // Create a new EncryptionMethod element with the specified encryptionMethod.
                    // 
                    encryptedData.EncryptionMethod = new EncryptionMethod(encMethod);

                    algorithm.Mode = cipherMode;
                    algorithm.Padding = paddingMode;

                    algorithm.Key = btKey;
                    algorithm.IV = btIV;

                    // EncryptedXml applies its own Mode and Padding when decrypting, so they must
                    // match the algorithm's.
                    encryptedXml.Mode = cipherMode;
                    encryptedXml.Padding = paddingMode;

                    // Decrypt the element using the symmetric key.
                    byte[] rgbOutput = encryptedXml.DecryptData(encryptedData, algorithm);

                    // Replace the encryptedData element with the plaintext XML element.
                    encryptedXml.ReplaceData(encryptedElement, rgbOutput);
                    encryptedElement = (XmlElement)xmlDocument.GetElementsByTagName("EncryptedData")[0];
                }

            }
        }

        /// <summary>
        /// Encrypt the given element of the document
        /// </summary>
        public static void Encrypt(XmlDocument xmlDocument,
                                    XmlElement xmlElement,
                                    SymmetricAlgorithm algorithm,
                                    byte[] btKey,
                                    byte[] btIV,
                                    CipherMode cipherMode,
                                    PaddingMode paddingMode)
        {
            // create an EncryptedData to do the encryption; otherwise - exception
            //
            EncryptedData encryptedData = new EncryptedData();

            //Create an EncryptedXml object to perform the encryption.
            EncryptedXml encryptedXml = new EncryptedXml(xmlDocument);

            algorithm.Mode = cipherMode;
            algorithm.Padding = paddingMode;

            algorithm.Key = btKey;
            algorithm.IV = btIV;

            encryptedXml.Mode = cipherMode;
            encryptedXml.Padding = paddingMode;

            // Encrypt the element from the document against the symmetric key.
            byte[] rgbOutput = encryptedXml.EncryptData(xmlElement, algorithm, false);

            // No method or key info is written. Decrypt supplies the method and the key itself.
            encryptedData.CipherData = new CipherData();
            encryptedData.CipherData.CipherValue = rgbOutput;

            // false replaces the whole element, tags included, not just its content.
            EncryptedXml.ReplaceElement(xmlElement, encryptedData, false);
        }



    }

#pragma warning restore 1591
}
#endregion
