/*
 * Wraps one user's Socket.IO connection and turns server pushes into typed .NET events. The
 * constructor builds the socket with the user id in the query string and registers all handlers.
 * Each payload handler parses the JSON text, fills defaults for missing fields and raises its
 * event only when someone has subscribed. Exceptions in the handlers are logged and swallowed, so
 * a malformed payload drops only that one notification. Connection lifecycle callbacks keep Status
 * current and raise SocketOnlineChanged. On, Emit and Disconnect pass straight through to Socket,
 * which can still be null if the constructor failed early.
 */
using Newtonsoft.Json;
using PhoneBar;
using System.Collections.Immutable;
using Quobject.EngineIoClientDotNet.Client.Transports;
using Quobject.SocketIoClientDotNet.Client;
using System;
using System.Collections.Generic;

namespace PhoneBar.SocketIOManager
{
    public class SocketIOManagerV2 : ISocketIOManager
    {
        private string _userId = null;

        public Socket Socket { get; set; }

        //event online user.
        public event EventHandler<UserOnlineEventArgs> UserOnlineChanged;
        public event EventHandler<bool> SocketOnlineChanged;
        /// <summary>
        /// Written only by the lifecycle callbacks, so it holds the enum's default value until the
        /// first connect, reconnect, disconnect or reconnecting callback runs.
        /// </summary>
        public SocketStatusEnum Status { get; private set; }


        public event EventHandler<UserPauseEventArgs> UserPauseChanged;

        public event EventHandler<QueueCallEventArgs> QueueCall;

        public event EventHandler<MailMessageEventArgs> MailMessage;


        public event EventHandler<ChatMessageEventArgs> ChatMessage;

        public event EventHandler<string> WebBrowserIntegration;
        public event EventHandler<string> URLIntegration;
        public event EventHandler<WinApplicationIntegrationEventArgs> WinApplicationIntegration;

        public event EventHandler<Solbemex.Model.Queue> VoiceQueueCounterUpdate;

        public SocketIOManagerV2(string Domain, string userId)
        {
            App.Logger.Info("Start");
            _userId = userId;
            try
            {
                // The server receives the user id as the "id" query parameter, and the client
                // tries the listed transports in order, WebSocket first with long polling after
                // it.
                var options = new IO.Options();
                options.QueryString = $"id={userId}";
                options.Transports = ImmutableList.Create<string>(WebSocket.NAME, Polling.NAME);
                // Domain is a bare host name, and the https scheme is always prefixed to it.
                Socket = IO.Socket($"https://{Domain}", options);

                //Subscribing to On Connect events
                Socket.On(Socket.EVENT_CONNECT, () => OnSocketConnect(true));

                // Socket and reconnect errors go only to the console, not to App.Logger.
                Socket.On(Socket.EVENT_ERROR, (err) =>
                {
                    Console.WriteLine(err);
                });
                Socket.On(Socket.EVENT_RECONNECT_ERROR, (err) =>
                {
                    Console.WriteLine(err);
                });

                Socket.On(Socket.EVENT_RECONNECTING, () => OnSocketReconnecting());

                // A successful reconnect counts as coming online, and both a disconnect and a
                // connect error count as going offline, so subscribers can receive the same value
                // several times in a row.
                Socket.On(Socket.EVENT_RECONNECT, () => OnSocketConnect(true));
                Socket.On(Socket.EVENT_DISCONNECT, () => OnSocketConnect(false));
                Socket.On(Socket.EVENT_CONNECT_ERROR, () => { OnSocketConnect(false); });

                // pause of user has changed
                Socket.On("user:update", (data) =>
                {
                    // One "user:update" payload feeds two handlers. Each parses the payload on its
                    // own, so if the pause handler fails, the online handler still runs.
                    OnUserPauseChanged(data);
                    OnUserOnlineChanged(data);
                });

                //queue arrival
                Socket.On("user:called", (data) => OnQueueCall(data));

                Socket.On("trigger:solbemex:popup", (data) => OnWebBrowserIntegration(data));
                Socket.On("trigger:solbemex:url", (data) => OnURLIntegration(data));
                Socket.On("trigger:solbemex:winapp", (data) => OnWinApplicationIntegration(data));
                Socket.On("voice_queue:save", (data) => OnVoiceQueueCounterUpdate(data));
            }
            catch (Exception ex)
            {
                App.Logger.Error(ex);
            }
        }

