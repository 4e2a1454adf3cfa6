using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Ixdalin.RSC.CertificatesV0;

// Builds one certificate, saves it with both persisters and reads each file back.
var certificate = new SecurityCertificate
{
    PanelName = "Warehouse",
    AccountId = "A-17",
    AccountNumber = "0042",
    StartDate = DateTime.Today,
    ExpirationDate = DateTime.Today.AddYears(1),
    TempPassCode = "localhost,7700,2000",
    PanelUser = new PanelUser(1, "1234", "Installer"),
    PanelInfo = new PanelInfo {AreaNames = {"Ground floor"}, DoorNames = {"Loading bay"}}
};

// The key is derived from the application's password and the IV comes from an AES provider,
// as the encrypted persister's constructor asks; that comment names Rfc2898DeriveBytes.GetBytes(16),
// whose constructors .NET now marks obsolete.
byte[] key;
#pragma warning disable SYSLIB0060
using (var derive = new Rfc2898DeriveBytes("example application password", Encoding.UTF8.GetBytes("example salt"), 100000, HashAlgorithmName.SHA256))
#pragma warning restore SYSLIB0060
{
    key = derive.GetBytes(16);
}

byte[] iv;
using (var aes = Aes.Create())
{
    iv = aes.IV;
}

var persisters = new ISecurityCertificatePersister[]
{
    new SecurityCertificatePlainFilePersister(),
    new SecurityCertificateEncryptedFilePersister(key, iv)
};
foreach (var persister in persisters)
{
    var file = Path.Combine(Path.GetTempPath(), persister.GetType().Name + ".cert");
    persister.EncryptAndSerializeSecurityCertificate(file, certificate);
    var read = persister.DecryptAndDeserializeSecurityCertificate(file);
    Console.WriteLine("{0}: {1}", persister.GetType().Name, read);
    Console.WriteLine("Equals the certificate saved: {0}", read.Equals(certificate));
    File.Delete(file);
}
