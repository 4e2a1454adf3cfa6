using System;
using System.Xml.Serialization;
using Ixdalin.RSC.Certificates;

namespace Ixdalin.RSC.CertificatesV0
{
    /// <summary>
    /// Used to serialize and Deserialize a remote security certificate
    /// </summary>
    public class SecurityCertificate : IEquatable<SecurityCertificate>
    {
        private DateTime _startDate;
        private DateTime _expirationDate;
        private int _productId;
        /// <summary>
        /// The initializer bypasses the TempPassCode setter, so it holds the three empty fields
        /// that the setter would store and that the IpAddress, Port and Timeout setters read.
        /// </summary>
        private string _tempPassCode = ",,";
        private ProxyConnectionData _proxyConnectionData;
        private bool _isCloudCertificateType;
        private bool _isProxyCertificateType;

        /// <summary>
        /// Defaults give every certificate a ProxyConnectionData and placeholder CertMakerInfo
        /// values, so files lacking those elements still load with non-null objects.
        /// </summary>
        public SecurityCertificate()
        {
            _proxyConnectionData = new ProxyConnectionData();
            CertMakerInfo = new CertMakerInfo
            {
                ApplicationIdentity = new SourceIdentity {Version = "N/A"},
                CreatedAt = "Unknown",
                DeploymentIdentity = new SourceIdentity {Version = "N/A"},
                InstallUri = "Unknown",
                MachineCreatedOn = "Unknown",
                WindowsLogin = "Unknown"
            };
        }

        /// <summary>
        /// Gets or sets the Guid of this certificate
        /// </summary>
        public virtual Guid CertificateGuid { get; set; }

        /// <summary>
        /// Gets or sets the application identifier
        /// </summary>
        public virtual string ApplicationId { get { return "REMOTE_CONTROL"; } set { } }

        /// <summary>
        /// Gets or sets the configuration identifier
        /// </summary>
        public virtual string Guid { get; set; }
        
        /// <summary>
        /// The name of the panel this certificate applies to
        /// </summary>
        public virtual string PanelName { get; set; }
        
        /// <summary>
        /// The dealer assigned account identifier assigned the thread
        /// </summary>
        public virtual string AccountId { get; set; }
        
        /// <summary>
        /// The panel account number
        /// </summary>
        public virtual string AccountNumber { get; set; }
        
        /// <summary>
        /// The start date of the certificate
        /// </summary>
        [XmlIgnore]
        public virtual DateTime StartDate
        {
            get { return _startDate; }
            // Any time of day is dropped and the start is held at 00:00:00, so the certificate
            // covers the whole first day.
            set { _startDate = new DateTime(value.Year, value.Month, value.Day, 0, 0, 0); } 
        }

        /// <summary>
        /// The expiration date of the certificate
        /// </summary>
        [XmlIgnore]
        public virtual DateTime ExpirationDate
        {
            get { return _expirationDate; }
            // The expiration is held at 23:59:59 so the last day is fully covered; Equals compares
            // these exact values.
            set { _expirationDate = new DateTime(value.Year, value.Month, value.Day, 23, 59, 59); }
        }

        /// <summary>
        /// The month of <see cref="StartDate"/> member
        /// </summary>
        public virtual int StartMonth
        {
            // StartDate itself is not serialized; these three parts carry it in the XML.
            get { return _startDate.Month; }
            // Each part setter rebuilds the date from the other two current parts and resets the
            // time; a combination that is not a real date throws ArgumentOutOfRangeException.
            set { _startDate = new DateTime(StartYear, value, StartDay, 0, 0, 0); }
        }

        /// <summary>
        /// The day of <see cref="StartDate"/> member
        /// </summary>
        public virtual int StartDay
        {
            get { return _startDate.Day; }
            // XmlSerializer sets the day before the year; while the year is still 1, which has no
            // 29 February, the leap year 4 stands in for it until the year is set.
            set { _startDate = new DateTime(StartYear == 1 ? 4 : StartYear, StartMonth, value, 0, 0, 0); }
        }

        /// <summary>
        /// The year of <see cref="StartDate"/> member
        /// </summary>
        public virtual int StartYear
        {
            get { return _startDate.Year; }
            set { _startDate = new DateTime(value, StartMonth, StartDay, 0, 0, 0); }
        }

        /// <summary>
        /// The month of <see cref="ExpirationDate"/> member
        /// </summary>
        public virtual int ExpirationMonth
        {
            get { return _expirationDate.Month; }
            // Rebuilds with 23:59:59 so the expiration keeps covering the whole day; an impossible
            // date throws as for the start parts.
            set { _expirationDate = new DateTime(ExpirationYear, value, ExpirationDay, 23, 59, 59); }
        }

        /// <summary>
        /// The day of <see cref="ExpirationDate"/> member
        /// </summary>
        public virtual int ExpirationDay
        {
            get { return _expirationDate.Day; }
            // As for StartDay, a leap year stands in for the unset year 1.
            set { _expirationDate = new DateTime(ExpirationYear == 1 ? 4 : ExpirationYear, ExpirationMonth, value, 23, 59, 59); }
        }

