using System;
using System.Collections.Concurrent;
using PhoneBar.MotionAPI;
using PhoneBar.MotionAPI.Interfaces;
using PhoneBar.SocketIOManager;
using Xunit;
using static PhoneBar.Tests.StandInServer;

namespace PhoneBar.Tests
{
    [Collection("server")]
    public class SocketIOManagerTests : IDisposable
    {
        /// <summary>
        /// The managers connect as user 3, and Push addresses that id. The pause test logs in as
        /// carla and expects her events under id 3.
        /// </summary>
        private const int UserId = 3;
        private readonly StandInServers _servers;
        /// <summary>
        /// Events are raised on the socket's threads; the blocking queue keeps them in order and
        /// lets the test thread wait for each one with a timeout.
        /// </summary>
        private readonly BlockingCollection<string> _events = new BlockingCollection<string>();
        private ISocketIOManager _manager;

        public SocketIOManagerTests(StandInServers servers)
        {
            _servers = servers;
        }

        public void Dispose()
        {
            // _manager stays null when a test ends before Connect assigns it, so the
            // null-conditional call skips the disconnect.
            _manager?.Disconnect();
        }

        /// <summary>
        /// The manager of the version, as the main window creates it, once it is online; every
        /// event it raises is written to _events.
        /// </summary>
        private ISocketIOManager Connect(int version)
        {
            var domain = _servers.Of(version).Domain;
            // Version 1 also takes a token and a user name, while version 2 takes only the domain
            // and the id. The cast gives both branches of the conditional operator the common
            // interface type that C# needs.
            _manager = version == 1
                ? new SocketIOManagerV1(domain, UserId.ToString(), "token-3", "carla")
                : (ISocketIOManager)new SocketIOManagerV2(domain, UserId.ToString());
            _manager.SocketOnlineChanged += (s, online) => _events.Add($"online:{online}");
            _manager.UserPauseChanged += (s, e) => _events.Add($"pause:{e.Id}:{e.Paused}:{e.Reason}");
            _manager.UserOnlineChanged += (s, e) => _events.Add($"user:{e.Id}:{e.Online}");
            _manager.QueueCall += (s, e) => _events.Add($"call:{e.Queue}|{e.Name}|{e.Number}|{e.Extra}");
            _manager.MailMessage += (s, e) => _events.Add($"mail:{e.Text}");
            _manager.ChatMessage += (s, e) => _events.Add($"chat:{e.Text}");
            _manager.WebBrowserIntegration += (s, html) => _events.Add($"html:{html}");
            _manager.URLIntegration += (s, uri) => _events.Add($"url:{uri}");
            _manager.WinApplicationIntegration += (s, e) => _events.Add($"app:{e.Application} {e.Arguments}");
            _manager.VoiceQueueCounterUpdate += (s, q) => _events.Add($"queue:{q.id}:{q.waiting}:{q.talking}");
            // Connect returns only after the socket reports online, so pushes made later in a test
            // reach a connected socket; any other first event fails here.
            Assert.Equal("online:True", Next());
            return _manager;
        }

        private string Next()
        {
            string next;
            // TryTake gives false once 20 s pass without an event, and the assert then fails with
            // the message.
            Assert.True(_events.TryTake(out next, TimeSpan.FromSeconds(20)), "no event in time");
            return next;
        }

