/*
 * Pins down SecurityCertificate's own rules without touching files. It covers how the validity
 * dates are normalized and rebuilt from their year, month and day parts, how TempPassCode carries
 * address, port and timeout, the proxy and cloud exclusion, PanelUser trimming, which fields
 * Equals and GetHashCode compare, and what ToString shows. NewCertificate is the shared baseline,
 * also used by PersisterTests, so changing its values shifts expectations in both files.
 */
using System;
using Ixdalin.RSC.CertificatesV0;
using Xunit;

namespace Ixdalin.RSC.CertificatesV0.Tests
{
    public class SecurityCertificateTests
    {
        /// <summary>
        /// A certificate with every field that Equals compares set.
        /// </summary>
        internal static SecurityCertificate NewCertificate()
        {
            // The times of day are not whole days on purpose: the date tests check that start and
            // expiry lose them.
            return new SecurityCertificate
            {
                PanelName = "Lobby",
                AccountId = "A-17",
                AccountNumber = "0042",
                RpsPasscode = "rps",
                EncryptionKey = "key",
                DataLockCode = "lock",
                ProductId = 9,
                StartDate = new DateTime(2026, 3, 14, 15, 9, 26),
                ExpirationDate = new DateTime(2027, 3, 14, 8, 0, 0),
                TempPassCode = "127.0.0.1,7700,2000",
                PanelUser = new PanelUser(3, "1234FF", "Front desk  ")
            };
        }

        [Fact]
        public void ValidityPeriodKeepsWholeDaysAndIsRebuiltFromItsParts()
        {
            var certificate = NewCertificate();

            // The start keeps only its day (time 00:00:00) and the expiry is moved to the last
            // second of its day (23:59:59), whatever time was given.
            Assert.Equal(new DateTime(2026, 3, 14, 0, 0, 0), certificate.StartDate);
            Assert.Equal(new DateTime(2027, 3, 14, 23, 59, 59), certificate.ExpirationDate);
            Assert.Equal((2026, 3, 14), (certificate.StartYear, certificate.StartMonth, certificate.StartDay));

            // Setting a single part rebuilds the whole date. The start stays at midnight, and the
            // expiry becomes a leap day ending at 23:59:59.
            certificate.StartDay = 20;
            certificate.ExpirationYear = 2028;
            certificate.ExpirationMonth = 2;
            certificate.ExpirationDay = 29;

            Assert.Equal(new DateTime(2026, 3, 20, 0, 0, 0), certificate.StartDate);
            Assert.Equal(new DateTime(2028, 2, 29, 23, 59, 59), certificate.ExpirationDate);
        }

        [Fact]
        public void DatePartThatMakesNoRealDateThrows()
        {
            var certificate = new SecurityCertificate
            {
                StartDate = new DateTime(2026, 1, 31),
                ExpirationDate = new DateTime(2028, 2, 29)
            };

            // Day 31 in month 2 is no real date, so the setter throws. The next line sets the
            // expiry to a leap day in a non-leap year, which throws too.
            Assert.Throws<ArgumentOutOfRangeException>(() => certificate.StartMonth = 2);
            Assert.Throws<ArgumentOutOfRangeException>(() => certificate.ExpirationYear = 2027);
            // A rejected part leaves the earlier date untouched.
            Assert.Equal(new DateTime(2026, 1, 31), certificate.StartDate);
        }

        [Fact]
        public void PanelAddressIsReadAndWrittenThroughTheThreeTempPassCodeFields()
        {
            var certificate = new SecurityCertificate {TempPassCode = "127.0.0.1"};
            // With only an address in TempPassCode, Timeout falls back to 500.
            Assert.Equal(500, certificate.Timeout);

            certificate.Port = "7700";
            certificate.Timeout = 2000;
            certificate.IpAddress = "localhost";

            // The three properties are stored as one comma-joined TempPassCode, in the order
            // address, port, timeout, whatever order they were set in.
            Assert.Equal("localhost,7700,2000", certificate.TempPassCode);
            Assert.Equal(("localhost", "7700", 2000), (certificate.IpAddress, certificate.Port, certificate.Timeout));
        }

        [Theory]
        [InlineData("a", "a,,")]
        [InlineData("a,b", "a,b,")]
        [InlineData("a,b,7,d", "a,b,7")]
        public void TempPassCodeAlwaysHoldsThreeFields(string value, string stored)
        {
            // Missing fields are padded as empty, and anything after the third field is dropped.
            Assert.Equal(stored, new SecurityCertificate {TempPassCode = value}.TempPassCode);
        }

