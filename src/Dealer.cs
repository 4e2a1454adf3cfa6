namespace Ixdalin.RSC.Certificates
{
    /// <summary>
    /// The dealer a certificate is made for.
    /// </summary>
    public class Dealer
    {
    }
}
