// Stand-in for the Sipek SIP library (Sipek.Common), a SIP stack over a sound device that is not
// served here: the types that the phone bar's account, phone and web service use.
using System;
using System.Collections.Generic;

namespace Sipek.Common
{
    public enum EStateId
    {
        NULL = 0,
        IDLE = 1,
        CONNECTING = 2,
        ALERTING = 4,
        ACTIVE = 8,
        RELEASED = 16,
        INCOMING = 32,
        HOLDING = 64,
        TERMINATED = 128
    }

    public enum ETransportMode
    {
        TM_UDP,
        TM_TCP,
        TM_TLS
    }

    public enum EDtmfMode
    {
        DM_Outband,
        DM_Inband,
        DM_Transparent
    }

    public interface IAccount
    {
        string HostName { get; set; }
        string UserName { get; set; }
        int RegState { get; set; }
    }

    public interface IConfiguratorInterface
    {
        List<IAccount> Accounts { get; }
        int DefaultAccountIndex { get; }
        List<string> CodecList { get; set; }
    }

    public interface IStateMachine
    {
        bool IsNull { get; }
        EStateId StateId { get; }
        int Session { get; }
        string CallingName { get; }
        string CallingNumber { get; }
        TimeSpan Duration { get; }
        TimeSpan RuntimeDuration { get; }
        bool Is3Pty { get; }
        bool IsHeld { get; }
        bool Incoming { get; }
        string Codec { get; }
    }
}
