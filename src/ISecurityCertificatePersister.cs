/*
 * Declares how a SecurityCertificate is written to a named file and read back from it.
 */
namespace Ixdalin.RSC.CertificatesV0
{
    public interface ISecurityCertificatePersister
    {
        void EncryptAndSerializeSecurityCertificate(string filename, SecurityCertificate securityCertificate);
        SecurityCertificate DecryptAndDeserializeSecurityCertificate(string filename);
    }
}
