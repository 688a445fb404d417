/*
 * Wraps remote calls for logout, listing pauses, pausing, unpausing, and fetching a queue's users
 * or all agents. Each call hands its result to a callback rather than returning it. Logout,
 * GetPauses, Pause and Unpause pass a response handler to lower-level request helpers, log the
 * status code and body, and treat only HTTP 200 as success. GetUsersByQueue and GetAgents build a
 * GET request with InitRestRequest and run it on the shared _client. Their JSON replies are read
 * from a top-level "rows" array.
 */
using Solbemex.Model;
using PhoneBar.Model;
using PhoneBar.MotionAPI.Interfaces;
using PhoneBar.Utils;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Net;

namespace PhoneBar.MotionAPI
{
    public partial class WebApiMotionV2 : IWebApi
    {
        public void Logout(Action<bool> callback)
        {
            PostUserLogout(postUserLogoutResponse =>
            {
                App.Logger.Info(string.Format("[{0}] {1}", postUserLogoutResponse.StatusCode, postUserLogoutResponse.Content));
                // Only 200 counts as success, so any other status, including other 2xx codes,
                // makes the callback receive false.
                if (postUserLogoutResponse.StatusCode == HttpStatusCode.OK)
                {
                    callback(true);
                    return;
                }
                callback(false);
            });
        }

        public void GetPauses(Action<List<IInfoPauseResponse>> callback)
        {
            // This calls the overload that takes the raw response; the public overload only turns
            // that response into a list.
            GetPauses(getPausesResponse =>
            {
                App.Logger.Info(string.Format("[{0}] {1}", getPausesResponse.StatusCode, getPausesResponse.Content));
                // The list is created before the status check, so a non-200 reply yields an empty
                // list rather than null.
                List<IInfoPauseResponse> lstInfoPauses = new List<IInfoPauseResponse>();
                if (getPausesResponse.StatusCode == HttpStatusCode.OK)
                {
                    try
                    {
                        // Each row's id and name are bound dynamically at runtime and converted to
                        // the Pause property types.
                        dynamic infoPausesResponse = Newtonsoft.Json.Linq.JObject.Parse(getPausesResponse.Content);
                        foreach (var infoPause in infoPausesResponse.rows)
                        {
                            lstInfoPauses.Add(new Pause()
                            {
                                Id = infoPause.id,
                                Name = infoPause.name
                            });
                        }
                    }
                    catch (Exception)
                    {
                        // Pauses parsed before the failure are kept, so an error on the third row
                        // still returns the first two.
                        callback(lstInfoPauses);
                        return;
                    }
                }
                callback(lstInfoPauses);
            });
        }

        public void Pause(string type, Action<bool> callback)
        {
            // A null or empty type is replaced with "DEFAULT PAUSE", so Pause(null, cb) posts that
            // literal value.
            PostUserPause(string.IsNullOrEmpty(type) ? "DEFAULT PAUSE" : type, postUserPauseResponse =>
            {
                App.Logger.Info(string.Format("[{0}] {1}", postUserPauseResponse.StatusCode, postUserPauseResponse.Content));
                if (postUserPauseResponse.StatusCode == HttpStatusCode.OK)
                {
                    callback(true);
                    return;
                }
                callback(false);
            });
        }

        public void Unpause(Action<bool> callback)
        {
            PostUserUnpause(postUserUnpauseResponse =>
            {
                App.Logger.Info(string.Format("[{0}] {1}", postUserUnpauseResponse.StatusCode, postUserUnpauseResponse.Content));
                if (postUserUnpauseResponse.StatusCode == HttpStatusCode.OK)
                {
                    callback(true);
                    return;
                }
                callback(false);
            });
        }

        public void GetUsersByQueue(int queueId, Action<List<User>> callback)
        {
            // For example, queueId 7 gives the resource api/voice/queues/7/users.
            string resource = $"api/voice/queues/{queueId}/users";

            var request = InitRestRequest(Method.GET, resource);

            _client.ExecuteAsync(request, response => {

                List<User> lstUsers = new List<User>();

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    dynamic usersResponse = Newtonsoft.Json.Linq.JObject.Parse(response.Content);

                    // Only id is copied from each row, so every other User member keeps its
                    // default value.
                    foreach (var result in usersResponse.rows)
                    {
                        var user = new User
                        {
                            id = result.id
                        };
                        lstUsers.Add(user);
                    }
                }

                // The null-conditional call lets callers pass no callback, and a non-200 reply
                // delivers an empty list.
                callback?.Invoke(lstUsers);
            });
        }

        public void GetAgents(Action<List<Agent>> callback)
        {
            var request = InitRestRequest(Method.GET, "api/rpc/agents");

            _client.ExecuteAsync(request, response => {

                List<Agent> lstAgents = new List<Agent>();

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    dynamic agentsResponse = Newtonsoft.Json.Linq.JObject.Parse(response.Content);

                    foreach (var result in agentsResponse.rows)
                    {
                        // Each field is bound dynamically from the row, so every value must
                        // convert to its Agent member's type at runtime.
                        var agent = new Agent
                        {
                            id = result.id,
                            name = result.name,
                            email = result.email,
                            state = result.state,
                            stateTime = result.stateTime,
                            status = result.status,
                            address = result.address,
                            accountcode = result.accountcode,
                        };

                        lstAgents.Add(agent);
                    }
                }

                callback?.Invoke(lstAgents);
            });
        }
    }
}
