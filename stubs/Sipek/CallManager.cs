// Stand-in for the Sipek SIP library's call manager (Sipek.Common.CallControl): it keeps the
// calls and their states; no SIP message or sound leaves the machine. IncomingCall plays the
// network's part for tests and tries.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sipek.Common.CallControl
{
    public class CallStateMachine : IStateMachine
    {
        private readonly DateTime _created = DateTime.Now;
        private DateTime? _activated;
        private EStateId _stateId;

        public bool IsNull { get { return false; } }
        public int Session { get; internal set; }
        public string CallingName { get; internal set; }
        public string CallingNumber { get; internal set; }
        public bool Is3Pty { get; internal set; }
        public bool Incoming { get; internal set; }
        public string Codec { get; internal set; }
        /// <summary>
        /// The DTMF digits sent on the call, in order.
        /// </summary>
        public string DialedDigits { get; internal set; } = string.Empty;

        public EStateId StateId
        {
            get { return _stateId; }
            internal set
            {
                _stateId = value;
                if (value == EStateId.ACTIVE && _activated == null)
                {
                    _activated = DateTime.Now;
                }
            }
        }

        public bool IsHeld { get { return StateId == EStateId.HOLDING; } }
        public TimeSpan Duration { get { return DateTime.Now - _created; } }
        public TimeSpan RuntimeDuration { get { return _activated == null ? TimeSpan.Zero : DateTime.Now - _activated.Value; } }
    }

    public class CCallManager
    {
        private static CCallManager _instance;

        public static CCallManager Instance
        {
            get { return _instance ?? (_instance = new CCallManager()); }
        }

        public IConfiguratorInterface Config { get; set; }

        /// <summary>
        /// The calls in progress, by session.
        /// </summary>
        public Dictionary<int, IStateMachine> CallList { get; } = new Dictionary<int, IStateMachine>();

        /// <summary>
        /// Raised after a call is added, removed or changes state.
        /// </summary>
        public event EventHandler CallsChanged;

        /// <summary>
        /// Registers the configuration's default account.
        /// </summary>
        public void Initialize()
        {
            Config.Accounts[Config.DefaultAccountIndex].RegState = 200;
        }

        public IStateMachine CreateSmartOutboundCall(string number, int accountId)
        {
            // Here accountId is ignored, and the call stays in CONNECTING until it is released.
            // Sipek instead places the call through the given account's SIP stack.
            return Add(number, string.Empty, false, EStateId.CONNECTING);
        }

        /// <summary>
        /// A call arriving from the network.
        /// </summary>
        public IStateMachine IncomingCall(string number, string name)
        {
            return Add(number, name, true, EStateId.INCOMING);
        }

        public void OnUserAnswer(int session)
        {
            var call = Find(session);
            if (call != null && call.StateId == EStateId.INCOMING)
            {
                Activate(call);
            }
        }

        public void OnUserRelease(int session)
        {
            var call = Find(session);
            if (call != null)
            {
                call.StateId = EStateId.RELEASED;
                CallList.Remove(session);
                Changed();
            }
        }

        public void OnUserHoldRetrieve(int session)
        {
            var call = Find(session);
            if (call == null)
            {
                return;
            }
            if (call.StateId == EStateId.ACTIVE)
            {
                call.StateId = EStateId.HOLDING;
                Changed();
            }
            else if (call.StateId == EStateId.HOLDING)
            {
                Activate(call);
            }
        }

        /// <summary>
        /// Joins the given call with the other answered calls in one conference.
        /// </summary>
        public void OnUserConference(int session)
        {
            var calls = CallList.Values.Cast<CallStateMachine>()
                .Where(c => c.StateId == EStateId.ACTIVE || c.StateId == EStateId.HOLDING).ToList();
            if (Find(session) == null || calls.Count < 2)
            {
                return;
            }
            foreach (var call in calls)
            {
                call.Is3Pty = true;
                Activate(call);
            }
        }

        public void OnUserTransfer(int session, string number)
        {
            // Here the number is ignored and the call is simply released. Sipek instead asks the
            // other party, over SIP, to transfer to that number.
            OnUserRelease(session);
        }

        public void OnUserTransferAttendant(int session, int partnerSession)
        {
            OnUserRelease(session);
            OnUserRelease(partnerSession);
        }

        public void OnUserDialDigit(int session, string digits, EDtmfMode mode)
        {
            var call = Find(session);
            if (call != null)
            {
                // Here the mode is ignored and the digits are only appended to DialedDigits. Sipek
                // sends them on the call in the mode given.
                call.DialedDigits += digits;
            }
        }

        private CallStateMachine Add(string number, string name, bool incoming, EStateId state)
        {
            // Sessions are call slots: the lowest free one is taken.
            int session = 0;
            while (CallList.ContainsKey(session))
            {
                session++;
            }
            var call = new CallStateMachine { Session = session, CallingNumber = number, CallingName = name, Incoming = incoming, StateId = state, Codec = string.Empty };
            CallList[session] = call;
            Changed();
            return call;
        }

        private void Activate(CallStateMachine call)
        {
            call.StateId = EStateId.ACTIVE;
            call.Codec = Config != null && Config.CodecList.Count > 0 ? Config.CodecList[0] : string.Empty;
            Changed();
        }

        private CallStateMachine Find(int session)
        {
            IStateMachine call;
            return CallList.TryGetValue(session, out call) ? (CallStateMachine)call : null;
        }

        private void Changed()
        {
            CallsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