        /// <summary>
        /// The year of <see cref="ExpirationDate"/> member
        /// </summary>
        public virtual int ExpirationYear
        {
            get { return _expirationDate.Year; }
            set { _expirationDate = new DateTime(value, ExpirationMonth, ExpirationDay, 23, 59, 59); }
        }

        /// <summary>
        /// Gets or sets the product identifier for this certificate
        /// </summary>
        public virtual int ProductId
        {
            get { return _productId; }
            set { _productId = value; }
        }

        /// <summary>
        /// The encryption type of the certificate.  Only applies to panels configured for TCP and GSM and where
        /// isSecuredConnection is set to true
        /// </summary>
        public virtual int EncryptionType { get; set; }
        
        /// <summary>
        /// The encryption key Id of the certificate.  Only applies to panels configured for TCP and GSM and where
        /// isSecuredConnection is set to true
        /// </summary>
        public virtual int EncryptionKeyId { get; set; }
        
        /// <summary>
        /// The data lock Id of the certificate.  Only applies to panels configured for TCP and GSM
        /// </summary>
        public virtual int DataLockId { get; set; }

        /// <summary>
        /// The data lock code of the certificate.  Only applies to panels configured for TCP and GSM
        /// </summary>
        public virtual string DataLockCode { get; set; }
        
        /// <summary>
        /// The remote programming software passcode of the certificate.  Only applies to panels configured for TCP and GSM
        /// </summary>
        public virtual string RpsPasscode { get; set; }
        
        /// <summary>
        /// The key that the certificate uses to validate the authenticity of the panel.  Only applies to panels configured for TCP and GSM and where
        /// isSecuredConnection is set to true
        /// </summary>
        public virtual string EncryptionKey { get; set; }
        
        /// <summary>
        /// The temporary passcode of the certificate.  Only applies to panels configured for TCP and GSM
        /// </summary>
        public virtual string TempPassCode
        {
            get { return _tempPassCode; }
            set
            {
                // Always stores exactly three fields, address, port and timeout: "a" becomes
                // "a,,", "a,b" becomes "a,b," and fields past the third are dropped. A null value
                // throws.
                string[] fields = value.Split(',');
                if (fields.Length == 1)
                {
                    _tempPassCode = string.Format("{0},,", fields[0]);   
                }
                else if (fields.Length == 2)
                {
                    _tempPassCode = string.Format("{0},{1},", fields[0], fields[1]);
                }
                else
                {
                    _tempPassCode = string.Format("{0},{1},{2}", fields[0], fields[1], fields[2]);
                }
            }
        }

        /// <summary>
        /// The dealer associate with this thread
        /// </summary>
        public virtual Dealer DealerInfo { get; set; }

        /// <summary>
        /// The type of thread
        /// </summary>
        public virtual bool IsProxyCertificateType
        {
            get
            {
                return _isProxyCertificateType;
            }
            set
            {
                // Proxy and cloud types are exclusive: setting one to true while the other is true
                // throws, but setting false is always allowed, so clear the other flag first when
                // switching.
                if (IsCloudCertificateType)
                {
                    if (value)
                    {
                        throw new InvalidOperationException("Certificate can not be both Wyless and Cloud");
                    }
                }

                _isProxyCertificateType = value;
            }
        }

        public virtual bool IsCloudCertificateType
        {
            get
            {
                return _isCloudCertificateType;
            }
            set
            {
                // A file with both flags true cannot be loaded, since one of the two setters
                // throws.
                if (IsProxyCertificateType)
                {
                    if (value)
                    {
                        throw new InvalidOperationException("Certificate can not be both Wyless and Cloud");
                    }
                }

                _isCloudCertificateType = value;
            }
        }

        public virtual string PanelIdentifier { get; set; }

        public virtual ProxyConnectionData ProxyConnectionData
        {
            get { return _proxyConnectionData; } 
            set { _proxyConnectionData = value; }
        }

        /// <summary>
        /// The IP address of the panel
        /// </summary>
        [XmlIgnore]
        public virtual string IpAddress
        {
            get
            {
                var ipAddress = string.Empty;
                // The TempPassCode setter and the initial value always leave three fields.
                if (!string.IsNullOrEmpty(TempPassCode))
                {
                    var fields = TempPassCode.Split(',');
                    if (fields.Length == 3)
                    {
                        ipAddress = fields[0];
                    }
                }
                return ipAddress;
            }
            set
            {
               // Reads fields 1 and 2 of the current TempPassCode, which always holds three fields.
               var fields = TempPassCode.Split(',');
                TempPassCode = string.Format("{0},{1},{2}", value, fields[1], fields[2]);
            }
        }

