/*
 * Holds a panel user's index, passcode and name, and trims trailing padding from the passcode and
 * name whenever they are set.
 */
namespace Ixdalin.RSC.CertificatesV0
{
    public class PanelUser
    {
        public PanelUser()
        {
            
        }

        public PanelUser(int userIndex, string passcode, string userName)
        {
            UserIndex = userIndex;
            Passcode = passcode;
            UserName = userName;
        }

        private string _passcode;
        private string _userName;

        public int UserIndex { get; set; }

        public string Passcode
        {
            get { return _passcode; }
            // Trailing F characters are dropped, so "12FF" is stored as "12"; a null value throws.
            set { _passcode = value.TrimEnd('F'); }
        }

        public string UserName
        {
            get { return _userName; }
            set { _userName = value.TrimEnd(' '); }
        }

        public override string ToString()
        {
            // The passcode is left out of this text.
            return string.Format("UserIndex: {0}, UserName: {1}", UserIndex, UserName);
        }
    }
}
