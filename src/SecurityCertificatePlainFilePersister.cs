using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Ixdalin.RSC.CertificatesV0
{
    /// <summary>
    /// Serializes and Deserializes SecurityCertificates to and from plain files.
    /// </summary>
    public class SecurityCertificatePlainFilePersister : ISecurityCertificatePersister
    {
        /// <summary>
        /// Serializes a certificate to a file.  If the certificate provided does not have a CertificateGuid
        /// member, the function generates a new one.
        /// </summary>
        /// <param name="filename">The file to save the certificate to</param>
        /// <param name="securityCertificate">The security certificate to save to disk</param>
        public void EncryptAndSerializeSecurityCertificate(string filename, SecurityCertificate securityCertificate)
        {
            // if the security certificate does not have a guid, create one for it
            if (securityCertificate.CertificateGuid == Guid.Empty)
            {
                // As in the encrypted persister, the caller's object gets the new GUID too.
                securityCertificate.CertificateGuid = Guid.NewGuid();
            }

            // open the file for writing
            using (var output = File.Open(filename, FileMode.Create))
            {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(SecurityCertificate));
                    // Written as unencrypted XML, so files from this persister and the encrypted
                    // one cannot be read by each other.
                    xmlSerializer.Serialize(output, securityCertificate);
            }
        }

        /// <summary>
        /// Deserializes certificate using the provided filename.
        /// </summary>
        /// <param name="filename">The file name to use</param>
        /// <returns>A SecurityCertificate</returns>
        public SecurityCertificate DecryptAndDeserializeSecurityCertificate(string filename)
        {
            // FileMode.Open throws FileNotFoundException when the file is missing.
            using (FileStream input = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(SecurityCertificate));
                    // DTDs are refused and no resolver is set, so a DOCTYPE in the file throws
                    // XmlException.
                    var settings = new XmlReaderSettings {DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null};
                    using (var reader = XmlReader.Create(input, settings))
                    {
                        return (SecurityCertificate) xmlSerializer.Deserialize(reader);
                    }
            }
        }
    }
}
