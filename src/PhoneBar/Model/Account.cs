/*
 * A single SIP account handed to the Sipek library through IAccount, and bindable through
 * INotifyPropertyChanged. Several interface members are fixed: Enabled is true, DomainName is "*",
 * Index is 0, ProxyAddress is empty and the transport is UDP. Setting Enabled, DomainName,
 * ProxyAddress or TransportMode logs a message and throws NotSupportedException, while the Index
 * setter only logs.
 */
using Sipek.Common;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace PhoneBar.Model
{
    public class Account : IAccount, INotifyPropertyChanged
    {
        public bool Enabled { get { return true; } set { App.Logger.Info("Enabled"); throw new System.NotSupportedException(); } }

        public string AccountName { get; set; }
        public BitmapImage Avatar { get; set; }

        public int AccountCode { get; set; }
        public string DisplayName
        {
            get
            {
                // Names longer than 17 characters are cut to their first 15 plus "..", so the
                // shown text never exceeds 17. A 20-character name, for example, becomes its first
                // 15 characters followed by "..".
                if (_displayName.Length > 17)
                {
                    return string.Format("{0}..", _displayName.Substring(0, 15));
                }
                else
                {
                    return _displayName;
                }
            }
            set { _displayName = value; }
        }


        public string DomainName { get { return "*"; } set { App.Logger.Info("DomainName"); throw new System.NotSupportedException(); } }
        public string HostName { get; set; }
        public string Id { get; set; }
        public int Index { get { return 0; } set { App.Logger.Info("Account Index:" + value); } }
        public string Password { get; set; }
        public string ProxyAddress { get { return ""; } set { App.Logger.Info("ProxyAddress"); throw new System.NotSupportedException(); } }
        private int _regState = 0;
        public int RegState
        {
            get { return _regState; }
            set
            {
                // Only a real change raises the RegState notification, so bound views don't
                // refresh when the same state is set again.
                if (_regState != value)
                {
                    _regState = value;
                    OnPropertyChanged("RegState");
                }
            }
        }

        public ETransportMode TransportMode { get { return ETransportMode.TM_UDP; } set { App.Logger.Info("TransportMode"); throw new System.NotSupportedException(); } }
        public string UserName { get; set; }
        /// <summary>
        /// The empty start value lets DisplayName's length check run before any name has been
        /// assigned.
        /// </summary>
        private string _displayName = string.Empty;
        public int HostPort { get; set; }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region INotifyPropertyChanged Members

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