        private void Push(int version, string eventName, string json)
        {
            _servers.Of(version).Push(UserId, eventName, json);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void SocketOnlineChanged_FollowsConnectAndDisconnect(int version)
        {
            var manager = Connect(version);
            Assert.Equal(SocketStatusEnum.Connected, manager.Status);

            manager.Disconnect();

            // Disconnect must raise online:False and leave Status at Disconnected.
            Assert.Equal("online:False", Next());
            Assert.Equal(SocketStatusEnum.Disconnected, manager.Status);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void PauseThroughTheApi_RaisesUserPauseChanged_ThenUserOnlineChanged(int version)
        {
            // Logs in through the client of the same version first, so that the pause request
            // reaches the server that then reports it to the socket.
            var api = Cally.Instance.GetWebApi(_servers.Of(version).Url, "carla", "carla-secret");
            Await<IWebApiResponse<IUserResponse>>(cb => api.Login("carla", "carla-secret", cb));
            Connect(version);

            // Carla works on two of the six channels, so her pause is partial.
            Assert.True(Await<bool>(cb => api.Pause("Lunch", cb)));
            Assert.Equal("pause:3:True:Partial Lunch", Next());
            // The pause event comes first, and then a user event that keeps the user online while
            // paused.
            Assert.Equal("user:3:True", Next());

            Assert.True(Await<bool>(cb => api.Unpause(cb)));
            // After unpausing, the reason becomes READY, and the user is again reported online.
            Assert.Equal("pause:3:False:READY", Next());
            Assert.Equal("user:3:True", Next());
        }

        [Theory]
        [InlineData(1, "report_agent:save", "{\"calleridnum\":\"5551234\",\"calleridname\":\"Rui\",\"queue\":\"Sales\",\"extravar\":\"order=42\"}")]
        [InlineData(2, "user:called", "{\"calleridnum\":\"5551234\",\"calleridname\":\"Rui\",\"queue\":\"Sales\",\"variables\":{\"extravar\":\"order=42\"}}")]
        public void QueueCall_CarriesQueueNameNumberAndExtra(int version, string eventName, string json)
        {
            Connect(version);
            Push(version, eventName, json);
            Assert.Equal("call:Sales|Rui|5551234|order=42", Next());
        }

        [Fact]
        public void MailAndChatMessages_AreSummed_WithLongFieldsCut()
        {
            Connect(1);
            Push(1, "report_mail:save", "{\"from\":\"client@example.com\",\"subject\":\"Invoice 2026-11 is missing two items from the order\",\"queuename\":\"Billing\"}");
            var nl = Environment.NewLine;
            // Each field becomes a bulleted line ended by a newline, the last one included. The
            // subject keeps its first 33 characters and gets three dots.
            Assert.Equal($"mail:• From: client@example.com{nl}• Subject: Invoice 2026-11 is missing two it...{nl}• Queue: Billing{nl}", Next());

            Push(1, "report_chat:save", "{\"websitename\":\"Shop\",\"visitorname\":\"Rui\",\"visitoremail\":\"rui@example.com\"}");
            // All three chat fields are short, so none is cut.
            Assert.Equal($"chat:• Website Name: Shop{nl}• Visitor Name: Rui{nl}• Visitor Email: rui@example.com{nl}", Next());
        }

        [Fact]
        public void IntegrationsOfVersion2_RaiseTheirEvents_ButNotForAnEmptyUriOrApplication()
        {
            Connect(2);
            Push(2, "trigger:solbemex:popup", "{\"html\":\"<b>Rui</b>\",\"subject\":\"Client\"}");
            // Only the html is raised; the subject does not appear in the event.
            Assert.Equal("html:<b>Rui</b>", Next());

            Push(2, "trigger:solbemex:url", "{\"uri\":\"\"}");
            Push(2, "trigger:solbemex:url", "{\"uri\":\"https://crm.example.com/client/42\"}");
            // The empty uri must raise nothing. Otherwise Next would return "url:" first and this
            // assert would fail.
            Assert.Equal("url:https://crm.example.com/client/42", Next());

            Push(2, "trigger:solbemex:winapp", "{\"winApplication\":\"\"}");
            Push(2, "trigger:solbemex:winapp", "{\"winApplication\":\"crm.exe\",\"winArguments\":\"/client 42\"}");
            // The same holds for an empty winApplication; the arguments are joined to the
            // application with a space.
            Assert.Equal("app:crm.exe /client 42", Next());
        }

        [Fact]
        public void IntegrationOfVersion1_RaisesTheEventOfItsFields()
        {
            Connect(1);
            // Version 1 uses one event name for all integrations; the field present in the payload
            // decides whether html, url or app is raised.
            Push(1, "report_integration:solbemex", "{\"html\":\"<b>Rui</b>\"}");
            Assert.Equal("html:<b>Rui</b>", Next());

            Push(1, "report_integration:solbemex", "{\"uri\":\"\"}");
            // As in version 2, an empty uri must raise nothing before the second push.
            Push(1, "report_integration:solbemex", "{\"uri\":\"https://crm.example.com/client/42\"}");
            Assert.Equal("url:https://crm.example.com/client/42", Next());

            Push(1, "report_integration:solbemex", "{\"winApplication\":\"crm.exe\",\"winArguments\":\"/client 42\"}");
            Assert.Equal("app:crm.exe /client 42", Next());
        }

        [Fact]
        public void VoiceQueueCounterUpdate_CarriesTheQueuesCounters()
        {
            Connect(2);
            Push(2, "voice_queue:save", "{\"id\":1,\"name\":\"Sales\",\"type\":\"unified\",\"waiting\":7,\"talking\":4}");
            // Only the id and the waiting and talking counts are checked; the name and type are
            // not part of the string.
            Assert.Equal("queue:1:7:4", Next());
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void Emit_ComesBackToAHandlerGivenToOn(int version)
        {
            var manager = Connect(version);
            manager.On("note", data => _events.Add($"note:{data}"));
            manager.Emit("note", "hello");
            Assert.Equal("note:hello", Next());
        }
    }
}
