/*
 * Logs a user in through two chained asynchronous web calls. Credentials are posted to get a token
 * and user id, then the user record for that id is fetched and mapped into a new MotionUser, which
 * is stored in the shared _user field and returned. Control flows through nested callbacks:
 * PostAuth runs first, and GetUser starts only after an OK status. Each path ends by handing the
 * one WebApiResponse to the caller's callback. Failures at any stage set Error and a Message
 * rather than throwing to the caller, and missing JSON fields fall back to fixed defaults.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PhoneBar.Model;
using PhoneBar.MotionAPI.Interfaces;
using PhoneBar.MotionAPI.Response;
using RestSharp;
using System;
using System.Net;

namespace PhoneBar.MotionAPI
{
    public partial class WebApiMotionV1 : IWebApi
    {
        /// <summary>
        /// The result arrives only through callback, from inside the PostAuth callback chain. A
        /// caller must not assume _user is filled when this method returns.
        /// </summary>
        public void Login(string username, string password, Action<IWebApiResponse<IUserResponse>> callback)
        {
            // All outcomes fill this same response object, and each branch invokes the callback
            // once.
            WebApiResponse<IUserResponse> response = new WebApiResponse<IUserResponse>();

            PostAuth(username, password, postAuthResponse =>
            {
                // Only the status code is logged at this step, while the GetUser step below also
                // logs the response body.
                App.Logger.Info(string.Format("[{0}]", postAuthResponse.StatusCode));

                if (postAuthResponse.StatusCode == HttpStatusCode.OK)
                {
                    try
                    {
                        // The parsed auth object is captured by the inner callback, which reads
                        // its token later.
                        dynamic auth = JObject.Parse(postAuthResponse.Content);
                        // If userId is missing or not numeric, the conversion throws and the outer
                        // catch reports the failure.
                        int userId = auth.userId;

                        // The nested callback has its own try, so errors while parsing or mapping
                        // the user are reported from there. The catch below covers failures before
                        // or while starting this call.
                        GetUser(userId, getUserResponse =>
                        {
                            App.Logger.Info(string.Format("[{0}] {1}", getUserResponse.StatusCode, getUserResponse.Content));

                            if (getUserResponse.StatusCode == HttpStatusCode.OK)
                            {
                                // These defaults describe a ready, unpaused user and are
                                // overwritten once the user JSON is mapped.
                                bool isPausedPause = false, isPartialPause = false;
                                string pauseType = "READY";

                                try
                                {
                                    dynamic user = JObject.Parse(getUserResponse.Content);

                                    // A fresh MotionUser replaces any earlier one in the shared
                                    // field before mapping starts. If a later line throws, _user
                                    // holds a partly filled object and response.Data stays unset.
                                    _user = new MotionUser();
                                    _user.Version = 1;
                                    _user.Token = auth.token;
                                    _user.Id = (user.id != null) ? user.id : 0;
                                    _user.UserName = (user.name != null) ? user.name : string.Empty;
                                    // The password is stored as the caller supplied it, not read
                                    // from the response.
                                    _user.Password = password;
                                    _user.DisplayName = (user.fullname != null) ? user.fullname : string.Empty;
                                    // Indexer syntax reads the property named internal, which is a
                                    // C# keyword.
                                    _user.Internal = (user["internal"] != null) ? user["internal"] : string.Empty;
                                    _user.Email = (user.email != null) ? user.email : string.Empty;

                                    // Each setting falls back to a fixed default when its JSON
                                    // property is absent. For example, a body without
                                    // phoneBarListenPort gives InfoSip.Port 5060, and one without
                                    // phoneBarExpires gives 120 seconds.
                                    _user.InfoSip.Port = (user.phoneBarListenPort != null) ? user.phoneBarListenPort : 5060;
                                    _user.InfoSip.ExpirationTimeSec = (user.phoneBarExpires != null) ? user.phoneBarExpires : 120;
                                    _user.InfoSip.AutoAnswer = (user.phoneBarAutoAnswer != null) ? user.phoneBarAutoAnswer : false;

                                    _user.EnableSettings = (user.phoneBarEnableSettings != null) ? user.phoneBarEnableSettings : true;
                                    _user.ShowOmniDesktop = (user.phoneBarShowOmniDesktop != null) ? user.phoneBarShowOmniDesktop : true;
                                    _user.Recording = (user.phoneBarEnableRecording != null) ? user.phoneBarEnableRecording : true;

                                    _user.PhoneBarRemoteControl = (user.phoneBarRemoteControl != null) ? user.phoneBarRemoteControl : false; ;
                                    _user.PhoneBarRemoteControlPort = (user.phoneBarRemoteControlPort != null) ? user.phoneBarRemoteControlPort : 9888;

                                    _user.PhoneBarRingInUse = (user.phoneBarRingInUse != null) ? user.phoneBarRingInUse : false;
                                    _user.PhoneBarUnconditional = (user.phoneBarUnconditional != null) ? user.phoneBarUnconditional : false;
                                    // The forwarding number is read only when its flag is on. With
                                    // the flag off it is empty even if the JSON carries a number.
                                    // The no-reply and busy pairs below follow the same rule.
                                    _user.PhoneBarUnconditionalNumber = (_user.PhoneBarUnconditional) ? user.phoneBarUnconditionalNumber : string.Empty;

                                    _user.PhoneBarNoReply = (user.phoneBarNoReply != null) ? user.phoneBarNoReply : false;
                                    _user.PhoneBarNoReplyNumber = (_user.PhoneBarNoReply) ? user.phoneBarNoReplyNumber : string.Empty;

                                    _user.PhoneBarBusy = (user.phoneBarBusy != null) ? user.phoneBarBusy : false;
                                    _user.PhoneBarBusyNumber = (_user.PhoneBarBusy) ? user.phoneBarBusyNumber : string.Empty;

                                    _user.PhoneBarDnd = (user.phoneBarDnd != null) ? user.phoneBarDnd : true;
                                    _user.UnansweredCallBadgeVisibileOption = (user.phoneBarUnansweredCallBadge != null) ? user.phoneBarUnansweredCallBadge : true;
                                    _user.PhoneBarShowOmniDesktop = (user.phoneBarShowOmniDesktop != null) ? user.phoneBarShowOmniDesktop : true;

                                    _user.PhonebarEnableDtmfTone = (user.phoneBarEnableDtmfTone != null) ? user.phoneBarEnableDtmfTone : false;
                                    _user.PhonebarAutoAnswerDelay = (user.phoneBarAutoAnswerDelay != null) ? user.phoneBarAutoAnswerDelay : 0;

                                    // Six per-channel pause flags, each false when missing, decide
                                    // the overall pause state below.
                                    bool musicPause, videoPause, chatPause, faxPause, smsPause, openchannelPause;

                                    musicPause = (user.voicePause != null) ? user.voicePause : false;
                                    videoPause = (user.mailPause != null) ? user.mailPause : false;
                                    chatPause = (user.chatPause != null) ? user.chatPause : false;
                                    faxPause = (user.faxPause != null) ? user.faxPause : false;
                                    smsPause = (user.smsPause != null) ? user.smsPause : false;
                                    openchannelPause = (user.openchannelPause != null) ? user.openchannelPause : false;
                                    _user.LoginInPause = user.loginInPause;

                                    // A missing field gives "Unknown".
                                    pauseType = user.pauseType != null ? user.pauseType : "Unknown";
                                    isPausedPause = musicPause || videoPause || chatPause || faxPause || smsPause || openchannelPause;
                                    // The user counts as paused if any channel is paused, and the
                                    // pause counts as partial unless every channel is paused. With
                                    // none paused, isPartialPause is still true but goes unused,
                                    // since the prefix step needs isPausedPause.
                                    isPartialPause = !(musicPause && videoPause && chatPause && faxPause && smsPause && openchannelPause);
                                    // For example, with voice and chat paused and pauseType
                                    // "Lunch", Reason becomes "Partial Lunch"; with all six paused
                                    // it stays "Lunch"; with none paused it is "READY".
                                    if (isPausedPause && !string.IsNullOrEmpty(pauseType))
                                    {
                                        pauseType = string.Format("{0}{1}", isPartialPause ? "Partial " : string.Empty, pauseType);
                                    }

                                    _user.Paused = isPausedPause;
                                    // Reason reads READY whenever no channel is paused, whatever
                                    // pauseType the server sent.
                                    _user.Reason = isPausedPause ? pauseType : "READY";

                                    // Data is set only on this success path, so callers should
                                    // check Error before reading it.
                                    response.Data = _user;
                                    response.Error = false;
                                    response.Message = string.Empty;
                                }
                                catch (Exception e)
                                {
                                    // A mapping failure still falls through to the single callback
                                    // invocation after this catch.
                                    App.Logger.Error(e);
                                    response.Error = true;
                                    response.Message = e.Message;
                                }

                                callback(response);
                            }
                            else
                            {
                                response.Error = true;
                                // A non-OK user request reports its raw response body as the
                                // message.
                                response.Message = getUserResponse.Content;

                                callback(response);
                            }
                        });
                    }
                    catch (Exception e)
                    {
                        App.Logger.Error(e);
                        response.Error = true;
                        // GetUser is never started on this path, so this is the only callback
                        // invocation for it.
                        response.Message = e.Message;

                        callback(response);
                    }
                }
                else
                {
                    response.Error = true;
                    // The failed authentication body is expected to be JSON with a "message"
                    // property; any other body, or none, is reported as the transport's error or
                    // the raw body.
                    try
                    {
                        dynamic content = JsonConvert.DeserializeObject(postAuthResponse.Content);
                        // A JSON object without a message property leaves Message null rather than
                        // using the fallback. An empty or non-object body throws here and reaches
                        // the catch.
                        response.Message = content.message;
                    }
                    catch (Exception e)
                    {
                        App.Logger.Error(e);
                        // ErrorMessage is used when the transport reported one, for example a
                        // connection failure with no body. Otherwise the raw body becomes the
                        // message.
                        response.Message = postAuthResponse.ErrorMessage ?? postAuthResponse.Content;
                    }

                    callback(response);
                }
            });
        }
    }
}
