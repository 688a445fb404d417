using Newtonsoft.Json.Linq;
using PhoneBar.Model;
using PhoneBar.MotionAPI.Interfaces;
using RestSharp;
using Solbemex.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace PhoneBar.MotionAPI
{
    public partial class WebApiMotionV1 : IWebApi
    {
        /// <summary>
        /// Logout, Pause and Unpause report true only for a 200 reply.
        /// </summary>
        public void Logout(Action<bool> callback)
        {
            PostUserLogout(response => callback(IsOk(response)));
        }

        public void GetPauses(Action<List<IInfoPauseResponse>> callback)
        {
            GetPauses(getPausesResponse =>
            {
                App.Logger.Info(string.Format("[{0}] {1}", getPausesResponse.StatusCode, getPausesResponse.Content));
                List<IInfoPauseResponse> lstInfoPauses = new List<IInfoPauseResponse>();
                if (getPausesResponse.StatusCode == HttpStatusCode.OK)
                {
                    try
                    {
                        foreach (var infoPause in JObject.Parse(getPausesResponse.Content)["rows"])
                        {
                            lstInfoPauses.Add(infoPause.ToObject<Pause>());
                        }
                    }
                    catch (Exception e)
                    {
                        // As in V2, the pauses read before the failure are still reported.
                        App.Logger.Error(e);
                    }
                }
                callback(lstInfoPauses);
            });
        }

        public void Pause(string type, Action<bool> callback)
        {
            PostUserPause(string.IsNullOrEmpty(type) ? "DEFAULT PAUSE" : type, response => callback(IsOk(response)));
        }

        public void Unpause(Action<bool> callback)
        {
            PostUserUnpause(response => callback(IsOk(response)));
        }

        public void GetAgents(Action<List<Agent>> callback)
        {
            GetRows("api/rpc/agents", callback, HttpStatusCode.OK);
        }

        public void GetRPCQueues(Action<List<Queue>> callback)
        {
            GetRows("api/rpc/voice/queues?nolimit=True", callback, HttpStatusCode.OK, HttpStatusCode.PartialContent);
        }

        public void GetUserQueues(string channel, Action<List<Queue>> callback)
        {
            GetRows(string.Format("/api/users/{0}/queues?channel={1}&nolimit=True", _user.Id, channel), callback, HttpStatusCode.OK, HttpStatusCode.PartialContent);
        }

        public void GetUsersByQueue(int queueId, Action<List<User>> callback)
        {
            GetRows(string.Format("api/voice/queues/{0}/users", queueId), callback, HttpStatusCode.OK);
        }

        private static bool IsOk(IRestResponse response)
        {
            App.Logger.Info(string.Format("[{0}] {1}", response.StatusCode, response.Content));
            return response.StatusCode == HttpStatusCode.OK;
        }

        /// <summary>
        /// The "rows" of a list reply; any other status gives an empty list.
        /// </summary>
        private void GetRows<T>(string resource, Action<List<T>> callback, params HttpStatusCode[] statusCodesOK)
        {
            _client.ExecuteAsync(InitRestRequest(Method.GET, resource), response =>
            {
                App.Logger.Info(string.Format("[{0}] {1}", response.StatusCode, response.Content));
                List<T> rows = new List<T>();
                if (statusCodesOK.Contains(response.StatusCode))
                {
                    rows = JObject.Parse(response.Content)["rows"].ToObject<List<T>>();
                }
                callback?.Invoke(rows);
            });
        }
    }
}
