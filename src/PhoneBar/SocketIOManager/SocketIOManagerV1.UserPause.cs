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
            string pauseReason = "READY";
            try
            {
                dynamic dynObj = JObject.Parse(data.ToString());
                // Device state messages return without raising UserPauseChanged.
                if (dynObj["event"] != null && dynObj["event"] == "devicestatechange")
                {
                    return;
                }
                int instanceId = dynObj.id != null ? (int)dynObj.id : 0;
                bool voicePause = dynObj.voicePause != null ? (bool)dynObj.voicePause : false;
                bool mailPause = dynObj.mailPause != null ? (bool)dynObj.mailPause : false;
                bool chatPause = dynObj.chatPause != null ? (bool)dynObj.chatPause : false;
                bool faxPause = dynObj.faxPause != null ? (bool)dynObj.faxPause : false;
                bool smsPause = dynObj.smsPause != null ? (bool)dynObj.smsPause : false;
                bool openchannelPause = dynObj.openchannelPause != null ? (bool)dynObj.openchannelPause : false;
                string pauseType = dynObj.pauseType != null ? (string)dynObj.pauseType : "Unknown";

                // True when any of the six channels is paused; the ternary gives the same result
                // as OR-ing all six.
                paused = voicePause || mailPause || chatPause || faxPause || smsPause ? true : openchannelPause;
                // Partial means some but not all six channels are paused. For example, voice and
                // mail paused with pauseType "Lunch" gives "Partial Lunch".
                partialPaused = ((voicePause || mailPause || chatPause || faxPause || smsPause || openchannelPause) && !(voicePause && mailPause && chatPause && faxPause && smsPause && openchannelPause));

                // An empty pauseType leaves the reason as "READY" even while paused.
                if (paused && !String.IsNullOrEmpty(pauseType))
                {
                    pauseReason = String.Format("{0}{1}",
                        partialPaused ? "Partial " : String.Empty,
                        pauseType);
                }

                UserPauseChanged?.Invoke(this, new UserPauseEventArgs(instanceId, paused, pauseReason));
            }
            catch (Exception exception)
            {
                // Parse or cast failures only log, and no event is raised.
                App.Logger.Error(exception);
            }
        }
    }
}
