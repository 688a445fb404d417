/*
 * Wraps a REST server behind the IWebApi contract as version one of the Motion API. The
 * constructor builds one RestClient with HTTP basic credentials, so every later request shares
 * that client and authenticator. Each call method gets a preset request from InitRestRequest, adds
 * its own parameters and starts it with ExecuteAsync, handing the response to the caller's
 * callback instead of returning it.
 */
using System;
using Solbemex;
using Solbemex.Utils;
using PhoneBar.MotionAPI.Interfaces;
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Deserializers;
using RestSharp.Extensions;

namespace PhoneBar.MotionAPI
{
    public partial class WebApiMotionV1 : IWebApi
    {
        #region MEMBERS

        /// <summary>
        /// Created once in the constructor and shared by every request method.
        /// </summary>
        private RestClient _client;
        /// <summary>
        /// Its Id is sent by the pause and unpause calls, so it must be set before they run.
        /// </summary>
        private IUserResponse _user;

        #endregion

        #region PROPERTIES
        
        public MotionVersionEnum MotionVersion
        {
            get { return MotionVersionEnum.MotionV1; }
        }

        #endregion

        #region CONSTRUCTORS

        public WebApiMotionV1(string baseUrl, string username, string password)
        {
            baseUrl = UriHelper.SafeGetUrl(baseUrl, "https");
            _client = new RestClient(baseUrl);
            _client.Authenticator = new HttpBasicAuthenticator(username, password);
        }

        #endregion

        #region PRIVATE METHODS

        private RestRequest InitRestRequest(Method method, string resource)
        {
            App.Logger.Info(string.Format("[REQUEST] {0}", resource));
            // Each request is logged by its resource path, uses the JSON format and times out
            // after 10000 ms.
            return new RestRequest()
            {
                RequestFormat = DataFormat.Json,
                Timeout = 10000,
                Method = method,
                Resource = resource
            };
        }

        #endregion

        #region PRIVATE METHODS

        private void PostAuth(string username, string password,
            Action<IRestResponse> callback)
        {
            var request = InitRestRequest(Method.POST, "auth/local");
            request.AddParameter("name", username);
            request.AddParameter("password", password);
            // The call returns at once; the response, good or bad, arrives later on the callback.
            _client.ExecuteAsync(request, callback);
        }

        private void GetUser(int id, Action<IRestResponse> callback)
        {
            // The id becomes part of the path, so an id of 42 requests api/agents/42.
            var request = InitRestRequest(Method.GET,
                string.Format("api/agents/{0}", id));
            _client.ExecuteAsync(request, callback);
        }

        private void PostUserLogout(Action<IRestResponse> callback)
        {
            var request = InitRestRequest(Method.GET, "auth/local/logout");
            _client.ExecuteAsync(request, callback);
        }

        private void GetPauses(Action<IRestResponse> callback)
        {
            var request = InitRestRequest(Method.GET, "api/pauses");
            _client.ExecuteAsync(request, callback);
        }

        private void PostUserPause(string type, Action<IRestResponse> callback)
        {
            var request = InitRestRequest(Method.POST, "api/actions/pause");
            // A null _user here throws before any request is sent.
            request.AddParameter("agent", _user.Id);
            request.AddParameter("type", type);
            _client.ExecuteAsync(request, callback);
        }

        private void PostUserUnpause(Action<IRestResponse> callback)
        {
            var request = InitRestRequest(Method.POST, "api/actions/unpause");
            request.AddParameter("agent", _user.Id);
            _client.ExecuteAsync(request, callback);
        }

        #endregion
   }
}
