namespace Ixdalin.RSC.Certificates
{
    /// <summary>
    /// Describes where and by whom a certificate was made.
    /// </summary>
    public class CertMakerInfo
    {
        /// <summary>
        /// The application that made the certificate
        /// </summary>
        public virtual SourceIdentity ApplicationIdentity { get; set; }

        /// <summary>
        /// The deployment of the application that made the certificate
        /// </summary>
        public virtual SourceIdentity DeploymentIdentity { get; set; }

        /// <summary>
        /// When the certificate was made
        /// </summary>
        public virtual string CreatedAt { get; set; }

        /// <summary>
        /// Where the application that made the certificate was installed from
        /// </summary>
        public virtual string InstallUri { get; set; }

        /// <summary>
        /// The machine the certificate was made on
        /// </summary>
        public virtual string MachineCreatedOn { get; set; }

        /// <summary>
        /// The Windows login of the user who made the certificate
        /// </summary>
        public virtual string WindowsLogin { get; set; }
    }
}
