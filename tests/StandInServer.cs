using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Quobject.EngineIoClientDotNet.Modules;
using Xunit;

namespace PhoneBar.Tests
{
    /// <summary>
    /// The server stand-in (stubs/server) of one API version on a free loopback port.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        private readonly Process _process;

        public string Domain { get; }
        public string Url => "https://" + Domain;

        public StandInServer(int version)
        {
            // The stand-in's certificate is self-signed.
            ServerCertificate.IgnoreServerCertificateValidation();
            // Under Mono the Socket.IO client's polling holds more connections to the host than the
            // default two.
            ServicePointManager.DefaultConnectionLimit = 20;

            int port = FreePort();
            Domain = "127.0.0.1:" + port;

            var dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "server", "server.js")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            _process = Process.Start(new ProcessStartInfo("node", $"server.js {port} {version}")
            {
                WorkingDirectory = Path.Combine(dir, "stubs", "server"),
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            Assert.Contains("on https", _process.StandardOutput.ReadLine());
        }

        /// <summary>
        /// Has the stand-in push an event with a JSON payload to a user's sockets.
        /// </summary>
        public void Push(int userId, string eventName, string json)
        {
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                client.UploadData($"{Url}/control/push/{userId}/{eventName}", Encoding.UTF8.GetBytes(json));
            }
        }

        public void Dispose()
        {
            _process.Kill();
            _process.WaitForExit();
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The result that an asynchronous call hands to its callback.
        /// </summary>
        public static T Await<T>(Action<Action<T>> call)
        {
            var result = new TaskCompletionSource<T>();
            call(r => result.TrySetResult(r));
            return Await(result);
        }

        public static T Await<T>(TaskCompletionSource<T> result)
        {
            Assert.True(result.Task.Wait(TimeSpan.FromSeconds(20)), "no answer in time");
            return result.Task.Result;
        }
    }

    /// <summary>
    /// One stand-in of each API version, shared by the tests that talk to the server.
    /// </summary>
    public sealed class StandInServers : IDisposable
    {
        public StandInServer V1 { get; } = new StandInServer(1);
        public StandInServer V2 { get; } = new StandInServer(2);

        public StandInServer Of(int version) => version == 1 ? V1 : V2;

        public void Dispose()
        {
            V1.Dispose();
            V2.Dispose();
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<StandInServers>
    {
    }
}
