/*
 * Picks a Motion web API client by first asking the server for its version. GetMotionVersion sends
 * GET api/version with a 15-second timeout through ExecuteRestRequest. GetWebApi then maps the
 * returned phonebar number to a V1 or V2 client that uses the same URL and credentials.
 */
using System;
using Solbemex.Utils;
using Newtonsoft.Json;
using PhoneBar.MotionAPI.Interfaces;
using PhoneBar.MotionAPI.Response;
using RestSharp;

namespace PhoneBar.MotionAPI
{
    public class Cally : BaseClient
    {
        private static Cally _instance;

        public static Cally Instance => _instance ?? (_instance = new Cally());

        public MotionVersionResponse GetMotionVersion(string url)
        {
            #region Url Checks
            var uri = UriHelper.SafeGetUrl(url, "https");
            #endregion

            App.Logger.Info("Start uri:" + uri);


            var result = new MotionVersionResponse();
            try
            {
                var client = new RestClient(uri);
                client.Timeout = 15000; //Important for any connections on the external network! Only 15s for output signal.
                var request = new RestRequest
                {
                    RequestFormat = DataFormat.Json,
                    Method = Method.GET,
                    Resource = @"api/version"
                };
                result = ExecuteRestRequest<MotionVersionResponse>(client, request);
                return result;
            }
            catch (Exception e)
            {
                App.Logger.Error(e);
                // This is reached only when something here throws, including a rethrow from
                // ExecuteRestRequest. The fresh MotionVersionResponse is then returned with
                // phonebar left at its default and Result marked failed.
                result.Result = ResponseResult.ReturnError(e);
            }

            // Logged only on the exception path, since success returns inside the try.
            App.Logger.Info(string.Format("response:{0}", JsonConvert.SerializeObject(result)));
            return result;
        }
        
        public IWebApi GetWebApi(string baseUrl, string username, string password)
        {
            IWebApi webApi = null;

            var version = GetMotionVersion(baseUrl);

            switch (version.phonebar)
            {
                case (int)MotionAPIVersion.V1:
                    webApi = new WebApiMotionV1(baseUrl, username, password);
                    break;
                    
                case (int)MotionAPIVersion.V2:
                    webApi = new WebApiMotionV2(baseUrl, username, password);
                    break;
            }

            // Null when phonebar matches neither version. The version call's Result is never
            // checked.
            return webApi;
        }
    }
}
