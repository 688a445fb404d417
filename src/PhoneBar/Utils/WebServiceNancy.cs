/*
 * Exposes call control over HTTP GET routes under /api, as a Nancy module. Each handler reads a
 * session, number or digit from the route or query string and strips whitespace. It then finds the
 * call's IStateMachine in CCallManager.Instance.CallList, by session through getCall or by state
 * through getCallInState. The command itself is queued on the WPF dispatcher with BeginInvoke, and
 * the handler returns a JSON snapshot of the call at once, so that snapshot shows the call before
 * the command has run. Expected problems come back as HTTP 200 with a message, and any exception
 * comes back as HTTP 500 carrying the exception text.
 */
using Nancy;
using Sipek.Common;
using Sipek.Common.CallControl;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using PhoneBar.Model;
using PhoneBar.Utils;
using Nancy.Responses;
using Newtonsoft.Json;
using PhoneBar;

namespace Phonebar.Utils
{
    /// <summary>
    /// Web service api
    /// </summary>
    public class WebServiceNancy : NancyModule
    {
        /// <summary>
        /// Only the User constructor sets this field. OnWebDtmf reads its tone flag and OnWebAgent
        /// returns it, so both of those handlers depend on that constructor having been used.
        /// </summary>
        private PhoneBar.Model.User _userInformation;

        /// <summary>
        /// Constructor
        /// </summary>
        public WebServiceNancy() : base("/api")
        {
            /* webService */

            // answer
            Get["/answer"] = OnWebAnswer;
            // Both answer routes share one handler. The bare route supplies no session, so
            // OnWebAnswer falls back to the first call that is in the INCOMING state.
            Get["/answer/{session}"] = OnWebAnswer;

            // originate
            Get["/originate"] = OnWebOriginate;
            // The number can come from the path or from ?number=. The path value is checked first.
            Get["/originate/{number}"] = OnWebOriginate;

            // hangup
            Get["/hangup"] = OnWebHangup;
            // Without a session, every call in the list is released. With a session, only the
            // matching call is released.
            Get["/hangup/{session}"] = OnWebHangup;

            // calls
            Get["/calls"] = OnWebCalls;

            // hold
            Get["/hold"] = OnWebHold;
            // Like hangup, the bare route applies the command to every call and the session route
            // applies it to one call.
            Get["/hold/{session}"] = OnWebHold;

            // conference
            Get["/conference"] = OnWebConference;

            // transfer
            Get["/transfer"] = OnWebTransfer;
            // Both transfer routes take the target number only from the query string, for example
            // /api/transfer/12?number=200. It is never read from the path.
            Get["/transfer/{session}"] = OnWebTransfer;
            // Both segments are required. The first is the call being transferred and the second
            // is the partner call handed to OnUserTransferAttendant.
            Get["/transfer/attendant/{session}/{partnerSession}"] = OnWebTransferAttendant;

            // dtmf
            Get["/dtmf"] = OnWebDtmf;
            // The digit always comes from ?digit=. Without a session it goes to every call, and
            // with a session it goes to that call only.
            Get["/dtmf/{session}"] = OnWebDtmf;

            // agent
            Get["/agent"] = OnWebAgent;

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="userInformation"></param>
        public WebServiceNancy(PhoneBar.Model.User userInformation) : this ()
        {
            // The chained this() call registers all routes before the user model is stored.
            this._userInformation = userInformation;
        }
        
        /// <summary>
        /// Answer
        /// /api/answer/{session}
        /// /api/answer
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private object OnWebAnswer(dynamic parameters)
        {
            // Any exception in this block becomes HTTP 500 with ex.Message. That includes
            // int.Parse failing on a session that is not numeric, such as "abc".
            try
            {
                /* validations */

                // calls list
                if (CCallManager.Instance.CallList.Count == 0)
                    return Response.AsJson(new { message = "No incoming calls." }, HttpStatusCode.OK);

                // Nancy's dynamic route value is converted to string here, so an absent segment
                // gives an empty result that the next test catches.
                string session = parameters.session;
                IStateMachine sm;
                if (string.IsNullOrEmpty(session))
                {
                    // With no session given, the first call found in INCOMING state is chosen. If
                    // two calls are ringing, the one the call list enumerates first wins.
                    sm = this.getCallInState(EStateId.INCOMING);
                }
                else
                {
                    // Removing all whitespace lets an encoded " 12 " parse as 12. It does not help
                    // with non-digit text, which still throws in int.Parse.
                    session = Regex.Replace(session, @"\s+", "");
                    // getCall returns null when no call carries that session, and the null test
                    // below then reports that there are no incoming calls.
                    sm = this.getCall(int.Parse(session));
                }

                // get call
                if (sm == null)
                    return Response.AsJson(new { message = "No incoming calls." }, HttpStatusCode.OK);

                // call state
                if ((sm.IsNull) || (sm.StateId != EStateId.INCOMING))
                    return Response.AsJson(new { message = "No incoming calls." }, HttpStatusCode.OK);

                /* exec command */

                // user answer
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // This runs later on the UI thread. The handler does not wait for it, so the
                    // response cannot report whether the answer succeeded.
                    CCallManager.Instance.OnUserAnswer(sm.Session);
                }));

