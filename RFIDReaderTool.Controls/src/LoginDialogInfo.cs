/*
 * Holds the values of a login dialog (host, user name, password, share mode and whether login was
 * chosen) as observable properties. Each setter stores the value and then raises a change
 * notification by property name, so bound controls update.
 */
using RFIDReaderTool.Common.Model;

namespace RFIDReaderTool.Controls {
    public class LoginDialogInfo : ObservableObject {
        public LoginDialogInfo() { }

        /// <summary>
        /// Leaves HostName empty and ShareMode false.
        /// </summary>
        public LoginDialogInfo(string userName, string password) {
            UserName = userName;
            Password = password;
        }

        public LoginDialogInfo(string hostName, string userName, string password, bool shareMode) {
            HostName = hostName;
            UserName = userName;
            Password = password;
            ShareMode = shareMode;
        }

        //---------------------------------------
        #region Private members
        private bool _shareMode = false;
        #endregion
        #region Public properties



        private string _hostName = string.Empty;
        public string HostName {
            get => _hostName;
            // Raises the notification on every assignment, even when the value is unchanged. The
            // same holds for each setter below.
            set {
                _hostName = value;
                RaisePropertyChanged(nameof(HostName));
            }
        }


        /// <summary>
        /// Starts as an empty string, but a null passed to a constructor or setter is stored as is.
        /// </summary>
        private string _userName = string.Empty;
        public string UserName {
            get => _userName;
            set {
                _userName = value;
                RaisePropertyChanged(nameof(UserName));
            }
        }

        private string _password = string.Empty;
        public string Password {
            get => _password;
            set {
                _password = value;
                RaisePropertyChanged(nameof(Password));
            }
        }

        public bool ShareMode {
            get => _shareMode;
            set {
                _shareMode = value;
                RaisePropertyChanged(nameof(ShareMode));
            }
        }
        /// <summary>
        /// No constructor sets this, so it starts false until assigned.
        /// </summary>
        private bool _loginSelected = false;
        public bool LoginSelected {
            get => _loginSelected;
            set {
                _loginSelected = value;
                RaisePropertyChanged(nameof(LoginSelected));
            }
        }


        #endregion
    }
}
