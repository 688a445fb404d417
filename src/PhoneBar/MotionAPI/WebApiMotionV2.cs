/*
 * Wraps the Motion V2 REST API for the phone bar: the constructor builds one RestClient with HTTP
 * Basic credentials, and each private method builds a request through InitRestRequest, adds its
 * parameters and sends it asynchronously, handing the raw response to the caller's callback. No
 * method parses responses; callers must read status and content themselves. The logout, pause and
 * unpause calls build their path from _user.Id, and _user starts null, so it must be set before
 * any of them runs.
 */
using log4net;
using Solbemex.Utils;
using Newtonsoft.Json;
using PhoneBar.MotionAPI.Interfaces;
using RestSharp;
using System;

namespace PhoneBar.MotionAPI
{
    public partial class WebApiMotionV2 : IWebApi
    {
        /// <summary>
        /// Current user; read by the logout, pause and unpause requests for the id in their paths.
        /// </summary>
        private IUserResponse _user = null;
        private RestSharp.RestClient _client = null;

        public MotionVersionEnum MotionVersion => MotionVersionEnum.MotionV2;

        public WebApiMotionV2(string baseUrl, string username, string password)
        {
            var safeUrl = UriHelper.SafeGetUrl(baseUrl, "https");

            // The Basic credentials below go out on every request from this client, PostAuth
            // included.
            _client = new RestSharp.RestClient(safeUrl);
            _client.Authenticator = new RestSharp.Authenticators.HttpBasicAuthenticator(username, password);
        }

        private RestSharp.RestRequest InitRestRequest(RestSharp.Method method, string resource)
        {
            // Only the resource path is logged, so parameters added later, such as the password in
            // PostAuth, do not appear in the log.
            App.Logger.Info($"[REQUEST] {resource}");

            // Timeout is in milliseconds, so each request waits at most 10 seconds.
            return new RestSharp.RestRequest
            {
                RequestFormat = RestSharp.DataFormat.Json,
                Timeout = 10000,
                Method = method,
                Resource = resource,
            };
        }

        private void PostAuth(string username, string password, Action<RestSharp.IRestResponse> callback)
        {
            var request = InitRestRequest(RestSharp.Method.POST, "api/auth/local");
            // With RestSharp, AddParameter on a POST sends form fields; on a GET, as in GetUser,
            // it adds query-string values.
            request.AddParameter("name", username);
            request.AddParameter("password", password);

            // Returns at once; the callback runs when the response or an error arrives, possibly
            // on another thread.
            _client.ExecuteAsync(request, callback);
        }

        private void GetUser(int id, Action<RestSharp.IRestResponse> callback)
        {
            var request = InitRestRequest(RestSharp.Method.GET, string.Format("api/users/{0}", id));
            // Limits the user fields the server returns to this list.
            request.AddParameter("fields", "id,role,fullname,name,internal,email,userpic,permissions,voicePause," +
                "mailPause,chatPause,faxPause,smsPause,openchannelPause,pauseType,phoneBarListenPort,phoneBarExpires," + 
                "phoneBarAutoAnswer,phoneBarEnableSettings,phoneBarShowOmniDesktop,phoneBarEnableRecording," +
                "phoneBarRemoteControl,phoneBarRemoteControlPort,phoneBarEnableRecording,phoneBarRingInUse,phoneBarUnconditional," +
                "phoneBarUnconditionalNumber,phoneBarNoReply,phoneBarNoReplyNumber,phoneBarBusy," +
                "phoneBarBusyNumber,phoneBarDnd,phoneBarUnansweredCallBadge,phoneBarEnableDtmfTone,phoneBarAutoAnswerDelay");

            _client.ExecuteAsync(request, callback);
        }

        private void PostUserLogin(int id, Action<RestSharp.IRestResponse> callback)
        {
            var request = InitRestRequest(RestSharp.Method.POST, string.Format("api/users/{0}/login", id));

            _client.ExecuteAsync(request, callback);
        }

        private void GetPauses(Action<RestSharp.IRestResponse> callback)
        {
            var request = InitRestRequest(RestSharp.Method.GET, "api/pauses");

            _client.ExecuteAsync(request, callback);
        }

        private void PostUserLogout(Action<RestSharp.IRestResponse> callback)
        {
            // Throws NullReferenceException if _user is still null.
            var request = InitRestRequest(RestSharp.Method.POST, string.Format("api/users/{0}/logout", _user.Id));

            _client.ExecuteAsync(request, callback);
        }

        private void PostUserPause(string type, Action<RestSharp.IRestResponse> callback)
        {
            var request = InitRestRequest(RestSharp.Method.POST, string.Format("api/users/{0}/pause", _user.Id));
            // Pause kind sent as a form field.
            request.AddParameter("type", type);

            _client.ExecuteAsync(request, callback);
        }

        private void PostUserUnpause(Action<RestSharp.IRestResponse> callback)
        {
            var request = InitRestRequest(RestSharp.Method.POST, string.Format("api/users/{0}/unpause", _user.Id));

            _client.ExecuteAsync(request, callback);
        }
    }
}
