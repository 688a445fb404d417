/*
 * Fetches the current user's queues for one channel asynchronously, turning each row of the JSON
 * reply into a Queue and handing the finished list to the callback from inside the response
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net;
using Solbemex.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using PhoneBar.MotionAPI.Interfaces;

namespace PhoneBar.MotionAPI
{
    public partial class WebApiMotionV2 : IWebApi
    {
        public void GetUserQueues(string channel, Action<List<Queue>> callback)
        {
            var url = string.Format("/api/users/{0}/queues?channel={1}", _user.Id, channel);
            var request = InitRestRequest(Method.GET, url);
            request.AddParameter("nolimit", true);
            _client.ExecuteAsync(request, (response) =>
            {
                List<Queue> list = new List<Queue>();
                // Only 200 and 206 replies are parsed; any other status, such as 404, leaves the
                // list empty, and that empty list still reaches the callback.
                if (new HttpStatusCode[] { HttpStatusCode.OK, HttpStatusCode.PartialContent }.Contains(response.StatusCode))
                {
                    dynamic obj = JObject.Parse(response.Content);
                    // Each element of the reply's rows array yields one Queue, copying its id,
                    // name and type.
                    foreach (var row in obj.rows)
                    {
                        Queue queue = new Queue
                        {
                            id = row.id,
                            name = row.name,
                            type = row.type
                        };
                        list.Add(queue);
                    }
                }
                // The callback is optional; when it is null, the list is built and then dropped.
                if (callback != null)
                    callback(list);
            });
        }

    }
}