        [Fact]
        public void NewCertificateHasNoAddressAndTheDefaultTimeout()
        {
            var certificate = new SecurityCertificate();

            Assert.Equal((string.Empty, string.Empty, 500), (certificate.IpAddress, certificate.Port, certificate.Timeout));

            certificate.IpAddress = "localhost";
            // An address set alone still yields two empty trailing fields.
            Assert.Equal("localhost,,", certificate.TempPassCode);
        }

        [Fact]
        public void ProxyAndCloudTypesExcludeEachOther()
        {
            var certificate = new SecurityCertificate {IsProxyCertificateType = true};
            // Turning cloud on while proxy is on throws. Setting the flag to false is always
            // allowed and does not throw.
            Assert.Throws<InvalidOperationException>(() => certificate.IsCloudCertificateType = true);
            certificate.IsCloudCertificateType = false;

            certificate.IsProxyCertificateType = false;
            certificate.IsCloudCertificateType = true;

            Assert.Throws<InvalidOperationException>(() => certificate.IsProxyCertificateType = true);
            Assert.True(certificate.IsCloudCertificateType);
            Assert.False(certificate.IsProxyCertificateType);
        }

        [Fact]
        public void PanelUserTrimsItsPasscodeAndNameAndHidesThePasscode()
        {
            var user = new PanelUser(3, "12F4FF", "Front desk  ");

            // Trailing F characters are trimmed but an inner F stays: "12F4FF" becomes "12F4". The
            // name loses its trailing spaces.
            Assert.Equal("12F4", user.Passcode);
            Assert.Equal("Front desk", user.UserName);
            Assert.Equal("UserIndex: 3, UserName: Front desk", user.ToString());
        }

        [Fact]
        public void CertificatesDifferingOnlyInGuidsAreEqualWithTheSameHash()
        {
            var first = NewCertificate();
            var second = NewCertificate();
            first.CertificateGuid = Guid.NewGuid();
            second.Guid = "other";
            // Both guid fields and PanelUser are left out of the comparison and out of the hash.
            second.PanelUser = null;

            Assert.True(first.Equals((object) second));
            Assert.Equal(first.GetHashCode(), second.GetHashCode());
        }

        [Fact]
        public void EachComparedFieldMakesCertificatesUnequal()
        {
            Action<SecurityCertificate>[] changes =
            {
                c => c.StartDay = 15, c => c.ExpirationDay = 15, c => c.ProductId = 10, c => c.PanelName = "Hall",
                c => c.AccountId = "A-18", c => c.RpsPasscode = "x", c => c.EncryptionKey = "x",
                c => c.DataLockCode = "x", c => c.Timeout = 1
            };
            foreach (var change in changes)
            {
                var changed = NewCertificate();
                change(changed);
                Assert.False(NewCertificate().Equals(changed));
                // The test expects the hash to change for every listed field, which is stricter
                // than the Equals contract needs.
                Assert.NotEqual(NewCertificate().GetHashCode(), changed.GetHashCode());
            }

            // The typed overload accepts a subclass instance, while the object overload also
            // compares runtime types and so returns false.
            Assert.True(new SecurityCertificate().Equals(new DerivedCertificate()));
            Assert.False(new SecurityCertificate().Equals((object) new DerivedCertificate()));
        }

        [Fact]
        public void ToStringShowsNameAddressDatesAndUserButNoSecrets()
        {
            var certificate = NewCertificate();

            var text = certificate.ToString();

            Assert.Contains("PanelName: Lobby,", text);
            Assert.Contains("Address: 127.0.0.1:7700,", text);
            Assert.Contains("StartDate: " + certificate.StartDate + ",", text);
            // The label is spelled "ExpieDate" in the output, and the test matches that text
            // exactly.
            Assert.Contains("ExpieDate: " + certificate.ExpirationDate + ",", text);
            Assert.Contains("User: UserIndex: 3, UserName: Front desk,", text);
            Assert.DoesNotContain("1234", text);
            // The secret fields appear only as four asterisks. The passcode is left out of the
            // text entirely.
            Assert.Contains("DataLockCode: ****, RpsPasscode: ****, EncryptionKey: ****,", text);
        }

        /// <summary>
        /// Exists only to give a different runtime type for the Equals checks.
        /// </summary>
        private class DerivedCertificate : SecurityCertificate
        {
        }
    }
}
