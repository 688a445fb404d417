using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using Nancy.Hosting.Self;
using Phonebar.Utils;
using PhoneBar.GUI.GUIModels;
using PhoneBar.Model;
using PhoneBar.Model.Data;
using PhoneBar.MotionAPI;
using PhoneBar.MotionAPI.Interfaces;
using PhoneBar.SocketIOManager;
using Sipek.Common.CallControl;
using Solbemex.GUI;
using Solbemex.GUI.GUIModels;
using Solbemex.Utils;

namespace PhoneBar.GUI
{
    /// <summary>
    /// The bar: logs the agent in and joins the server's pushes, the remote control web service,
    /// the softphone and the dialogs.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly Uri _serverUri;
        private readonly IWebApi _webApi;
        private IUserResponse _user;
        private ISocketIOManager _socket;
        private NancyHost _host;
        private QueuesStatusModel _queuesStatusModel;
        private ConnectionStatusEnum _connectionStatus = ConnectionStatusEnum.NotConnected;
        private PauseStatusEnum _pauseStatus = PauseStatusEnum.Available;
        private string _pauseReason = string.Empty;

        public ObservableCollection<Call> Calls { get; } = new ObservableCollection<Call>();

        public MainWindow(string serverUrl, string userName, string password)
        {
            InitializeComponent();
            lvCalls.ItemsSource = Calls;

            _serverUri = new Uri(UriHelper.SafeGetUrl(serverUrl, "https"));
            _webApi = Cally.Instance.GetWebApi(serverUrl, userName, password);
            if (_webApi == null)
            {
                tbStatus.Text = string.Format("No phone bar API answers at {0}", serverUrl);
                return;
            }
            // REST and socket callbacks come on other threads: they reach the window through its
            // Dispatcher.
            _webApi.Login(userName, password, response => Dispatcher.BeginInvoke(new Action(() => OnLogin(response))));
        }

        private void OnLogin(IWebApiResponse<IUserResponse> response)
        {
            if (response.Error)
            {
                tbStatus.Text = response.Message;
                return;
            }
            _user = response.Data;
            SetPause(_user.Paused, _user.Reason);

            _socket = _webApi.MotionVersion == MotionVersionEnum.MotionV1
                ? new SocketIOManagerV1(_serverUri.Authority, _user.Id.ToString(), _user.Token, _user.UserName)
                : (ISocketIOManager)new SocketIOManagerV2(_serverUri.Authority, _user.Id.ToString());
            _socket.SocketOnlineChanged += (sender, online) => Dispatcher.BeginInvoke(new Action(() =>
            {
                _connectionStatus = online ? ConnectionStatusEnum.Connected : ConnectionStatusEnum.NotConnected;
                ShowStatus();
            }));
            _socket.UserPauseChanged += (sender, e) =>
            {
                if (e.Id == _user.Id)
                {
                    Dispatcher.BeginInvoke(new Action(() => SetPause(e.Paused, e.Reason)));
                }
            };
            _socket.VoiceQueueCounterUpdate += (sender, queue) => Dispatcher.BeginInvoke(new Action(() => _queuesStatusModel.UpdateQueueCounter(queue)));
            _socket.WebBrowserIntegration += (sender, html) => Dispatcher.BeginInvoke(new Action(() => new PopupWindow(new PopupModel(Title, html)).Show()));
            _socket.URLIntegration += (sender, uri) => Process.Start(uri);
            _socket.WinApplicationIntegration += (sender, e) => Process.Start(e.Application, e.Arguments);

            if (_user.PhoneBarRemoteControl)
            {
                var userInformation = new User { id = _user.Id, phonebarEnableDtmfTone = _user.PhonebarEnableDtmfTone };
                _host = new NancyHost(new WebServiceBootstrapper(userInformation), new Uri(string.Format("http://localhost:{0}/", _user.PhoneBarRemoteControlPort)));
                _host.Start();
            }

            var account = new Account
            {
                AccountName = _user.Internal,
                Id = _user.Internal,
                UserName = _user.Internal,
                Password = _user.Password,
                DisplayName = _user.DisplayName,
                HostName = _serverUri.Host
            };
            CCallManager.Instance.Config = new Phone(account)
            {
                SIPPort = _user.InfoSip.Port,
                AAFlag = _user.InfoSip.AutoAnswer,
                CFUFlag = _user.PhoneBarUnconditional,
                CFUNumber = _user.PhoneBarUnconditionalNumber,
                CFNRFlag = _user.PhoneBarNoReply,
                CFNRNumber = _user.PhoneBarNoReplyNumber,
                CFBFlag = _user.PhoneBarBusy,
                CFBNumber = _user.PhoneBarBusyNumber,
                DNDFlag = _user.PhoneBarDnd
            };
            CCallManager.Instance.CallsChanged += (sender, e) => Dispatcher.BeginInvoke(new Action(RefreshCalls));
            CCallManager.Instance.Initialize();

            _webApi.GetPauses(pauses => Dispatcher.BeginInvoke(new Action(() => cbPauses.ItemsSource = pauses)));

            _queuesStatusModel = new QueuesStatusModel(_webApi, _user.Id);
            new QueueStatusWindow(_queuesStatusModel) { Owner = this }.Show();
        }

        private void SetPause(bool paused, string reason)
        {
            _pauseStatus = paused ? PauseStatusEnum.InPause : PauseStatusEnum.Available;
            _pauseReason = reason;
            ShowStatus();
        }

        private void ShowStatus()
        {
            tbStatus.Text = string.Format("{0} | {1} | {2}", _connectionStatus, _pauseStatus, _pauseReason);
        }

        private void RefreshCalls()
        {
            Calls.Clear();
            foreach (var call in CCallManager.Instance.CallList.Values)
            {
                Calls.Add(new Call { Session = call.Session, CallingName = call.CallingName, CallingNumber = call.CallingNumber, StateId = call.StateId });
            }
        }

        private void btnPause_Click(object sender, RoutedEventArgs e)
        {
            var pause = cbPauses.SelectedItem as IInfoPauseResponse;
            _webApi?.Pause(pause?.Name, ok => { });
        }

        private void btnUnpause_Click(object sender, RoutedEventArgs e)
        {
            _webApi?.Unpause(ok => { });
        }

        private void btnTransfer_Click(object sender, RoutedEventArgs e)
        {
            var selected = lvCalls.SelectedItem as Call;
            if (selected == null)
            {
                return;
            }
            var model = new TransferModel(Calls, selected);
            if (new TransferWindow(this, model).ShowDialog() == true)
            {
                if (model.TransferMode == TransferMode.Attended)
                {
                    CCallManager.Instance.OnUserTransferAttendant(selected.Session, model.AttendedTransferTarget.Session);
                }
                else
                {
                    CCallManager.Instance.OnUserTransfer(selected.Session, model.BlindTransferTarget);
                }
            }
        }

        private void btnForward_Click(object sender, RoutedEventArgs e)
        {
            var selected = lvCalls.SelectedItem as Call;
            if (selected == null)
            {
                return;
            }
            var model = new ForwardModel(selected);
            if (new ForwardWindow(this, model).ShowDialog() == true)
            {
                CCallManager.Instance.OnUserTransfer(selected.Session, model.ForwardTarget);
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (_user != null)
            {
                _webApi.Logout(ok => { });
            }
            _socket?.Disconnect();
            _host?.Stop();
        }
    }
}
