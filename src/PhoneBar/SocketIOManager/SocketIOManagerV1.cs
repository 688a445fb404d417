namespace PhoneBar.SocketIOManager
{
    using System;

    using Newtonsoft.Json;

    using Quobject.EngineIoClientDotNet.ComponentEmitter;
    using Quobject.SocketIoClientDotNet.Client;

    /// <summary>
    /// The socket io manager.
    /// </summary>
    public partial class SocketIOManagerV1 : ISocketIOManager
    {
        /// <summary>
        /// Gets or sets the socket.
        /// </summary>
        public Socket Socket { get; set; }

        /// <summary>
        /// Connecting while the socket tries to reconnect; connect, reconnect and disconnect
        /// events set Connected or Disconnected as they raise SocketOnlineChanged.
        /// </summary>
        public SocketStatusEnum Status { get; private set; }

        /// <summary>
        /// The user online changed.
        /// </summary>
        public event EventHandler<UserOnlineEventArgs> UserOnlineChanged;

        /// <summary>
        /// The socket online changed.
        /// </summary>
        public event EventHandler<bool> SocketOnlineChanged;

        /// <summary>
        /// The user pause changed.
        /// </summary>
        public event EventHandler<UserPauseEventArgs> UserPauseChanged;

        /// <summary>
        /// The queue call.
        /// </summary>
        public event EventHandler<QueueCallEventArgs> QueueCall;

        /// <summary>
        /// The chat message.
        /// </summary>
        public event EventHandler<ChatMessageEventArgs> ChatMessage;

        /// <summary>
        /// The mail message.
        /// </summary>
        public event EventHandler<MailMessageEventArgs> MailMessage;

        /// <summary>
        /// The web browser integration.
        /// </summary>
        public event EventHandler<string> WebBrowserIntegration;

        /// <summary>
        /// The url integration.
        /// </summary>
        public event EventHandler<string> URLIntegration;

        /// <summary>
        /// The win application integration.
        /// </summary>
        public event EventHandler<WinApplicationIntegrationEventArgs> WinApplicationIntegration;

        /// <summary>
        /// The VoiceQueueCounterUpdate changed.
        /// </summary>
        public event EventHandler<Solbemex.Model.Queue> VoiceQueueCounterUpdate;

        /// <summary>
        /// Initializes a new instance of the <see cref="SocketIOManagerV1"/> class.
        /// </summary>
        /// <param name="Domain">
        /// The domain.
        /// </param>
        /// <param name="UserId">
        /// The user id.
        /// </param>
        /// <param name="Token">
        /// The token.
        /// </param>
        /// <param name="UserName">
        /// The user name.
        /// </param>
        public SocketIOManagerV1(string Domain, string UserId, string Token, string UserName)
        {
            App.Logger.Info("Start");
            try
            {
                var options = new Quobject.SocketIoClientDotNet.Client.IO.Options();
                // The values go into the query string unescaped, so a token, user id or name
                // holding '&', '=' or spaces would change the parameters the server receives.
                options.QueryString = string.Format(
                    "token={0}&userId={1}&name={2}&role=agent&source=phonebar",
                    Token,
                    UserId,
                    UserName);
                // The client connects on this path rather than the library's default one, so it
                // must match the path the server listens on.
                options.Path = "/socket.io-client";

                // The socket is created and every handler below is attached inside this
                // constructor; an exception here is only logged, so the instance can be left with
                // a null or partly wired Socket.
                Socket = IO.Socket($"https://{Domain}", options);

                Socket.On(
                    Quobject.SocketIoClientDotNet.Client.Socket.EVENT_CONNECT,
                    () =>
                        {
                            OnSocketConnect(true);
                        });

                // Error and reconnect-error events are only logged; they change neither Status nor
                // SocketOnlineChanged.
                this.Socket.On(Quobject.SocketIoClientDotNet.Client.Socket.EVENT_ERROR,
                    err =>
                        {
                            App.Logger.Info(string.Format("[SOCKET ERROR] {0}", err));
                        });

                this.Socket.On(Quobject.SocketIoClientDotNet.Client.Socket.EVENT_RECONNECT_ERROR,
                    err =>
                        {
                            App.Logger.Info(string.Format("[SOCKET ERROR] {0}", err));
                        });

                this.Socket.On(Quobject.SocketIoClientDotNet.Client.Socket.EVENT_RECONNECTING, () =>
                {
                        OnSocketReconnecting();
                    });

                // A successful reconnect goes through the same path as the first connect, so
                // subscribers get true again without telling the two cases apart.
                Socket.On(
                    Quobject.SocketIoClientDotNet.Client.Socket.EVENT_RECONNECT,
                    () =>
                        {
                        
                            OnSocketConnect(true);
                        
                        });

                Socket.On(
                    Quobject.SocketIoClientDotNet.Client.Socket.EVENT_DISCONNECT,
                    () =>
                        {
                        
                            OnSocketConnect(false);
                        
                        });

                // A failed connection attempt is reported the same way as a disconnect, so
                // subscribers may receive false more than once in a row.
                Socket.On(
                    Quobject.SocketIoClientDotNet.Client.Socket.EVENT_CONNECT_ERROR,
                    () =>
                        {
                            OnSocketConnect(false);
                        });

                Socket.On(
                    "agent:save",
                    data =>
                        {
                            OnUserPauseChanged(data);
                            // Pause is raised before online for the same payload, so handlers of
                            // UserOnlineChanged see the pause change already delivered.
                            OnUserOnlineChanged(data);
                        });

                Socket.On(
                    "report_agent:save",
                    data =>
                        {
                            OnQueueCall(data);
                        });

                //report_mail:save
                this.Socket.On(
                    "report_mail:save",
                    data =>
                    {
                        OnMailMessage(data);
                    });

                //report_chat:save
                this.Socket.On(
                    "report_chat:save",
                    data =>
                    {
                        OnChatMessage(data);
                    });

                //report_integration:solbemex 
                this.Socket.On(
                    "report_integration:solbemex",
                    data =>
                    {
                        OnIntegration(data);
                    });
            }
            catch (Exception e)
            {
                App.Logger.Error(e);
            }
        }

        /// <summary>
        /// Runs on the socket library's thread, not the UI thread.
        /// </summary>
        private void OnSocketReconnecting()
        {
            Console.WriteLine("Trying to reconnect to server...");
            this.Status = SocketStatusEnum.Connecting;
        }

        /// <summary>
        /// The on socket connect.
        /// </summary>
        /// <param name="online">
        /// The online.
        /// </param>
        private void OnSocketConnect(bool online)
        {
            App.Logger.Info(string.Format("[SOCKET] Socket is connected: {0}", online));
            this.Status = online ? SocketStatusEnum.Connected : SocketStatusEnum.Disconnected;

            // Checked for null because the event may have no subscribers when the socket connects.
            if (SocketOnlineChanged != null)
            {
                SocketOnlineChanged(this, online);
            }
        }

        /// <summary>
        /// The integration pushed for a call: a page to show (html), an address to open (uri) or an
        /// application to start (winApplication with winArguments).
        /// </summary>
        private void OnIntegration(object data)
        {
            App.Logger.Info("Start");
            try
            {
                dynamic res = Newtonsoft.Json.Linq.JObject.Parse(data.ToString());
                string uri = res.uri != null ? res.uri : string.Empty;
                string winApplication = res.winApplication != null ? res.winApplication : string.Empty;
                string winArguments = res.winArguments != null ? res.winArguments : string.Empty;

                if (res.html != null && WebBrowserIntegration != null)
                    WebBrowserIntegration(this, (string)res.html);
                if (URLIntegration != null && !string.IsNullOrEmpty(uri))
                    URLIntegration(this, uri);
                if (WinApplicationIntegration != null && !string.IsNullOrEmpty(winApplication))
                    WinApplicationIntegration(this, new WinApplicationIntegrationEventArgs(winApplication, winArguments));
            }
            catch (Exception ex)
            {
                App.Logger.Error(ex);
            }
        }

        public void On(string name, Action<object> callback)
        {
            Socket.On(name, callback);
        }

        public void Emit(string name, object obj)
        {
            Socket.Emit(name, obj);
        }
    }
}