        /// <summary>
        /// The port number of the panel
        /// </summary>
        [XmlIgnore]
        public virtual string Port
        {
            get
            {
                var port = string.Empty;
                if (!string.IsNullOrEmpty(TempPassCode))
                {
                    var fields = TempPassCode.Split(',');
                    if (fields.Length == 3)
                    {
                        port = fields[1];
                    }
                }
                return port;
            }
            set
            {
                // As in the IpAddress setter; the port is stored as text.
                var fields = TempPassCode.Split(',');
                TempPassCode = string.Format("{0},{1},{2}", fields[0], value, fields[2]);
            }
        }
        
        /// <summary>
        /// The time that the service will wait before timing out while waiting for a response from the panel.
        /// </summary>
        [XmlIgnore]
        public virtual int Timeout
        {
            get
            {
                // Used when the third TempPassCode field is blank, so "a,b," and a new certificate
                // give 500.
                const int defaultTimeout = 500;
                var timeout = string.Empty;
                if (!string.IsNullOrEmpty(TempPassCode))
                {
                    var fields = TempPassCode.Split(',');
                    if (fields.Length == 3)
                    {
                        timeout = fields[2];
                    }
                }

                var returnTimeout = defaultTimeout;
                if (!string.IsNullOrEmpty(timeout))
                {
                    int.TryParse(timeout, out returnTimeout);
                }

                return returnTimeout;
            }
            set
            {
                var fields = TempPassCode.Split(',');
                // Written back as the third TempPassCode field, as in the IpAddress setter.
                TempPassCode = string.Format("{0},{1},{2}", fields[0], fields[1], value);
            }
        }

        /// <summary>
        /// Information about the panel used to support specific features
        /// </summary>
        public virtual PanelInfo PanelInfo { get; set; }

        /// <summary>
        /// Panel User information used to identify the user performing a command
        /// </summary>
        public virtual PanelUser PanelUser { get; set; }

        public string CloudUriOverride { get; set; }

        public CertMakerInfo CertMakerInfo { get; set; }

        public override string ToString()
        {
            // PanelUser is shown through its own ToString, which leaves out the user passcode; the
            // data lock code, RPS passcode and encryption key are masked too.
            return string.Format(
                "PanelName: {0}, Guid: {1} Address: {2}:{3}, PanelType: {4}, DataLockCode: ****, RpsPasscode: ****, EncryptionKey: ****, StartDate: {5}, ExpieDate: {6}, User: {7}, Account Number: {8}, TempPassCode: {9}, Timeout: {10}",
                PanelName, CertificateGuid, IpAddress, Port, ProductId, StartDate, ExpirationDate, PanelUser, AccountNumber, TempPassCode, Timeout);
        }

        #region Equality override methods

        /// <summary>
        /// Determines if two certificates have a matching start and expiration date, productId, and a matching PanelName, AccountId,
        /// RpsPasscode, EncryptionKey, DataLockCode, and TempPasscode
        /// </summary>
        /// <param name="other">The certificate to compare</param>
        /// <returns>True if equal, false if not</returns>
        public virtual bool Equals(SecurityCertificate other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Compares the date backing fields, product and the listed strings only;
            // CertificateGuid, Guid, PanelUser, PanelInfo, DealerInfo, proxy data, type flags and
            // encryption ids are ignored, so certificates with different GUIDs can be equal.
            return other._startDate.Equals(_startDate) && other._expirationDate.Equals(_expirationDate) &&
                   other._productId == _productId && Equals(other.PanelName, PanelName) &&
                   Equals(other.AccountId, AccountId) && Equals(other.RpsPasscode, RpsPasscode) &&
                   Equals(other.EncryptionKey, EncryptionKey) && Equals(other.DataLockCode, DataLockCode) &&
                   Equals(other.TempPassCode, TempPassCode);
        }

        /// <summary>
        /// Determines if two certificates have a matching start and expiration date, productId, and a matching PanelName, AccountId,
        /// RpsPasscode, EncryptionKey, DataLockCode, and TempPasscode
        /// </summary>
        /// <param name="obj">The Object to compare</param>
        /// <returns>True if equal, false if not</returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact type match is required, so a derived instance never equals through this
            // overload.
            if (obj.GetType() != typeof(SecurityCertificate)) return false;
            return Equals((SecurityCertificate) obj);
        }

        /// <summary>
        /// Must hash exactly the fields Equals compares; unchecked lets the 397 multiplications
        /// wrap on overflow instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var result = _startDate.GetHashCode();
                result = (result*397) ^ _expirationDate.GetHashCode();
                result = (result*397) ^ _productId;
                result = (result*397) ^ (PanelName != null ? PanelName.GetHashCode() : 0);
                result = (result*397) ^ (AccountId != null ? AccountId.GetHashCode() : 0);
                result = (result*397) ^ (RpsPasscode != null ? RpsPasscode.GetHashCode() : 0);
                result = (result*397) ^ (EncryptionKey != null ? EncryptionKey.GetHashCode() : 0);
                result = (result*397) ^ (DataLockCode != null ? DataLockCode.GetHashCode() : 0);
                result = (result*397) ^ (TempPassCode != null ? TempPassCode.GetHashCode() : 0);
                return result;
            }
        }

        #endregion
    }
}
