/*
 * Holds sign-in details as plain string properties: user name, password, location and auth token.
 * Each property reads and writes its own private field, and no setter validates or changes the
 * value.
 */
namespace MobileTime_vNext.Models
{
    /*
     Class to store User(sign in) information
    */
    public class User
    {
        private string _UserName;
        public string UserName
        {
            get { return _UserName; }
            set { _UserName = value; }
        }
        private string _Password;
        public string Password
        {
            get
            {
                return _Password;
            }
            set
            {
                _Password = value;
            }
        }
        /// <summary>
        /// IxLocation is stored as given; nothing here checks its form.
        /// </summary>
        private string _IxLocation;
        public string IxLocation
        {
            get
            {
                return _IxLocation;
            }
            set
            {
                _IxLocation = value;
            }
        }
        /// <summary>
        /// AuthToken is a separate field, so setting it leaves the user name and password as they
        /// were.
        /// </summary>
        private string _AuthToken;
        public string AuthToken
        {
            get
            {
                return _AuthToken;
            }
            set
            {
                _AuthToken = value;
            }
        }
    }
}
