/*
 * Turns a user online-status payload into a UserOnlineChanged event and closes the socket, logging
 * each call and swallowing any exception.
 */
using Newtonsoft.Json.Linq;
using System;

namespace PhoneBar.SocketIOManager
{
    public partial class SocketIOManagerV1 : ISocketIOManager
    {

        private void OnUserOnlineChanged(object data)
        {
            // A null payload logs as empty here; the ToString below then throws and the catch logs
            // it, so no event is raised.
            App.Logger.Info("Start data:" + (data??"").ToString());
            try
            {
                dynamic returnData = JObject.Parse(data.ToString());
                // A missing id becomes 0 and a missing online flag becomes true, so {"id":5}
                // raises (5, true).
                var id = (int)(returnData.id != null ? returnData.id : 0);
                var state = (bool)(returnData.online != null ? returnData.online : true);
                UserOnlineChanged?.Invoke(this, new UserOnlineEventArgs(id, state));
            }
            catch(Exception e)
            {
                App.Logger.Error(e);
            }
        }

        public void Disconnect()
        {
            App.Logger.Info("Start");
            try
            {
                Socket.Disconnect();
            }
            catch (Exception e)
            {
                App.Logger.Error(e);
            }
        }
    }
}
