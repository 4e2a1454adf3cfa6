/*
 * Checks both certificate persisters against real files. Each test saves into a temporary folder
 * owned by one test-class instance and reads the file back, with the same persister or one holding
 * another key. SaveAndLoad builds the certificate, round-trips it and asserts on every field, so
 * each persister test adds only a check on the file's format. Dispose deletes the folder and its
 * contents after each test.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Ixdalin.RSC.Certificates;
using Ixdalin.RSC.CertificatesV0;
using Xunit;

namespace Ixdalin.RSC.CertificatesV0.Tests
{
    public class PersisterTests : IDisposable
    {
        /// <summary>
        /// A fixed 16-byte key (bytes 1 to 16) and IV (bytes 100 to 115), so every encrypted test
        /// run uses the same inputs.
        /// </summary>
        private static readonly byte[] Key = Enumerable.Range(1, 16).Select(i => (byte) i).ToArray();
        private static readonly byte[] Iv = Enumerable.Range(100, 16).Select(i => (byte) i).ToArray();

        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder, and the
        /// shared file name never clashes between tests.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("certificates-tests-").FullName;

        private string CertificateFile => Path.Combine(_folder, "panel.cert");

        public void Dispose()
        {
            // Recursive, so files left behind by a failing test are removed too.
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Saves a full certificate to <see cref="CertificateFile"/> with the persister, checks that it reads
        /// back whole and returns the certificate saved.
        /// </summary>
        private SecurityCertificate SaveAndLoad(ISecurityCertificatePersister persister)
        {
            var saved = SecurityCertificateTests.NewCertificate();
            // Leap days on both ends check that the validity dates survive the file round trip on
            // a day that only some years have.
            saved.StartDate = new DateTime(2028, 2, 29);
            saved.ExpirationDate = new DateTime(2032, 2, 29);
            saved.PanelInfo = new PanelInfo {AreaNames = {"Ground"}, DoorNames = {"Front"}, OutputNames = {"Siren"}};
            saved.ProxyConnectionData.PhoneNumber = "555-0100";
            saved.ProxyConnectionData.Port = 7701;
            saved.DealerInfo = new Dealer();

            persister.EncryptAndSerializeSecurityCertificate(CertificateFile, saved);
            var loaded = persister.DecryptAndDeserializeSecurityCertificate(CertificateFile);

            // The guid is checked apart from the whole object because Equals ignores it (see
            // CertificatesDifferingOnlyInGuidsAreEqualWithTheSameHash).
            Assert.NotEqual(Guid.Empty, saved.CertificateGuid);
            Assert.Equal(saved.CertificateGuid, loaded.CertificateGuid);
            Assert.Equal(saved, loaded);
            Assert.Equal(new[] {"Ground", "Front", "Siren"},
                loaded.PanelInfo.AreaNames.Concat(loaded.PanelInfo.DoorNames).Concat(loaded.PanelInfo.OutputNames));
            // NewCertificate passes "1234FF" and "Front desk  ", so this also shows that the
            // trimmed values are what get stored and read back.
            Assert.Equal((3, "1234", "Front desk"), (loaded.PanelUser.UserIndex, loaded.PanelUser.Passcode, loaded.PanelUser.UserName));
            Assert.Equal(("555-0100", 7701), (loaded.ProxyConnectionData.PhoneNumber, loaded.ProxyConnectionData.Port));
            Assert.NotNull(loaded.DealerInfo);
            // The test expects these texts in the loaded maker info although the test never sets
            // any maker info.
            Assert.Equal(("N/A", "N/A", "Unknown"),
                (loaded.CertMakerInfo.ApplicationIdentity.Version, loaded.CertMakerInfo.DeploymentIdentity.Version, loaded.CertMakerInfo.WindowsLogin));
            return saved;
        }

        [Fact]
        public void PlainPersisterSavesAndLoadsACertificate()
        {
            var saved = SaveAndLoad(new SecurityCertificatePlainFilePersister());

            // The plain persister writes the guid as readable element text, so the file can be
            // searched as plain XML.
            Assert.Contains("<CertificateGuid>" + saved.CertificateGuid + "</CertificateGuid>", File.ReadAllText(CertificateFile));
        }

        [Fact]
        public void PlainPersisterRefusesAMissingFileAndADoctype()
        {
            var persister = new SecurityCertificatePlainFilePersister();
            var file = Path.Combine(_folder, "doctype.cert");
            // The file is otherwise well formed, so the failure comes only from the DOCTYPE with
            // its internal entity.
            File.WriteAllText(file, "<?xml version=\"1.0\"?><!DOCTYPE SecurityCertificate [<!ENTITY x \"y\">]><SecurityCertificate />");

            Assert.Throws<FileNotFoundException>(() => persister.DecryptAndDeserializeSecurityCertificate(Path.Combine(_folder, "none.cert")));
            // A refused DOCTYPE surfaces as an InvalidOperationException with the XmlException
            // inside, unlike the missing file, which throws directly.
            var error = Assert.Throws<InvalidOperationException>(() => persister.DecryptAndDeserializeSecurityCertificate(file));
            Assert.IsType<XmlException>(error.InnerException);
        }

        [Fact]
        public void EncryptedPersisterSavesAndLoadsACertificate()
        {
            SaveAndLoad(new SecurityCertificateEncryptedFilePersister(Key, Iv));

            // Even the root element name does not appear in the bytes, so the content is not
            // stored as readable text.
            Assert.DoesNotContain("SecurityCertificate", Encoding.UTF8.GetString(File.ReadAllBytes(CertificateFile)));
        }

        [Fact]
        public void EncryptedFileCannotBeReadWithAnotherKey()
        {
            SaveAndLoad(new SecurityCertificateEncryptedFilePersister(Key, Iv));
            // Reversed, the key keeps its 16-byte length but has different bytes.
            var otherKey = Key.Reverse().ToArray();

            // Reading with the wrong key fails with the same exception type as bad XML, not with a
            // cryptography exception.
            Assert.Throws<InvalidOperationException>(() => new SecurityCertificateEncryptedFilePersister(otherKey, Iv).DecryptAndDeserializeSecurityCertificate(CertificateFile));
        }
    }
}
