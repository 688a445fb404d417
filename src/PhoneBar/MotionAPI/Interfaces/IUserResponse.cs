/*
 * The user profile returned by login, with identity, credentials and token, the SIP settings
 * nested in ISipInformation, pause state, and many per-user toggles. Several options come as a
 * flag paired with a value, such as a number or port.
 */
namespace PhoneBar.MotionAPI.Interfaces
{
    public interface IUserResponse
    {
        string DisplayName { get; set; }
        string Email { get; set; }
        bool EnableSettings { get; set; }
        int Id { get; set; }
        /// <summary>
        /// Nested object, so reading its members needs a non-null InfoSip.
        /// </summary>
        ISipInformation InfoSip { get; set; }
        string Internal { get; set; }
        string Password { get; set; }
        bool Paused { get; set; }
        /// <summary>
        /// Paired with PhoneBarRemoteControlPort below; the port is separate from the SIP Port.
        /// </summary>
        bool PhoneBarRemoteControl { get; set; }
        int PhoneBarRemoteControlPort { get; set; }
        bool PhoneBarRingInUse { get; set; }
        string Reason { get; set; }
        bool Recording { get; set; }
        bool ShowOmniDesktop { get; set; }
        string Token { get; set; }
        string UserName { get; set; }
        int Version { get; set; }
        /// <summary>
        /// The Unconditional, NoReply and Busy options each pair a bool with its own number string.
        /// </summary>
        bool PhoneBarUnconditional { get; set; }
        string PhoneBarUnconditionalNumber { get; set; }
        bool PhoneBarNoReply { get; set; }
        string PhoneBarNoReplyNumber { get; set; }
        bool PhoneBarBusy { get; set; }
        string PhoneBarBusyNumber { get; set; }
        bool PhoneBarDnd { get; set; }
        string UserPic { get; set; }
        bool UnansweredCallBadgeVisibileOption { get; set; }
        bool PhoneBarShowOmniDesktop { get; set; }
        bool PhonebarEnableDtmfTone { get; set; }
        int PhonebarAutoAnswerDelay { get; set; }
        bool LoginInPause { get; set; }
    }
}
