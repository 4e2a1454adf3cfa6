using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ixdalin.RSC.CertificatesV0
{
    /// <summary>
    /// Contains information to support data collection.
    /// </summary>
    public class PanelInfo
    {
        /// <summary>
        /// The lists start empty so names can be added without a null check; XmlSerializer runs
        /// this constructor first, so a file lacking these elements also loads them empty.
        /// </summary>
        public PanelInfo()
        {
            AreaNames = new List<string>();
            DoorNames = new List<string>();
            OutputNames = new List<string>();
        }

        /// <summary>
        /// A list of area names to add to the certificate
        /// </summary>
        [XmlArrayItem("Name")]
        [XmlArray("AreaNames")]
        public List<string> AreaNames { get; set; }

        /// <summary>
        /// A list of door names to add to the certificate
        /// </summary>
        [XmlArrayItem("Name")]
        [XmlArray("DoorNames")]
        public List<string> DoorNames { get; set; }

        /// <summary>
        /// A list of output names to add to the certificate
        /// </summary>
        [XmlArrayItem("Name")]
        [XmlArray("OutputNames")]
        public List<string> OutputNames { get; set; }
        
        /// <summary>
        /// The remote programming software passcode
        /// </summary>
        public string RpsPasscode { get; set; }
        
        /// <summary>
        /// The automation passcode
        /// </summary>
        public string AutomationPasscode { get; set; }
        
        /// <summary>
        /// The application passcode
        /// </summary>
        public string ApplicationPasscode { get; set; }

        /// <summary>
        /// Not stored in XML, so it is always false right after loading and must be set again.
        /// </summary>
        [XmlIgnore]
        public bool IsConfiguredToSupportProtocol { get; set; }
    }
}
