namespace Ixdalin.RSC.Certificates
{
    /// <summary>
    /// Identifies a program that took part in making a certificate.
    /// </summary>
    public class SourceIdentity
    {
        /// <summary>
        /// The version of the program
        /// </summary>
        public virtual string Version { get; set; }
    }
}
