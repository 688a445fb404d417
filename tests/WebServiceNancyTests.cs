/*
 * Starts the phone bar's web service in a self-hosted Nancy server and checks its JSON endpoints
 * over real HTTP. The constructor hosts a bootstrapper on a free localhost port, and Get fetches
 * and parses a path from that server. Tests drive the shared CCallManager singleton, and Dispose
 * clears it so each test starts with no calls.
 */
using System;
using System.Linq;
using System.Net;
using Nancy.Hosting.Self;
using Newtonsoft.Json.Linq;
using Phonebar.Utils;
using PhoneBar.Model;
using Sipek.Common;
using Sipek.Common.CallControl;
using Xunit;

namespace PhoneBar.Tests
{
    public class WebServiceNancyTests : IDisposable
    {
        private readonly NancyHost _host;
        private readonly string _url;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own host on a newly
        /// chosen port.
        /// </summary>
        public WebServiceNancyTests()
        {
            _url = $"http://localhost:{StandInServer.FreePort()}/";

            // As the main window hosts it, with the logged-in user registered.
            _host = new NancyHost(new WebServiceBootstrapper(new User { id = 7, phonebarEnableDtmfTone = true }), new Uri(_url));
            _host.Start();
        }

        public void Dispose()
        {
            _host.Stop();
            // Keys are copied first so releasing a call does not change the collection being
            // enumerated.
            foreach (var session in CCallManager.Instance.CallList.Keys.ToList())
            {
                CCallManager.Instance.OnUserRelease(session);
            }
        }

        private JToken Get(string path)
        {
            using (var client = new WebClient())
            {
                // A non-success HTTP status makes DownloadString throw, which fails the test.
                return JToken.Parse(client.DownloadString(_url + path));
            }
        }

        [Fact]
        public void Calls_ListsTheCallManagersCalls()
        {
            Assert.Empty(Get("api/calls"));

            var incoming = CCallManager.Instance.IncomingCall("5551234", "Rui");
            CCallManager.Instance.OnUserAnswer(incoming.Session);
            CCallManager.Instance.CreateSmartOutboundCall("1002", 0);

            // Calls are expected in creation order: the answered incoming call is ACTIVE with
            // session 0, and the outbound call is still CONNECTING with session 1.
            var calls = (JArray)Get("api/calls");
            Assert.Equal(2, calls.Count);
            Assert.Equal(new object[] { "Rui", "5551234", 0, (int)EStateId.ACTIVE, true },
                new object[] { (string)calls[0]["callingName"], (string)calls[0]["callingNumber"], (int)calls[0]["session"], (int)calls[0]["stateId"], (bool)calls[0]["incoming"] });
            Assert.Equal(new object[] { "1002", 1, (int)EStateId.CONNECTING },
                new object[] { (string)calls[1]["callingNumber"], (int)calls[1]["session"], (int)calls[1]["stateId"] });
        }

        [Fact]
        public void Agent_GivesTheRegisteredUser()
        {
            // The response is expected to be exactly the two fields of the User passed to the
            // bootstrapper.
            Assert.Equal(JObject.Parse("{\"id\":7,\"phonebarEnableDtmfTone\":true}"), Get("api/agent"));
        }
    }
}