        private void OnVoiceQueueCounterUpdate(object data)
        {
            try
            {
                // The payload's text form is deserialized straight into the queue model. A null
                // payload throws there, and the catch logs it.
                var queue = JsonConvert.DeserializeObject<Solbemex.Model.Queue>(data.ToString());
                if (VoiceQueueCounterUpdate != null)
                    VoiceQueueCounterUpdate(this, queue);
            }
            catch (Exception ex)
            {
                App.Logger.Error(ex);
            }
        }

        private void OnSocketReconnecting()
        {
            
            Console.WriteLine("Trying to reconnect to server...");
            // Only Status changes here, and no online event is raised until the connect or
            // disconnect callback fires.
            Status = SocketStatusEnum.Connecting;
        }

        private void OnSocketConnect(bool online)
        {
            
            App.Logger.Info($"Start - Socket is connected: {online}");
            Status = online ? SocketStatusEnum.Connected : SocketStatusEnum.Disconnected;
            if (SocketOnlineChanged != null)
                SocketOnlineChanged(this, online);
        }

        private void OnQueueCall(object data)
        {
            App.Logger.Info("Start");
            try
            {
                App.Logger.Info($"Queue Call Response: {data}");
                // In dynamic access on a JObject, a property that is missing reads as null, which
                // the checks below turn into empty strings. For example,
                // {"calleridnum":"100","queue":"sales"} yields number "100", queue "sales", and an
                // empty name and variables.
                dynamic res = Newtonsoft.Json.Linq.JObject.Parse(data.ToString());
                string number = res.calleridnum != null ? res.calleridnum : string.Empty;
                string name = res.calleridname != null ? res.calleridname : string.Empty;
                string queue = res.queue != null ? res.queue : String.Empty;
                // The extra variables come from the nested path variables.extravar, and the value
                // is empty if either level is absent.
                string variables = (res.variables != null && res.variables.extravar != null) ? res.variables.extravar : string.Empty;
                if (QueueCall != null)
                    QueueCall(this, new QueueCallEventArgs(queue, name, number, variables));
            }
            catch (Exception ex)
            {
                App.Logger.Error(ex);
            }

        }

