/*
 * Signs a user in to the Motion V2 API through nested asynchronous callbacks and turns the three
 * replies into a PhoneBar user. One response object is shared by every step, and each failure path
 * marks it as an error and hands it to the caller's callback. On full success the class's _user
 * field is replaced with a user built from the GetUser profile and the PostUserLogin pause flags.
 * Every reply's status code and raw body are logged before it is checked.
 */
using Newtonsoft.Json.Linq;
using PhoneBar.MotionAPI.Interfaces;
using PhoneBar.MotionAPI.Response;
using RestSharp;
using System;
using System.Net;
using PhoneBarModel = PhoneBar.Model;

namespace PhoneBar.MotionAPI
{
	public partial class WebApiMotionV2 : IWebApi
	{
		/// <summary>
		/// Signs in through three chained calls: PostAuth, then GetUser with the id it returns,
		/// then PostUserLogin with the user's id. The callback fires once, with the first failing
		/// step's message or the filled user. If a success body fails to parse or convert, the
		/// callback gets the exception's message.
		/// </summary>
		public void Login(string username, string password, Action<IWebApiResponse<IUserResponse>> callback)
		{
			// Every nested lambda captures and mutates this one object, so Data is only assigned
			// once the final step succeeds.
			WebApiResponse<IUserResponse> Response = new WebApiResponse<IUserResponse>();
			PostAuth(username, password, (postAuthResponse) =>
			{
				// The raw body is logged at info level for every step, whatever the status.
				App.Logger.Info(string.Format("[{0}] {1}", postAuthResponse.StatusCode, postAuthResponse.Content));
				if (postAuthResponse.StatusCode == HttpStatusCode.OK)
				{
					try
					{
						// If the body is not a JSON object or has no id, converting the dynamic
						// value to int throws and the catch below reports its message.
						dynamic auth = JObject.Parse(postAuthResponse.Content);
						// The id returned by authentication is the user's, passed to GetUser.
						int userId = auth.id;
						GetUser(userId, (getUserResponse) =>
						{
							App.Logger.Info(string.Format("[{0}] {1}", getUserResponse.StatusCode, getUserResponse.Content));
							if (getUserResponse.StatusCode == HttpStatusCode.OK)
							{
								try
								{
									dynamic getUserInfoReponse = JObject.Parse(getUserResponse.Content);

									// The id passed on is the one from the GetUser profile, cast
									// to int; a missing id throws here and is caught below.
									PostUserLogin((int)getUserInfoReponse.id, (postUserLoginResponse) =>
									{
										App.Logger.Info(string.Format("[{0}] {1}", postUserLoginResponse.StatusCode, postUserLoginResponse.Content));
										if (postUserLoginResponse.StatusCode == HttpStatusCode.OK)
										{
											try
											{
												dynamic postUserLoginInfoResponse = JObject.Parse(postUserLoginResponse.Content);
												bool anyPause = false;
												string reason = "READY";
												// This assigns the shared _user field, not a local,
												// before any profile field is read.
												_user = new PhoneBarModel.MotionUser();
												_user.Version = 2;
												_user.Id = getUserInfoReponse.id;
												_user.UserName = getUserInfoReponse.name;
												_user.Password = password;
												_user.DisplayName = getUserInfoReponse.fullname;
											    // The indexer is used because internal is a C#
											    // keyword and cannot be written as a plain dynamic
											    // member name.
											    _user.Internal = getUserInfoReponse["internal"];
												_user.Email = getUserInfoReponse.email;
												// Each optional profile setting falls back to a
												// fixed default when the field is absent: no
												// phoneBarListenPort gives port 5060, and no
												// phoneBarExpires gives 120 seconds.
												_user.InfoSip.Port = (getUserInfoReponse.phoneBarListenPort != null) ? getUserInfoReponse.phoneBarListenPort : 5060;
												_user.InfoSip.ExpirationTimeSec = (getUserInfoReponse.phoneBarExpires != null) ? getUserInfoReponse.phoneBarExpires : 120;
												_user.InfoSip.AutoAnswer = (getUserInfoReponse.phoneBarAutoAnswer != null) ? getUserInfoReponse.phoneBarAutoAnswer : false;
												_user.EnableSettings = (getUserInfoReponse.phoneBarEnableSettings != null) ? getUserInfoReponse.phoneBarEnableSettings : true;
												_user.ShowOmniDesktop = (getUserInfoReponse.phoneBarShowOmniDesktop != null) ? getUserInfoReponse.phoneBarShowOmniDesktop: true;
												_user.Recording = (getUserInfoReponse.phoneBarEnableRecording != null) ? getUserInfoReponse.phoneBarEnableRecording: true;
												_user.PhoneBarRemoteControl = (getUserInfoReponse.phoneBarRemoteControl != null) ? getUserInfoReponse.phoneBarRemoteControl: false;
												_user.PhoneBarRemoteControlPort = (getUserInfoReponse.phoneBarRemoteControlPort != null) ? getUserInfoReponse.phoneBarRemoteControlPort: 9888;
												_user.PhoneBarRingInUse = (getUserInfoReponse.phoneBarRingInUse != null) ? getUserInfoReponse.phoneBarRingInUse: false;
												_user.PhoneBarUnconditional = (getUserInfoReponse.phoneBarUnconditional != null) ? getUserInfoReponse.phoneBarUnconditional: false;
												// The forwarding number is read only when its flag
												// is true, so a number stored with the flag off
												// becomes an empty string.
												_user.PhoneBarUnconditionalNumber = _user.PhoneBarUnconditional ? getUserInfoReponse.phoneBarUnconditionalNumber : string.Empty;
												_user.PhoneBarNoReply = (getUserInfoReponse.phoneBarNoReply != null) ? getUserInfoReponse.phoneBarNoReply: false;
												_user.PhoneBarNoReplyNumber = _user.PhoneBarNoReply ? getUserInfoReponse.phoneBarNoReplyNumber: string.Empty;
												_user.PhoneBarBusy = (getUserInfoReponse.phoneBarBusy != null) ? getUserInfoReponse.phoneBarBusy: false;
												_user.PhoneBarBusyNumber = _user.PhoneBarBusy ? getUserInfoReponse.phoneBarBusyNumber: string.Empty;
												_user.PhoneBarDnd = (getUserInfoReponse.phoneBarDnd != null) ? getUserInfoReponse.phoneBarDnd: true;
												_user.UserPic = (getUserInfoReponse.userpic != null) ? getUserInfoReponse.userpic: null;
												_user.UnansweredCallBadgeVisibileOption = (getUserInfoReponse.phoneBarUnansweredCallBadge != null) ? getUserInfoReponse.phoneBarUnansweredCallBadge: true;
												_user.PhoneBarShowOmniDesktop = (getUserInfoReponse.phoneBarShowOmniDesktop != null) ? getUserInfoReponse.phoneBarShowOmniDesktop: true;
												_user.PhonebarEnableDtmfTone = (getUserInfoReponse.phoneBarEnableDtmfTone != null) ? getUserInfoReponse.phoneBarEnableDtmfTone: false;
												_user.PhonebarAutoAnswerDelay = (getUserInfoReponse.phoneBarAutoAnswerDelay != null) ? getUserInfoReponse.phoneBarAutoAnswerDelay: 0;
												// Channel pause flags come from the PostUserLogin
												// reply, not from the profile; a missing flag counts
												// as not paused.
												bool voicePause = (postUserLoginInfoResponse.voicePause != null) ? postUserLoginInfoResponse.voicePause: false;
												bool mailPause = (postUserLoginInfoResponse.mailPause != null) ? postUserLoginInfoResponse.mailPause: false;
												bool chatPause = (postUserLoginInfoResponse.chatPause != null) ? postUserLoginInfoResponse.chatPause: false;
												bool faxPause = (postUserLoginInfoResponse.faxPause != null) ? postUserLoginInfoResponse.faxPause: false;
												bool smsPause = (postUserLoginInfoResponse.smsPause != null) ? postUserLoginInfoResponse.smsPause: false;
												bool openChannelPause = (postUserLoginInfoResponse.openchannelPause != null) ? postUserLoginInfoResponse.openchannelPause: false;
												_user.LoginInPause = (postUserLoginInfoResponse.loginInPause != null) ? postUserLoginInfoResponse.loginInPause: false;
												// Without a pauseType from the server, the type
												// becomes "LOGININPAUSE" if the user logged in
												// paused, otherwise "Unknown".
												string pauseType = (postUserLoginInfoResponse.pauseType != null) ? postUserLoginInfoResponse.pauseType: (_user.LoginInPause ? "LOGININPAUSE" : "Unknown");
												anyPause = voicePause
														|| mailPause
														|| chatPause
														|| faxPause
														|| smsPause
														|| openChannelPause;
												bool allPaused = voicePause
														&& mailPause
														&& chatPause
														&& faxPause
														&& smsPause
														&& openChannelPause;
												// Reason stays "READY" unless at least one channel
												// is paused. With only voicePause true and pauseType
												// "Break", Reason is "Partial Break"; with all six
												// true it is "Break". An empty pauseType from the
												// server keeps "READY" even though Paused is true.
												if (anyPause && !string.IsNullOrEmpty(pauseType))
												{
													reason = string.Format("{0}{1}", allPaused ? string.Empty : "Partial ", pauseType);
												}
												_user.Paused = anyPause;
												_user.Reason = reason;
												Response.Data = _user;
												Response.Error = false;
												Response.Message = string.Empty;

											}
											catch (Exception ex)
											{
												App.Logger.Error(ex);
												Response.Error = true;
												Response.Message = ex.Message;
											}
											// The callback runs here for both the success and the
											// conversion-failure outcome of the last step.
											callback(Response);

										}
										else
										{
											Response.Error = true;
											// Unlike the authentication step, a failed login step
											// reports its raw body unparsed.
											Response.Message = postUserLoginResponse.Content;
											callback(Response);
										}
									});
								}
								catch (Exception ex)
								{
									// This catch covers parsing the GetUser body and reading its
									// id before PostUserLogin is started.
									App.Logger.Error(ex);
									Response.Error = true;
									Response.Message = ex.Message;
									callback(Response);
								}
							}
							else
							{
								Response.Error = true;
								// A non-OK GetUser reply stops the chain, so PostUserLogin is
								// never called.
								Response.Message = getUserResponse.Content;
								callback(Response);
							}

						});
					}
					catch (Exception ex)
					{
						App.Logger.Error(ex);
						Response.Error = true;
						Response.Message = ex.Message;
						callback(Response);
					}

				}
				else
				{
					Response.Error = true;
					// For a failed authentication, the body is parsed as JSON and its message
					// field is reported; any other body, or none, gives the transport's error or the
					// raw body. Later steps report their raw body instead.
					try
					{
						dynamic errorResponse = Newtonsoft.Json.JsonConvert.DeserializeObject(postAuthResponse.Content);
						// A JSON body that lacks a message field gives a null Message without
						// reaching the catch.
						Response.Message = errorResponse.message;
					}
					catch (Exception ex)
					{
						App.Logger.Error(ex);
						// ErrorMessage is checked first; the raw body is used only when it is
						// null.
						Response.Message = postAuthResponse.ErrorMessage ?? postAuthResponse.Content;
					}
					callback(Response);
				}
			});
		}
	}
}
