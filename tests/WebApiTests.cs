using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using PhoneBar.Model;
using PhoneBar.MotionAPI;
using PhoneBar.MotionAPI.Interfaces;
using Solbemex.Model;
using Xunit;
using static PhoneBar.Tests.StandInServer;

namespace PhoneBar.Tests
{
    [Collection("server")]
    public class WebApiTests
    {
        private readonly StandInServers _servers;

        public WebApiTests(StandInServers servers)
        {
            _servers = servers;
        }

        private IWebApi Api(int version, string user, string password)
        {
            // This yields null when the server's version cannot be read, as the first test checks.
            return Cally.Instance.GetWebApi(_servers.Of(version).Url, user, password);
        }

        private static IUserResponse Login(IWebApi api, string user, string password)
        {
            var response = Await<IWebApiResponse<IUserResponse>>(cb => api.Login(user, password, cb));
            // The server's message becomes the failure text, so a refused login shows why it was
            // refused.
            Assert.False(response.Error, response.Message);
            return response.Data;
        }

        /// <summary>
        /// A server on loopback that answers every request with the same status and JSON-typed body.
        /// </summary>
        private sealed class OneReplyServer : IDisposable
        {
            /// <summary>
            /// HttpListener answers over plain http; only the port changes from one instance to
            /// another.
            /// </summary>
            private readonly HttpListener _listener = new HttpListener();

            /// <summary>
            /// FreePort returns a port that was free when probed; the listener prefix below is
            /// built from this Url.
            /// </summary>
            public string Url { get; } = "http://127.0.0.1:" + FreePort();

            public OneReplyServer(int status, string body)
            {
                _listener.Prefixes.Add(Url + "/");
                _listener.Start();
                Task.Run(() =>
                {
                    // The body is encoded once and then written unchanged to every request.
                    var bytes = Encoding.UTF8.GetBytes(body);
                    while (_listener.IsListening)
                    {
                        // GetContext blocks until a request arrives. After Dispose closes the
                        // listener, the call throws inside the task, and that ends the loop.
                        var context = _listener.GetContext();
                        context.Response.StatusCode = status;
                        context.Response.ContentType = "application/json";
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                });
            }

            public void Dispose()
            {
                _listener.Close();
            }
        }

