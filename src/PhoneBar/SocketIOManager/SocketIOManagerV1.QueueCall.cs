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
                // Throws unless the payload is a JSON object; the catch logs it and no event is
                // raised.
                dynamic dt = JObject.Parse(data.ToString());

                // Each missing property reads as null and becomes empty text.
                string cln = dt.calleridnum != null ? dt.calleridnum : string.Empty;

                string cln3 = dt.calleridname != null ? dt.calleridname : string.Empty;

                string la = dt.queue != null ? dt.queue : string.Empty;

                string vr = dt.extravar != null ? dt.extravar : string.Empty;

                // Passed as queue, name, number, extra, not in reading order.
                if (QueueCall != null)
                    QueueCall(this, new QueueCallEventArgs(la, cln3, cln, vr));
            }
            catch (Exception ex)
            {
                App.Logger.Error(ex);
            }
        }
        #endregion Socket handlers
    }
}