        /// <summary>
        /// Integration on Call.
        /// </summary>
        /// <param name="data"></param>
        private void OnWebBrowserIntegration(object data)
        {
            App.Logger.Info("Start");
            try
            {
                App.Logger.Info($"WebBrowser Integration Response: {data}");
                dynamic res = Newtonsoft.Json.Linq.JObject.Parse(data.ToString());
                string html = res.html != null ? res.html : string.Empty; 
                string subject = res.subject != null ? res.subject : string.Empty; 

                // The event is raised even when html is empty, unlike the URL and application
                // handlers, which require a non-empty value.
                if (WebBrowserIntegration != null)
                    WebBrowserIntegration(this, html);
            }
            catch (Exception ex)
            {
                App.Logger.Error(ex);
            }
        }
        /// <summary>
        /// Integration on Call.
        /// </summary>
        /// <param name="data"></param>
        private void OnURLIntegration(object data)
        {
            App.Logger.Info("Start");
            try
            {
                App.Logger.Info($"URL Integration Response: {data}");
                dynamic res = Newtonsoft.Json.Linq.JObject.Parse(data.ToString());
                string uri = res.uri != null ? res.uri : string.Empty;

                // An absent or empty uri suppresses the event entirely.
                if (URLIntegration != null && !String.IsNullOrEmpty(uri))
                    URLIntegration(this, uri);
            }
            catch (Exception ex)
            {
                App.Logger.Error(ex);
            }
        }
        /// <summary>
        /// Integration on Call.
        /// </summary>
        /// <param name="data"></param>
        private void OnWinApplicationIntegration(object data)
        {
            App.Logger.Info("Start");
            try
            {
                App.Logger.Info($"WinApplication Integration Response: {data}");
                dynamic res = Newtonsoft.Json.Linq.JObject.Parse(data.ToString());
                string winApplication = res.winApplication != null ? res.winApplication : string.Empty;
                string winArguments = res.winArguments != null ? res.winArguments : String.Empty;

                // The application name is required for the event to fire, while the arguments may
                // be empty.
                if (WinApplicationIntegration != null && !String.IsNullOrEmpty(winApplication))
                    WinApplicationIntegration(this, new WinApplicationIntegrationEventArgs(winApplication,  winArguments));
            }
            catch (Exception ex)
            {
                App.Logger.Error(ex);
            }
        }
        /// <summary>
        /// User Pause status is changed.
        /// </summary>
        /// <param name="data"></param>
        private void OnUserPauseChanged(object data)
        {
            App.Logger.Info("Start");
            // These defaults are set before the try, so parsing failures never change them. A user
            // with no paused channel reports "READY".
            bool pause = false;
            bool partial = false;
            string pauseType = "READY";
            try
            {
                dynamic res = Newtonsoft.Json.Linq.JObject.Parse(data.ToString());
                // Any flag or id missing from the payload defaults to false or 0, and a missing
                // pauseType becomes "Unknown".
                int id = res.id != null ? res.id : 0;
                bool voice = res.voicePause != null ? res.voicePause : false;
                bool mail = res.mailPause != null ? res.mailPause : false;
                bool chat = res.chatPause != null ? res.chatPause : false;
                bool fax = res.faxPause != null ? res.faxPause : false;
                bool sms = res.smsPause != null ? res.smsPause : false;
                bool open = res.openchannelPause != null ? res.openchannelPause : false;
                string type = res.pauseType != null ? res.pauseType : "Unknown";

                //Alert when one of them is true.
                pause = (voice || mail || chat || fax || sms || open);
                // The pause is partial unless all six channels are paused. For example, voice
                // alone with pauseType "Break" gives pause true and "Partial Break". All six
                // paused gives plain "Break", and none paused leaves "READY".
                partial = (voice && mail && chat && fax && sms && open) == false;
                // If pauseType is present but empty, the label stays "READY" even while paused.
                if (pause && !string.IsNullOrEmpty(type))
                    pauseType = $"{(partial ? "Partial " : string.Empty)}{type}";
                if (UserPauseChanged != null)
                    UserPauseChanged(this, new UserPauseEventArgs(id, pause, pauseType));
            }
            catch (Exception ex)
            {
                App.Logger.Error(ex);
            }
        }
        private void OnUserOnlineChanged(object data)
        {
            App.Logger.Info("Star - data:"+data.ToString());
            try
            {
                dynamic res = Newtonsoft.Json.Linq.JObject.Parse(data.ToString());
                int id = res.id != null ? res.id : 0;
                // A missing online field defaults to true, so updates that carry only pause fields
                // report the user as online.
                bool online = res.online != null ? res.online : true;
                if (UserOnlineChanged != null)
                    UserOnlineChanged(this, new UserOnlineEventArgs(id, online));
            }
            catch (Exception ex)
            {
                App.Logger.Error(ex);
            }
        }

        /// <summary>
        /// The callback is added to the same socket as the built-in handlers. Unlike Disconnect,
        /// this method does not catch exceptions, so they reach the caller.
        /// </summary>
        public void On(string name, Action<dynamic> callback)
        {
            App.Logger.Info("Start");
            Socket.On(name, callback);
        }

        public void Emit(string name, dynamic obj)
        {
            App.Logger.Info("Start");
            // The cast to object makes this call bind at compile time instead of through dynamic
            // dispatch on the argument.
            Socket.Emit(name, (object)obj);
        }

        public void Disconnect()
        {
            App.Logger.Info("Start");
            try
            {
                // A failure while disconnecting is logged and not rethrown.
                Socket.Disconnect();
            }
            catch (Exception ex)
            {
                App.Logger.Error(ex);
            }
        }
    }
}
