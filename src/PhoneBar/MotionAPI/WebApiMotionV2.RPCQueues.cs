/*
 * Asks the server for the list of voice queues asynchronously and turns the JSON rows of a
 * successful reply into Queue objects. The list is handed to the caller's callback from inside the
 * response handler, so results arrive later rather than as a return value.
 */
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Linq;
using System.Collections.Generic;
using Solbemex.Model;
using RestSharp;

namespace PhoneBar.MotionAPI
{
    public partial class WebApiMotionV2 : PhoneBar.MotionAPI.Interfaces.IWebApi
    {
        public void GetRPCQueues(Action<List<Queue>> callback)
        {
            var request = InitRestRequest(Method.GET, "api/rpc/voice/queues");
            request.AddParameter("nolimit", true);

            _client.ExecuteAsync(request, response =>
            {
                List<Queue> queues = new List<Queue>();
                // Only 200 and 206 replies are parsed; any other status leaves the list empty, so
                // the callback still runs.
                if (new[] { HttpStatusCode.OK, HttpStatusCode.PartialContent }.Contains(response.StatusCode))
                {
                    dynamic jObj = Newtonsoft.Json.Linq.JObject.Parse(response.Content);
                    // Expects the reply body to be a JSON object holding a rows array, each row
                    // carrying the fields copied below.
                    foreach (var obj in jObj.rows)
                    {
                        Queue queue = new Queue()
                        {
                            id = obj.id,
                            name = obj.name,
                            type = obj.type,
                            waiting = obj.waiting,
                            talking = obj.talking,
                            total = obj.total,
                            answered = obj.answered,
                            sumDuration = obj.sumDuration,
                            sumHoldTime = obj.sumHoldTime,
                            sumBillable = obj.sumBillable,
                            unmanaged = obj.unmanaged
                        };
                        queues.Add(queue);
                    }
                }
                // A null callback simply discards the result.
                if (callback != null) callback(queues);

            });
        }
    }
}
