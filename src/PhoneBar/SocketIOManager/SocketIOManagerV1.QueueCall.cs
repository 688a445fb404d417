/*
 * Handles a queued-call socket message: it parses the JSON payload, reads four optional text
 * fields with empty-string defaults, and raises QueueCall with them.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Quobject.EngineIoClientDotNet.Client;
using Quobject.EngineIoClientDotNet.Client.Transports;
using Quobject.EngineIoClientDotNet.ComponentEmitter;
using Quobject.SocketIoClientDotNet.Client;
using Quobject.SocketIoClientDotNet.Parser;
using System;

namespace PhoneBar.SocketIOManager
{
    public partial class SocketIOManagerV1 : ISocketIOManager
    {
        #region Socket handlers

        private void OnQueueCall(object data)
        {
            App.Logger.Info($"Start");
            try
            {
                // The payload is parsed from its string form; dynamic access returns null for
                // absent properties instead of throwing.
                dynamic call = JObject.Parse(data.ToString());

                // Absent keys become empty strings, so the event args never get null for these
                // fields.
                string callerIdNumber = call.calleridnum != null ? call.calleridnum : string.Empty;

                string callerIdName = call.calleridname != null ? call.calleridname : string.Empty;

                string queue = call.queue != null ? call.queue : string.Empty;

                string extraVar = call.extravar != null ? call.extravar : string.Empty;

                // Raising is skipped when nothing is subscribed.
                if (QueueCall != null)
                    QueueCall(this, new QueueCallEventArgs(queue, callerIdName, callerIdNumber, extraVar));
            }
            catch (Exception ex)
            {
                // Parse and subscriber exceptions are logged and swallowed, not passed back to the
                // socket caller.
                App.Logger.Error(ex);
            }
        }
        #endregion Socket handlers
    }
}