                /* build result */
                var result = new { callingName = sm.CallingName, callingNumber = sm.CallingNumber, session = sm.Session, state = sm.StateId, command = "Answer" };

                // State is read before the queued answer runs, so it normally still shows
                // INCOMING.
                return Response.AsJson(result, HttpStatusCode.OK);

            }
            catch (Exception ex)
            {
                // Every failure in this handler maps to HTTP 500, with the exception's message as
                // the only detail.
                return Response.AsJson(new { message = ex.Message }, HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Originate
        /// /api/originate/{number}
        /// /api/originate?number=number
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private object OnWebOriginate(dynamic parameters)
        {
            // Originate does not consult the call list, so it queues an outbound call even when
            // other calls exist.
            try
            {
                /* validations */

                // number
                string number = parameters.number;    // from Get url
                // The route value takes priority. The query string is read only when the path
                // segment is missing or empty.
                if (string.IsNullOrEmpty(number))
                    number = Request.Query.number;    // from url querystring
                // A missing number is answered with HTTP 200 and a message rather than an error
                // status, following the pattern of the other validation replies.
                if (string.IsNullOrEmpty(number))
                    return Response.AsJson(new { message = "Number is Null or Empty." }, HttpStatusCode.OK);

                // remove whitespaces
                number = Regex.Replace(number, @"\s+", "");

                /* exec command */

                // create smart outbound call
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {   
                    // The call is created later on the UI thread, so the reply cannot include a
                    // session for the new call.
                    CCallManager.Instance.CreateSmartOutboundCall(number, 0);
                }));

                /* build result */
                var result = new { number = number, message = "Outgoing call."};

                // The reply echoes only the cleaned number, e.g. "555 123" becomes "555123". No
                // call state is included because the call does not exist yet.
                return Response.AsJson(result, HttpStatusCode.OK);
            }
            catch (Exception ex)
            {
                // Dispatcher or JSON failures that happen synchronously land here as HTTP 500.
                return Response.AsJson(new { message = ex.Message }, HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Hangup
        /// /api/hangup/{session}
        /// /api/hangup
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private object OnWebHangup(dynamic parameters)
        {
            // Exceptions from int.Parse or from the call lookup end in the catch below as HTTP
            // 500.
            try
            {
                /* validations */

                // calls list
                if (CCallManager.Instance.CallList.Count == 0)
                    return Response.AsJson(new { message = "No active calls." }, HttpStatusCode.OK);

                // session
                string session = parameters.session; // param from Get url
                // An empty session means release everything. The loop queues one OnUserRelease per
                // call present at the moment of enumeration.
                if (string.IsNullOrEmpty(session))
                {
                    // all calls
                    foreach (var kvp in CCallManager.Instance.CallList)
                    {
                        // The foreach variable is fresh for each iteration, so each queued action
                        // releases its own call's session.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // Releases are queued and run after the response is sent. A call added
                            // in the meantime is not released.
                            CCallManager.Instance.OnUserRelease(kvp.Value.Session);
                        }));
                    }

                   
                    // The reply does not list which calls were released or how many.
                    var message = new { message = "Hangup all calls." };
                    return Response.AsJson(message, HttpStatusCode.OK);
                }
                else
                {
                    // remove whitespaces
                    session = Regex.Replace(session, @"\s+", "");

                    /* get call */

                    var sm = this.getCall(int.Parse(session));
                    // A session that is not in the list gets HTTP 200 with a message rather than a
                    // not-found status.
                    if (sm == null)
                        return Response.AsJson(new { message = "No active calls." }, HttpStatusCode.OK);

                    // call state
                    if (sm.IsNull)
                        return Response.AsJson(new { message = "No active calls." } , HttpStatusCode.OK);

                    /* exec command */

                    // user release
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // The session is captured through sm, so the action uses the looked-up
                        // call's own Session value.
                        CCallManager.Instance.OnUserRelease(sm.Session);
                    }));

