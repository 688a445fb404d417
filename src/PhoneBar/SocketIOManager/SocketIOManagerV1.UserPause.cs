/*
 * Turns a socket message carrying a user's per-channel pause flags into one paused state and
 * reason, then raises UserPauseChanged. The payload is parsed as JSON, missing fields take
 * defaults, and any exception is logged instead of propagated.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace PhoneBar.SocketIOManager
{
    public partial class SocketIOManagerV1 : ISocketIOManager
    {

        private void OnUserPauseChanged(Object data)
        {
            App.Logger.Info("Start");
            bool paused = false;
            bool partialPaused = false;
            // READY is the reason reported whenever no channel is paused.
            string pauseReason = "READY";
            try
            {
                dynamic dynObj = JObject.Parse(data.ToString());
                // Device state messages return without raising UserPauseChanged.
                if (dynObj["event"] != null && dynObj["event"] == "devicestatechange")
                {
                    return;
                }
                // A missing id or missing flags become 0 or false, so an empty object reports user
                // 0 as not paused.
                int userId = dynObj.id != null ? dynObj.id : 0;
                bool voicePause = dynObj.voicePause != null ? dynObj.voicePause : false;
                bool mailPause = dynObj.mailPause != null ? dynObj.mailPause : false;
                bool chatPause = dynObj.chatPause != null ? dynObj.chatPause : false;
                bool faxPause = dynObj.faxPause != null ? dynObj.faxPause : false;
                bool smsPause = dynObj.smsPause != null ? dynObj.smsPause : false;
                bool openchannelPause = dynObj.openchannelPause != null ? dynObj.openchannelPause : false;
                string pauseType = dynObj.pauseType != null ? dynObj.pauseType : "Unknown";

                // True when any of the six channels is paused.
                paused = voicePause || mailPause || chatPause || faxPause || smsPause || openchannelPause;
                // Partial means some channels are paused but not all six: only voicePause set
                // gives true, while all six set gives false.
                partialPaused = paused && !(voicePause && mailPause && chatPause && faxPause && smsPause && openchannelPause);

                if (paused && !String.IsNullOrEmpty(pauseType))
                {
                    // With only voicePause set and pauseType "Lunch", the reason is "Partial
                    // Lunch". A missing pauseType gives "Unknown".
                    pauseReason = String.Format("{0}{1}",
                        partialPaused ? "Partial " : String.Empty,
                        pauseType);
                }

                UserPauseChanged?.Invoke(this, new UserPauseEventArgs(userId, paused, pauseReason));
            }
            catch (Exception exception)
            {
                // The invoke is inside the try, so exceptions thrown by subscribers are also
                // caught and logged here.
                App.Logger.Error(exception);
            }
        }
    }
}
