using System.IO;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Serialization;

namespace Ixdalin.RSC.CertificatesV0
{
    /// <summary>
    /// Serializes and Deserializes SecurityCertificates to and from encrypted files.
    /// </summary>
    public class SecurityCertificateEncryptedFilePersister : ISecurityCertificatePersister
    {
        /// <summary>
        /// The Algorithm used to encrypt and decrypt.  For the latest version, we use RijndaelManaged.
        /// </summary>
        private readonly RijndaelManaged _algorithm;

        /// <summary>
        /// The public constructor that instantiates the algorithm using the key and initialization vector
        /// </summary>
        /// <param name="key">A Rfc2898DeriveBytes.GetBytes(16)[] derived from the applications application password.  This ensures that
        /// only the application can create and read security certificates.</param>
        /// <param name="iv">An AesCryptoServiceProvider.IV that is passed in</param>
        public SecurityCertificateEncryptedFilePersister(byte[] key, byte[] iv)
        {
            // Key and IV are fixed for the instance; a file can be read back only with the same
            // pair, and sizes Rijndael does not accept throw CryptographicException.
            _algorithm = new RijndaelManaged {Key = key, IV = iv};
        }

        /// <summary>
        /// Encrypts and serializes a certificate to a file.  If the certificate provided does not have a CertificateGuid
        /// member, the function generates a new one.
        /// </summary>
        /// <param name="filename">The file to save the certificate to</param>
        /// <param name="securityCertificate">The security certificate to save to disk</param>
        public void EncryptAndSerializeSecurityCertificate(string filename, SecurityCertificate securityCertificate)
        {
            // if the security certificate does not have a guid, create one for it
            if (securityCertificate.CertificateGuid == System.Guid.Empty)
            {
                // The caller's certificate is changed before writing, so after the call it holds
                // the same GUID as the file.
                securityCertificate.CertificateGuid = System.Guid.NewGuid();
            }

            // open the file for writing
            using (var output = File.Open(filename, FileMode.Create))
            {
                // Encrypt, then Serialize the Good-stuff
                using (CryptoStream cryptoStream = new CryptoStream(output, _algorithm.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(SecurityCertificate));
                    xmlSerializer.Serialize(cryptoStream, securityCertificate);
                }
            }
        }

        /// <summary>
        /// Decrypts and deserializes certificate using the provided filename.
        /// </summary>
        /// <param name="filename">The file name to use</param>
        /// <returns>A SecurityCertificate</returns>
        public SecurityCertificate DecryptAndDeserializeSecurityCertificate(string filename)
        {
            using (FileStream input = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // A wrong key or IV, or a changed file, typically surfaces as
                // CryptographicException or as InvalidOperationException from Deserialize.
                using (CryptoStream cryptoStream = new CryptoStream(input, _algorithm.CreateDecryptor(), CryptoStreamMode.Read))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(SecurityCertificate));
                    // DTDs are refused and no resolver is set, so a DOCTYPE throws XmlException
                    // and nothing outside the file is fetched.
                    var settings = new XmlReaderSettings {DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null};
                    using (var reader = XmlReader.Create(cryptoStream, settings))
                    {
                        return (SecurityCertificate) xmlSerializer.Deserialize(reader);
                    }
                }
            }
        }
    }
}
