namespace Ixdalin.RSC.CertificatesV0
{
    public class ProxyConnectionData
    {
        /// <summary>
        /// Strings start empty rather than null, so a save and load never turns them into null.
        /// </summary>
        public ProxyConnectionData()
        {
            PanelGuid = string.Empty;
            Meid = string.Empty;
            PhoneNumber = string.Empty;
            IpAddress = string.Empty;
        }

        /// <summary>
        /// The dealer assigned identifier of the panel
        /// </summary>
        public virtual int PanelCellularId { get; set; }

        /// <summary>
        /// The dealer assigned identifier of the GUID
        /// </summary>
        public virtual string PanelGuid { get; set; }

        /// <summary>
        /// The Mobile Equipment Identifier
        /// </summary>
        public virtual string Meid { get; set; }

        /// <summary>
        /// The phone number of the panel
        /// </summary>
        public virtual string PhoneNumber { get; set; }

        /// <summary>
        /// The IP address of the panel
        /// </summary>
        public virtual string IpAddress { get; set; }

        /// <summary>
        /// The port used by the panel to connect
        /// </summary>
        public virtual int Port { get; set; }

        /// <summary>
        /// Indicates whether to use VPN when connecting
        /// </summary>
        public virtual bool UseVpn { get; set; }
    }
}