                    /* build result */
                    var result = new { callingName = sm.CallingName, callingNumber = sm.CallingNumber, session = sm.Session, state = sm.StateId, duration = sm.RuntimeDuration, command = "Hangup" };

                    // Duration is RuntimeDuration read before the release runs, so it shows the
                    // call's length at request time.
                    return Response.AsJson(result, HttpStatusCode.OK);
                }
            }
            catch (Exception ex)
            {
                return Response.AsJson(new { message = ex.Message }, HttpStatusCode.InternalServerError);
            }
        }


        /// <summary>
        /// Calls
        /// /api/calls
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private object OnWebCalls(dynamic parameters)
        {
            // Builds a snapshot array of every call in CallList and serializes it. It sends no
            // commands and changes no state.
            try
            {
                // index walks the array in step with the foreach, so slot order follows the call
                // list's enumeration order.
                int index = 0;
                // The array is sized from Count before the loop, and each enumerated call fills
                // the next slot.
                var calls = new Call[CCallManager.Instance.CallList.Count];
                /* create call item for serialize json to response */
                foreach (var kvp in CCallManager.Instance.CallList)
                {
                    var call = new Call();
                    call.CallingName = kvp.Value.CallingName;
                    call.CallingNumber = kvp.Value.CallingNumber;
                    call.Duration = kvp.Value.Duration;
                    // Only the Hours, Minutes and Seconds components are copied, so the sub-second
                    // part is dropped. For example, 00:05:07.800 becomes 00:05:07.
                    call.ActiveDuration = new TimeSpan(kvp.Value.RuntimeDuration.Hours, kvp.Value.RuntimeDuration.Minutes, kvp.Value.RuntimeDuration.Seconds);
                    call.Session = kvp.Value.Session;
                    call.IsNull = kvp.Value.IsNull;
                    call.StateId = kvp.Value.StateId;
                    call.Is3Pty = kvp.Value.Is3Pty;
                    call.IsHeld = kvp.Value.IsHeld;
                    call.Incoming = kvp.Value.Incoming;
                    call.Codec = kvp.Value.Codec;
                    // With an empty call list, the array has length zero and the reply is an empty
                    // JSON array.
                    calls[index] = call;
                    index = index + 1;
                }

                /* return response */
                return Response.AsJson(calls, HttpStatusCode.OK);

            }
            catch (Exception ex)
            {
                return Response.AsJson(new { message = ex.Message }, HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Hold
        /// /api/hold/{session}
        /// /api/hold
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private object OnWebHold(dynamic parameters)
        {
            // Exceptions, including a session that cannot be parsed, become HTTP 500 in the catch
            // below.
            try
            {
                /* validations */

                // calls list
                if (CCallManager.Instance.CallList.Count == 0)
                    return Response.AsJson(new { message = "No active calls." }, HttpStatusCode.OK);

                // session
                string session = parameters.session; // param from Get url
                // With no session, OnUserHoldRetrieve is queued for every call. The reply still
                // says "Hold" whatever state each call is in.
                if (string.IsNullOrEmpty(session))
                {
                    // all calls
                    foreach (var kvp in CCallManager.Instance.CallList)
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // The same method serves both the bare route and the session route.
                            // Its effect depends on each call's state when the queued action runs.
                            CCallManager.Instance.OnUserHoldRetrieve(kvp.Value.Session);
                        }));
                    }

                    var message = new { message = "Hold all calls." };
                    return Response.AsJson(message, HttpStatusCode.OK);
                }
                else
                {
                    // remove whitespaces
                    session = Regex.Replace(session, @"\s+", "");
                    /* get call */
                    var sm = this.getCall(int.Parse(session));
                    // When no call has the requested session, the reply is HTTP 200 with a
                    // message.
                    if (sm == null)
                        return Response.AsJson(new { message = "No active calls." }, HttpStatusCode.OK);

                    // call state
                    if (sm.IsNull)
                        return Response.AsJson(new { message = "No active calls." }, HttpStatusCode.OK);

                    /* exec command */

                    // user holdretrieve
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // The action is queued on the UI thread. The state in the reply below is
                        // read before it runs.
                        CCallManager.Instance.OnUserHoldRetrieve(sm.Session);
                    }));

                    /* build result */
                    var result = new { callingName = sm.CallingName, callingNumber = sm.CallingNumber, session = sm.Session, state = sm.StateId, duration = sm.RuntimeDuration, command = "Hold" };
                    return Response.AsJson(result, HttpStatusCode.OK);
                }
            }
            catch (Exception ex)
            {
                return Response.AsJson(new { message = ex.Message }, HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Conference
        /// /api/conference
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private object OnWebConference(dynamic parameters)
        {
            // Conference needs at least two calls and always acts on the first call the list
            // enumerates. No session can be chosen.
            try
            {
                /* validations */

                // calls list
                if (CCallManager.Instance.CallList.Count == 0)
                    return Response.AsJson(new { message = "No active calls." }, HttpStatusCode.OK);

                // Conference only when there are 2 active call
                if (CCallManager.Instance.CallList.Count < 2)
                    return Response.AsJson(new { message = "Conference is not possible." }, HttpStatusCode.OK);

                // get the first call
                var sm = CCallManager.Instance.CallList.Values.First();

                // call state
                if (sm.IsNull)
                    return Response.AsJson(new { message = "No active calls." }, HttpStatusCode.OK);
                
                /* exec command */

                // user conference
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {                    
                    // Only the first call's session is passed. Which calls join the conference is
                    // left to OnUserConference.
                    CCallManager.Instance.OnUserConference(sm.Session);
                }));

                /* build result */
                var result = new { callingName = sm.CallingName, callingNumber = sm.CallingNumber, session = sm.Session, state = sm.StateId, command = "Conference" };
                return Response.AsJson(result, HttpStatusCode.OK);
            }
            catch (Exception ex)
            {
                return Response.AsJson(new { message = ex.Message }, HttpStatusCode.InternalServerError);
            }
        }


        /// <summary>
        /// Transfer
        /// /api/transfer/{session}
        /// /api/Transfer
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private object OnWebTransfer(dynamic parameters)
        {
            // The checks run in this order: the call list is not empty, a number is present, then
            // the call is resolved. A missing number is reported before any session is parsed.
            try
            {
                /* validations */

                // calls list
                if (CCallManager.Instance.CallList.Count == 0)
                    return Response.AsJson(new { message = "No active calls." }, HttpStatusCode.OK);

                // number
                string number = Request.Query.number;    // from url querystring
                // An empty or missing ?number= stops the transfer with HTTP 200 and a message.
                if (string.IsNullOrEmpty(number))
                    return Response.AsJson(new { message = "Number is Null or Empty." }, HttpStatusCode.OK);

                // remove whitespaces
                number = Regex.Replace(number, @"\s+", "");

                // session
                string session = parameters.session; // param from Get url
                // sm is filled by one of the two branches below, either the first listed call or
                // the call with the requested session.
                IStateMachine sm;
                if (string.IsNullOrEmpty(session))
                {
                    // single call
		            var calls = CCallManager.Instance.CallList.Select(i => i.Value).ToList();
                    // Index 0 exists because the empty-list check above returned early. The call
                    // chosen is the first in the list's enumeration order.
                    sm = calls[0];

                    // call state
                    if(sm.IsNull)
                        return Response.AsJson(new { message = "No active call." }, HttpStatusCode.OK);

                    /* exec command */

                    // user transfer
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // The cleaned number is captured by the closure and used when the action
                        // runs on the UI thread.
                        CCallManager.Instance.OnUserTransfer(sm.Session, number);
                    }));

                    /* build result */
                    var result = new { callingName = sm.CallingName, callingNumber = sm.CallingNumber, session = sm.Session, state = sm.StateId, duration = sm.RuntimeDuration, command = "Transfer first call" };
                    return Response.AsJson(result, HttpStatusCode.OK);
                }
                else
                {
                    // remove whitespaces
                    session = Regex.Replace(session, @"\s+", "");

                    /* get call */
                    sm = this.getCall(int.Parse(session));
                    // A session with no matching call is reported with HTTP 200. An unparsable
                    // session throws and becomes HTTP 500.
                    if (sm == null)
                        return Response.AsJson(new { message = "No active calls." }, HttpStatusCode.OK);

                    // call state
                    if (sm.IsNull)
                        return Response.AsJson(new { message = "No active calls." }, HttpStatusCode.OK);

                    /* exec command */

                    // user transfer
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // The transfer of the chosen session is queued. Success or failure of the
                        // transfer is not reflected in the reply.
                        CCallManager.Instance.OnUserTransfer(sm.Session, number);
                    }));

                    /* build result */
                    var result = new { callingName = sm.CallingName, callingNumber = sm.CallingNumber, session = sm.Session, state = sm.StateId, duration = sm.RuntimeDuration, command = "Transfer"};

                    return Response.AsJson(result, HttpStatusCode.OK);
                }
            }
            catch (Exception ex)
            {
                return Response.AsJson(new { message = ex.Message }, HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Attendant Transfer
        /// /api/transfer/attendant/{session}/{partnerSession}
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private object OnWebTransferAttendant(dynamic parameters)
        {
            // Both sessions must resolve to live calls before OnUserTransferAttendant is queued.
            // Each failed lookup returns its own message.
            try
            {
                /* validations */

                // calls list
                if (CCallManager.Instance.CallList.Count == 0)
                    return Response.AsJson(new { message = "No active calls." }, HttpStatusCode.OK);

                // session
                string session = parameters.session; // param from Get url
                // Nancy binds this value from the {partnerSession} segment of the attendant route.
                string partnerSession = parameters.partnerSession;
                // The current routes always supply both segments, so this test mainly guards
                // against empty values.
                if (string.IsNullOrEmpty(session) || string.IsNullOrEmpty(partnerSession))
                    return Response.AsJson(new { message = "Session and partnerSession are mandatory."}, HttpStatusCode.OK);
                
                // remove whitespaces
                session = Regex.Replace(session, @"\s+", "");
                // Both values are cleaned before parsing. A non-numeric value in either one throws
                // in int.Parse and yields HTTP 500.
                partnerSession = Regex.Replace(partnerSession, @"\s+", "");

                /* get call */
                var sm = this.getCall(int.Parse(session));
                // The first session is looked up before the partner, so a missing first call is
                // reported even when the partner is also missing.
                if (sm == null)
                    return Response.AsJson(new { message = "No active calls." }, HttpStatusCode.OK);

                // call state
                if (sm.IsNull)
                    return Response.AsJson(new { message = "No active calls." }, HttpStatusCode.OK);

                /* get partner call */
                var partnerSm = this.getCall(int.Parse(partnerSession));
                // The partner uses a separate message so the caller can tell which of the two
                // sessions failed.
                if (partnerSm == null)
                    return Response.AsJson(new { message = "No partner active call." }, HttpStatusCode.OK);

                // partner call state
                if (partnerSm.IsNull)
                    return Response.AsJson(new { message = "No partner active call." }, HttpStatusCode.OK);

                /* exec command */

                // user attendant
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Both sessions are captured for the queued call. The reply below describes
                    // only the first call.
                    CCallManager.Instance.OnUserTransferAttendant(sm.Session, partnerSm.Session);
                }));

                /* build result */
                var result = new { callingName = sm.CallingName, callingNumber = sm.CallingNumber, session = sm.Session, state = sm.StateId, duration = sm.RuntimeDuration, command = "Transfer Attendant" };

                return Response.AsJson(result, HttpStatusCode.OK);
            }
            catch (Exception ex)
            {
                return Response.AsJson(new { message = ex.Message }, HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Dtmf
        /// /api/dtmf/{session}
        /// /api/dtmf
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private object OnWebDtmf(dynamic parameters)
        {
            // Only the first character of the cleaned digit is used. For example, digit=" 12 3"
            // becomes "123" and sends only '1'.
            try
            {
                /* validations */

                // digit
                string digit = Request.Query.digit;    // from url querystring
                // A digit that is only whitespace passes this test but is empty after the replace,
                // so digit[0] throws and the catch returns HTTP 500.
                if (string.IsNullOrEmpty(digit))
                    return Response.AsJson(new { message = "Digit is Null or Empty." }, HttpStatusCode.OK);

                // remove whitespaces
                digit = Regex.Replace(digit, @"\s+", "");

                 // calls list
                if (CCallManager.Instance.CallList.Count == 0)
                    return Response.AsJson(new { digit = digit[0], message = "No active calls." }, HttpStatusCode.OK);

                // session
                string session = parameters.session; // param from Get url
                // This branch reads _userInformation, so it needs the module to have been built
                // with the User constructor. Otherwise the access throws and the result is HTTP
                // 500.
                if (string.IsNullOrEmpty(session))
                {
                    // play dtmf tone
                    if (this._userInformation.phonebarEnableDtmfTone)
                        DtmfPlayer.playTone(digit[0].ToString());

                    /* exec command */

                    // all calls
                    foreach (var kvp in CCallManager.Instance.CallList)
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // Inband mode is passed for every call, and the same single character
                            // is queued once per call.
                            CCallManager.Instance.OnUserDialDigit(kvp.Value.Session, digit[0].ToString(), EDtmfMode.DM_Inband);
                        }));
                    }

                    // The tone above plays once locally, however many calls receive the digit. The
                    // reply echoes the character sent.
                    var message = new { digit = digit[0], message = "Sent Dtmf all calls." };
                    return Response.AsJson(message, HttpStatusCode.OK);

                }
                else
                {
                    // remove whitespaces
                    session = Regex.Replace(session, @"\s+", "");

                    /* get call */
                    var sm = this.getCall(int.Parse(session));
                    // Like the other paths in this handler, this reply includes the digit so the
                    // caller can match it to its request.
                    if (sm == null)
                        return Response.AsJson(new { digit = digit[0],  message = "No active calls." }, HttpStatusCode.OK);

                    // call state
                    if (sm.IsNull)
                        return Response.AsJson(new { digit = digit[0],  message = "No active calls." }, HttpStatusCode.OK);

                    // play dtmf tone
                    if (this._userInformation.phonebarEnableDtmfTone)
                        DtmfPlayer.playTone(digit[0].ToString());

                    /* exec command */

                    // dial digit
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // The tone is played before this send is queued, so a local tone is heard
                        // even if the queued dial later fails.
                        CCallManager.Instance.OnUserDialDigit(sm.Session, digit[0].ToString(), EDtmfMode.DM_Inband);
                    }));

                    /* build result */
                    var result = new { callingName = sm.CallingName, callingNumber = sm.CallingNumber, session = sm.Session, state = sm.StateId, duration = sm.RuntimeDuration, command = "Send Dtmf"};

                    return Response.AsJson(result, HttpStatusCode.OK);
                }
            }
            catch (Exception ex)
            {
                return Response.AsJson(new { message = ex.Message }, HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Agent
        /// /api/agent
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private object OnWebAgent(dynamic parameters)
        {
            // Logs the raw route parameters and the stored user model at debug level, then returns
            // the user model as JSON.
            try
            {
                // log request
                App.Logger.Debug (string.Format("parameters:{0}", JsonConvert.SerializeObject (parameters)));
                // If the parameterless constructor was used, _userInformation is null, so this
                // logs null and the reply body is a JSON null.
                App.Logger.Debug (string.Format("_userInformation:{0}", JsonConvert.SerializeObject (_userInformation)));

                // The whole user model is serialized, so every public property of User appears in
                // the reply.
                return Response.AsJson(_userInformation, HttpStatusCode.OK);
            }
            catch (Exception ex)
            {
                return Response.AsJson(new { message = ex.Message }, HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Get call in specific state
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        private IStateMachine getCallInState(EStateId state)
        {
            // This is a linear scan of the call list, and it stops at the first call whose StateId
            // matches.
            foreach (var kvp in CCallManager.Instance.CallList)
            {
                // Because the scan stops at the first match, the result depends on the order in
                // which the call list enumerates.
                if (kvp.Value.StateId == state)
                {
                    return kvp.Value;
                }
            }
            // Returning null means no call is in that state. OnWebAnswer then reports that there
            // are no incoming calls.
            return null;
        }

        /// <summary>
        /// get call
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        private IStateMachine getCall(int session)
        {
            // This is a linear scan that compares each call's Session with the parsed session
            // number.
            foreach (var kvp in CCallManager.Instance.CallList)
            {
                // The list's key is not used. Matching is done only on the state machine's Session
                // value.
                if (kvp.Value.Session == session)
                {
                    return kvp.Value;
                }
            }
            // Null means the session is unknown, and each caller turns that into a 200 reply with
            // a message.
            return null;
        }

        

    }
}