        [Fact]
        public void GetWebApi_GivesTheClientOfTheReportedVersion_OrNullWithNoServerOrAnUnreadableVersion()
        {
            Assert.IsType<WebApiMotionV1>(Api(1, "ana", "ana-secret"));
            Assert.IsType<WebApiMotionV2>(Api(2, "ana", "ana-secret"));

            // Nothing listens on port 1 of loopback, so the version lookup fails, and GetWebApi
            // gives null for that address.
            Assert.False(Cally.Instance.GetMotionVersion("https://127.0.0.1:1").Result.IsSuccessful());
            Assert.Null(Cally.Instance.GetWebApi("127.0.0.1:1", "ana", "ana-secret"));

            using (var server = new OneReplyServer(200, "Service unavailable"))
            {
                // A 200 reply whose body is not a readable version is also a failed lookup, and
                // GetWebApi then returns no client.
                Assert.False(Cally.Instance.GetMotionVersion(server.Url).Result.IsSuccessful());
                Assert.Null(Cally.Instance.GetWebApi(server.Url, "ana", "ana-secret"));
            }
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void Login_FillsTheUserFromTheProfile(int version)
        {
            var user = Login(Api(version, "ana", "ana-secret"), "ana", "ana-secret");

            Assert.Equal(1, user.Id);
            Assert.Equal(version, user.Version);
            Assert.Equal("ana", user.UserName);
            Assert.Equal("Ana Silva", user.DisplayName);
            Assert.Equal("1001", user.Internal);
            Assert.Equal("ana-secret", user.Password);
            Assert.Equal(5062, user.InfoSip.Port);
            Assert.Equal(300, user.InfoSip.ExpirationTimeSec);
            Assert.True(user.InfoSip.AutoAnswer);
            Assert.False(user.ShowOmniDesktop);
            Assert.True(user.PhoneBarRemoteControl);
            Assert.True(user.PhonebarEnableDtmfTone);
            Assert.Equal(2, user.PhonebarAutoAnswerDelay);
            // A forward number is kept only when its flag is on.
            Assert.Equal("2000", user.PhoneBarUnconditionalNumber);
            // The no-reply and busy numbers come back empty because their flags are off for ana.
            Assert.Equal(string.Empty, user.PhoneBarNoReplyNumber);
            Assert.Equal(string.Empty, user.PhoneBarBusyNumber);
            Assert.False(user.Paused);
            Assert.Equal("READY", user.Reason);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void Login_OfAUserWithFewSettings_TakesTheDefaultsAndThePartialPause(int version)
        {
            var user = Login(Api(version, "bruno", "bruno-secret"), "bruno", "bruno-secret");

            // bruno's profile sets few values, so the test expects the defaults: port 5060, expiry
            // 120 s and remote-control port 9888.
            Assert.Equal(5060, user.InfoSip.Port);
            Assert.Equal(120, user.InfoSip.ExpirationTimeSec);
            Assert.Equal(9888, user.PhoneBarRemoteControlPort);
            Assert.True(user.PhoneBarDnd);
            Assert.True(user.LoginInPause);
            Assert.Equal("3000", user.PhoneBarNoReplyNumber);
            Assert.True(user.Paused);
            // bruno logs in already paused, with a partial pause whose reason reads Partial Lunch.
            Assert.Equal("Partial Lunch", user.Reason);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void Login_WithAWrongPassword_ReportsTheServersMessage(int version)
        {
            var api = Api(version, "ana", "wrong");
            var response = Await<IWebApiResponse<IUserResponse>>(cb => api.Login("ana", "wrong", cb));

            Assert.True(response.Error);
            // The client must pass on the server's own message text.
            Assert.Equal("Wrong user name or password", response.Message);
        }

        [Theory]
        [InlineData(1, 502, "Bad Gateway")]
        [InlineData(2, 502, "Bad Gateway")]
        [InlineData(1, 200, "{}")]
        [InlineData(2, 200, "{}")]
        [InlineData(1, 200, "{\"id\":1,\"userId\":1,\"phoneBarListenPort\":\"x\"}")]
        [InlineData(2, 200, "{\"id\":1,\"userId\":1,\"phoneBarListenPort\":\"x\"}")]
        public void Login_ReportsAFailure_WhenAReplyCannotBeRead(int version, int status, string body)
        {
            using (var server = new OneReplyServer(status, body))
            {
                // The clients are built directly, because GetWebApi would first need a version
                // lookup that this server cannot answer.
                var api = version == 1 ? new WebApiMotionV1(server.Url, "ana", "ana-secret") : (IWebApi)new WebApiMotionV2(server.Url, "ana", "ana-secret");
                var response = Await<IWebApiResponse<IUserResponse>>(cb => api.Login("ana", "ana-secret", cb));

                // The callback must still be called with Error set and a message; if it is not
                // called, Await fails after 20 s.
                Assert.True(response.Error);
                Assert.NotEmpty(response.Message);
            }
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void PauseAndUnpause_AreSeenInTheNextLogin_ThenLogout(int version)
        {
            var api = Api(version, "ana", "ana-secret");
            Login(api, "ana", "ana-secret");

            // With no type the server is sent "DEFAULT PAUSE"; all of ana's channels are paused.
            Assert.True(Await<bool>(cb => api.Pause(null, cb)));
            var user = Login(api, "ana", "ana-secret");
            Assert.True(user.Paused);
            Assert.Equal("DEFAULT PAUSE", user.Reason);

            Assert.True(Await<bool>(cb => api.Pause("Training", cb)));
            // A second pause replaces the reason without an unpause in between.
            Assert.Equal("Training", Login(api, "ana", "ana-secret").Reason);

            Assert.True(Await<bool>(cb => api.Unpause(cb)));
            user = Login(api, "ana", "ana-secret");
            Assert.False(user.Paused);
            Assert.Equal("READY", user.Reason);

            // Logout reports true once the user is unpaused.
            Assert.True(Await<bool>(cb => api.Logout(cb)));
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void Lists_AreReadFromTheServer(int version)
        {
            var api = Api(version, "ana", "ana-secret");
            Login(api, "ana", "ana-secret");

            var pauses = Await<List<IInfoPauseResponse>>(cb => api.GetPauses(cb));
            // The pauses keep the server's order, and the second one, Training, has Id 2.
            Assert.Equal(new[] { "Lunch", "Training", "DEFAULT PAUSE" }, pauses.Select(p => p.Name));
            Assert.Equal(2, pauses[1].Id);

            var agents = Await<List<Agent>>(cb => api.GetAgents(cb));
            // Each agent's server state maps to AsteriskStatusEnum: the first agent is NOT_INUSE
            // and the second INUSE.
            Assert.Equal(new[] { AsteriskStatusEnum.NOT_INUSE, AsteriskStatusEnum.INUSE }, agents.Select(a => a.AsteriskState).ToArray());
            Assert.Equal(1002, agents[1].accountcode);

            var queues = Await<List<Queue>>(cb => api.GetRPCQueues(cb));
            Assert.Equal(new[] { QueueTypeEnum.UNIFIED, QueueTypeEnum.ATTHUNTING, QueueTypeEnum.GRUPHOLD }, queues.Select(q => q.EQueueType).ToArray());
            // The counters of the first queue, each read into its own field, are compared in this
            // order.
            Assert.Equal(new[] { 3, 2, 40, 35, 5400, 300, 5100, 1 }, new[] { queues[0].waiting, queues[0].talking, queues[0].total, queues[0].answered, queues[0].sumDuration, queues[0].sumHoldTime, queues[0].sumBillable, queues[0].unmanaged });

            Assert.Equal(new[] { "Sales", "Billing" }, Await<List<Queue>>(cb => api.GetUserQueues("voice", cb)).Select(q => q.name));
            // ana has no mail queues, so this must be an empty list; Assert.Empty fails on null.
            Assert.Empty(Await<List<Queue>>(cb => api.GetUserQueues("mail", cb)));

            // Queue 2 has the users with ids 2 and 3, in that order.
            Assert.Equal(new[] { 2, 3 }, Await<List<User>>(cb => api.GetUsersByQueue(2, cb)).Select(u => u.id));
        }
    }
}
