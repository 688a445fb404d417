using System;
using System.Net;
using Newtonsoft.Json;
using PhoneBar.MotionAPI.Interfaces;
using RestSharp;

namespace PhoneBar.MotionAPI
{
    /// <summary>
    /// Shared request plumbing: any non-200 reply, or one whose body does not deserialize, is
    /// turned into a response object whose Result is marked failed, so callers check Result rather
    /// than the HTTP status.
    /// </summary>
    public abstract class BaseClient
    {
        protected virtual TOutput ExecuteRestRequest<TOutput>(RestClient client, IRestRequest request) where TOutput : class, IApiResponseBase, new()
        {
            App.Logger.Info("Started");
            try
            {
                App.Logger.Info(string.Format("client:{0}", JsonConvert.SerializeObject(client)));
                App.Logger.Info(string.Format("request:{0}", JsonConvert.SerializeObject(request)));

                var response = client.Execute<TOutput>(request);
                // Data may be partly deserialized or null on an error status, and null on a 200
                // reply whose body did not deserialize; a null is replaced with a fresh TOutput so
                // the failure can be stored on it.
                if (response.StatusCode != HttpStatusCode.OK || response.Data == null)
                {
                    var output = response.Data;
                    if (output == null)
                    {
                        output = new TOutput();
                        response.Data = output;
                    }
                    output.Result = Response.ResponseResult.ReturnError(response.ErrorException, response.ErrorMessage);
                }

                return response.Data;
            }
            catch (Exception ex)
            {
                App.Logger.Error(ex);
                // The exception is logged here and rethrown; callers decide how to report it.
                throw;
            }
        }

        /// <summary>
        /// Same failure mapping as the synchronous path, but run inside the RestSharp callback.
        /// statusCodeOK lets callers accept a status other than 200 as success.
        /// </summary>
        protected virtual RestRequestAsyncHandle ExecuteRestRequestAsync<TOutput>(RestClient client, IRestRequest request, Action<IRestResponse<TOutput>> callback, HttpStatusCode statusCodeOK = HttpStatusCode.OK) where TOutput : class, IApiResponseBase, new()
        {
            App.Logger.Info("Started");
            try
            {
                App.Logger.Info(string.Format("client:{0}", JsonConvert.SerializeObject(client)));
                App.Logger.Info(string.Format("request:{0}", JsonConvert.SerializeObject(request)));

                return client.ExecuteAsync<TOutput>(request, response =>
                {
                    App.Logger.Info(string.Format("response:{0}", JsonConvert.SerializeObject(response)));

                    if (response.StatusCode != statusCodeOK || response.Data == null)
                    {
                        var output = response.Data;
                        if (output == null)
                        {
                            output = new TOutput();
                            response.Data = output;
                        }
                        output.Result = Response.ResponseResult.ReturnError(response.ErrorException, response.ErrorMessage);
                    }

                    // The callback is optional; without it the request still runs and the failure
                    // mapping still happens, but nothing sees the response.
                    if (callback != null)
                    {
                        callback(response);
                    }
                });
            }
            catch (Exception ex)
            {
                App.Logger.Error(ex);
                throw;
            }
        }


    }
}
